using Mimera.Htpd.Gui.Component;

namespace Mimera.Htpd.Gui.Controls
{
    partial class PlateDataViewControl 
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlateDataViewControl));
            this.splitter = new System.Windows.Forms.SplitContainer();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.collectionPlateStepControllerControl1 = new Mimera.Htpd.Gui.Controls.CollectionPlateStepControllerControl();
            this.hlpPlates = new Mimera.Htpd.Gui.Component.HelpButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.calibrationCurveControllerControl1 = new Mimera.Htpd.Gui.Controls.CalibrationCurveControllerControl();
            this.hlpCurves = new Mimera.Htpd.Gui.Component.HelpButton();
            this.splitter.Panel1.SuspendLayout();
            this.splitter.Panel2.SuspendLayout();
            this.splitter.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitter
            // 
            this.splitter.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.splitter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitter.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitter.Location = new System.Drawing.Point( 0, 0 );
            this.splitter.Name = "splitter";
            this.splitter.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitter.Panel1
            // 
            this.splitter.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.splitter.Panel1.Controls.Add( this.groupBox1 );
            // 
            // splitter.Panel2
            // 
            this.splitter.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.splitter.Panel2.Controls.Add( this.groupBox2 );
            this.splitter.Size = new System.Drawing.Size( 643, 519 );
            this.splitter.SplitterDistance = 297;
            this.splitter.TabIndex = 0;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add( this.collectionPlateStepControllerControl1 );
            this.groupBox1.Controls.Add( this.hlpPlates );
            this.groupBox1.Location = new System.Drawing.Point( 3, 3 );
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size( 637, 291 );
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "1. Load data (click plate to open)";
            // 
            // collectionPlateStepControllerControl1
            // 
            this.collectionPlateStepControllerControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.collectionPlateStepControllerControl1.AutoScroll = true;
            this.collectionPlateStepControllerControl1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.collectionPlateStepControllerControl1.Location = new System.Drawing.Point( 6, 19 );
            this.collectionPlateStepControllerControl1.Name = "collectionPlateStepControllerControl1";
            this.collectionPlateStepControllerControl1.Size = new System.Drawing.Size( 625, 237 );
            this.collectionPlateStepControllerControl1.TabIndex = 0;
            // 
            // hlpPlates
            // 
            this.hlpPlates.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.hlpPlates.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.hlpPlates.Image = ((System.Drawing.Image)(resources.GetObject( "hlpPlates.Image" )));
            this.hlpPlates.Location = new System.Drawing.Point( 6, 262 );
            this.hlpPlates.Name = "hlpPlates";
            this.hlpPlates.Size = new System.Drawing.Size( 23, 23 );
            this.hlpPlates.TabIndex = 2;
            this.hlpPlates.TabStop = false;
            this.hlpPlates.TopicName = "Data Loading";
            this.hlpPlates.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add( this.calibrationCurveControllerControl1 );
            this.groupBox2.Controls.Add( this.hlpCurves );
            this.groupBox2.Location = new System.Drawing.Point( 3, 3 );
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size( 637, 212 );
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "2. Set up calibration curves";
            // 
            // calibrationCurveControllerControl1
            // 
            this.calibrationCurveControllerControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.calibrationCurveControllerControl1.Location = new System.Drawing.Point( 6, 19 );
            this.calibrationCurveControllerControl1.Name = "calibrationCurveControllerControl1";
            this.calibrationCurveControllerControl1.Size = new System.Drawing.Size( 625, 158 );
            this.calibrationCurveControllerControl1.TabIndex = 1;
            // 
            // hlpCurves
            // 
            this.hlpCurves.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.hlpCurves.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.hlpCurves.Image = ((System.Drawing.Image)(resources.GetObject( "hlpCurves.Image" )));
            this.hlpCurves.Location = new System.Drawing.Point( 6, 183 );
            this.hlpCurves.Name = "hlpCurves";
            this.hlpCurves.Size = new System.Drawing.Size( 23, 23 );
            this.hlpCurves.TabIndex = 3;
            this.hlpCurves.TabStop = false;
            this.hlpCurves.TopicName = "Calibration Curves";
            this.hlpCurves.UseVisualStyleBackColor = true;
            // 
            // PlateDataViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.splitter );
            this.Name = "DataLoadControl";
            this.Size = new System.Drawing.Size( 643, 519 );
            this.splitter.Panel1.ResumeLayout( false );
            this.splitter.Panel2.ResumeLayout( false );
            this.splitter.ResumeLayout( false );
            this.groupBox1.ResumeLayout( false );
            this.groupBox2.ResumeLayout( false );
            this.ResumeLayout( false );

        }

        #endregion

        /// <summary>
        /// The data loading data provider.
        /// </summary>
        private DataProviders.DataLoadingAndCalibrationDataProvider dataProvider;

        #region Component Designer generated code
        private System.Windows.Forms.SplitContainer splitter;
        private CalibrationCurveControllerControl calibrationCurveControllerControl1;
        private HelpButton hlpPlates;
        private HelpButton hlpCurves;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private CollectionPlateStepControllerControl collectionPlateStepControllerControl1;
        #endregion
    }
}
