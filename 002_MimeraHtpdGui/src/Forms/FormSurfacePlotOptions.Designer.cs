namespace Mimera.Htpd.Gui.Forms
    {
    partial class FormSurfacePlotOptions
        {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox cbxMinimum;
        private System.Windows.Forms.CheckBox cbxMaximum;
        private System.Windows.Forms.CheckBox cbxSteps;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.TextBox tbxMinimum;
        private System.Windows.Forms.TextBox tbxMaximum;
        private System.Windows.Forms.TextBox tbxSteps;
        private System.Windows.Forms.Label label3;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cbxMinimum = new System.Windows.Forms.CheckBox();
            this.cbxMaximum = new System.Windows.Forms.CheckBox();
            this.cbxSteps = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.tbxMinimum = new System.Windows.Forms.TextBox();
            this.tbxMaximum = new System.Windows.Forms.TextBox();
            this.tbxSteps = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(102, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Value (Z) axis scale:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 34);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(29, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Auto";
            // 
            // cbxMinimum
            // 
            this.cbxMinimum.AutoSize = true;
            this.cbxMinimum.Location = new System.Drawing.Point(18, 50);
            this.cbxMinimum.Name = "cbxMinimum";
            this.cbxMinimum.Size = new System.Drawing.Size(70, 17);
            this.cbxMinimum.TabIndex = 1;
            this.cbxMinimum.Text = "Minimum:";
            this.cbxMinimum.UseVisualStyleBackColor = true;
            this.cbxMinimum.CheckedChanged += new System.EventHandler(this.OnMinimumChanged);
            // 
            // cbxMaximum
            // 
            this.cbxMaximum.AutoSize = true;
            this.cbxMaximum.Location = new System.Drawing.Point(18, 73);
            this.cbxMaximum.Name = "cbxMaximum";
            this.cbxMaximum.Size = new System.Drawing.Size(73, 17);
            this.cbxMaximum.TabIndex = 3;
            this.cbxMaximum.Text = "Maximum:";
            this.cbxMaximum.UseVisualStyleBackColor = true;
            this.cbxMaximum.CheckedChanged += new System.EventHandler(this.OnMaximumChanged);
            // 
            // cbxSteps
            // 
            this.cbxSteps.AutoSize = true;
            this.cbxSteps.Location = new System.Drawing.Point(18, 96);
            this.cbxSteps.Name = "cbxSteps";
            this.cbxSteps.Size = new System.Drawing.Size(106, 17);
            this.cbxSteps.TabIndex = 5;
            this.cbxSteps.Text = "Number of steps:";
            this.cbxSteps.UseVisualStyleBackColor = true;
            this.cbxSteps.CheckedChanged += new System.EventHandler(this.OnStepsChanged);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Controls.Add(this.btnOK);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 192);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(225, 30);
            this.panel1.TabIndex = 5;
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(117, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(36, 3);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 7;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // tbxMinimum
            // 
            this.tbxMinimum.Location = new System.Drawing.Point(153, 47);
            this.tbxMinimum.Name = "tbxMinimum";
            this.tbxMinimum.Size = new System.Drawing.Size(58, 20);
            this.tbxMinimum.TabIndex = 2;
            this.tbxMinimum.TextChanged += new System.EventHandler(this.OnMinimumTextChanged);
            // 
            // tbxMaximum
            // 
            this.tbxMaximum.Location = new System.Drawing.Point(153, 70);
            this.tbxMaximum.Name = "tbxMaximum";
            this.tbxMaximum.Size = new System.Drawing.Size(58, 20);
            this.tbxMaximum.TabIndex = 4;
            this.tbxMaximum.TextChanged += new System.EventHandler(this.OnMaximumTextChanged);
            // 
            // tbxSteps
            // 
            this.tbxSteps.Location = new System.Drawing.Point(153, 93);
            this.tbxSteps.Name = "tbxSteps";
            this.tbxSteps.Size = new System.Drawing.Size(58, 20);
            this.tbxSteps.TabIndex = 6;
            this.tbxSteps.TextChanged += new System.EventHandler(this.OnStepsTextChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(15, 129);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(196, 43);
            this.label3.TabIndex = 7;
            this.label3.Text = "Increasing the number of steps will result in increased time to update the plot.";
            // 
            // FormSurfacePlotOptions
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(225, 222);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.tbxSteps);
            this.Controls.Add(this.tbxMaximum);
            this.Controls.Add(this.tbxMinimum);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.cbxSteps);
            this.Controls.Add(this.cbxMaximum);
            this.Controls.Add(this.cbxMinimum);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSurfacePlotOptions";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Plot Options";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        }
    }
