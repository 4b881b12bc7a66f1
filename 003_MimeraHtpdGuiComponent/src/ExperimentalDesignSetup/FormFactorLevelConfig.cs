using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Component.ExperimentalDesignSetup
{
    /// <summary>
    /// Dialog around ExperimentalFactorConfigControl for the levels of one factor. OK is refused
    /// while the provider reports invalid values; the caller keeps the changes only on OK.
    /// </summary>
    public class FormFactorLevelConfig : Form
    {
        private readonly ExperimentalFactorConfigControl configControl;
        private readonly Button btnOk;
        private readonly Button btnCancel;

        public FormFactorLevelConfig()
        {
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;

            // Starts at zero height, so the levels fill the dialog until a derived dialog puts
            // content here and gives the panel a height.
            TopPanel = new Panel();
            TopPanel.Dock = DockStyle.Top;
            TopPanel.Height = 0;
            configControl = new ExperimentalFactorConfigControl();
            configControl.Dock = DockStyle.Fill;
            Panel pnlBottom = new Panel();
            pnlBottom.Dock = DockStyle.Bottom;
            pnlBottom.Height = 40;
            btnOk = new Button();
            btnOk.Text = "OK";
            btnOk.Location = new Point(190, 9);
            // OK has no DialogResult of its own, so the dialog stays open until OnOkClicked
            // accepts the values.
            btnOk.Click += OnOkClicked;
            btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.Location = new Point(271, 9);
            btnCancel.DialogResult = DialogResult.Cancel;
            pnlBottom.Controls.Add(btnOk);
            pnlBottom.Controls.Add(btnCancel);
            // The fill control is added first so it is docked last and takes only the space left
            // between the top and bottom panels.
            Controls.Add(configControl);
            Controls.Add(TopPanel);
            Controls.Add(pnlBottom);
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            ClientSize = new Size(353, 269);
        }

        /// <summary>
        /// Room above the levels for the root level choices of the derived dialogs.
        /// </summary>
        protected Panel TopPanel { get; }

        protected IExperimentalFactorConfig DataProvider { get; private set; }

        /// <summary>
        /// Must be called before the dialog is shown, since OnOkClicked reads DataProvider and it
        /// is null until then.
        /// </summary>
        public virtual void Init(IExperimentalFactorConfig provider)
        {
            DataProvider = provider;
            Text = provider.FactorNameAndPhase;
            configControl.Init(provider);
        }

        private void OnOkClicked(object sender, EventArgs e)
        {
            if (DataProvider.HaveCellValueErrors)
            {
                MessageBox.Show("Some factor levels are not valid. Please correct the values marked in red.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // Setting DialogResult closes the modal dialog, and only after the values have passed
            // the check.
            DialogResult = DialogResult.OK;
        }
    }
}
