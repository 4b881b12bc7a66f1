/*
 * Shows one experimental factor as a coloured box holding its name, a value summary, an error icon
 * and a Configure button. The public Init binds an overview provider whose Refresh event re-reads
 * those labels. Clicking Configure takes a config provider from it and chooses one of three
 * dialogs based on the design's HIC root factor, the plate type and whether a root factor exists.
 * Confirming a dialog passes the edited config back through UpdateFactorLevelValues.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Component.ExperimentalDesignSetup
{
   public class ExperimentalFactorLevelOverviewControl : UserControl
   {
      private IExperimentalFactorLevelOverview dataProvider;

      #region Properties

      /// <summary>
      /// The box colour is stored on the inner box control, so setting this property recolours it
      /// directly.
      /// </summary>
      [Category("Appearance")]
      [Description("Select the color of the box of the control.")]
      [DefaultValue(typeof(Color), "CornflowerBlue")]
      public Color BoxColor
      {
         get
         {
            return blueBox.BackColor;
         }
         set
         {
            blueBox.BackColor = value;
         }
      }

      #endregion

      #region Component Designer generated code
      private System.ComponentModel.IContainer components;
      #endregion


      #region Constructors

      public ExperimentalFactorLevelOverviewControl()
      {
         // The control paints in user code with double buffering enabled.
         SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
         InitializeComponent();
      }

      #endregion


      #region Interface

      /// <summary>
      /// Only one provider can be bound; a second call throws DataProviderExistsException.
      /// </summary>
      public void Init(IExperimentalFactorLevelOverview provider)
      {
         if (dataProvider != null)
         {
            throw new DataProviderExistsException();
         }

         dataProvider = provider;
         dataProvider.Refresh += OnRefreshControl;

         Init();
      }

      #endregion

      private void OnRefreshControl(object sender, EventArgs e)
      {
         Init();
      }

      private void OnConfigClicked(object sender, EventArgs e)
      {
         // The config provider exists only for this click and is disposed when any dialog closes.
         using (IExperimentalFactorConfig provider = dataProvider.ConfigDataProvider)
         {
            
            // If the design has a HIC root factor, the plate type decides the dialog. On
            // non-screening plates, a HIC current root uses the plain dialog; otherwise the
            // one-root dialog is used. On screening plates, a HIC current root uses the one-root
            // dialog with its same-range checkbox disabled; otherwise the two-root HIC dialog is
            // used.
            if (provider.WhetherDesignHasHICRootFactor())
            {
               if (!provider.WhetherPlateTypeIsScreening())
               {
                  if (provider.IsCurrentRootFactorIsHIC)
                  {
                     ShowFormFactorLevelConfigWithoutAnyRootFactor(provider);
                  }
                  else
                  {
                     ShowFormFactorLevelConfigWithOneRootFactor(provider, false);
                  }
               }
               else
               {
                  if (provider.IsCurrentRootFactorIsHIC)
                  {
                     ShowFormFactorLevelConfigWithOneRootFactor(provider, true);
                  }
                  else
                  {
                     ShowFormFactorLevelConfigWithTwoRootFactor(provider);
                  }
                  

               }
            }
            else
            {
               // Without a HIC root, the overview provider's HasRootFactor alone chooses between
               // the one-root and the plain dialog.
               if (dataProvider.HasRootFactor)
               {
                  ShowFormFactorLevelConfigWithOneRootFactor(provider, false);
               }
               else
               {
                  ShowFormFactorLevelConfigWithoutAnyRootFactor(provider);
               }
            }

           

         }
      }

      /// <summary>
      /// The error icon shows only while the factor is unconfigured, and the Configure button works
      /// only while the factor is in use.
      /// </summary>
      private void Init()
      {
         lblFactor.Text = dataProvider.FactorName;
         lblFactorValues.Text = dataProvider.FactorValueString;

         lblError.Visible = dataProvider.IsNotConfigured;
         btnConfig.Enabled = dataProvider.IsInUse;
      }

      /// <summary>
      /// Cancel leaves the provider untouched; any other dialog result commits the edited config.
      /// </summary>
      private void ShowFormFactorLevelConfigWithTwoRootFactor(IExperimentalFactorConfig provider)
      {
         using (FormRootFactorHicLevelConfig dlg = new FormRootFactorHicLevelConfig())
         {
            dlg.Init(provider);

            if (dlg.ShowDialog() == DialogResult.Cancel)
            {
               return;
            }

            dataProvider.UpdateFactorLevelValues(provider);
         }
      }

      /// <summary>
      /// The same-range option is disabled after the dialog is initialised, so Init cannot
      /// re-enable it.
      /// </summary>
      private void ShowFormFactorLevelConfigWithOneRootFactor(IExperimentalFactorConfig provider, bool disableSameRangeCheckBox)
      {
         using (FormRootFactorLevelConfig dlg = new FormRootFactorLevelConfig())
         {
            dlg.Init(provider);

            if (disableSameRangeCheckBox)
            {
               dlg.DisableUseSameRangeCheckBox();
            }

            if (dlg.ShowDialog() == DialogResult.Cancel)
            {
               return;
            }

            dataProvider.UpdateFactorLevelValues(provider);
         }
      }

      private void ShowFormFactorLevelConfigWithoutAnyRootFactor(IExperimentalFactorConfig provider)
      {
         using (FormFactorLevelConfig dlg = new FormFactorLevelConfig())
         {
            dlg.Init(provider);

            if (dlg.ShowDialog() == DialogResult.Cancel)
            {
               return;
            }

            dataProvider.UpdateFactorLevelValues(provider);
         }
      }

      #region Component Designer generated code
      /// <summary>
      /// The image list and the box are disposed explicitly, and the Refresh handler is removed so
      /// the provider no longer calls this control.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }

         if (disposing)
         {
            lblError.Image = null;
            imageList.Dispose();
            imageList = null;
            blueBox.Dispose();
            blueBox = null;

            if (dataProvider != null)
            {
               dataProvider.Refresh -= OnRefreshControl;
               dataProvider = null;
            }
         }
         base.Dispose(disposing);
      }

      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExperimentalFactorLevelOverviewControl));
         this.lblFactor = new System.Windows.Forms.Label();
         this.lblFactorValues = new System.Windows.Forms.Label();
         this.btnConfig = new System.Windows.Forms.Button();
         this.lblError = new System.Windows.Forms.Label();
         this.imageList = new System.Windows.Forms.ImageList(this.components);
         this.blueBox = new BlueBoxControl();
         this.blueBox.SuspendLayout();
         this.SuspendLayout();
         // 
         // lblFactor
         // 
         this.lblFactor.AutoEllipsis = true;
         this.lblFactor.Location = new System.Drawing.Point(15, 11);
         this.lblFactor.Name = "lblFactor";
         this.lblFactor.Size = new System.Drawing.Size(152, 15);
         this.lblFactor.TabIndex = 0;
         this.lblFactor.Text = "Factor";
         this.lblFactor.TextAlign = System.Drawing.ContentAlignment.TopCenter;
         // 
         // lblFactorValues
         // 
         this.lblFactorValues.AutoEllipsis = true;
         this.lblFactorValues.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.lblFactorValues.Location = new System.Drawing.Point(15, 26);
         this.lblFactorValues.Name = "lblFactorValues";
         this.lblFactorValues.Size = new System.Drawing.Size(152, 14);
         this.lblFactorValues.TabIndex = 1;
         this.lblFactorValues.Text = "Factor values";
         this.lblFactorValues.TextAlign = System.Drawing.ContentAlignment.TopCenter;
         // 
         // btnConfig
         // 
         this.btnConfig.BackColor = System.Drawing.SystemColors.ButtonFace;
         this.btnConfig.Location = new System.Drawing.Point(53, 82);
         this.btnConfig.Name = "btnConfig";
         this.btnConfig.Size = new System.Drawing.Size(75, 23);
         this.btnConfig.TabIndex = 2;
         this.btnConfig.Text = "Configure...";
         this.btnConfig.UseVisualStyleBackColor = true;
         this.btnConfig.Click += new System.EventHandler(this.OnConfigClicked);
         // 
         // lblError
         // 
         this.lblError.Image = ((System.Drawing.Image)(resources.GetObject("lblError.Image")));
         this.lblError.Location = new System.Drawing.Point(75, 46);
         this.lblError.Name = "lblError";
         this.lblError.Size = new System.Drawing.Size(36, 33);
         this.lblError.TabIndex = 3;
         // 
         // imageList
         // 
         this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
         this.imageList.TransparentColor = System.Drawing.Color.Transparent;
         this.imageList.Images.SetKeyName(0, "unicorn_12.ico");
         // 
         // blueBox
         // 
         this.blueBox.Controls.Add(this.btnConfig);
         this.blueBox.Controls.Add(this.lblError);
         this.blueBox.Controls.Add(this.lblFactor);
         this.blueBox.Controls.Add(this.lblFactorValues);
         this.blueBox.Dock = System.Windows.Forms.DockStyle.Fill;
         this.blueBox.Location = new System.Drawing.Point(0, 0);
         this.blueBox.Name = "blueBox";
         this.blueBox.Size = new System.Drawing.Size(182, 110);
         this.blueBox.TabIndex = 4;
         // 
         // ExperimentalFactorLevelOverviewControl
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this.blueBox);
         this.Name = "ExperimentalFactorLevelOverviewControl";
         this.Size = new System.Drawing.Size(182, 110);
         this.blueBox.ResumeLayout(false);
         this.ResumeLayout(false);

      }

      private System.Windows.Forms.Label lblFactor;
      private System.Windows.Forms.Label lblFactorValues;
      private System.Windows.Forms.Button btnConfig;
      private System.Windows.Forms.Label lblError;
      private System.Windows.Forms.ImageList imageList;
      private BlueBoxControl blueBox;

      #endregion
   }
}
