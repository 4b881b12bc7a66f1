using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Mimera.Htpd.Gui.Component
{
    /// <summary>
    /// A simpel control to draw a line on the view.
    /// </summary>
    public class Line : Control
    {
        /// <summary>
        /// Flip also swaps the gradient colors, not just the Sunken shades.
        /// </summary>
        private LineType lineType; //differnet line types.
        private LineDirection direction; //The direction of the line. 
        private bool flip; //Flip to other side - Only for sunken!
        private LinearGradientMode gradientMode; // The direction of the gradient.
        private Color gradientTo; // The end color of the gradient.
        private Color gradientFrom; // The start color of the gradient.
        private IContainer components;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Line()
        {
            
            this.DoubleBuffered = true;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            this.lineType = LineType.Solid;
            this.direction = LineDirection.Horizontal;
            this.gradientMode = LinearGradientMode.Horizontal;
            this.gradientTo = Color.Transparent;
            this.gradientFrom = Color.Black;
            // The default is a horizontal line 100 pixels long and 1 pixel thick.
            this.Size = new Size(100, 1);
            // This creates the container that Dispose releases.
            InitializeComponent();
        }

        /// <summary>
        /// Set which line type.
        /// </summary>
        [Category("Line")]
        [Description("The direction the line will go in.")]
        [DefaultValue(typeof(LineType), "Solid")]
        public LineType LineType
        {
            get { return this.lineType; }
            set
            {
                if (this.lineType == value)
                {
                    return;
                }
                this.lineType = value;
                // Each change of type grows the control by one pixel along the line.
                if (this.direction is LineDirection.Horizontal)
                {
                    this.Width += 1;
                }
                else
                {
                    this.Height += 1;
                }
                this.Refresh();
            }
        }

        /// <summary>
        /// Direction for LinearGradientMode.
        /// </summary>
        [Category("Line")]
        [DefaultValue(typeof(LinearGradientMode), "Horizontal")]
        public LinearGradientMode GradientMode
        {
            get { return this.gradientMode; }
            set
            {
                this.gradientMode = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Start color of the gradient.
        /// </summary>
        [Category("Line")]
        [DefaultValue(typeof(Color), "Black")]
        public Color GradientColorFrom
        {
            get { return this.gradientFrom; }
            set
            {
                this.gradientFrom = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// End color of the gradient.
        /// </summary>
        [Category("Line")]
        [DefaultValue(typeof(Color), "Transparent")]
        public Color GradientColorTo
        {
            get { return this.gradientTo; }
            set
            {
                this.gradientTo = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Direction of the avaliabel space. Horizontal is default.
        /// All Line types support Horizontal and Vertical.
        /// </summary>
        [Category("Line")]
        [Description("The direction the line will go in.")]
        [DefaultValue(typeof(LineDirection), "Horizontal")]
        public LineDirection Direction
        {
            get { return this.direction; }
            set
            {
                if (this.direction == value)
                {
                    return;
                }
                this.direction = value;
                // Width and height are swapped when the direction changes, so 100x1 becomes 1x100.
                // Assigning the current direction again leaves the size as it is.
                this.Size = new Size(this.Size.Height, this.Size.Width);
                this.Refresh();
            }
        }

        /// <summary>
        /// Flip to other half - Only for LineType.Sunken.
        /// </summary>
        [Category("Line")]
        [Description("Invert the color.")]
        [DefaultValue(false)]
        public bool Flip
        {
            get { return this.flip; }
            set
            {
                this.flip = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Overridden .OnPaint event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            int x0, y0, x1, y1; //variables

            // A solid line is always black and ignores the gradient colors.
            if (this.lineType is LineType.Solid) //just a singel line.
            {
                x0 = 0; //the line start at 0,0
                y0 = 0;
                if (this.direction == LineDirection.Horizontal)
                {
                    // The end point is one past the last pixel, so the line spans the full width.
                    x1 = this.Width; //the line is which is equal to the control width.
                    y1 = 0;
                }
                else
                {
                    x1 = 0;
                    y1 = this.Height; // the hight is equal to the control height.
                }
                //the line color is black
                e.Graphics.DrawLine(new Pen(Color.Black), x0, y0, x1, y1);

            }

            else if (this.lineType is LineType.Gradient) //gradienten line.
            {
                // The gradient fills the whole control. A zero width or height makes
                // LinearGradientBrush throw.
                Rectangle rect = new Rectangle(0, 0, this.Width, this.Height); //make the a new square as the control.
                //make the linear gradient brash.
                LinearGradientBrush lgb = new LinearGradientBrush(rect, this.flip ? this.gradientTo : this.gradientFrom,
                    this.flip ? this.gradientFrom : this.gradientTo, this.gradientMode);
                e.Graphics.FillRectangle(lgb, rect);
            }
            else if (this.lineType is LineType.Sunken) //sunken line
            {
                int x1b, y1b, x2, y2;

                // Horizontal puts the light line in row 0 and the shadow in row 1, so the control
                // needs a height of at least 2. Vertical puts the shadow in column 0 and the light
                // line in column 1.
                if (this.direction == LineDirection.Horizontal)
                { //draw the unbated line.
                    x0 = 0;
                    y0 = 0; // the light line start at 0,0
                    x1 = this.Width;
                    y1 = 0; //end at the right most pixel
                    //make the shadow line.
                    x1b = 1;
                    y1b = 1; // slighty offset
                    x2 = this.Width; //end at max pixel
                    y2 = 1; // same high
                }
                else //vertical
                {
                    x0 = 1;
                    y0 = 1;
                    x1 = 1;
                    y1 = this.Height;
                    x1b = 0;
                    y1b = 0;
                    x2 = 0;
                    y2 = this.Height;
                }
                Pen lighten = new Pen(Color.White); //the light pen
                Pen darken = new Pen(Color.DarkGray); //the shadow

                //Draw the two lines
                e.Graphics.DrawLine(this.flip ? darken : lighten, x0, y0, x1, y1);
                // Flip swaps the light and dark pens.
                e.Graphics.DrawLine(this.flip ? lighten : darken, x1b, y1b, x2, y2);
            }
            // The base call runs last, so Paint event handlers draw on top of the line.
            base.OnPaint(e);
        }

        /// <summary>
        /// Standard Dispose implementation.
        /// </summary>
        /// <param name="disposing">True if disposing, false otherwise.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes the components.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
