/*
 * Shows the provider's data type names as a check list and passes each check mark back to the
 * provider as an added or removed setting. A type combo, a value box and Add/Delete buttons insert
 * or delete a data type through the provider. The list is rebuilt only from the provider: once at
 * Init and again whenever the provider raises Refresh, with check events muted during the rebuild.
 * Init subscribes to Refresh; Dispose unsubscribes and then disposes the provider.
 */
using System;
using System.Windows.Forms;
using Mimera.Htpd.MLC;

namespace Mimera.Htpd.Gui.Component.ExperimentalProtocol
{
    /// <summary>
    /// Check list of the protocol's data types: a checked type is collected after the selected
    /// step. Types are added to or deleted from the whole protocol below the list. This control
    /// owns the provider and disposes it.
    /// </summary>
    public class DataCollectionSettingsControl : UserControl
    {
        private IDataCollectionSettings dataProvider;
        private bool supressEvents;
        private CheckedListBox lstItems;
        private ComboBox cboType;
        private TextBox tbValue;
        private Button btnAdd;
        private Button btnDelete;

        public DataCollectionSettingsControl()
        {
            InitializeComponent();
            // Every DataType except Empty is offered, and the first of them is preselected.
            foreach (DataType type in Enum.GetValues(typeof(DataType)))
            {
                if (type != DataType.Empty)
                {
                    cboType.Items.Add(type);
                }
            }
            cboType.SelectedIndex = 0;
        }

        public void Init(IDataCollectionSettings provider)
        {
            if (dataProvider != null)
            {
                // A second Init is refused, because it would leave the first provider still
                // subscribed.
                throw new DataProviderExistsException();
            }
            dataProvider = provider;
            dataProvider.Refresh += OnRefresh;
            UpdateList();
        }

        private void UpdateList()
        {
            // Set so that SetItemChecked below does not reach OnItemCheck and send the provider's
            // own state back to it as added or removed settings.
            supressEvents = true;
            lstItems.Items.Clear();
            foreach (string item in dataProvider.Items)
            {
                // Items.Add returns the new row's index, which is used at once to set that row's
                // check mark.
                lstItems.SetItemChecked(lstItems.Items.Add(item), dataProvider.IsItemChecked(item));
            }
            lstItems.Enabled = dataProvider.IsControlEnabled;
            // Clearing the list drops the selection, so Delete stays disabled until
            // OnSelectedIndexChanged sees a new one.
            btnDelete.Enabled = false;
            supressEvents = false;
        }

        private void OnRefresh(object sender, EventArgs e)
        {
            UpdateList();
        }

        private void OnItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (supressEvents)
            {
                return;
            }
            string name = (string)lstItems.Items[e.Index];
            // ItemCheck fires before the check state changes, so the new state is read from
            // e.NewValue and not from the list.
            if (e.NewValue == CheckState.Checked)
            {
                dataProvider.AddSetting(name);
            }
            else
            {
                dataProvider.RemoveSetting(name);
            }
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            btnDelete.Enabled = lstItems.SelectedIndex >= 0;
        }

        private void OnAddClicked(object sender, EventArgs e)
        {
            if (tbValue.Text.Trim().Length == 0)
            {
                MessageBox.Show("Enter a value for the data type, e.g. the wavelength or the sample name.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // The list is not changed here; a new entry appears only when the provider raises
            // Refresh.
            dataProvider.InsertSettingType((DataType)cboType.SelectedItem, tbValue.Text.Trim());
            tbValue.Text = "";
        }

        private void OnDeleteClicked(object sender, EventArgs e)
        {
            if (lstItems.SelectedIndex < 0)
            {
                return;
            }
            string name = (string)lstItems.SelectedItem;
            // Button2, No, is the default, so pressing Enter keeps the type.
            if (MessageBox.Show("This will remove '" + name + "' from all steps of the protocol. Are you sure you want to continue?", "Assist", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                dataProvider.DeleteSettingType(name);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && dataProvider != null)
            {
                dataProvider.Refresh -= OnRefresh;
                dataProvider.Dispose();
                dataProvider = null;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lstItems = new CheckedListBox();
            this.cboType = new ComboBox();
            this.tbValue = new TextBox();
            this.btnAdd = new Button();
            this.btnDelete = new Button();
            Panel pnlBottom = new Panel();
            pnlBottom.SuspendLayout();
            this.SuspendLayout();
            this.lstItems.CheckOnClick = true;
            this.lstItems.Dock = DockStyle.Fill;
            this.lstItems.IntegralHeight = false;
            this.lstItems.ItemCheck += new ItemCheckEventHandler(this.OnItemCheck);
            this.lstItems.SelectedIndexChanged += new EventHandler(this.OnSelectedIndexChanged);
            this.cboType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboType.Location = new System.Drawing.Point(0, 4);
            this.cboType.Size = new System.Drawing.Size(100, 21);
            this.tbValue.Location = new System.Drawing.Point(104, 4);
            this.tbValue.Size = new System.Drawing.Size(80, 20);
            this.btnAdd.Location = new System.Drawing.Point(188, 3);
            this.btnAdd.Size = new System.Drawing.Size(50, 23);
            this.btnAdd.Text = "Add";
            this.btnAdd.Click += new EventHandler(this.OnAddClicked);
            this.btnDelete.Location = new System.Drawing.Point(242, 3);
            this.btnDelete.Size = new System.Drawing.Size(55, 23);
            this.btnDelete.Text = "Delete";
            this.btnDelete.Enabled = false;
            this.btnDelete.Click += new EventHandler(this.OnDeleteClicked);
            pnlBottom.Controls.AddRange(new Control[] { this.cboType, this.tbValue, this.btnAdd, this.btnDelete });
            pnlBottom.Dock = DockStyle.Bottom;
            pnlBottom.Height = 30;
            this.Controls.Add(this.lstItems);
            this.Controls.Add(pnlBottom);
            this.Name = "DataCollectionSettingsControl";
            this.Size = new System.Drawing.Size(300, 140);
            pnlBottom.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
