/*
 * Runs a modal dialog that edits X- and Y-axis plot options with two stacked option controls above
 * an OK/Cancel bar. The caller must call Init with default and current values for each axis before
 * showing the form, then read the edited copies back through the two getters. Both controls raise
 * DoValidation into one shared handler, so OK stays disabled while either control reports an
 * error.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Forms
{
    public class FormXYPlotOption : Form
    {
        private IContainer components;
        private PlotOptionControl xPlotOptionControl;
        private PlotOptionControl yPlotOptionControl;
        private Panel panel1;
        private Button btnCancel;
        private Button btnOK;

        public FormXYPlotOption()
        {
        }

        /// <summary>
        /// Builds the controls here instead of in the constructor, so the form has no child
        /// controls until Init runs. The X control is switched to the X label after each control's
        /// Init.
        /// </summary>
        public void Init(PlotOptionValues xdefaultplotOptionValues, PlotOptionValues xplotOptionValues, PlotOptionValues ydefaultplotOptionValues, PlotOptionValues yplotOptionValues)
        {
            InitializeComponent();
            xPlotOptionControl.Init(xdefaultplotOptionValues, xplotOptionValues);
            xPlotOptionControl.XAxisSelected = true;
            xPlotOptionControl.DoValidation += xyPlotOptionControl_DoValidation;
            yPlotOptionControl.Init(ydefaultplotOptionValues, yplotOptionValues);
            yPlotOptionControl.XAxisSelected = false;
            yPlotOptionControl.DoValidation += xyPlotOptionControl_DoValidation;
        }

        /// <summary>
        /// Re-checks both controls on every event, so a valid edit in one axis cannot re-enable OK
        /// while the other still has an error.
        /// </summary>
        private void xyPlotOptionControl_DoValidation(object sender, EventArgs e)
        {
            if (xPlotOptionControl.HasError || yPlotOptionControl.HasError)
            {
                btnOK.Enabled = false;
                return;
            }

            btnOK.Enabled = true;
        }

        public PlotOptionValues GetXUpdatesPlotOptions()
        {
            return xPlotOptionControl.PlotOptions;
        }

        public PlotOptionValues GetYUpdatesPlotOptions()
        {
            return yPlotOptionControl.PlotOptions;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            panel1 = new Panel();
            btnCancel = new Button();
            btnOK = new Button();
            yPlotOptionControl = new PlotOptionControl();
            xPlotOptionControl = new PlotOptionControl();
            panel1.SuspendLayout();
            SuspendLayout();

            panel1.BackColor = SystemColors.ControlDark;
            panel1.Controls.Add(btnCancel);
            panel1.Controls.Add(btnOK);
            panel1.Dock = DockStyle.Bottom;
            panel1.Location = new Point(0, 353);
            panel1.Margin = new Padding(4, 5, 4, 5);
            panel1.Name = "panel1";
            panel1.Size = new Size(400, 46);
            panel1.TabIndex = 15;

            btnCancel.BackColor = SystemColors.ButtonFace;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(200, 6);
            btnCancel.Margin = new Padding(4, 5, 4, 5);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(112, 35);
            btnCancel.TabIndex = 8;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;

            btnOK.BackColor = SystemColors.ButtonFace;
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(79, 6);
            btnOK.Margin = new Padding(4, 5, 4, 5);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(112, 35);
            btnOK.TabIndex = 7;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;

            yPlotOptionControl.HideStepControls = true;
            yPlotOptionControl.Location = new Point(11, 176);
            yPlotOptionControl.Margin = new Padding(6, 8, 6, 8);
            yPlotOptionControl.Name = "yPlotOptionControl";
            yPlotOptionControl.PlotOptions = null;
            yPlotOptionControl.Size = new Size(377, 160);
            yPlotOptionControl.TabIndex = 1;
            yPlotOptionControl.XAxisSelected = false;

            xPlotOptionControl.HideStepControls = true;
            xPlotOptionControl.Location = new Point(11, 10);
            xPlotOptionControl.Margin = new Padding(6, 8, 6, 8);
            xPlotOptionControl.Name = "xPlotOptionControl";
            xPlotOptionControl.PlotOptions = null;
            xPlotOptionControl.Size = new Size(377, 160);
            xPlotOptionControl.TabIndex = 0;
            xPlotOptionControl.XAxisSelected = false;

            AutoScaleDimensions = new SizeF(9F, 20F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(400, 399);
            Controls.Add(panel1);
            Controls.Add(yPlotOptionControl);
            Controls.Add(xPlotOptionControl);
            Margin = new Padding(4, 5, 4, 5);
            Name = "FormXYPlotOption";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Plot Options";
            panel1.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
