/*
 * A WinForms control that lets the user set the background (blank) level for absorbance plate
 * data. It shows the blank plate in an 8 by 12 grid and loads blank values from the clipboard or a
 * tab-separated file. It also offers three ways to define the blank: the median of replicate
 * wells, a fixed value, or the median of a selected rectangular region. User actions call methods
 * on dataProvider, and the provider's events (BlankDataChanged, CalculationChanged,
 * GridSelectionChanged, RegionChanged) flow back to refresh the grid, the region text box and the
 * result labels. The supressEvent flag keeps selection changes made by code from being sent back
 * to the provider as a new region.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Component.LoadData
{
    public class DataLoadAbsorbanceControl : DataLoadAssayControl
    {
        /// <summary>
        /// True only while code itself changes which grid cells are selected, so that
        /// OnDataGridViewSelectionChanged ignores those changes instead of turning them into a new
        /// region.
        /// </summary>
        private bool supressEvent;

        public DataLoadAbsorbanceControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// May run only once per control, and a second call throws. dataProvider must be assigned
        /// before InitSelectionOptions, because checking a radio button there raises
        /// CheckedChanged, and OnBlankDefinitionTypeChanged writes to dataProvider.
        /// </summary>
        public override void Init(IDataLoad provider)
        {
            if (dataProvider != null)
            {
                throw new DataProviderExistsException();
            }
            base.Init(provider);

            dataProvider = provider;
            dataProvider.BlankDataChanged += OnBlankDataChanged;
            // The table gets 8 rows and 12 well columns; OnDataBindingComplete reads grid column 0
            // as the row letter, so well column numbers match grid column indexes 1 to 12.
            dgvBlank.DataSource = ConverterProvider.ToDataTable(dataProvider.BlankData, 8, 12, true);
            tbRegion.Text = dataProvider.SelectedRegion;
            InitSelectionOptions();
        }

        /// <summary>
        /// Format and index errors get the same message; any other exception thrown while parsing
        /// the clipboard text passes on to the caller.
        /// </summary>
        private void OnBlankClipboardClicked(object sender, EventArgs e)
        {
            try
            {
                string text = Clipboard.GetText();
                dataProvider.UpdateBlankFromClipboard(text);
            }
            catch (FormatException)
            {
                MessageBox.Show("Wrong plate size or text format. \nPlease make sure the plate size is correct and use tab separated text files (see help for plate size and file formats).", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            catch (IndexOutOfRangeException)
            {
                MessageBox.Show("Wrong plate size or text format. \nPlease make sure the plate size is correct and use tab separated text files (see help for plate size and file formats).", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            catch (InvalidBlankDataException)
            {
                MessageBox.Show("The blank data does not match the size of the loaded collection data or contains empty values.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void OnBlankLoadClicked(object sender, EventArgs e)
        {
            openFileDialog.Title = "Choose tabbed text file...";
            openFileDialog.Filter = "Text File|*.txt|All Files|*.*";
            if (openFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // FileNotFoundException and DirectoryNotFoundException derive from IOException, so
            // their catch blocks must stay above the IOException block, or C# rejects the later
            // ones as unreachable.
            try
            {
                dataProvider.UpdateBlankFromFile(openFileDialog.FileName);
            }
            catch (InvalidWavelengthException)
            {
                MessageBox.Show("No matching wavelength was found in the specified file.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            catch (FileNotFoundException)
            {
                MessageBox.Show("The specified file was not found. Please verify that the correct path was entered.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            catch (DirectoryNotFoundException)
            {
                MessageBox.Show("The specified directory was not found. Please verify that the correct path was entered.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            catch (IndexOutOfRangeException)
            {
                MessageBox.Show("The data file appears to be damaged or inconsistent. Check online help for supported file formats.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            catch (FormatException)
            {
                MessageBox.Show("The file content is not formatted correctly. Check online help for supported file formats.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            catch (UnauthorizedAccessException)
            {
                MessageBox.Show("Insufficient access rights for specified file.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            catch (IOException)
            {
                MessageBox.Show("Unable to access the specified file. Close all programs currently using the file and try again.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            catch (InvalidBlankDataException)
            {
                MessageBox.Show("The blank data does not match the size of the loaded collection data or contains empty values.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// The grid is not refreshed here; it is redrawn when the provider raises BlankDataChanged.
        /// </summary>
        private void OnResetBlank(object sender, EventArgs e)
        {
            dataProvider.ResetBlank();
        }

        private void OnBlankDataChanged(object sender, EventArgs e)
        {
            dgvBlank.DataSource = ConverterProvider.ToDataTable(dataProvider.BlankData, 8, 12, true);
            // The region text is rewritten only for a partial blank plate, which is also the only
            // case in which the region option is enabled.
            if (dataProvider.IsPartialBlankPlate)
            {
                this.tbRegion.Text = dataProvider.SelectedRegion;
            }
        }

        /// <summary>
        /// Subscribed only while the region mode is active, so the result labels update live only
        /// in that mode.
        /// </summary>
        private void OnCalulationChanged(object sender, EventArgs e)
        {
            UpdateSelectionInfoPanel();
        }

        private void OnGridSelectionChanged(object sender, EventArgs e)
        {
            // Writing Text raises OnRegionTextChanged, which passes the same region string back to
            // the provider through SetRegionFromTextBox.
            tbRegion.Text = dataProvider.SelectedRegion;
        }

        private void OnTextboxRegionChanged(object sender, EventArgs e)
        {
            // With no region, the grid selection is cleared under supressEvent so that clearing it
            // is not read back as a new selection.
            if (dataProvider.SelectedBlankCells == null)
            {
                supressEvent = true;
                foreach (DataGridViewRow row in dgvBlank.Rows)
                {
                    foreach (DataGridViewCell cell in row.Cells)
                    {
                        cell.Selected = false;
                    }
                }
                supressEvent = false;
            }
            else
            {
                UpdateGridSelection();
                // A NaN median means no background could be computed for the region, and the text
                // box turns pink to show it.
                tbRegion.BackColor = !float.IsNaN(dataProvider.SelectionMedian) ? SystemColors.Window : System.Drawing.Color.LightPink;
            }
        }

        /// <summary>
        /// Turns a manual grid selection into a region string. Only enabled wells outside the
        /// letter column are kept, and the region runs from the first to the last cell after
        /// sorting.
        /// </summary>
        private void OnDataGridViewSelectionChanged(object sender, EventArgs e)
        {
            if (supressEvent)
            {
                return;
            }

            List<CellItem> cells = new List<CellItem>();
            foreach (DataGridViewCell cell in dgvBlank.SelectedCells)
            {
                // 65 is the character code of 'A', so row index 0 gives "A" and row index 2 gives
                // "C".
                string rowLetter = ((char)(cell.RowIndex + 65)).ToString();
                // Column 0 holds the row letters, and wells that the layout disables cannot take
                // part in a blank region, so both are deselected.
                if (cell.ColumnIndex == 0 || !dataProvider.IsWellEnabledInLayout(rowLetter, cell.ColumnIndex))
                {
                    cell.Selected = false;
                }
                else
                {
                    cells.Add(new CellItem(cell.RowIndex, cell.ColumnIndex));
                }
            }

            // If nothing valid is selected, the provider's region stays as it was.
            if (cells.Count == 0)
            {
                return;
            }
            // After sorting with CellItemComparer, the first and last items are the two ends of
            // the range string.
            cells.Sort(new CellItemComparer());

            CellItem first = cells[0];
            CellItem last = cells[cells.Count - 1];
            // A single-cell selection is sent as one cell, with no ":" range.
            if (last == first)
            {
                this.dataProvider.SetRegionFromGrid(first.ToString());    
            }
            else
            {
                this.dataProvider.SetRegionFromGrid(first + ":" + last);
            }
        }

        /// <summary>
        /// Runs after each rebinding of the grid. It restyles the letter column and disabled wells,
        /// whose selection colors match their background so that selecting them shows nothing.
        /// </summary>
        private void OnDataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            var dgView = (DataGridView)sender;

            dgView.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            // A fixed 20-pixel width keeps the letter column narrow while the well columns fill
            // the rest.
            dgView.Columns[0].Width = 20;
            foreach (DataGridViewRow row in dgView.Rows)
            {
                row.Cells[0].Style.BackColor = SystemColors.Control;
                row.Cells[0].Style.SelectionBackColor = SystemColors.Control;
                row.Cells[0].Style.SelectionForeColor = SystemColors.ControlText;
                string rowLetter = row.Cells[0].Value.ToString();

                // Starts at 1 to skip the letter column, so columnIndex is the well column number
                // checked against the layout.
                for (int columnIndex = 1; columnIndex < row.Cells.Count; columnIndex++)
                {
                    if (!dataProvider.IsWellEnabledInLayout(rowLetter, columnIndex))
                    {
                        row.Cells[columnIndex].Style.BackColor = SystemColors.Control;
                        row.Cells[columnIndex].Style.SelectionBackColor = SystemColors.Control;
                        row.Cells[columnIndex].Style.SelectionForeColor = SystemColors.ControlText;
                    }
                }
            }

            foreach (DataGridViewColumn column in dgView.Columns)
            {
                // Sorting would reorder the rows, which would break the way row letters are
                // derived from RowIndex in OnDataGridViewSelectionChanged.
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
            }
        }

        /// <summary>
        /// Text that does not parse as a region, such as a half-typed "B3:", throws
        /// FormatException, which is ignored so that typing can continue.
        /// </summary>
        private void OnRegionTextChanged(object sender, EventArgs e)
        {
            try
            {
                this.dataProvider.SetRegionFromTextBox(this.tbRegion.Text);
            }
            catch (FormatException)
            {
            }
        }

        private void OnLoad(object sender, EventArgs e)
        {
            // Brings the visible selection in line with the provider's region once the control is
            // first shown.
            UpdateGridSelection();
        }

        /// <summary>
        /// CheckedChanged fires on the radio button that is cleared as well as the one that is
        /// checked; each run reads which button is checked now, so both runs reach the same state.
        /// </summary>
        private void OnBlankDefinitionTypeChanged(object sender, EventArgs e)
        {
            // Every option input is disabled first, and each branch then enables only what its
            // mode needs.
            tbRegion.Enabled = false;
            pCalculation.Enabled = false;
            tbPredetermined.Enabled = false;
            if (this.rbWell.Checked)
            {
                dataProvider.BlankDefinitionType = BlankDefinitionType.ReplicateGroupMedian;
                // The grid stays enabled to show the values, but selection handling and the
                // provider's region events are detached.
                DisableSelectionInGrid(false);
                SetButtonEnabledStatus(true);
            }
            else if (this.rbPredetermined.Checked)
            {
                dataProvider.BlankDefinitionType = BlankDefinitionType.Predetermined;
                tbPredetermined.Enabled = true;
                DisableSelectionInGrid(true);
                SetButtonEnabledStatus(false);
            }
            else if (rbSelectRegion.Checked)
            {
                dataProvider.BlankDefinitionType = BlankDefinitionType.SelectedRegion;
                tbRegion.Enabled = true;
                pCalculation.Enabled = true;
                // The grid selection is synced before the selection handler is attached, and
                // UpdateGridSelection raises supressEvent anyway.
                UpdateGridSelection();
                EnableSelectionInGrid();
                SetButtonEnabledStatus(true);
            }

            UpdateSelectionInfoPanel();
        }

        /// <summary>
        /// A valid value is passed to the provider; invalid text only turns the box pink and leaves
        /// the provider's value unchanged.
        /// </summary>
        private void OnPredeterminedTextChanged(object sender, EventArgs e)
        {
            bool isValid = false;
            string text = this.tbPredetermined.Text.Trim();
            // Parsing uses the invariant culture, so "0.05" is accepted, while "0,05" is rejected
            // by the comma check. "NaN" parses as a float, so it is excluded explicitly.
            if (!string.IsNullOrEmpty(text)
                && !this.tbPredetermined.Text.Contains(",")
                && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float value)
                && !float.IsNaN(value))
            {
                isValid = true;
                dataProvider.PredeterminedBlankValue = value;
            }

            this.tbPredetermined.BackColor = isValid ? SystemColors.Window : System.Drawing.Color.LightPink;
        }

        private void UpdateSelectionInfoPanel()
        {
            lblBg.Text = Format(dataProvider.SelectionMedian);
            lblMax.Text = Format(dataProvider.SelectionMaxError);
            lblAvg.Text = Format(dataProvider.SelectionAverageError);
        }

        /// <summary>
        /// Shows up to four decimals with at least one integer digit: 0.123456 gives "0.1235 AU", 2
        /// gives "2 AU", and NaN gives "N/A".
        /// </summary>
        private static string Format(float value)
        {
            return float.IsNaN(value) ? "N/A" : value.ToString("#0.####", CultureInfo.InvariantCulture) + " AU";
        }

        private void SetButtonEnabledStatus(bool status)
        {
            this.btnBlankClipboard.Enabled = status;
            this.btnBlankLoad.Enabled = status;
            this.btnBlankReset.Enabled = status;
        }

        /// <summary>
        /// Each handler is removed before it is added, so repeated calls leave exactly one
        /// subscription; removing a handler that is not attached does nothing.
        /// </summary>
        private void EnableSelectionInGrid()
        {
            dgvBlank.Enabled = true;
            this.dgvBlank.DefaultCellStyle.BackColor = SystemColors.Window;
            this.dgvBlank.SelectionChanged -= OnDataGridViewSelectionChanged;
            this.dgvBlank.SelectionChanged += OnDataGridViewSelectionChanged;
            dgvBlank.DefaultCellStyle.SelectionBackColor = SystemColors.Highlight;
            dgvBlank.DefaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
            dataProvider.CalculationChanged -= OnCalulationChanged;
            dataProvider.GridSelectionChanged -= OnGridSelectionChanged;
            dataProvider.RegionChanged -= OnTextboxRegionChanged;
            dataProvider.CalculationChanged += OnCalulationChanged;
            dataProvider.GridSelectionChanged += OnGridSelectionChanged;
            dataProvider.RegionChanged += OnTextboxRegionChanged;
        }

        /// <summary>
        /// The parameter only decides whether the grid is enabled and greyed. In both cases
        /// selection handling is detached and selection colors match the normal ones, so selected
        /// cells look unselected.
        /// </summary>
        private void DisableSelectionInGrid(bool disable)
        {
            if (disable)
            {
                this.dgvBlank.Enabled = false;
                this.dgvBlank.DefaultCellStyle.BackColor = SystemColors.Control;
            }
            else
            {
                this.dgvBlank.Enabled = true;
                this.dgvBlank.DefaultCellStyle.BackColor = SystemColors.Window;
            }

            this.dgvBlank.SelectionChanged -= OnDataGridViewSelectionChanged;
            dgvBlank.DefaultCellStyle.SelectionBackColor = SystemColors.Window;
            dgvBlank.DefaultCellStyle.SelectionForeColor = SystemColors.ControlText;

            dataProvider.CalculationChanged -= OnCalulationChanged;
            dataProvider.GridSelectionChanged -= OnGridSelectionChanged;
            dataProvider.RegionChanged -= OnTextboxRegionChanged; 
        }

        /// <summary>
        /// Sets the radio buttons from the provider's current mode; checking one raises
        /// CheckedChanged, which applies the matching enable state and writes the same mode back to
        /// the provider.
        /// </summary>
        private void InitSelectionOptions()
        {
            // Region selection is only possible on a partial blank plate.
            this.rbSelectRegion.Enabled = dataProvider.IsPartialBlankPlate;
            switch (dataProvider.BlankDefinitionType)
            {
                case BlankDefinitionType.ReplicateGroupMedian:
                    this.rbWell.Checked = true;
                    break;
                case BlankDefinitionType.Predetermined:
                    this.rbPredetermined.Checked = true;
                    // The value is written in invariant culture so that OnPredeterminedTextChanged, which
                    // also parses with invariant culture, accepts it.
                    tbPredetermined.Text = dataProvider.PredeterminedBlankValue.ToString(CultureInfo.InvariantCulture);
                    break;
                case BlankDefinitionType.SelectedRegion:
                    this.rbSelectRegion.Checked = true;
                    // Setting the text raises OnRegionTextChanged, which passes the region to the
                    // provider.
                    this.tbRegion.Text = dataProvider.SelectedRegion;
                    break;
                default:
                    // Any BlankDefinitionType value not handled above is rejected.
                    throw new InvalidOperationException();
            }
            UpdateSelectionInfoPanel();
        }

        /// <summary>
        /// Selects the rectangle the provider holds as its region, or clears the selection if there
        /// is none; finally resets supressEvent even if an exception is thrown.
        /// </summary>
        private void UpdateGridSelection()
        {
            try
            {
                supressEvent = true;
                if (dataProvider.SelectedBlankCells == null)
                {
                    foreach (DataGridViewRow row in dgvBlank.Rows)
                    {
                        foreach (DataGridViewCell cell in row.Cells)
                        {
                            cell.Selected = false;
                        }
                    }
                }
                else
                {
                    // Index 0 is the upper-left corner and index 1 the lower-right corner of the
                    // region.
                    CellItem upperLeft = dataProvider.SelectedBlankCells[0];
                    CellItem lowerRight = dataProvider.SelectedBlankCells[1];
                    foreach (DataGridViewRow row in dgvBlank.Rows)
                    {
                        foreach (DataGridViewCell cell in row.Cells)
                        {
                            // Both bounds are inclusive: upper-left (Row 1, Column 2) and
                            // lower-right (Row 2, Column 4) select rows 1 to 2 and columns 2 to 4,
                            // which is six cells.
                            cell.Selected = (upperLeft.Column <= cell.ColumnIndex
                                & cell.ColumnIndex <= lowerRight.Column
                                & upperLeft.Row <= cell.RowIndex
                                & cell.RowIndex <= lowerRight.Row);
                        }
                    }
                }
            }
            finally
            {
                supressEvent = false;
            }
        }

        /// <summary>
        /// Disposes the designer components and the grid, then detaches from the provider.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                    components = null;
                }
                if (dgvBlank != null)
                {
                    try
                    {
                        // Only an OutOfMemoryException whose inner exception is a
                        // NullReferenceException is swallowed; any other one is rethrown with its
                        // stack trace intact.
                        dgvBlank.Dispose();
                    }
                    catch (OutOfMemoryException oex)
                    {
                        //Ignore this exception, inner is System.NullReferenceException
                        if (oex.InnerException == null || !(oex.InnerException is NullReferenceException))
                        {
                            throw;
                        }
                    }
                    dgvBlank = null;
                }

                //Unregister event handler
                if (dataProvider != null)
                {
                    // The provider's events hold references to this control, so detaching lets it
                    // be collected and stops handlers from running against disposed controls.
                    dataProvider.BlankDataChanged -= OnBlankDataChanged;
                    dataProvider.CalculationChanged -= OnCalulationChanged;
                    dataProvider.GridSelectionChanged -= OnGridSelectionChanged;
                    dataProvider.RegionChanged -= OnTextboxRegionChanged;
                }

            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.DataGridView dgvBlank;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel pCalculation;
        private System.Windows.Forms.Label lblAvg;
        private System.Windows.Forms.Label lblMax;
        private System.Windows.Forms.Label lblBg;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tbRegion;
        private System.Windows.Forms.Button btnBlankClipboard;
        private System.Windows.Forms.Button btnBlankReset;
        private System.Windows.Forms.Button btnBlankLoad;
        private System.Windows.Forms.TextBox tbPredetermined;
        private System.Windows.Forms.RadioButton rbSelectRegion;
        private System.Windows.Forms.RadioButton rbPredetermined;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton rbWell;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label7;

        /// <summary>
        /// Builds the layout and wires the handlers. The grid's SelectionChanged is attached here
        /// at first, which is why EnableSelectionInGrid and DisableSelectionInGrid remove it before
        /// adding it. All three radio buttons share OnBlankDefinitionTypeChanged.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataLoadAbsorbanceControl));
            this.dgvBlank = new System.Windows.Forms.DataGridView();
            this.label2 = new System.Windows.Forms.Label();
            this.pCalculation = new System.Windows.Forms.Panel();
            this.lblAvg = new System.Windows.Forms.Label();
            this.lblMax = new System.Windows.Forms.Label();
            this.lblBg = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.tbRegion = new System.Windows.Forms.TextBox();
            this.btnBlankClipboard = new System.Windows.Forms.Button();
            this.btnBlankReset = new System.Windows.Forms.Button();
            this.btnBlankLoad = new System.Windows.Forms.Button();
            this.rbWell = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.rbPredetermined = new System.Windows.Forms.RadioButton();
            this.rbSelectRegion = new System.Windows.Forms.RadioButton();
            this.tbPredetermined = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label7 = new System.Windows.Forms.Label();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvBlank)).BeginInit();
            this.pCalculation.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.label7);
            this.panel2.Controls.Add(this.groupBox2);
            this.panel2.Size = new System.Drawing.Size(1017, 497);
            this.panel2.Controls.SetChildIndex(this.groupBox2, 0);
            this.panel2.Controls.SetChildIndex(this.label7, 0);
            // 
            // dgvBlank
            // 
            this.dgvBlank.AllowUserToAddRows = false;
            this.dgvBlank.AllowUserToDeleteRows = false;
            this.dgvBlank.AllowUserToResizeColumns = false;
            this.dgvBlank.AllowUserToResizeRows = false;
            this.dgvBlank.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvBlank.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvBlank.DefaultCellStyle = dataGridViewCellStyle1;
            this.dgvBlank.Location = new System.Drawing.Point(9, 42);
            this.dgvBlank.Name = "dgvBlank";
            this.dgvBlank.ReadOnly = true;
            this.dgvBlank.RowHeadersVisible = false;
            this.dgvBlank.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.dgvBlank.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvBlank.Size = new System.Drawing.Size(485, 200);
            this.dgvBlank.TabIndex = 13;
            this.dgvBlank.TabStop = false;
            this.dgvBlank.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.OnDataBindingComplete);
            this.dgvBlank.SelectionChanged += new System.EventHandler(this.OnDataGridViewSelectionChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 26);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(84, 13);
            this.label2.TabIndex = 14;
            this.label2.Text = "Blank plate (AU)";
            // 
            // pCalculation
            // 
            this.pCalculation.BackColor = System.Drawing.SystemColors.ControlDark;
            this.pCalculation.Controls.Add(this.lblAvg);
            this.pCalculation.Controls.Add(this.lblMax);
            this.pCalculation.Controls.Add(this.lblBg);
            this.pCalculation.Controls.Add(this.label6);
            this.pCalculation.Controls.Add(this.label5);
            this.pCalculation.Controls.Add(this.label4);
            this.pCalculation.Location = new System.Drawing.Point(29, 391);
            this.pCalculation.Name = "pCalculation";
            this.pCalculation.Size = new System.Drawing.Size(233, 51);
            this.pCalculation.TabIndex = 24;
            // 
            // lblAvg
            // 
            this.lblAvg.Location = new System.Drawing.Point(152, 33);
            this.lblAvg.Name = "lblAvg";
            this.lblAvg.Size = new System.Drawing.Size(66, 13);
            this.lblAvg.TabIndex = 25;
            this.lblAvg.Text = "NaN";
            this.lblAvg.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblMax
            // 
            this.lblMax.Location = new System.Drawing.Point(152, 20);
            this.lblMax.Name = "lblMax";
            this.lblMax.Size = new System.Drawing.Size(66, 13);
            this.lblMax.TabIndex = 24;
            this.lblMax.Text = "NaN";
            this.lblMax.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblBg
            // 
            this.lblBg.Location = new System.Drawing.Point(149, 6);
            this.lblBg.Name = "lblBg";
            this.lblBg.Size = new System.Drawing.Size(69, 13);
            this.lblBg.TabIndex = 23;
            this.lblBg.Text = "NaN";
            this.lblBg.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(20, 33);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(74, 13);
            this.label6.TabIndex = 22;
            this.label6.Text = "Average error:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(20, 20);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(54, 13);
            this.label5.TabIndex = 21;
            this.label5.Text = "Max error:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(20, 7);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(111, 13);
            this.label4.TabIndex = 20;
            this.label4.Text = "Background (median):";
            // 
            // tbRegion
            // 
            this.tbRegion.Location = new System.Drawing.Point(169, 357);
            this.tbRegion.Name = "tbRegion";
            this.tbRegion.Size = new System.Drawing.Size(73, 20);
            this.tbRegion.TabIndex = 6;
            this.tbRegion.Text = "H11:H12";
            this.tbRegion.TextChanged += new System.EventHandler(this.OnRegionTextChanged);
            // 
            // btnBlankClipboard
            // 
            this.btnBlankClipboard.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnBlankClipboard.Location = new System.Drawing.Point(123, 248);
            this.btnBlankClipboard.Name = "btnBlankClipboard";
            this.btnBlankClipboard.Size = new System.Drawing.Size(130, 23);
            this.btnBlankClipboard.TabIndex = 4;
            this.btnBlankClipboard.Text = "Paste from Clipboard";
            this.btnBlankClipboard.UseVisualStyleBackColor = true;
            this.btnBlankClipboard.Click += new System.EventHandler(this.OnBlankClipboardClicked);
            // 
            // btnBlankReset
            // 
            this.btnBlankReset.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnBlankReset.Location = new System.Drawing.Point(259, 248);
            this.btnBlankReset.Name = "btnBlankReset";
            this.btnBlankReset.Size = new System.Drawing.Size(75, 23);
            this.btnBlankReset.TabIndex = 5;
            this.btnBlankReset.Text = "Reset";
            this.btnBlankReset.UseVisualStyleBackColor = true;
            this.btnBlankReset.Click += new System.EventHandler(this.OnResetBlank);
            // 
            // btnBlankLoad
            // 
            this.btnBlankLoad.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnBlankLoad.Location = new System.Drawing.Point(9, 248);
            this.btnBlankLoad.Name = "btnBlankLoad";
            this.btnBlankLoad.Size = new System.Drawing.Size(108, 23);
            this.btnBlankLoad.TabIndex = 3;
            this.btnBlankLoad.Text = "Load from File...";
            this.btnBlankLoad.UseVisualStyleBackColor = true;
            this.btnBlankLoad.Click += new System.EventHandler(this.OnBlankLoadClicked);
            // 
            // rbWell
            // 
            this.rbWell.AutoSize = true;
            this.rbWell.Location = new System.Drawing.Point(9, 312);
            this.rbWell.Name = "rbWell";
            this.rbWell.Size = new System.Drawing.Size(141, 17);
            this.rbWell.TabIndex = 26;
            this.rbWell.TabStop = true;
            this.rbWell.Text = "Median of replicate wells";
            this.rbWell.UseVisualStyleBackColor = true;
            this.rbWell.CheckedChanged += new System.EventHandler(this.OnBlankDefinitionTypeChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 292);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(46, 13);
            this.label1.TabIndex = 27;
            this.label1.Text = "Method:";
            // 
            // rbPredetermined
            // 
            this.rbPredetermined.AutoSize = true;
            this.rbPredetermined.Location = new System.Drawing.Point(9, 335);
            this.rbPredetermined.Name = "rbPredetermined";
            this.rbPredetermined.Size = new System.Drawing.Size(154, 17);
            this.rbPredetermined.TabIndex = 28;
            this.rbPredetermined.TabStop = true;
            this.rbPredetermined.Text = "Predetermined blank value:";
            this.rbPredetermined.UseVisualStyleBackColor = true;
            this.rbPredetermined.CheckedChanged += new System.EventHandler(this.OnBlankDefinitionTypeChanged);
            // 
            // rbSelectRegion
            // 
            this.rbSelectRegion.AutoSize = true;
            this.rbSelectRegion.Location = new System.Drawing.Point(9, 358);
            this.rbSelectRegion.Name = "rbSelectRegion";
            this.rbSelectRegion.Size = new System.Drawing.Size(144, 17);
            this.rbSelectRegion.TabIndex = 29;
            this.rbSelectRegion.TabStop = true;
            this.rbSelectRegion.Text = "Median of selected wells:";
            this.rbSelectRegion.UseVisualStyleBackColor = true;
            this.rbSelectRegion.CheckedChanged += new System.EventHandler(this.OnBlankDefinitionTypeChanged);
            // 
            // tbPredetermined
            // 
            this.tbPredetermined.Enabled = false;
            this.tbPredetermined.Location = new System.Drawing.Point(169, 332);
            this.tbPredetermined.Name = "tbPredetermined";
            this.tbPredetermined.Size = new System.Drawing.Size(45, 20);
            this.tbPredetermined.TabIndex = 30;
            this.tbPredetermined.TextChanged += new System.EventHandler(this.OnPredeterminedTextChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.pCalculation);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.tbRegion);
            this.groupBox2.Controls.Add(this.dgvBlank);
            this.groupBox2.Controls.Add(this.btnBlankLoad);
            this.groupBox2.Controls.Add(this.tbPredetermined);
            this.groupBox2.Controls.Add(this.btnBlankReset);
            this.groupBox2.Controls.Add(this.rbSelectRegion);
            this.groupBox2.Controls.Add(this.btnBlankClipboard);
            this.groupBox2.Controls.Add(this.rbPredetermined);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.rbWell);
            this.groupBox2.Location = new System.Drawing.Point(513, 43);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(500, 449);
            this.groupBox2.TabIndex = 31;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Define background level";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(40, 329);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(340, 55);
            this.label7.TabIndex = 32;
            this.label7.Text = resources.GetString("label7.Text");
            // 
            // DataLoadAbsorbanceControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "DataLoadAbsorbanceControl";
            this.Size = new System.Drawing.Size(1017, 497);
            this.Load += new System.EventHandler(this.OnLoad);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvBlank)).EndInit();
            this.pCalculation.ResumeLayout(false);
            this.pCalculation.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
