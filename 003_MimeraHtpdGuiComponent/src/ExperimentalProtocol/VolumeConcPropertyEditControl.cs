/*
 * Edits a PropertyItem either as one value typed in a text box or as a table bound to a grid,
 * chosen by two radio buttons. Every edit goes through UpdateState, which writes the mode into
 * item.UseTable and enables only the matching input. In single value mode it also stores the text
 * as the item's value at index 0. ValueChanged is then raised. After binding, the grid's columns
 * are restricted so that only the last can be edited and the first is hidden.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Component.ExperimentalProtocol
{
    /// <summary>
    /// Editor of a NumberOrTable property: one value for all loading conditions, or a value per
    /// loading condition in the last column of the item's table.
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
            rbValue.Text = "Single value:";
            rbValue.Bounds = new Rectangle(0, 1, 108, 20);
            tbValue = new TextBox();
            tbValue.Location = new Point(110, 0);
            tbValue.Width = 88;
            tbValue.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            rbTable = new RadioButton();
            rbTable.Text = "Per loading condition:";
            rbTable.Bounds = new Rectangle(0, 24, 198, 20);
            dgvTable = new DataGridView();
            dgvTable.Bounds = new Rectangle(0, 48, 200, 110);
            dgvTable.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            dgvTable.AllowUserToAddRows = false;
            dgvTable.AllowUserToDeleteRows = false;
            dgvTable.RowHeadersVisible = false;
            dgvTable.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgvTable.DataSource = item.Table;
            Controls.AddRange(new Control[] { rbValue, tbValue, rbTable, dgvTable });

            // The radio buttons are set from the item's mode. tbValue is filled only in single
            // value mode, so a control that starts in table mode has an empty text box.
            rbTable.Checked = item.UseTable;
            rbValue.Checked = !item.UseTable;
            if (!item.UseTable)
            {
                tbValue.Text = item.Value;
            }
            // Runs before the handlers are attached, so setting up the controls does not raise
            // ValueChanged.
            UpdateState();

            // Only rbTable is watched. The two radio buttons share a container, so checking either
            // one unchecks the other, and rbTable's CheckedChanged fires on both switches.
            rbTable.CheckedChanged += OnChanged;
            tbValue.TextChanged += OnChanged;
            // Cell edits are already written into the bound table, so this handler only refreshes
            // the state and notifies listeners.
            dgvTable.CellValueChanged += OnChanged;
            dgvTable.DataBindingComplete += OnDataBindingComplete;
        }

        public event EventHandler ValueChanged;

        private void OnDataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // The tag column is for the provider only; only the value column, the last, is edited.
            foreach (DataGridViewColumn column in dgvTable.Columns)
            {
                // Example: with three columns, columns 0 and 1 are read-only and column 2 can be
                // edited; column 0 is also hidden.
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
            if (!item.UseTable)
            {
                // In table mode the values live in item.Table, so only single value mode writes
                // through SetValue.
                item.SetValue(0, tbValue.Text);
            }
        }
    }
}
