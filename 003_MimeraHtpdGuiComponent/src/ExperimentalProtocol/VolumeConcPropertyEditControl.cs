using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Component.ExperimentalProtocol
{
    /// <summary>
    /// Editor of a NumberOrTable property: one value for all loading conditions, or a value per
    /// loading condition in the last column of the item's table. In table mode the item's Value
    /// carries the table's first non-numeric entry, else its largest value, so the row's number
    /// check covers the whole table.
    /// </summary>
    public class VolumeConcPropertyEditControl : UserControl
    {
        private readonly PropertyItem item;
        private readonly RadioButton rbValue;
        private readonly RadioButton rbTable;
        private readonly TextBox tbValue;
        private readonly DataGridView dgvTable;

        public VolumeConcPropertyEditControl(PropertyItem item)
        {
            this.item = item;
            Size = new Size(200, 160);

            rbValue = new RadioButton();
            rbValue.Text = "Same for all conditions:";
            rbValue.AutoSize = true;
            rbValue.Location = new Point(0, 2);
            tbValue = new TextBox();
            tbValue.Location = new Point(150, 0);
            tbValue.Width = 48;
            tbValue.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            rbTable = new RadioButton();
            rbTable.Text = "Per loading condition:";
            rbTable.AutoSize = true;
            rbTable.Location = new Point(0, 25);
            dgvTable = new DataGridView();
            dgvTable.Bounds = new Rectangle(0, 48, 200, 110);
            dgvTable.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            dgvTable.AllowUserToAddRows = false;
            dgvTable.AllowUserToDeleteRows = false;
            dgvTable.RowHeadersVisible = false;
            dgvTable.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgvTable.DataSource = item.Table;
            Controls.AddRange(new Control[] { rbValue, tbValue, rbTable, dgvTable });

            rbTable.Checked = item.UseTable;
            rbValue.Checked = !item.UseTable;
            if (!item.UseTable)
            {
                tbValue.Text = item.Value;
            }
            UpdateState();

            rbTable.CheckedChanged += OnChanged;
            tbValue.TextChanged += OnChanged;
            dgvTable.CellValueChanged += OnChanged;
            dgvTable.DataBindingComplete += OnDataBindingComplete;
        }

        public event EventHandler ValueChanged;

        private void OnDataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // The tag column is for the provider only; only the value column, the last, is edited.
            foreach (DataGridViewColumn column in dgvTable.Columns)
            {
                column.ReadOnly = column.Index < dgvTable.Columns.Count - 1;
                column.Visible = column.Index > 0;
            }
        }

        private void OnChanged(object sender, EventArgs e)
        {
            UpdateState();
            if (ValueChanged != null)
            {
                ValueChanged(this, EventArgs.Empty);
            }
        }

        private void UpdateState()
        {
            item.UseTable = rbTable.Checked;
            tbValue.Enabled = !item.UseTable;
            dgvTable.Enabled = item.UseTable;
            item.SetValue(0, item.UseTable ? GetTableValue() : tbValue.Text);
        }

        private string GetTableValue()
        {
            string result = string.Empty;
            float max = float.MinValue;
            if (item.Table == null)
            {
                return result;
            }

            DataColumn column = item.Table.Columns[item.Table.Columns.Count - 1];
            foreach (DataRow row in item.Table.Rows)
            {
                if (row.IsNull(column))
                {
                    continue;
                }

                string text = Convert.ToString(row[column], CultureInfo.InvariantCulture);
                float value;
                if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) || text.IndexOf(',') >= 0)
                {
                    return text;
                }

                if (value > max)
                {
                    max = value;
                    result = text;
                }
            }

            return result;
        }
    }
}
