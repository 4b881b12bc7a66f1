/*
 * Draws a panel as a rounded rectangle. OnPaint first fills the whole control with the parent's
 * back color, then fills a path of four corner arcs with the control's own BackColor. Both
 * appearance properties repaint at once when set.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.ComponentModel;

namespace Mimera.Htpd.Gui.Component.ExperimentalDesignSetup
{
    public class BlueBoxControl : Panel
    {
        private IContainer components;

        // Default value.
        private int arcValue = 80;

        //call before everything else
        public BlueBoxControl()
        {
            // With UserPaint and AllPaintingInWmPaint, all drawing happens in OnPaint, and double
            // buffering keeps repaints from flickering.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            InitializeComponent();
            Size = new Size(250, 250);
            // Writing to base skips the overridden setter, so no Refresh runs while the control is
            // still being built.
            base.BackColor = Color.CornflowerBlue;
        }

        [Category("Appearance")]
        [Description("The back color of the box")]
        [DefaultValue(typeof(Color), "CornflowerBlue")]
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
                Refresh();
            }
        }

        [Category("Appearance")]
        [Description("Value used for rounding the corner arc. The higher value, the more it bends.")]
        [DefaultValue(80)]
        public int CornerArcValue
        {
            get
            {
                return arcValue;
            }
            set
            {
                arcValue = value;
                Refresh();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            int width = Width;
            int height = Height;
            // The arc value is the width and height of each corner's bounding square, so the
            // corner radius is half of it: 80 on a 250 by 250 box gives 40 pixel corners.
            int arc = CornerArcValue;
            var gp = new GraphicsPath();
            // Arcs go clockwise from the top left, and the path joins each arc's end to the next
            // arc's start with a straight line, which forms the four edges.
            gp.AddArc(0, 0, arc, arc, 180, 90); // top left
            gp.AddArc(width - arc, 0, arc, arc, 270, 90); // top right
            gp.AddArc(width - arc, height - arc, arc, arc, 0, 90); // bottom right
            gp.AddArc(0, height - arc, arc, arc, 90, 90); // bottom left

            // close it
            gp.CloseFigure();

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // Painting the parent's color first makes the areas outside the rounded corners match
            // the parent, so Parent must be set whenever this paints.
            e.Graphics.FillRectangle(new SolidBrush(Parent.BackColor), new Rectangle(-1, -1, Width+1, Height+1));
            e.Graphics.FillPath(new SolidBrush(BackColor), gp);
            base.OnPaint(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
