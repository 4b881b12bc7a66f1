using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Mimera.Htpd.Gui.Component.ExperimentalProtocol;
using Color=System.Drawing.Color;

namespace Mimera.Htpd.Gui.Controls
{
    /// <summary>
    /// Summary description for NavigationButton.
    /// </summary>
    public class NavigationButton : Button
    {
        #region private fields
        private readonly object mLocker = new object();

        private Color mSelectedEndColor = Color.FromArgb(0x00, 0x99, 0xFF);
        private Color mSelectedStartColor = Color.White;
        private Color mDeselectedEndColor = SystemColors.ControlLight;
        private Color mDeselectedStartColor = SystemColors.ControlLightLight;
        private Color mSelectedBackgroundColor = SystemColors.Control;

        private SelectMode mViewSelection = SelectMode.Color;
        private StringAlignment mTextAlignment = StringAlignment.Center;
        private Color mTextSelected = Color.White;
        private readonly Color mTextDeSelected = Color.Black;
        private bool mSelected;
        #endregion

        private bool buttonEnabled = true;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationButton"/> class.
        /// </summary>
        /// <param name="selectMode">The select mode.</param>
        public NavigationButton(SelectMode selectMode)
        {
            CreateControl(selectMode);
        }

        /// <summary>
        /// Gets or sets a value indicating whether [button enabled].
        /// </summary>
        /// <value><c>true</c> if [button enabled]; otherwise, <c>false</c>.</value>
        public bool ButtonEnabled
        {
            get { return buttonEnabled; }
            set
            {
                buttonEnabled = value;
                Invalidate();
            }
        }

        /// <summary>
        /// NavigationButton default constructor
        /// </summary>
        public NavigationButton()
        {
            CreateControl(SelectMode.Color);
        }

        /// <summary>
        /// Creates the control.
        /// </summary>
        /// <param name="selectMode">The select mode.</param>
        private void CreateControl(SelectMode selectMode)
        {
            // InitializeComponent must run first so that components exists before Dispose can use
            // it.
            InitializeComponent();

            // This is to reduce flicker
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.StandardClick |
                ControlStyles.SupportsTransparentBackColor |
                ControlStyles.StandardDoubleClick |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer
                , true);

            // The select mode is fixed here; it has no public setter.
            mViewSelection = selectMode;

            //set some colors to updated colors
            mTextSelected = SystemColors.ActiveCaptionText;
            // The selected gradient follows the system caption color, and its start is a lightened
            // form of that color. Box mode forces black selected text, because the box style keeps
            // the light deselected fill.
            mSelectedEndColor = SystemColors.ActiveCaption;
            mSelectedStartColor = LightLight(mSelectedEndColor);

            if (selectMode == SelectMode.Outline)
            {
                mTextSelected = Color.Black;
            }
        }

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposal is guarded by a lock and by IsDisposed, so a repeated Dispose call does
            // nothing.
            lock (mLocker)
            {
                if (!IsDisposed)
                {
                    if (disposing && components != null)
                    {
                        components.Dispose();
                    }
                    base.Dispose(disposing);
                }
            }
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion

        #region Get/Set Properties
        /// <summary>
        /// Handles the <see cref="E:System.Windows.Forms.Button.CreateHandle"/> event.
        /// </summary>
        protected override void CreateHandle()
        {
            // Handle creation is skipped once disposed, so a late repaint or layout can't recreate
            // a handle.
            if (!IsDisposed)
                base.CreateHandle();
        }

        /// <summary>
        /// Handles the <see cref="E:System.Windows.Forms.Control.IsInputKey"/> event.
        /// </summary>
        /// <param name="keyData">One of the <see cref="T:System.Windows.Forms.Keys"/> values.</param>
        protected override bool IsInputKey(Keys keyData)
        {
            // Ctrl and the arrow keys are treated as input keys, so they reach this button instead
            // of moving focus.
            if (keyData == Keys.ControlKey || (keyData >= Keys.Left && keyData <= Keys.Down))
            {
                return true;
            }

            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Updates the selection colors when the system colors change.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnSystemColorsChanged(EventArgs e)
        {
            // Colors that come from system colors are recomputed after a theme change; the same
            // Box-mode rule for text applies.
            base.OnSystemColorsChanged(e);
            mSelectedEndColor = SystemColors.ActiveCaption;
            mSelectedStartColor = LightLight(mSelectedEndColor);
            mTextSelected = SystemColors.ActiveCaptionText;
            if (mViewSelection == SelectMode.Outline)
            {
                mTextSelected = Color.Black;
            }
            Invalidate();
        }

        /// <summary>
        /// Gets or sets the gradient start color of a selected button.
        /// </summary>
        protected Color StartColorSelected
        {
            get { return mSelectedStartColor; }
            set { mSelectedStartColor = value; }
        }

        /// <summary>
        /// Gets or sets the gradient end color of a selected button; the start color is lightened from it.
        /// </summary>
        public Color EndColorSelected
        {
            get { return mSelectedEndColor; }
            set
            {
                // Setting the end color always overwrites the start color with its lightened form.
                // To use a custom start color, set it after the end color.
                mSelectedEndColor = value;
                mSelectedStartColor = LightLight(mSelectedEndColor);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this button is selected.
        /// </summary>
        public bool Selected
        {
            get { return mSelected; }
            set
            {
                mSelected = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the background color behind a selected button.
        /// </summary>
        protected Color SelectedBackgroundColor
        {
            get { return mSelectedBackgroundColor; }
            set { mSelectedBackgroundColor = value; }
        }

        /// <summary>
        /// Gets or sets the gradient start color of a deselected button.
        /// </summary>
        protected Color StartColorDeselected
        {
            get { return mDeselectedStartColor; }
            set { mDeselectedStartColor = value; }
        }

        /// <summary>
        /// Gets or sets the gradient end color of a deselected button; the start color is lightened from it.
        /// </summary>
        public Color EndColorDeselected
        {
            get { return mDeselectedEndColor; }
            set
            {
                mDeselectedEndColor = value;
                mDeselectedStartColor = LightLight(mDeselectedEndColor);
            }
        }

        /// <summary>
        /// Gets or sets the horizontal text alignment.
        /// </summary>
        public StringAlignment TextAlignment
        {
            get { return mTextAlignment; }
            set { mTextAlignment = value; }
        }

        #endregion

        /// <summary>
        /// Paint the button
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            DrawButton(e.Graphics, false, e.ClipRectangle);
        }

        /// <summary>
        /// Draw the button
        /// </summary>
        /// <param name="graphic">The graphics handle.</param>
        /// <param name="transparent">Is transparent?</param>
        /// <param name="rectangle">rectangle to paint</param>
        public void DrawButton(Graphics graphic, bool transparent, Rectangle rectangle)
        {
            if (graphic == null)
            {
                throw new ArgumentNullException("graphic");
            }

            Color startColor;
            Color endColor;
            Color shadowColor;

            GetColors(graphic, out startColor, out endColor, out shadowColor, transparent);

            graphic.SmoothingMode = SmoothingMode.AntiAlias;

            // The button is inset by 1 pixel at the top and left and shrunk by 3, so the 1-pixel
            // anti-aliased outline stays inside the client area.
            var r = new Rectangle(ClientRectangle.X + 1, ClientRectangle.Y + 1, ClientRectangle.Width - 3, ClientRectangle.Height - 3);

            // The corners use a 20-pixel arc box. For a client height below about 23, the arcs
            // meet and the ends become fully round.
            using (GraphicsPath sp = GetPath(r, 20))
            using (var gBrush = new LinearGradientBrush(new Point(r.X, r.Y), new Point(r.X, r.Y + r.Height), startColor, endColor))
            using (var bPen = new Pen(endColor, 1))
            {
                // Only a selected button gets its background filled with mSelectedBackgroundColor.
                // This fills the clip rectangle, not the whole client area.
                if (Selected)
                {
                    //fill the background behind the selected button
                    graphic.FillRectangle(new SolidBrush(mSelectedBackgroundColor), rectangle);
                    graphic.DrawRectangle(new Pen(mSelectedBackgroundColor), rectangle);
                }

                //draw the radien button
                graphic.FillPath(gBrush, sp);
                graphic.DrawPath(bPen, sp);

                //draw a focus rectangle around the button
                if (Selected && mViewSelection == SelectMode.Outline)
                {
                    Rectangle r1 = r;
                    r1.Inflate(-1, -1);
                    using (GraphicsPath spFocus = GetPath(r1, 20))
                    {
                        //then draw a text hilight
                        using (var hPen = new Pen(mSelectedEndColor, 2) { DashStyle = DashStyle.Dot })
                        {
                            graphic.DrawPath(hPen, spFocus);
                        }
                    }
                }

                //draw the text on top
                using (var gp = new GraphicsPath())

                {
                    RectangleF textRect = sp.GetBounds();
                    // Text is laid out inside the rounded path bounds, moved in by 1 pixel and
                    // then by 5 pixels on each side, so it clears the corner arcs.
                    var clientRect = new Rectangle((int)textRect.X + 1, (int)textRect.Y + 1, (int)textRect.Width - 2, (int)textRect.Height);

                    //shrink the rectangle a bit
                    clientRect.Inflate(-5, 0);

                    var format = new StringFormat
                                 {
                                     LineAlignment = StringAlignment.Center,
                                     Alignment = TextAlignment
                                  };
                    gp.AddString(Text, Font.FontFamily, (int)Font.Style, Font.SizeInPoints, clientRect, format);
                    // Gray text always marks a disabled button, whatever its selection. Otherwise
                    // the text uses the selected or deselected color.
                    using (SolidBrush textBrush = buttonEnabled ? (Selected ? new SolidBrush(mTextSelected) : new SolidBrush(mTextDeSelected)) : new SolidBrush(Color.Gray))
                    {
                        graphic.FillPath(textBrush, gp);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the colors for button parts
        /// </summary>
        /// <param name="g"></param>
        /// <param name="startColor"></param>
        /// <param name="endColor"></param>
        /// <param name="shadowColor"></param>
        /// <param name="transparent"></param>
        private void GetColors(Graphics g, out Color startColor, out Color endColor, out Color shadowColor, bool transparent)
        {
            Color start, end;
            // Selected colors apply only in Color mode. A selected Box-mode button keeps the
            // deselected gradient.
            if (Selected && mViewSelection == SelectMode.Color)
            {
                start = StartColorSelected;
                end = EndColorSelected;
            }
            else
            {
                start = StartColorDeselected;
                end = EndColorDeselected;
            }

            // Either path clears the whole surface before drawing. Transparent drawing uses
            // half-opaque colors (alpha 128).
            if (transparent)
            {
                g.Clear(Color.Transparent);
                startColor = Color.FromArgb(128, start);
                endColor = Color.FromArgb(128, end);
                shadowColor = Color.FromArgb(128, Color.Black);
            }
            else
            {
                g.Clear(BackColor);
                startColor = start;
                endColor = end;
                shadowColor = Color.Black;
            }
        }

        /// <summary>
        /// Gets the path.
        /// </summary>
        /// <param name="r">The r.</param>
        /// <param name="radius">The radius.</param>
        /// <returns></returns>
        private static GraphicsPath GetPath(Rectangle r, int radius)
        {
            int x = r.X, y = r.Y, width = r.Width, height = r.Height;
            var sp = new GraphicsPath();
            // The arcs go clockwise from the top-left corner, so CloseFigure joins them into one
            // rounded rectangle.
            sp.AddArc(x, y, radius, radius, 180, 90);
            sp.AddArc(x + width - radius, y, radius, radius, 270, 90);
            sp.AddArc(x + width - radius, y + height - radius, radius, radius, 0, 90);
            sp.AddArc(x, y + height - radius, radius, radius, 90, 90);
            sp.CloseFigure();
            return sp;
        }

        /// <summary>
        /// Lights the light.
        /// </summary>
        /// <param name="baseColor">Color of the base.</param>
        /// <returns></returns>
        private static Color LightLight(Color baseColor)
        {
            return Light(baseColor, 1);
        }

        /// <summary>
        ///Lighten a color
        /// </summary>
        /// <param name="baseColor"></param>
        /// <param name="percOfLightLight"></param>
        /// <returns></returns>
        private static Color Light(Color baseColor, float percOfLightLight)
        {
            // The standard Control back color would barely change when brightened through HSB.
            // Instead it is blended between ControlLight (factor 0 or less) and ControlLightLight
            // (factor 1 or more).
            if (baseColor.ToKnownColor() == KnownColor.Control)
            {
                // Hack for standard form back color lighting
                if (percOfLightLight <= 0)
                {
                    return SystemColors.ControlLight;
                }
                if (percOfLightLight >= 1)
                {
                    return SystemColors.ControlLightLight;
                }

                // Partial lighting
                var start = SystemColors.ControlLight;
                var end = SystemColors.ControlLightLight;
                int deltaR = end.R - start.R;
                int deltaG = end.G - start.G;
                int deltaB = end.B - start.B;

                // Linear blend per channel. A factor of 0.5 lands halfway between ControlLight and
                // ControlLightLight.
                return Color.FromArgb(start.R + (int)(deltaR * percOfLightLight),
                                      start.G + (int)(deltaG * percOfLightLight),
                                      start.B + (int)(deltaB * percOfLightLight));
            }

            float h = baseColor.GetHue();
            float s = baseColor.GetSaturation();
            float b = baseColor.GetBrightness();
            
            // Brightness grows by half of itself times the factor, then is capped at 1. For
            // example, with a factor of 1, a brightness of 0.4 becomes 0.6, and 0.8 would become
            // 1.2, so it is capped to 1.
            b += (b * percOfLightLight * 0.5f);
            if (b > 1)
            {
                b = 1;
            }

            return FromHsb(h, s, b);
        }

        /// <summary>
        /// Creates a Color from hue, saturation, and brightness.
        /// </summary>
        /// <param name="hue">The hue.</param>
        /// <param name="saturation">The saturation.</param>
        /// <param name="brightness">The brightness.</param>
        /// <returns>The Color from hue, saturation and brightness</returns>
        /// <remarks>
        /// This routine is used by the Color.FromHSB, converting floats to ints and 
        /// multiplies r, g, and b by 255 which gives you the closest approximation 
        /// to Color.GetBrightness 
        /// </remarks> 
        private static Color FromHsb(float hue, float saturation, float brightness)
        {
            // The conversion follows the usual HSL scheme: temp2 is the upper channel level and
            // temp1 = 2*brightness - temp2 is the lower. Each channel ramps between them over
            // 60-degree spans of its shifted hue.
            float r = 0.0f, g = 0.0f, b = 0.0f;
            // With zero brightness all channels stay 0, which gives black.
            if (brightness != 0.0)
            {
                // With no saturation, every channel equals the brightness, which gives a grey.
                if (saturation == 0.0)
                {
                    r = g = b = brightness;
                }
                else
                {
                    float temp2;
                    if (brightness <= 0.5)
                    {
                        temp2 = brightness * (1 + saturation);
                    }
                    else
                    {
                        temp2 = brightness + saturation - brightness * saturation;
                    }

                    float temp1 = 2 * brightness - temp2;

                    float t3 = hue + 120f;
                    float t2 = hue;
                    float t1 = hue - 120f;

                    //normalize t1
                    if (t1 < 0) t1 += 360f;
                    //normalize t3
                    if (t3 >= 360f) t3 -= 360f;

                    r = g = b = temp1;

                    if (t3 < 60)
                    {
                        r = temp1 + ((temp2 - temp1) * t3) / 60;
                    }
                    else if (t3 < 180)
                    {
                        r = temp2;
                    }
                    else if (t3 < 240)
                    {
                        r = r + ((temp2 - temp1) * (240 - t3)) / 60;
                    }

                    if (t2 < 60)
                    {
                        g = g + ((temp2 - temp1) * t2) / 60;
                    }
                    else if (t2 < 180)
                    {
                        g = temp2;
                    }
                    else if (t2 < 240)
                    {
                        g = temp1 + ((temp2 - temp1) * (240 - t2)) / 60;
                    }
                    
                    if (t1 < 60)
                    {
                        b = temp1 + ((temp2 - temp1) * t1) / 60;
                    }
                    else if (t1 < 180)
                    {
                        b = temp2;
                    }
                    else if (t1 < 240)
                    {
                        b = temp1 + ((temp2 - temp1) * (240 - t1)) / 60;
                    }

                }
            }

            // Channels in 0..1 are scaled to 0..255 and truncated. For example, 0.5 becomes 127.
            return Color.FromArgb((int)(255 * r), (int)(255 * g), (int)(255 * b));
        }

    }
}
