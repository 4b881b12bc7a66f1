/*
 * Hosts one data-loading control, chosen from the provider's settings type, and sizes the dialog
 * around it. Init must be called once after construction: a null provider throws
 * ArgumentNullException and a second call throws DataProviderExistsException. The OK and Cancel
 * buttons only set DialogResult and close the dialog.
 */
using System;
using System.Windows.Forms;
using Mimera.Htpd.Gui.Component;
using Mimera.Htpd.Gui.Component.LoadData;
using Mimera.Htpd.Gui.DataProviders;

namespace Mimera.Htpd.Gui.Forms
{
    /// <summary>
    /// Dialog for loading the plate of one data type of one collection step: the absorbance
    /// control (sample and blank plates) for absorbance data, the assay control otherwise. The
    /// caller writes the data back on OK and owns the provider.
    /// </summary>
    public class FormLoadPlateData : Form
    {
        private FormLoadingDataProvider dataProvider;
        private Panel pnlMain;

        public FormLoadPlateData()
        {
            InitializeComponent();
        }

        public void Init(FormLoadingDataProvider provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            if (dataProvider != null)
            {
                throw new DataProviderExistsException();
            }

            dataProvider = provider;
            // The absorbance control is held as a DataLoadAssayControl, so it derives from it and
            // shares the same Init and sizing.
            DataLoadAssayControl control = provider.SettingsType.Type == MLC.DataType.Absorbance ? new DataLoadAbsorbanceControl() : new DataLoadAssayControl();
            pnlMain.Controls.Add(control);
            control.Init(provider);
            // The dialog takes the size of the control, which scales with the system font.
            ClientSize = new System.Drawing.Size(control.Width, control.Height + 40);
            // Docking is set only after the control's own size has been read; the extra 40 is the
            // height of the button panel.
            control.Dock = DockStyle.Fill;
            Text = "Load Plate Data - " + MLC.ExpProtocolStepTypeNames.GetProtocolDisplayValue(provider.Phase) + " " + provider.Step + ", " + provider.DataType;
        }

        private void InitializeComponent()
        {
            this.pnlMain = new Panel();
            FlowLayoutPanel pnlButtons = new FlowLayoutPanel();
            Button btnOK = new Button();
            Button btnCancel = new Button();
            this.SuspendLayout();
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Size = new System.Drawing.Size(75, 23);
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Size = new System.Drawing.Size(75, 23);
            pnlButtons.Dock = DockStyle.Bottom;
            pnlButtons.Height = 40;
            pnlButtons.FlowDirection = FlowDirection.RightToLeft;
            pnlButtons.Padding = new Padding(0, 5, 5, 0);
            pnlButtons.Controls.Add(btnCancel);
            pnlButtons.Controls.Add(btnOK);
            this.pnlMain.Dock = DockStyle.Fill;
            this.CancelButton = btnCancel;
            this.ClientSize = new System.Drawing.Size(1025, 545);
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(pnlButtons);
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "FormLoadPlateData";
            this.Text = "Load Plate Data";
            this.ResumeLayout(false);
        }
    }
}
