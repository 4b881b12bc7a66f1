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
            DataLoadAssayControl control;
            if (provider.SettingsType.Type == MLC.DataType.Absorbance)
            {
                control = new DataLoadAbsorbanceControl();
            }
            else
            {
                control = new DataLoadAssayControl();
                ClientSize = new System.Drawing.Size(control.Width + 8, control.Height + 48);
            }
            control.Dock = DockStyle.Fill;
            pnlMain.Controls.Add(control);
            control.Init(provider);
            Text = "Load Plate Data - " + MLC.ExpProtocolStepTypeNames.GetProtocolDisplayValue(provider.Phase) + " " + provider.Step + ", " + provider.DataType;
        }

        private void InitializeComponent()
        {
            this.pnlMain = new Panel();
            Panel pnlButtons = new Panel();
            Button btnOK = new Button();
            Button btnCancel = new Button();
            this.SuspendLayout();
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnOK.Location = new System.Drawing.Point(860, 8);
            btnOK.Size = new System.Drawing.Size(75, 23);
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnCancel.Location = new System.Drawing.Point(941, 8);
            btnCancel.Size = new System.Drawing.Size(75, 23);
            pnlButtons.Dock = DockStyle.Bottom;
            pnlButtons.Height = 40;
            pnlButtons.Controls.Add(btnOK);
            pnlButtons.Controls.Add(btnCancel);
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
