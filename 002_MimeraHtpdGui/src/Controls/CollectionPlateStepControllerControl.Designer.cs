namespace Mimera.Htpd.Gui.Controls
{
	partial class CollectionPlateStepControllerControl
	{
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.panel1 = new Mimera.Htpd.Gui.Component.DoubleBufferedPanel();
			this.fnlSteps = new Mimera.Htpd.Gui.Component.DoubleBufferedFlowPanel();
			this.headerPanel = new System.Windows.Forms.Panel();
			this.lblSelectedType = new System.Windows.Forms.Label();
			this.line6 = new Mimera.Htpd.Gui.Component.Line();
			this.firstLine = new Mimera.Htpd.Gui.Component.Line();
			this.line4 = new Mimera.Htpd.Gui.Component.Line();
			this.line1 = new Mimera.Htpd.Gui.Component.Line();
			this.line2 = new Mimera.Htpd.Gui.Component.Line();
			this.label1 = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			this.headerPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Control;
			this.panel1.Controls.Add(this.fnlSteps);
			this.panel1.Controls.Add(this.headerPanel);
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(370, 81);
			this.panel1.TabIndex = 0;
			// 
			// fnlSteps
			// 
			this.fnlSteps.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.fnlSteps.Dock = System.Windows.Forms.DockStyle.Fill;
			this.fnlSteps.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
			this.fnlSteps.Location = new System.Drawing.Point(0, 26);
			this.fnlSteps.Name = "fnlSteps";
			this.fnlSteps.Size = new System.Drawing.Size(370, 55);
			this.fnlSteps.TabIndex = 3;
			this.fnlSteps.WrapContents = false;
			// 
			// headerPanel
			// 
			this.headerPanel.BackColor = System.Drawing.SystemColors.Control;
			this.headerPanel.Controls.Add(this.lblSelectedType);
			this.headerPanel.Controls.Add(this.line6);
			this.headerPanel.Controls.Add(this.firstLine);
			this.headerPanel.Controls.Add(this.line4);
			this.headerPanel.Controls.Add(this.line1);
			this.headerPanel.Controls.Add(this.line2);
			this.headerPanel.Controls.Add(this.label1);
			this.headerPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.headerPanel.Location = new System.Drawing.Point(0, 0);
			this.headerPanel.Name = "headerPanel";
			this.headerPanel.Size = new System.Drawing.Size(370, 26);
			this.headerPanel.TabIndex = 2;
			// 
			// lblSelectedType
			// 
			this.lblSelectedType.AutoSize = true;
			this.lblSelectedType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblSelectedType.Location = new System.Drawing.Point(121, 7);
			this.lblSelectedType.Name = "lblSelectedType";
			this.lblSelectedType.Size = new System.Drawing.Size(167, 13);
			this.lblSelectedType.TabIndex = 15;
			this.lblSelectedType.Text = "Raw Data Type for Mass Balance";
			// 
			// line6
			// 
			this.line6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.line6.Flip = true;
			this.line6.GradientColorFrom = System.Drawing.Color.DarkGray;
			this.line6.GradientColorTo = System.Drawing.SystemColors.Control;
			this.line6.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.line6.LineType = Mimera.Htpd.Gui.Component.LineType.Gradient;
			this.line6.Location = new System.Drawing.Point(1, 20);
			this.line6.Name = "line6";
			this.line6.Size = new System.Drawing.Size(368, 7);
			this.line6.TabIndex = 11;
			this.line6.Text = "line6";
			// 
			// firstLine
			// 
			this.firstLine.Direction = Mimera.Htpd.Gui.Component.LineDirection.Vertical;
			this.firstLine.LineType = Mimera.Htpd.Gui.Component.LineType.Sunken;
			this.firstLine.Location = new System.Drawing.Point(110, 3);
			this.firstLine.Name = "firstLine";
			this.firstLine.Size = new System.Drawing.Size(5, 21);
			this.firstLine.TabIndex = 12;
			this.firstLine.Text = "line3";
			// 
			// line4
			// 
			this.line4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.line4.Flip = true;
			this.line4.LineType = Mimera.Htpd.Gui.Component.LineType.Sunken;
			this.line4.Location = new System.Drawing.Point(1, 0);
			this.line4.Name = "line4";
			this.line4.Size = new System.Drawing.Size(368, 3);
			this.line4.TabIndex = 8;
			this.line4.Text = "line4";
			// 
			// line1
			// 
			this.line1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Right)));
			this.line1.Direction = Mimera.Htpd.Gui.Component.LineDirection.Vertical;
			this.line1.Flip = true;
			this.line1.LineType = Mimera.Htpd.Gui.Component.LineType.Sunken;
			this.line1.Location = new System.Drawing.Point(368, 0);
			this.line1.Name = "line1";
			this.line1.Size = new System.Drawing.Size(3, 26);
			this.line1.TabIndex = 10;
			this.line1.Text = "line1";
			// 
			// line2
			// 
			this.line2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
			this.line2.Direction = Mimera.Htpd.Gui.Component.LineDirection.Vertical;
			this.line2.LineType = Mimera.Htpd.Gui.Component.LineType.Sunken;
			this.line2.Location = new System.Drawing.Point(0, 0);
			this.line2.Name = "line2";
			this.line2.Size = new System.Drawing.Size(5, 26);
			this.line2.TabIndex = 9;
			this.line2.Text = "line2";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(8, 7);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(29, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Step";
			// 
			// CollectionPlateStepControllerControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.Controls.Add(this.panel1);
			this.Name = "CollectionPlateStepControllerControl";
			this.Size = new System.Drawing.Size(370, 81);
			this.panel1.ResumeLayout(false);
			this.headerPanel.ResumeLayout(false);
			this.headerPanel.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		private Mimera.Htpd.Gui.Component.DoubleBufferedPanel panel1;
		private Mimera.Htpd.Gui.Component.DoubleBufferedFlowPanel fnlSteps;
		private System.Windows.Forms.Panel headerPanel;
		private System.Windows.Forms.Label lblSelectedType;
		private Mimera.Htpd.Gui.Component.Line line6;
		private Mimera.Htpd.Gui.Component.Line firstLine;
		private Mimera.Htpd.Gui.Component.Line line4;
		private Mimera.Htpd.Gui.Component.Line line1;
		private Mimera.Htpd.Gui.Component.Line line2;
		private System.Windows.Forms.Label label1;
	}
}
