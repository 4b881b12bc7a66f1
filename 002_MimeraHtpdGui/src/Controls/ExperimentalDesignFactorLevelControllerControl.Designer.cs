namespace Mimera.Htpd.Gui.Controls
{
	partial class ExperimentalDesignFactorLevelControllerControl
	{
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExperimentalDesignFactorLevelControllerControl));
			this.overview4 = new Mimera.Htpd.Gui.Component.ExperimentalDesignSetup.ExperimentalFactorLevelOverviewControl();
			this.overview3 = new Mimera.Htpd.Gui.Component.ExperimentalDesignSetup.ExperimentalFactorLevelOverviewControl();
			this.overview2 = new Mimera.Htpd.Gui.Component.ExperimentalDesignSetup.ExperimentalFactorLevelOverviewControl();
			this.overview1 = new Mimera.Htpd.Gui.Component.ExperimentalDesignSetup.ExperimentalFactorLevelOverviewControl();
			this.helpButton1 = new Mimera.Htpd.Gui.Component.HelpButton();
			this.SuspendLayout();
			// 
			// overview4
			// 
			this.overview4.BoxColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(241)))), ((int)(((byte)(255)))));
			this.overview4.Location = new System.Drawing.Point(601, 3);
			this.overview4.Name = "overview4";
			this.overview4.Size = new System.Drawing.Size(182, 110);
			this.overview4.TabIndex = 11;
			// 
			// overview3
			// 
			this.overview3.BoxColor = System.Drawing.Color.FromArgb(((int)(((byte)(185)))), ((int)(((byte)(213)))), ((int)(((byte)(255)))));
			this.overview3.Location = new System.Drawing.Point(402, 3);
			this.overview3.Name = "overview3";
			this.overview3.Size = new System.Drawing.Size(182, 110);
			this.overview3.TabIndex = 10;
			// 
			// overview2
			// 
			this.overview2.BoxColor = System.Drawing.Color.FromArgb(((int)(((byte)(121)))), ((int)(((byte)(175)))), ((int)(((byte)(255)))));
			this.overview2.Location = new System.Drawing.Point(203, 3);
			this.overview2.Name = "overview2";
			this.overview2.Size = new System.Drawing.Size(182, 110);
			this.overview2.TabIndex = 9;
			// 
			// overview1
			// 
			this.overview1.BoxColor = System.Drawing.Color.FromArgb(((int)(((byte)(71)))), ((int)(((byte)(144)))), ((int)(((byte)(255)))));
			this.overview1.Location = new System.Drawing.Point(3, 3);
			this.overview1.Name = "overview1";
			this.overview1.Size = new System.Drawing.Size(182, 110);
			this.overview1.TabIndex = 8;
			// 
			// helpButton1
			// 
			this.helpButton1.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.helpButton1.Image = ((System.Drawing.Image)(resources.GetObject("helpButton1.Image")));
			this.helpButton1.Location = new System.Drawing.Point(3, 120);
			this.helpButton1.Name = "helpButton1";
			this.helpButton1.Size = new System.Drawing.Size(23, 23);
			this.helpButton1.TabIndex = 7;
			this.helpButton1.TabStop = false;
			this.helpButton1.TopicName = "Factor Level Overview";
			this.helpButton1.UseVisualStyleBackColor = true;
			// 
			// ExperimentalDesignFactorLevelControllerControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.overview4);
			this.Controls.Add(this.overview3);
			this.Controls.Add(this.overview2);
			this.Controls.Add(this.overview1);
			this.Controls.Add(this.helpButton1);
			this.Name = "ExperimentalDesignFactorLevelControllerControl";
			this.Size = new System.Drawing.Size(786, 146);
			this.ResumeLayout(false);
		}

		#endregion

		private Mimera.Htpd.Gui.Component.HelpButton helpButton1;
		private Mimera.Htpd.Gui.Component.ExperimentalDesignSetup.ExperimentalFactorLevelOverviewControl overview1;
		private Mimera.Htpd.Gui.Component.ExperimentalDesignSetup.ExperimentalFactorLevelOverviewControl overview2;
		private Mimera.Htpd.Gui.Component.ExperimentalDesignSetup.ExperimentalFactorLevelOverviewControl overview3;
		private Mimera.Htpd.Gui.Component.ExperimentalDesignSetup.ExperimentalFactorLevelOverviewControl overview4;
	}
}
