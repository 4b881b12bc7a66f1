using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Forms
    {
    partial class FormSurfaceXYZPlotoptions
        {
        #region Variables

        private System.ComponentModel.IContainer components = null;
        private PlotOptionControl YPlotOptionControl;
        private PlotOptionControl XPlotOptionControl;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label label1;
        private PlotOptionControl ZPlotOptionControl;

        #endregion


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
            {
            if (disposing && (this.components != null))
                {
                this.components.Dispose();
                }

            base.Dispose(disposing);
            }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.XPlotOptionControl = new Mimera.Htpd.Gui.Forms.PlotOptionControl();
            this.YPlotOptionControl = new Mimera.Htpd.Gui.Forms.PlotOptionControl();
            this.ZPlotOptionControl = new Mimera.Htpd.Gui.Forms.PlotOptionControl();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Controls.Add(this.btnOK);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 608);
            this.panel1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(400, 46);
            this.panel1.TabIndex = 6;
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(205, 6);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(112, 35);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(83, 6);
            this.btnOK.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(112, 35);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(29, 352);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(155, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Value (Z) Axis Scale:";
            // 
            // XPlotOptionControl
            // 
            this.XPlotOptionControl.HideStepControls = true;
            this.XPlotOptionControl.Location = new System.Drawing.Point(15, -1);
            this.XPlotOptionControl.Margin = new System.Windows.Forms.Padding(6, 8, 6, 8);
            this.XPlotOptionControl.Name = "XPlotOptionControl";
            this.XPlotOptionControl.PlotOptions = null;
            this.XPlotOptionControl.Size = new System.Drawing.Size(377, 160);
            this.XPlotOptionControl.TabIndex = 1;
            this.XPlotOptionControl.XAxisSelected = true;
            // 
            // YPlotOptionControl
            // 
            this.YPlotOptionControl.HideStepControls = true;
            this.YPlotOptionControl.Location = new System.Drawing.Point(15, 172);
            this.YPlotOptionControl.Margin = new System.Windows.Forms.Padding(6, 8, 6, 8);
            this.YPlotOptionControl.Name = "YPlotOptionControl";
            this.YPlotOptionControl.PlotOptions = null;
            this.YPlotOptionControl.Size = new System.Drawing.Size(377, 160);
            this.YPlotOptionControl.TabIndex = 2;
            this.YPlotOptionControl.XAxisSelected = true;
            // 
            // ZPlotOptionControl
            // 
            this.ZPlotOptionControl.HideStepControls = false;
            this.ZPlotOptionControl.Location = new System.Drawing.Point(15, 343);
            this.ZPlotOptionControl.Margin = new System.Windows.Forms.Padding(6, 8, 6, 8);
            this.ZPlotOptionControl.Name = "ZPlotOptionControl";
            this.ZPlotOptionControl.PlotOptions = null;
            this.ZPlotOptionControl.Size = new System.Drawing.Size(377, 260);
            this.ZPlotOptionControl.TabIndex = 8;
            this.ZPlotOptionControl.XAxisSelected = false;
            // 
            // FormSurfaceXYZPlotoptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(400, 654);
            this.Controls.Add(this.XPlotOptionControl);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.YPlotOptionControl);
            this.Controls.Add(this.ZPlotOptionControl);
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "FormSurfaceXYZPlotoptions";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Plot Options";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
