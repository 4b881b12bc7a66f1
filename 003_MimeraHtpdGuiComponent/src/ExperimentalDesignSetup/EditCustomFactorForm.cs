using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Component.ExperimentalDesignSetup
{
    /// <summary>
    /// Dialog for the name, unit and kind of a custom factor. OK hands them to the provider and
    /// keeps the dialog open if a factor of that name already exists.
    /// </summary>
    public class EditCustomFactorForm : Form
    {
        private readonly TextBox tbName;
        private readonly TextBox tbUnit;
        private readonly CheckBox cbQuantitative;
        private readonly Button btnOk;
        private IExperimentalFactorSelection dataProvider;

        public EditCustomFactorForm()
        {
            Text = "Custom Factor";
            // The coordinates below are for a 6×13 font and scale with the system font.
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 130);

            tbName = AddField("Name:", 12);
            tbName.TextChanged += OnNameChanged;
            tbUnit = AddField("Unit:", 40);
            cbQuantitative = new CheckBox();
            cbQuantitative.Text = "Quantitative (numerical levels)";
            cbQuantitative.AutoSize = true;
            cbQuantitative.Location = new Point(80, 68);
            btnOk = new Button();
            btnOk.Text = "OK";
            btnOk.Location = new Point(132, 98);
            // OK stays disabled until the name has a non-blank character; OnNameChanged keeps it
            // in step.
            btnOk.Enabled = false;
            btnOk.Click += OnOkClicked;
            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.Location = new Point(213, 98);
            // OK has no DialogResult, so it closes the dialog only after SetCustomFactor accepts
            // the name.
            btnCancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { cbQuantitative, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        public void Init(IExperimentalFactorSelection provider)
        {
            dataProvider = provider;
            // Setting Text raises TextChanged, so a name from the provider enables OK.
            tbName.Text = provider.CustomFactorName;
            tbUnit.Text = provider.CustomFactorUnit;
            cbQuantitative.Checked = provider.CustomFactorIsQuantitative;
        }

        private TextBox AddField(string text, int top)
        {
            Label label = new Label();
            label.Text = text;
            label.AutoSize = true;
            label.Location = new Point(12, top + 3);
            TextBox textBox = new TextBox();
            textBox.Bounds = new Rectangle(80, top, 208, 20);
            Controls.Add(label);
            Controls.Add(textBox);
            return textBox;
        }

        private void OnNameChanged(object sender, EventArgs e)
        {
            btnOk.Enabled = tbName.Text.Trim().Length > 0;
        }

        private void OnOkClicked(object sender, EventArgs e)
        {
            // Name and unit are trimmed. A false result means the name is taken, and the dialog
            // stays open so it can be changed.
            if (!dataProvider.SetCustomFactor(tbName.Text.Trim(), tbUnit.Text.Trim(), cbQuantitative.Checked))
            {
                MessageBox.Show("A factor with this name already exists. Please enter another name.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            DialogResult = DialogResult.OK;
        }
    }
}
