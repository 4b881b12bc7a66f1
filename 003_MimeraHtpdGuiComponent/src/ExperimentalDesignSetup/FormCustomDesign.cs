using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Component.ExperimentalDesignSetup
{
    /// <summary>
    /// Two-page wizard for importing a custom design: the setup page (name, factors, replicates,
    /// layout file), then the validation page with the views of the checked layout. On Finish the
    /// design is given its save path in the templates folder that the design list is read from;
    /// the caller saves it.
    /// </summary>
    public class FormCustomDesign : Form
    {
        private readonly Panel pnlPage;
        private readonly Button btnBack;
        private readonly Button btnNext;
        private ICustomDesign dataProvider;
        private CustomDesignSetupControl setupControl;
        private CustomDesignValidationControl validationControl;

        public FormCustomDesign()
        {
            Text = "Import Design/Layout";
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(653, 407);

            pnlPage = new Panel();
            pnlPage.Bounds = new Rectangle(0, 0, 653, 367);
            btnBack = new Button();
            btnBack.Text = "< Back";
            btnBack.Location = new Point(404, 374);
            btnBack.Click += OnBackClicked;
            btnNext = new Button();
            btnNext.Location = new Point(485, 374);
            btnNext.Click += OnNextClicked;
            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.Location = new Point(566, 374);
            btnCancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { pnlPage, btnBack, btnNext, btnCancel });
            CancelButton = btnCancel;
        }

        public void Init(ICustomDesign provider)
        {
            dataProvider = provider;
            setupControl = new CustomDesignSetupControl();
            setupControl.Init(provider);
            ShowPage(setupControl);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The page not on show is no child of the form, so it is disposed here.
                setupControl?.Dispose();
                validationControl?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void ShowPage(UserControl page)
        {
            pnlPage.Controls.Clear();
            pnlPage.Controls.Add(page);
            btnBack.Enabled = page == validationControl;
            btnNext.Text = page == validationControl ? "Finish" : "Next >";
        }

        private void OnBackClicked(object sender, EventArgs e)
        {
            ShowPage(setupControl);
        }

        private void OnNextClicked(object sender, EventArgs e)
        {
            if (validationControl != null && pnlPage.Controls.Contains(validationControl))
            {
                string name = dataProvider.Name;
                foreach (char c in Path.GetInvalidFileNameChars())
                {
                    name = name.Replace(c, '_');
                }

                dataProvider.SetSavePath(Path.Combine(Path.Combine(Application.StartupPath, "templates"), name + ".tmpl"));
                DialogResult = DialogResult.OK;
                return;
            }

            if (!setupControl.DoValidation())
            {
                return;
            }

            string[] messages = dataProvider.DoSetupValidation();
            if (messages.Length > 0)
            {
                MessageBox.Show(string.Join(Environment.NewLine, messages), "Assist", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // The validation page binds to the provider's views once, so it is built anew for
            // each validation.
            validationControl?.Dispose();
            validationControl = new CustomDesignValidationControl();
            validationControl.Init(dataProvider);
            ShowPage(validationControl);
        }
    }
}
