using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Globalization;

namespace Mimera.Htpd.Gui.Component
{
    /// <summary>
    /// Legend for surface plot, which handles setting up the color map and can draw a color bar with labels.
    /// Do not reuse this control. Create a new control for each surface plot instead.
    /// </summary>
    public class SurfacePlotLegendControl : Control
    {
        #region Class public member declarations
        /// <summary>
        /// Border types that can be drawn around the entire legend bar.
        /// </summary>
        public enum BorderType
        {
            /// <summary>
            /// Draw no border around the bar.
            /// </summary>
            None = 0,
            /// <summary>
            /// Draw a 1 pixels wide black line around the entire bar.
            /// </summary>
            Line
        };
        #endregion

        #region Class private member declarations
        /// <summary>
        /// Helper container class for legend printing.
        /// </summary>
        private class LabelItem
        {
            /// <summary>
            /// Positions are computed once in UpdateVisibleItems and reused on every paint.
            /// </summary>
            public readonly Color BulletColor;
            public Point BulletPos;
            public readonly string Label;
            public Point LabelPos;
            public LabelItem(Color bulletColor, Point bulletPos, string label, Point labelPos)
            {
                this.BulletColor = bulletColor;
                this.BulletPos = bulletPos;
                this.Label = label;
                this.LabelPos = labelPos;
            }
        }
        private double[] contourZLevels;
        private Color[] colorMap;
        private LabelItem[] visibleItems;
        private BorderType borderType;
        /// <summary>
        /// Sizes are in pixels. bulletSpacing is the vertical gap between legend lines.
        /// </summary>
        private const int bulletWidth = 20;
        private const int bulletHeight = 13;
        private const int bulletSpacing = 5;
        #endregion

        #region Constructor and public member definitions
        /// <summary>
        /// Initialises a new instance of the <see cref="SurfacePlotLegendControl"/>  control.
        /// </summary>
        public SurfacePlotLegendControl()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            // Two default levels give a valid color map and labels before SetupContourLevels is
            // called.
            this.contourZLevels = new double[] { 0, 1 };
            this.CreateColorMap();
            this.UpdateVisibleItems();
        }

        /// <summary>
        /// Returns the log values matching the original colorbar.
        /// </summary>
        public double[] ContourZLevels
        {
            get
            {
                return this.contourZLevels;
            }
        }

        /// <summary>
        /// Returns the current colormap.
        /// </summary>
        public Color[] ColorMap
        {
            get
            {
                return this.colorMap;
            }
        }

        /// <summary>
        /// Returns or Sets the current borderstyle. This is not equivalent with the borderstyle property in
        /// contructor ControlStyles.
        /// </summary>
        public BorderType Border
        {
            get
            {
                return this.borderType;
            }
            set
            {
                this.borderType = value;
                //Make sure we repaint (if not in constructor).
                this.Invalidate();
            }
        }

        /// <summary>
        /// Sets up evenly spaced contour levels and rebuilds the color map and labels.
        /// </summary>
        /// <param name="minZ">The lowest contour level.</param>
        /// <param name="maxZ">The highest contour level.</param>
        /// <param name="count">The number of contour levels.</param>
        public void SetupContourLevels(double minZ, double maxZ, int count)
        {
            //Ensure...
            if ((minZ > maxZ) || (count < 1) || (Double.IsNaN(minZ)) || (Double.IsNaN(maxZ)))
            {
                // NaN bounds are rejected together with reversed bounds and a count below 1.
                throw new ArgumentException("Requires minZ <= maxZ, count >= 1.");
            }
            //If diffrence is too small, assume min==max else we get count copies of minZ and
            //i might get division by zero.
            if ((maxZ - minZ) < count * 1e-13)
            {
                // A near-zero span is widened to 1 so the levels differ. For example, min = max =
                // 5 with count 3 gives 5, 5.5 and 6.
                maxZ = minZ + 1;
            }
            if (count > 1)
            {
                this.contourZLevels = new double[count];
                for (int i = 0; i < count; i++)
                {
                    // The levels are evenly spaced and include both ends. Min 0, max 10 and count
                    // 5 give 0, 2.5, 5, 7.5 and 10.
                    this.contourZLevels[i] = minZ + i * (maxZ - minZ) / (count - 1);
                }
            }
            else
            {
                // A single level holds just minZ. Its color is then DarkBlue.
                this.contourZLevels = new double[] { minZ };
            }
            // The color map must be built before the items, since each item takes its color from
            // colorMap by level index.
            this.CreateColorMap();
            this.UpdateVisibleItems();
            this.Invalidate();
        }

        /// <summary>
        /// Draw the current legend configuration.
        /// </summary>
        /// <param name="graphics">Graphics object to draw on.</param>
        /// <param name="bounds">Draw the legend in this box on the graphic object.</param>
        public void Draw(Graphics graphics, Rectangle bounds)
        {
            if ((bounds.Left > 0) || (bounds.Top > 0))
            {
                graphics.TranslateTransform(bounds.Left, bounds.Top);
            }
            // The background here is white, while on-screen painting uses ControlLightLight.
            graphics.FillRectangle(Brushes.White, 0, 0, bounds.Width, bounds.Height);

            if (this.borderType == BorderType.Line)
            {
                graphics.DrawRectangle(new Pen(Color.Black, 1), 0, 0, bounds.Width - 1, bounds.Height - 1);
            }
            foreach (LabelItem labelItem in this.visibleItems)
            {
                using (Brush brush = new SolidBrush(labelItem.BulletColor))
                {
                    graphics.FillRectangle(brush, labelItem.BulletPos.X, labelItem.BulletPos.Y, bulletWidth, bulletHeight);
                    using (Pen pen = new Pen(Color.Black, 1))
                    {
                        graphics.DrawRectangle(pen, labelItem.BulletPos.X, labelItem.BulletPos.Y, bulletWidth, bulletHeight);
                    }
                }
                graphics.DrawString(labelItem.Label, this.Font, Brushes.Black, labelItem.LabelPos);
            }
        }
        #endregion

        #region Class private member definitions
        private void CreateColorMap()
        {
            //First create all the contour level colors.
            Color[] controlPointCols = new Color[] { Color.DarkBlue, Color.LightSeaGreen, Color.Yellow, Color.Red };
            int numCpts = this.contourZLevels.Length;
            this.colorMap = new Color[numCpts];

            for (int i = 0; i < numCpts; i++)
            {
                if (i == 0)
                {
                    // The first and last levels are pinned to the outer control colors.
                    this.colorMap[i] = controlPointCols[0];
                }
                else if (i == numCpts - 1)
                {
                    this.colorMap[i] = controlPointCols[controlPointCols.Length - 1];
                }
                else
                {
                    //Find first control color.
                    double v = (double)i / (numCpts - 1) * (controlPointCols.Length - 1);
                    // v places level i among the four control colors, ranging 0..3. With 5 levels,
                    // i = 1 gives v = 0.75 and c1 = 0, so the color is 25% DarkBlue and 75%
                    // LightSeaGreen.
                    int c1 = (int)Math.Floor(v); // 0...Length - 2
                    this.colorMap[i] = Interpolate(controlPointCols[c1], controlPointCols[c1 + 1], 1 - (v - c1));
                }
            }
        }

        private static Color Interpolate(Color a, Color b, double fa)
        {
            // fa is the weight of a: 1 returns a and 0 returns b. Channels are truncated, and
            // alpha is always opaque.
            return Color.FromArgb((int)(fa * a.R + (1 - fa) * b.R), (int)(fa * a.G + (1 - fa) * b.G), (int)(fa * a.B + (1 - fa) * b.B));
        }

        private void UpdateVisibleItems()
        {
            List<LabelItem> labelItems = new List<LabelItem>();
            int count = this.contourZLevels.Length;
            if (count > 0)
            {
                // The graphics are only needed to measure the label text in the control's font.
                using (Graphics graphics = this.CreateGraphics())
                {
                    string[] labels = new string[count];
                    SizeF[] sizes = new SizeF[count];
                    int maxHeight = 0, maxWidth = 0;
                    for (int i = 0; i < count; i++)
                    {
                        // Labels have two decimals and an invariant format: 2.5 becomes "2.50".
                        labels[i] = this.contourZLevels[i].ToString("f2", CultureInfo.InvariantCulture);
                        sizes[i] = graphics.MeasureString(labels[i], this.Font);
                        if (Math.Ceiling(sizes[i].Width) > maxWidth)
                        {
                            maxWidth = (int)Math.Ceiling(sizes[i].Width);
                        }
                        if (Math.Ceiling(sizes[i].Height) > maxHeight)
                        {
                            maxHeight = (int)Math.Ceiling(sizes[i].Height);
                        }
                    }
                    // A line is as tall as the larger of the text and the bullet, plus the
                    // spacing.
                    int lineHeight = Math.Max(maxHeight, bulletHeight) + bulletSpacing;
                    // At least one line is shown, even when the control is shorter than a single
                    // line.
                    int numVisible = Math.Max(1, this.Height / lineHeight);
                    int[] visibleIndices = new int[Math.Min(count, numVisible)];
                    for (int i = 0; i < visibleIndices.Length; i++)
                    {
                        // The shown levels are spread evenly. With 10 levels and 4 lines this
                        // gives 0, 2, 5 and 7.
                        visibleIndices[i] = i * count / visibleIndices.Length;
                    }
                    if (visibleIndices.Length > 1)
                    {
                        // The top level is always shown, so the example above becomes 0, 2, 5 and
                        // 9.
                        visibleIndices[visibleIndices.Length - 1] = count - 1;
                    }
                    // The order is reversed so the highest level is drawn at the top.
                    Array.Reverse(visibleIndices);
                    int xBullet = 10;
                    for (int i = 0; i < visibleIndices.Length; i++)
                    {
                        int ii = visibleIndices[i];
                        // Labels are right-aligned. A narrower label moves right by its width
                        // difference, and no label starts before x = 35, past the bullet's right
                        // edge at 30.
                        int xLabel = 10 + 15 + Math.Max(0, maxWidth - (int)Math.Ceiling(sizes[ii].Width));
                        // When the bullet is taller than the text, the text is centred on it. The
                        // -1 and +7 offsets line it up with the bullet at +6.
                        int yLabel = i * lineHeight + Math.Max(0, (bulletHeight - maxHeight) / 2) - 1;
                        labelItems.Add(new LabelItem(this.colorMap[ii], new Point(xBullet, i * lineHeight + 6), labels[ii], new Point(xLabel + xBullet, yLabel + 7)));
                    }
                }
            }
            this.visibleItems = labelItems.ToArray();
        }

        /// <summary>
        /// Override this function to redraw the entire control.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // The number of labels that fit changes with the height, so the items are rebuilt.
            // ResizeRedraw then repaints.
            this.UpdateVisibleItems();
        }

        /// <summary>
        /// Always double buffer all graphics.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            using (Brush brush = new SolidBrush(SystemColors.ControlLightLight))
            {
                // The whole client area is filled because AllPaintingInWmPaint skips the separate
                // background erase.
                e.Graphics.FillRectangle(brush, this.ClientRectangle);
            }
            if (this.borderType == BorderType.Line)
            {
                e.Graphics.DrawRectangle(new Pen(Color.Black, 1), e.ClipRectangle.X, e.ClipRectangle.Y, e.ClipRectangle.Width - 1, e.ClipRectangle.Height - 1);
            }
            foreach (LabelItem labelItem in this.visibleItems)
            {
                using (Brush brush = new SolidBrush(labelItem.BulletColor))
                {
                    e.Graphics.FillRectangle(brush, labelItem.BulletPos.X, labelItem.BulletPos.Y, bulletWidth, bulletHeight);
                    using (Pen pen = new Pen(Color.Black, 1))
                    {
                        e.Graphics.DrawRectangle(pen, labelItem.BulletPos.X, labelItem.BulletPos.Y, bulletWidth, bulletHeight);
                    }
                }
                e.Graphics.DrawString(labelItem.Label, this.Font, Brushes.Black, labelItem.LabelPos.X, labelItem.LabelPos.Y);
            }
        }
        #endregion
    }
}
