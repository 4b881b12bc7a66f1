/*
 * Draws a small plate icon as 8 by 12 dots whose color shows whether data is loaded or missing, or
 * whether the control is disabled, and reports clicks together with a data-type string set by the
 * caller. Setting PlateGridDrawMode or changing Enabled invalidates the control so that OnPaint
 * picks up the new color. PlateGridClickEventArgs carries that string to Click subscribers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Component.LoadData
{
    public class PlateGridControl : Control
    {
        #region GraphicsVariable
        /// <summary>
        /// Full mode paints the loaded color and Empty paints the missing color; when Enabled is
        /// false the disabled color is used whatever the mode.
        /// </summary>
        private readonly Color loadedColor = Color.Chartreuse;
        private readonly Color missingColor = Color.Gainsboro;
        private readonly Color disabledColor = Color.WhiteSmoke;
        #endregion GraphicsVariables

        private PlateGridMode drawMode = PlateGridMode.Empty;
        private string dataType;

        public PlateGridControl()
        {
            InitializeComponent();

            //All painting is done in the OnPaint event, therefore the control styles needs to be set accordingly
            this.SetStyle(ControlStyles.UserPaint
                | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.DoubleBuffer, true);
        }

        /// <summary>
        /// Defines if the surface of the plate is should be drawn to indicate loaded data or not
        /// </summary>
        [Category("Appearance"),
        Description("How the surface of the plate is drawn."),
        DefaultValue(PlateGridMode.Empty)]
        public PlateGridMode PlateGridDrawMode
        {
            get { return this.drawMode; }
            // Invalidating on set makes the new dot color appear at once.
            set
            {
                drawMode = value;
                Invalidate();
            }
        }

        [Category("Data"),
        Description("Data type for the current control")]
        public string DataType
        {
            get { return dataType; }
            // Not used for painting; it is only copied into the click arguments.
            set { dataType = value; }
        }

        /// <summary>
        /// This event hides Control.Click, and OnClick does not call the base method, so handlers
        /// attached through the base Control.Click are not raised.
        /// </summary>
        public event EventHandler<PlateGridClickEventArgs> Click;

        /// <summary>
        /// Raises the Click event
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            PlateGridClickEventArgs args = new PlateGridClickEventArgs(dataType);

            Click?.Invoke(this, args);
        }

        /// <summary>
        /// Painting depends on Enabled, so a change of state has to trigger a repaint.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            Invalidate();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            // The hand cursor marks the control as clickable; leaving the control restores the
            // default cursor.
            Cursor = Cursors.Hand;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            Cursor = Cursors.Default;
        }

        #region Paint routines

        /// <summary>
        /// Defines the default size of the control
        /// </summary>
        protected override Size DefaultSize
        {
            get
            {
                // Fits the dot grid: the last dot starts at 3 + 11*4 = 47 across and 3 + 7*4 = 31
                // down and is 3 pixels wide, which leaves a 3-pixel margin at the right and bottom
                // of 53 by 37.
                return new Size(53, 37);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The surface of the plate should be drawn to indicate if data has been loaded or not
            Color color = SystemColors.ControlLightLight;

            // Any draw mode other than Full or Empty keeps the ControlLightLight default, the same
            // color as the background set in InitializeComponent.
            if (!Enabled)
            {
                color = this.disabledColor;
            }
            else
            {
                switch (drawMode)
                {
                    case PlateGridMode.Full:
                        color = this.loadedColor;
                        break;
                    case PlateGridMode.Empty:
                        color = this.missingColor;
                        break;
                }
            }

            // Each 3 by 3 dot sits on a 4-pixel pitch from a 3-pixel origin, which leaves a
            // 1-pixel gap between dots.
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 12; j++)
                {
                    using (Brush brush = new SolidBrush(color))
                    {
                        e.Graphics.FillRectangle(brush, 3 + (j * 4), 3 + (i * 4), 3, 3);
                    }
                }
            }
        }
        #endregion Paint routines

        #region Generated code

#pragma warning disable 1591
        private IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PlateGridControl
            // 
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ResumeLayout(false);
        }

#pragma warning restore 1591

        #endregion Generated code
    }

    /// <summary>
    /// Carries the DataType string of the clicked control; it is set once in the constructor and is
    /// read-only afterwards.
    /// </summary>
    public class PlateGridClickEventArgs : EventArgs
    {
        private readonly string dataType;

        public PlateGridClickEventArgs(string dataType)
        {
            this.dataType = dataType;
        }

        public string DataType
        {
            get { return this.dataType; }
        }
    }
}
