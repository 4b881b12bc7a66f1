using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Mimera.Htpd.Gui.Component
{
    /// <summary>
    /// A Dubble buffered panel with support fir a higlighter that indicate the seleced control.
    /// </summary>
    public class DoubleBufferedFlowPanel : FlowLayoutPanel
    {
        /// <summary>
        /// Null means no highlight is painted.
        /// </summary>
        private Control selectedControl;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DoubleBufferedFlowPanel()
        {
            this.DoubleBuffered = true;
            // Painting everything in WM_PAINT through a back buffer stops the flicker while
            // scrolling.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            this.AutoScroll = true;
        }

        /// <summary>
        /// The Control that is current seleted.
        /// </summary>
        public Control SelectedControl
        {
            get
            {
                return this.selectedControl;
            }
        }

        /// <summary>
        /// Set and draw the highlighter of the given control.
        /// </summary>
        /// <param name="ctrl">The control to draw the highlighter for.</param>
        public void DrawHighlighter(Control ctrl)
        {
            this.selectedControl = ctrl;
            // Refresh repaints at once, so the highlight moves straight away. Passing null clears
            // it.
            this.Refresh();
        }

        /// <summary>
        /// OnPaint fro the highlighter.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (selectedControl == null) return;
            Graphics gr = e.Graphics;
            gr.SmoothingMode = SmoothingMode.AntiAlias;

            // The highlight extends 5 pixels beyond the control on the left, top and bottom, and
            // reaches the panel's right edge.
            int x = selectedControl.Location.X - 5;
            int y = selectedControl.Location.Y - 5;
            int width = this.Width - x;
            int height = selectedControl.Height + 10;
            int diameter = 20;

            //create the path
            GraphicsPath fillPath = new GraphicsPath();
            fillPath.AddArc(x, y, diameter, diameter, 180, 90);
            // The right-hand corners begin at the panel's right edge. They fall outside the client
            // area, so the fill runs flush to the edge.
            fillPath.AddArc(x + width, y, diameter, diameter, 270, 90);
            fillPath.AddArc(x + width, y + height - diameter, diameter, diameter, 0, 90);
            fillPath.AddArc(x, y + height - diameter, diameter, diameter, 90, 90);
            fillPath.CloseFigure();

            GraphicsPath drawPath = new GraphicsPath();
            // The outline runs down the right border to the highlight, around its rounded left
            // side, then down to the bottom. The highlight therefore looks like a tab joined to
            // the border.
            drawPath.AddLine(this.Width - 1, 0, this.Width - 1, y);
            drawPath.AddArc(x, y, diameter, diameter, 270, -90);
            drawPath.AddArc(x, y + height - diameter, diameter, diameter, 180, -90);
            drawPath.AddLine(this.Width - 1, y + height, this.Width - 1, this.Height);

            gr.FillPath(SystemBrushes.Control, fillPath);
            gr.DrawPath(SystemPens.ControlDark, drawPath);
        }
    }
}
