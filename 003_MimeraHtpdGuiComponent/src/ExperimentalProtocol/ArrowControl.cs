/*
 * Paints a filled, downward-pointing triangle that spans the whole control in its ForeColor, as a
 * connector between steps.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Component.ExperimentalProtocol
{
    /// <summary>
    /// A small arrow pointing down, painted in ForeColor, that links two steps.
    /// </summary>
    public class ArrowControl : Control
    {
        public ArrowControl()
        {
            // All painting happens in OnPaint into a back buffer. ResizeRedraw repaints the whole
            // triangle on every size change, so the triangle always stretches to the current
            // bounds.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);
            TabStop = false;
        }

        protected override Size DefaultSize
        {
            get { return new Size(10, 10); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (Brush brush = new SolidBrush(ForeColor))
            {
                // The points are the two top corners and the bottom middle; at the default 10 by
                // 10 they are (0,0), (10,0) and (5,10).
                e.Graphics.FillPolygon(brush, new[] { new Point(0, 0), new Point(Width, 0), new Point(Width / 2, Height) });
            }
            base.OnPaint(e);
        }
    }
}
