/*
 * A WinForms user control that lays out four factor-selection boxes, a help button and a caption,
 * and links each box to one sub-provider taken from a master provider. Init must be called once
 * after construction; it keeps the provider and hands boxes one to four the sub-providers at
 * indexes 0 to 3 in order. Dispose releases the boxes, the help button and the kept provider.
 */
using Mimera.Htpd.Gui.Component;
using Mimera.Htpd.Gui.Component.ExperimentalDesignSetup;
using Mimera.Htpd.Gui.DataProviders;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Controls
{
    public class ExperimentalDesignFactorControllerControl : UserControl
    {
        // Holds the factor information defined in the experimental setup
        private FactorSelectionMasterDataProvider dataProvider;

        public ExperimentalDesignFactorControllerControl()
        {
            // Double buffering with all painting done in WM_PAINT cuts flicker when the four boxes
            // redraw.
            SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.UserPaint, true);

            InitializeComponent();
        }


        public void Init(FactorSelectionMasterDataProvider provider)
        {
            // Init works only once: a second call throws, so the provider already given to the
            // boxes cannot be replaced.
            if (dataProvider != null)
                throw new DataProviderExistsException();

            this.dataProvider = provider;

            // Assign each experiment factor to its control
            factor1.Init((IExperimentalFactorSelection)dataProvider.GetProvider(0));
            factor2.Init((IExperimentalFactorSelection)dataProvider.GetProvider(1));
            factor3.Init((IExperimentalFactorSelection)dataProvider.GetProvider(2));
            factor4.Init((IExperimentalFactorSelection)dataProvider.GetProvider(3));
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                factor1.Dispose();
                factor1 = null;

                factor2.Dispose();
                factor2 = null;

                factor3.Dispose();
                factor3 = null;

                factor4.Dispose();
                factor4 = null;

                helpButton1.Dispose();
                helpButton1 = null;

                // The field is still null if Init was never called; once set, this control owns
                // the provider and disposes it.
                if (dataProvider != null)
                {
                    dataProvider.Dispose();
                    dataProvider = null;
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExperimentalDesignFactorControllerControl));
            this.label1 = new System.Windows.Forms.Label();
            this.helpButton1 = new Mimera.Htpd.Gui.Component.HelpButton();
            this.factor4 = new Mimera.Htpd.Gui.Component.ExperimentalDesignSetup.ExperimentalFactorSelectionControl();
            this.factor3 = new Mimera.Htpd.Gui.Component.ExperimentalDesignSetup.ExperimentalFactorSelectionControl();
            this.factor2 = new Mimera.Htpd.Gui.Component.ExperimentalDesignSetup.ExperimentalFactorSelectionControl();
            this.factor1 = new Mimera.Htpd.Gui.Component.ExperimentalDesignSetup.ExperimentalFactorSelectionControl();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(32, 134);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(297, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Factors are ordered by level of detail (number of factor levels).";
            // 
            // helpButton1
            // 
            this.helpButton1.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.helpButton1.Image = ((System.Drawing.Image)(resources.GetObject("helpButton1.Image")));
            this.helpButton1.Location = new System.Drawing.Point(3, 129);
            this.helpButton1.Name = "helpButton1";
            this.helpButton1.Size = new System.Drawing.Size(23, 23);
            this.helpButton1.TabIndex = 6;
            this.helpButton1.TabStop = false;
            this.helpButton1.TopicName = "Select Factors to investigate";
            this.helpButton1.UseVisualStyleBackColor = true;
            // 
            // factor4
            // 
            this.factor4.BoxColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(241)))), ((int)(((byte)(255)))));
            this.factor4.BoxName = "Factor 4";
            this.factor4.Location = new System.Drawing.Point(601, 3);
            this.factor4.Name = "factor4";
            this.factor4.Size = new System.Drawing.Size(182, 120);
            this.factor4.TabIndex = 3;
            // 
            // factor3
            // 
            this.factor3.BoxColor = System.Drawing.Color.FromArgb(((int)(((byte)(185)))), ((int)(((byte)(213)))), ((int)(((byte)(255)))));
            this.factor3.BoxName = "Factor 3";
            this.factor3.Location = new System.Drawing.Point(402, 3);
            this.factor3.Name = "factor3";
            this.factor3.Size = new System.Drawing.Size(182, 120);
            this.factor3.TabIndex = 2;
            // 
            // factor2
            // 
            this.factor2.BoxColor = System.Drawing.Color.FromArgb(((int)(((byte)(121)))), ((int)(((byte)(175)))), ((int)(((byte)(255)))));
            this.factor2.BoxName = "Factor 2";
            this.factor2.Location = new System.Drawing.Point(203, 3);
            this.factor2.Name = "factor2";
            this.factor2.Size = new System.Drawing.Size(182, 120);
            this.factor2.TabIndex = 1;
            // 
            // factor1
            // 
            this.factor1.BoxColor = System.Drawing.Color.FromArgb(((int)(((byte)(71)))), ((int)(((byte)(144)))), ((int)(((byte)(255)))));
            this.factor1.BoxName = "Factor 1";
            this.factor1.Location = new System.Drawing.Point(3, 3);
            this.factor1.Name = "factor1";
            this.factor1.Size = new System.Drawing.Size(182, 120);
            this.factor1.TabIndex = 0;
            // 
            // ExperimentalDesignFactorControllerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.helpButton1);
            this.Controls.Add(this.factor4);
            this.Controls.Add(this.factor3);
            this.Controls.Add(this.factor2);
            this.Controls.Add(this.factor1);
            this.Name = "ExperimentalDesignFactorControllerControl";
            this.Size = new System.Drawing.Size(786, 152);
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #region Private fields

        private readonly System.ComponentModel.IContainer components;

        private ExperimentalFactorSelectionControl factor1;
        private ExperimentalFactorSelectionControl factor2;
        private ExperimentalFactorSelectionControl factor3;
        private ExperimentalFactorSelectionControl factor4;

        private HelpButton helpButton1;
        private Label label1;

        #endregion Private fields
    }
}
