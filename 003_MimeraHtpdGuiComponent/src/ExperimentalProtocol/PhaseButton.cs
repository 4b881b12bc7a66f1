/*
 * A Button that paints itself as a rounded, gradient-filled box with an offset soft shadow, its
 * text drawn through a GraphicsPath, and optional markers: a dotted inner border when selected in
 * Outline mode, a "T" glyph beside a column of dots when TextEdited is set, and a warning bitmap
 * when ShowErrorIcon is set. OnPaint hands off to DrawButton, which first asks GetColors for the
 * fill pair and clears the surface, then stacks shadow, body, border, markers and text in that
 * order. The gradient's start colour is never chosen freely: setting an end colour derives it
 * through LightLight, which brightens in HSL space (FromHSB) or blends two system colours. Only
 * Selected repaints on change; the other properties take effect at the next paint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Mimera.Htpd.Gui.Component.Properties;

namespace Mimera.Htpd.Gui.Component.ExperimentalProtocol
{
    public class PhaseButton : Button
    {
        // object used to serialize disposal
        private readonly object mLocker = new object();

        /// <summary>
        /// These selected defaults never reach the screen: CreateControl replaces both with
        /// ActiveCaption and its lightened form before the first paint.
        /// </summary>
        private Color mSelectedEndColor = Color.FromArgb(0, 153, 255);
        private Color mSelectedStartColor = Color.White;
        private Color mDeselectedEndColor = SystemColors.ControlLight;
        private Color mDeselectedStartColor = SystemColors.ControlLightLight;
        private bool mShadow = true;
        private bool mSelected;
        /// <summary>
        /// Chooses how selection shows: Color mode fills with the selected pair, while Outline mode
        /// keeps the deselected fill and adds a dotted border.
        /// </summary>
        private SelectMode mViewSelection = SelectMode.Color;
        private StringAlignment mTextAlignment = StringAlignment.Center;

        /// <summary>
        /// Colour of the text and the edited glyph while Selected; set to ActiveCaptionText, or to
        /// black in Outline mode.
        /// </summary>
        private Color mTextSelected = Color.White;
 		private readonly Color mTextDeSelected = Color.Black;
        /// <summary>
        /// Required designer variable.
        /// </summary> 
        private Container components = null;

        /// <summary>
        /// Once the control is disposed, a late request for a native handle is ignored instead of
        /// reaching the base implementation.
        /// </summary>
        protected override void CreateHandle()
        {
            if (!IsDisposed)
            {
                base.CreateHandle();
            }
        }

		/// <summary>
		/// Reporting the arrow keys and Ctrl as input keys delivers them to this button's key
		/// events instead of letting the form use them for focus navigation. keyData carries
		/// modifiers, so a combination such as Shift+Left does not match and falls through to the
		/// base rule.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData)
			{
				case Keys.Left :
				case Keys.Right :
				case Keys.Up :
				case Keys.Down :
				case Keys.ControlKey :
					return true;
			}

			return base.IsInputKey(keyData);
		}
		
		/// <summary>
		/// The selected pair is rebuilt from the new ActiveCaption, so a colour assigned through
		/// EndColorSelected is replaced here; the deselected pair is left as it is.
		/// </summary>
		protected override void OnSystemColorsChanged(EventArgs e)
        {
            base.OnSystemColorsChanged(e);
            // Selected colors
            mSelectedEndColor = SystemColors.ActiveCaption;
            mSelectedStartColor = LightLight(mSelectedEndColor);
            mTextSelected = SystemColors.ActiveCaptionText;
            if (mViewSelection == SelectMode.Outline)
            {
                // In Outline mode the fill stays in the deselected colours, so selected text is
                // black to stay readable on the light fill.
                mTextSelected = Color.Black;
            }
            Invalidate();
        }

        /// <summary>
        /// The setter stores the value unchanged, but any later EndColorSelected assignment
        /// overwrites it, so a custom start colour must be set after the end colour.
        /// </summary>
        protected Color StartColorSelected
        {
            get { return mSelectedStartColor; }
            set { mSelectedStartColor = value; }
        }

        /// <summary>
        /// Setting the end colour also recomputes the start colour with LightLight, which keeps the
        /// gradient a light-to-dark blend of one hue.
        /// </summary>
        public Color EndColorSelected
        {
            get { return mSelectedEndColor; }
            set
            {
                mSelectedEndColor = value;
                mSelectedStartColor = LightLight(mSelectedEndColor);
            }
        }

        public bool Shadow
        {
            get { return mShadow; }
            set { mShadow = value; }
        }

        public bool TextEdited { get; set; }

        public bool Selected
        {
            get { return mSelected; }
            set { mSelected = value; Invalidate(); }
        }

        public bool ShowErrorIcon { get; set; }

        protected Color StartColorDeselected
        {
            get { return mDeselectedStartColor; }
            set { mDeselectedStartColor = value; }
        }

        public Color EndColorDeselected
        {
            get { return mDeselectedEndColor; }
            set
            {
                mDeselectedEndColor = value;
                mDeselectedStartColor = LightLight(mDeselectedEndColor);
            }
        }

        public StringAlignment TextAlignment
        {
            get { return mTextAlignment; }
            set { mTextAlignment = value; }
        }

        public PhaseButton(SelectMode selectMode)
        {
            CreateControl(selectMode);
        }

        public PhaseButton()
        {
            CreateControl(SelectMode.Color);
        }

        /// <summary>
        /// Both constructors go through here. UserPaint hands all drawing to OnPaint, and
        /// AllPaintingInWmPaint with DoubleBuffer stops the background erase and the flicker
        /// between repaints. The mode is stored before the text colour is chosen because Outline
        /// mode forces black text.
        /// </summary>
        private void CreateControl(SelectMode selectMode)
        {
            InitializeComponent();
            SetStyle(ControlStyles.UserPaint | ControlStyles.StandardClick | ControlStyles.SupportsTransparentBackColor | ControlStyles.StandardDoubleClick | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            mViewSelection = selectMode;
            mTextSelected = SystemColors.ActiveCaptionText;
            // Selected colors
            mSelectedEndColor = SystemColors.ActiveCaption;
            mSelectedStartColor = LightLight(mSelectedEndColor);
            if (selectMode == SelectMode.Outline)
            {
                mTextSelected = Color.Black;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
			// The IsDisposed test inside the lock turns a second call into a no-op; base.Dispose
			// sets IsDisposed, so it has to stay inside the guarded block.
			lock (mLocker)
			{
				if (!IsDisposed)
				{
					if( disposing )
					{
						if (components != null) 
						{
							components.Dispose();
						}
					}
					base.Dispose( disposing );
				}
			}
        }

        #region MyPainting

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// The base OnPaint is not called, so the standard button face is never drawn underneath.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            DrawButton(e.Graphics, false);
        }

        /// <summary>
        /// Public so any Graphics can be rendered into; with transparent set, every colour gets
        /// alpha 128 and the surface is cleared to transparent. The shadow is filled before the
        /// body so the body covers its overlapping part.
        /// </summary>
        public void DrawButton(Graphics graphic, bool transparent)
        {
            if (graphic == null)
            {
                throw new ArgumentNullException("graphic");
            }

            Color startColor;
            Color endColor;
            Color shadowColor;
            // The body shrinks by 6 pixels in both directions and the shadow is the same shape
            // moved 6 right and 6 down, so both fit the client area. For a 272x47 client the body
            // is 266x41 at (0,0) and the shadow sits at (6,6).
            int shadowVal = 6;
            int textShift = 0;
            GetColors(graphic, out startColor, out endColor, out shadowColor, transparent);
            graphic.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle a = new Rectangle(ClientRectangle.X, ClientRectangle.Y,
                ClientRectangle.Width - shadowVal, ClientRectangle.Height - shadowVal);
            using (GraphicsPath path = GetPath(a, 20))
            {
                using (LinearGradientBrush brush = new LinearGradientBrush(
                    new Point(a.X, a.Y),
                    new Point(a.X, (a.Y + a.Height)),
                    startColor, endColor))
                {
                    using (Pen pen = new Pen(endColor, 1.0f))
                    {
                        Rectangle b = a;
                        b.Offset(shadowVal, shadowVal);
                        using (GraphicsPath shadowPath = GetPath(b, 20))
                        {
                            // The shadow fades from shadowColor at its centre to a
                            // half-transparent light grey at its edge.
                            PathGradientBrush pgb = new PathGradientBrush(shadowPath);
                            pgb.CenterColor = shadowColor;
                            pgb.SurroundColors = new Color[] { Color.FromArgb(128, 200, 200, 200) };

                            Rectangle largeKnob = a;
                            largeKnob.Inflate(-5, -7);
                            largeKnob.Height = Math.Min(15, a.Height / 3);

                            graphic.FillPath(pgb, shadowPath);
                            graphic.FillPath(brush, path);
                            graphic.DrawPath(pen, path);
                            // Draw dotted inner border when selected in border mode
                            if (Selected && mViewSelection == SelectMode.Outline)
                            {
                                // The dotted border runs 1 pixel inside the body outline, drawn 2
                                // pixels wide in the selected end colour.
                                Rectangle c = a;
                                c.Inflate(-1, -1);
                                using (GraphicsPath path2 = GetPath(c, 20))
                                {
                                    using (Pen pen2 = new Pen(mSelectedEndColor, 2.0f))
                                    {
                                        pen2.DashStyle = DashStyle.Dot;
                                        graphic.DrawPath(pen2, path2);
                                    }
                                }
                            }
                            // Is Text edited indicator needed
                            if (TextEdited)
                            {
                                // The indicator box is half the body height wide and a third of it
                                // tall, at the right edge and starting a third of the way down,
                                // then moved 5 pixels left. For a 266x41 body: 41/2=20 and
                                // 41/3=13, so the box is 20x13 at (246,13), shifted to (241,13),
                                // and textShift becomes 20.
                                Rectangle iconRec = new Rectangle(a.X + a.Width - (a.Height / 2), a.Y + a.Height / 3, a.Height / 2, a.Height / 3);
                                iconRec.Offset(-5, 0);
                                textShift = iconRec.Width;
                                // With 4 dots and a box height of 13, each dot is 13/7 ≈ 1.86
                                // pixels square, at y ≈ 13, 16.7, 20.4 and 24.1 along the box's
                                // left edge; the "T" is centred in the same box.
                                RectangleF[] indicator = GetDottedLine(iconRec, 4);
                                using (GraphicsPath glyphPath = new GraphicsPath())
                                {
                                    StringFormat centerformat = new StringFormat();
                                    centerformat.Alignment = StringAlignment.Center;
                                    centerformat.LineAlignment = StringAlignment.Center;
                                    glyphPath.AddString("T"
                                        , Font.FontFamily
                                        , (int)Font.Style
                                        , Font.SizeInPoints
                                        , iconRec
                                        , centerformat);
                                    Brush textBrush;
                                    if (Selected)
                                    {
                                        textBrush = new SolidBrush(mTextSelected);
                                    }
                                    else
                                    {
                                        textBrush = new SolidBrush(mTextDeSelected);
                                    }

                                    foreach (RectangleF rect in indicator)
                                    {
                                        graphic.FillEllipse(textBrush, rect);
                                    }
                                    graphic.FillPath(textBrush, glyphPath);
                                    textBrush.Dispose();
                                }
                            }// end if (TextEdited)

                            using (GraphicsPath textPath = new GraphicsPath())
                            {
                                RectangleF textArea = path.GetBounds();
                                // The text box is the body bounds with textShift removed from both
                                // sides, so centred text stays centred, and 5 more pixels removed
                                // each side. With the 266-wide body and textShift 20 that leaves
                                // 216 pixels starting at x=25; without the indicator it is 256
                                // starting at x=5.
                                Rectangle textRec = new Rectangle((int)textArea.X + textShift, (int)textArea.Y, (int)textArea.Width - 2 * textShift, (int)textArea.Height);
                                textRec.Inflate(-5, 0);

                                StringFormat format = new StringFormat();
                                format.LineAlignment = StringAlignment.Center;
                                format.Alignment = TextAlignment;

                                textPath.AddString(Text
                                    , Font.FontFamily
                                    , (int)Font.Style
                                    , Font.SizeInPoints
                                    , textRec
                                    , format);

                                using (Brush textBrush = new SolidBrush((Selected) ? mTextSelected : mTextDeSelected))
                                {
                                    graphic.FillPath(textBrush, textPath);
                                    if (ShowErrorIcon)
                                    {
                                        Bitmap errorIcon = Properties.Resources.warning;
                                        Size errorIconSize;
                                        // The icon size depends on the whole control height, not
                                        // the body height: above 45 it is 24x24, otherwise 16x16.
                                        if (Height > 45)
                                        {
                                            errorIconSize = new Size(24, 24);
                                        }
                                        else
                                        {
                                            errorIconSize = new Size(16, 16);
                                        }
                                        // This centres the icon vertically in the body, and the
                                        // same offset is added to x, so the gap to the left edge
                                        // equals the gap to the top. For a 41-high body with a 24
                                        // icon: (41-24)/2 = 8, giving an icon at (8,8).
                                        int yOffset = ((a.Height - errorIconSize.Height) / 2) + a.Y;

                                        graphic.DrawImage(errorIcon, new Rectangle(a.X + yOffset, a.Y + yOffset, errorIconSize.Width, errorIconSize.Height));
                                    }
                                }
                            } // end of using (GraphicsPath textPath = new GraphicsPath())
                        } // end of using (GraphicsPath shadowPath = GetPath(b, 20))
                    } // end of using (Pen pen=new Pen(endColor, 1.0f))
                } // end of using (LinearGradientBrush brush)
            } // using (GraphicsPath path=GetPath(a, 20))
        } // end of DrawButton

        /// <summary>
        /// Selected colours are used only in Color mode. Outline mode always fills with the
        /// deselected pair. This method also clears the whole surface before any drawing.
        /// </summary>
        private void GetColors(Graphics g, out Color startColor, out Color endColor, out Color shadowColor, bool transparent)
        {
            Color tempStartColor, tempEndColor;
            if (Selected && mViewSelection == SelectMode.Color)
            {
                tempStartColor = StartColorSelected;
                tempEndColor = EndColorSelected;
            }
            else
            {
                tempStartColor = StartColorDeselected;
                tempEndColor = EndColorDeselected;
            }

            // Transparent output is cleared to fully transparent and drawn at half alpha so it can
            // be laid over other content; the opaque path clears with BackColor.
            if (transparent)
            {
                g.Clear(Color.Transparent);
                startColor = Color.FromArgb(128, tempStartColor);
                endColor = Color.FromArgb(128, tempEndColor);
                shadowColor = Color.FromArgb(128, Color.Black);
            }
            else
            {
                g.Clear(BackColor);
                startColor = tempStartColor;
                endColor = tempEndColor;
                shadowColor = Color.Black;
            }
        }

        /// <summary>
        /// Each arc is drawn in an r-by-r square, so the corner radius is r/2. Starting at the
        /// top-left (180°) the corners go clockwise; AddArc joins consecutive arcs with straight
        /// edges and CloseFigure adds the left edge. For 266x41 with r=20 the arc squares sit at x
        /// 0 and 246 and y 0 and 21.
        /// </summary>
        private static GraphicsPath GetPath(Rectangle rc, int r)
        {
            int x = rc.X;
            int y = rc.Y;
            int w = rc.Width;
            int h = rc.Height;
            GraphicsPath path = new GraphicsPath();
            path.AddArc(x, y, r, r, 180, 90);
            path.AddArc(x + w - r, y, r, r, 270, 90);
            path.AddArc(x + w - r, y + h - r, r, r, 0, 90);
            path.AddArc(x, y + h - r, r, r, 90, 90);
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// The height is split into 2*dots-1 equal slots, with dots on the even slots and gaps on
        /// the odd ones; every square dot shares rc.X as its left edge.
        /// </summary>
        private static RectangleF[] GetDottedLine(Rectangle rc, int dots)
        {
            RectangleF[] rcs = new RectangleF[dots];
            float d = rc.Height / ((dots * 2.0f) - 1.0f);
            float y = rc.Y;
            for (int i = 0; i < dots; i++)
            {
                rcs[i] = new RectangleF(rc.X, y, d, d);
                y += 2 * d;
            }
            return rcs;
        }

        private static Color LightLight(Color baseColor)
        {
            return Light(baseColor, 1.0f);
        }

        /// <summary>
        /// ToKnownColor matches only a colour created as the known Control colour, not a different
        /// colour with the same ARGB. That case returns a straight channel blend from ControlLight
        /// to ControlLightLight by the given fraction. Any other colour keeps its hue and
        /// saturation and raises its HSL lightness by half the fraction, capped at 1.
        /// </summary>
        private static Color Light(Color baseColor, float percOfLightLight)
        {
            float h, s, b;
            if (baseColor.ToKnownColor() == KnownColor.Control)
            {
                if (percOfLightLight <= 0)
                {
                    return SystemColors.ControlLight;
                }
                else if (percOfLightLight >= 1.0)
                {
                    return SystemColors.ControlLightLight;
                }
                Color a = SystemColors.ControlLight;
                Color b1 = SystemColors.ControlLightLight;
                int deltaR = b1.R - a.R;
                int deltaG = b1.G - a.G;
                int deltaB = b1.B - a.B;
                return Color.FromArgb(a.R + (int)(deltaR * percOfLightLight), a.G + (int)(deltaG * percOfLightLight), a.B + (int)(deltaB * percOfLightLight));
            }
            else
            {
                h = baseColor.GetHue();
                s = baseColor.GetSaturation();
                b = baseColor.GetBrightness();
                // With the 1.0 used by LightLight, lightness grows by half: 0.5 becomes 0.75, and
                // 0.8 would become 1.2, which is capped at 1.0 (white).
                b = b + (b * percOfLightLight * 0.5f);
                if (b > 1.0f)
                {
                    b = 1.0f;
                }
                return FromHSB(h, s, b);
            }
        }
        
        /// <summary>
        /// Converts HSL (hue in degrees, saturation and lightness from 0 to 1) to an opaque colour;
        /// the input colour's alpha is not carried over. Example: the default selected end colour
        /// (0,153,255) has hue 204, saturation 1 and lightness 0.5; lightened to 0.75 it becomes
        /// (127,204,255).
        /// </summary>
        private static Color FromHSB(float hue, float saturation, float brightness)
        {
            float r = 0, g = 0, b = 0;
            if (brightness != 0)
            {
                // chromatic case - calculate RGB values
                if (saturation == 0)
                {
                    // Gray scale
                    r = g = b = brightness;
                }
                else
                {
                    // Determine hue sector
                    float temp1;
                    // temp1 is the top of the channel range and temp2 the bottom. For lightness
                    // 0.75 and saturation 1: temp1 = 0.75+1-0.75 = 1.0 and temp2 = 1.5-1.0 = 0.5.
                    if (brightness <= 0.5)
                    {
                        temp1 = brightness * (1.0f + saturation);
                    }
                    else
                    {
                        temp1 = brightness + saturation - (brightness * saturation);
                    }
                    float temp2 = 2 * brightness - temp1;
                    // Each channel samples the hue at an offset of 120 degrees. Values that go
                    // outside 0 to 360 are wrapped into that range before lookup.
                    float tempr = hue + 120f;
                    if (tempr >= 360f)
                    {
                        tempr -= 360f;
                    }
                    float tempg = hue;
                    float tempb = hue - 120f;
                    if (tempb < 0)
                    {
                        tempb += 360f;
                    }

                    // Every channel starts at the bottom value: it rises across the first 60
                    // degrees, holds the top value up to 180, falls back down by 240, and stays at
                    // the bottom from 240 on. For hue 204: red samples 324 and stays 0.5, green
                    // samples 204 and falls to 0.8, blue samples 84 and holds 1.0.
                    r = g = b = temp2;
                    if (tempr < 60)
                    {
                        r += (temp1 - temp2) * tempr / 60;
                    }
                    else if (tempr < 180)
                    {
                        r = temp1;
                    }
                    else if (tempr < 240)
                    {
                        r += (temp1 - temp2) * (240 - tempr) / 60;
                    }

                    if (tempg < 60)
                    {
                        g += (temp1 - temp2) * tempg / 60;
                    }
                    else if (tempg < 180)
                    {
                        g = temp1;
                    }
                    else if (tempg < 240)
                    {
                        g = temp2 + (temp1 - temp2) * (240 - tempg) / 60;
                    }

                    if (tempb < 60)
                    {
                        b += (temp1 - temp2) * tempb / 60;
                    }
                    else if (tempb < 180)
                    {
                        b = temp1;
                    }
                    else if (tempb < 240)
                    {
                        b += (temp1 - temp2) * (240 - tempb) / 60;
                    }
                }
            }
            // Channels are scaled to 0–255 and truncated, so 0.5 gives 127.
            return Color.FromArgb((int)(0xFF * r), (int)(0xFF * g), (int)(0xFF * b));
        }

        #endregion

	}
}
