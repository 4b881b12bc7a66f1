/*
 * Shows a sample plate as a read-only grid of 8 rows by 12 columns, and lets the user fill it from
 * a tab-separated text file or from clipboard text, or reset it, all through an IDataLoad provider
 * given once to Init. The buttons only call the provider. The grid is rebuilt from the provider's
 * collection data whenever the provider raises CollectionDataChanged, and each rebuild runs
 * OnDataBindingComplete, which styles the label column and greys out wells the layout disables.
 * Load failures appear as message boxes, and a blank-data mismatch lets the user either clear the
 * blank or go back to the previous collection. CellItemComparer orders cell items by row, then by
 * column.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Component.LoadData
{
    public class DataLoadAssayControl : UserControl
    {
        /// <summary>
        /// Shown in the banner label when the provider reports a partial blank plate; FULLTEXT is
        /// shown otherwise, and each text has its own background color below.
        /// </summary>
        protected const string PARTIALTEXT = "Experimental factors will not affect the blank values in this step.";
        protected const string FULLTEXT = "Experimental factors will affect the blank values in this step.";
        protected readonly Color PARTIALCOLOR = Color.PowderBlue;
        protected readonly Color FULLCOLOR = Color.Moccasin;

        public DataLoadAssayControl()
        {
            InitializeComponent(); ;
        }

        /// <summary>
        /// Must run before any button is used, since every handler dereferences dataProvider; a
        /// second call throws DataProviderExistsException instead of replacing the provider.
        /// </summary>
        public virtual void Init(IDataLoad provider)
        {
            if (dataProvider != null)
            {
                throw new DataProviderExistsException();
            }
            dataProvider = provider;

            // Subscribed before the first fill so that every later provider update redraws the
            // grid; Dispose removes this handler again.
            dataProvider.CollectionDataChanged += OnCollectionDataChanged;

            labelCollection.Text = "Sample plate";
            // The unit suffix is added only when the provider supplies a non-empty unit; for
            // example the unit AU gives "Sample plate (AU)".
            if (!string.IsNullOrEmpty(dataProvider.CollectionPlateUnit))
            {
                labelCollection.Text += " (" + dataProvider.CollectionPlateUnit + ")";
            }

            lblFullOrPartialPlate.Text = dataProvider.IsPartialBlankPlate ? PARTIALTEXT : FULLTEXT;
            lblFullOrPartialPlate.BackColor = dataProvider.IsPartialBlankPlate ? PARTIALCOLOR : FULLCOLOR;
            // Setting DataSource raises DataBindingComplete, which applies the label-column and
            // disabled-well styling; OnCollectionDataChanged repeats this same 8 by 12 conversion.
            gridCollection.DataSource = ConverterProvider.ToDataTable(dataProvider.CollectionData, 8, 12, true);
        }

        /// <summary>
        /// Passes the clipboard text to the provider without parsing it; the provider raises the
        /// exceptions caught below, and the grid refresh arrives through CollectionDataChanged, not
        /// from this method.
        /// </summary>
        private void OnCollectionClipboardClicked(object sender, EventArgs e)
        {
            try
            {
                string data = Clipboard.GetText();
                dataProvider.UpdateCollectionFromClipboard(data);
            }
            catch (FormatException)
            {
                MessageBox.Show("Wrong plate size or text format. \nPlease make sure the plate size is correct and use tab separated text files (see help for plate size and file formats).", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (IndexOutOfRangeException)
            {
                MessageBox.Show("Wrong plate size or text format. \nPlease make sure the plate size is correct and use tab separated text files (see help for plate size and file formats).", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (InvalidBlankDataException)
            {
                // Yes discards the loaded blank so the new collection is kept; No asks the
                // provider to restore the collection held before this paste.
                DialogResult clearBlank = MessageBox.Show("The loaded blank data does not match the collection data." +
                                                        Environment.NewLine + Environment.NewLine +
                                                        "Do you want to clear the loaded blank data and continue loading the collection data?", "Assist",
                                                        MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                if (clearBlank == DialogResult.Yes)
                {
                    dataProvider.ResetBlank();
                }
                else if (clearBlank == DialogResult.No)
                {
                    dataProvider.RevertToLastCollection();
                }
            }
        }

        private void OnCollectionLoadClicked(object sender, EventArgs e)
        {
            // Title and filter are set on every click; cancelling the dialog returns without
            // touching the provider.
            openFileDialog.Title = "Choose tabbed text file...";
            openFileDialog.Filter = "Text File|*.txt|All Files|*.*";

            if (openFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            try
            {
                dataProvider.UpdateCollectionFromFile(openFileDialog.FileName);
            }
            catch (InvalidWavelengthException)
            {
                MessageBox.Show("No matching wavelength was found in the specified file.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (FileNotFoundException)
            {
                MessageBox.Show("The specified file was not found. Please verify that the correct path was entered.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (DirectoryNotFoundException)
            {
                MessageBox.Show("The specified directory was not found. Please verify that the correct path was entered.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (IndexOutOfRangeException)
            {
                MessageBox.Show("The data file appears to be damaged or inconsistent. Check online help for supported file formats.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (FormatException)
            {
                MessageBox.Show("The file content is not formatted correctly. Check online help for supported file formats.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (UnauthorizedAccessException)
            {
                MessageBox.Show("Insufficient access rights for specified file.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (IOException)
            {
                // This general IOException handler must follow FileNotFoundException and
                // DirectoryNotFoundException, which derive from it, because C# requires the more
                // specific catches first.
                MessageBox.Show("Unable to access the specified file. Close all programs currently using the file and try again.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (InvalidBlankDataException)
            {
                // Same choice as in the clipboard handler: Yes clears the blank, No reverts to the
                // previous collection.
                DialogResult clearBlank = MessageBox.Show("The loaded blank data does not match the collection data. Do you want to clear the loaded blank data and continue loading the collection data?",
                                                        "Assist",
                                                        MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                if (clearBlank == DialogResult.Yes)
                {
                    dataProvider.ResetBlank();
                }
                else if (clearBlank == DialogResult.No)
                {
                    dataProvider.RevertToLastCollection();
                }
            }
        }

        /// <summary>
        /// Raised by the provider after its collection data changes; rebinding replaces the whole
        /// table and runs OnDataBindingComplete again.
        /// </summary>
        private void OnCollectionDataChanged(object sender, EventArgs e)
        {
            gridCollection.DataSource = ConverterProvider.ToDataTable(dataProvider.CollectionData, 8, 12, true);
        }

        /// <summary>
        /// Runs after every rebind, so the styling set here is applied again each time the data
        /// source changes.
        /// </summary>
        private void OnDataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            DataGridView dgv = (DataGridView)sender;

            // Fix the column at 20 pixel wide.
            dgv.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            dgv.Columns[0].Width = 20;

            foreach (DataGridViewRow row in dgv.Rows)
            {
                // The label column is painted like a header and keeps that look when it is
                // selected.
                row.Cells[0].Style.BackColor = SystemColors.Control;
                row.Cells[0].Style.SelectionBackColor = SystemColors.Control;
                row.Cells[0].Style.SelectionForeColor = SystemColors.ControlText;
                // Grey out each well that is not enabled in the current layout.
                string rowText = row.Cells[0].Value.ToString();
                // Column 0 holds the row label, so well columns start at 1 and the loop index
                // serves as the well's column number; the first data column is passed as 1
                // together with that row's label text.
                for (int col = 1; col < row.Cells.Count; col++)
                {
                    if (!dataProvider.IsWellEnabledInLayout(rowText, col))
                    {
                        // Disabled wells use the same Control colors for the normal and the
                        // selected state, so selecting them shows no highlight.
                        row.Cells[col].Style.BackColor = SystemColors.Control;
                        row.Cells[col].Style.SelectionBackColor = SystemColors.Control;
                        row.Cells[col].Style.SelectionForeColor = SystemColors.ControlText;
                    }
                }
            }

            // Sorting is turned off for every column, which keeps rows in the order the table
            // supplied.
            foreach (DataGridViewColumn column in dgv.Columns)
            {
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
            }
        }

        /// <summary>
        /// Clearing goes through the provider; the grid changes only when the provider raises
        /// CollectionDataChanged.
        /// </summary>
        private void OnResetCollection(object sender, EventArgs e)
        {
            dataProvider.ResetCollection();
        }

        /// <summary>
        /// Releases the grid, the file dialog and the designer components, then unsubscribes from
        /// and disposes the provider, so this control owns the provider passed to Init.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (gridCollection != null)
                {
                    try
                    {
                        gridCollection.Dispose();
                    }
                    catch (OutOfMemoryException ex)
                    {
                        // Only an OutOfMemoryException whose inner exception is a
                        // NullReferenceException is swallowed while the grid is disposed; any
                        // other is rethrown.
                        if (ex.InnerException == null || !(ex.InnerException is NullReferenceException))
                        {
                            throw;
                        }
                    }
                    gridCollection = null;
                }
                if (openFileDialog != null)
                {
                    openFileDialog.Dispose();
                    openFileDialog = null;
                }
                if (components != null)
                {
                    components.Dispose();
                    components = null;
                }
                if (dataProvider != null)
                {
                    dataProvider.CollectionDataChanged -= OnCollectionDataChanged;
                    dataProvider.Dispose();
                    dataProvider = null;
                }
            }
            base.Dispose(disposing);
        }

        #region Generated Code

#pragma warning disable 1591
        private IContainer components;
        /// <summary>
        /// Null until Init runs; set at most once, and disposed together with this control.
        /// </summary>
        protected IDataLoad dataProvider;
        protected internal Panel panel2;
        protected internal Label labelCollection;
        protected internal DataGridView gridCollection;
        protected internal Button buttonCollectionClipboard;
        protected internal Button buttonCollectionReset;
        protected internal Button buttonCollectionLoad;

        protected internal OpenFileDialog openFileDialog;
        private Label lblFullOrPartialPlate;
        private GroupBox groupBox1;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.panel2 = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.labelCollection = new System.Windows.Forms.Label();
            this.gridCollection = new System.Windows.Forms.DataGridView();
            this.buttonCollectionClipboard = new System.Windows.Forms.Button();
            this.buttonCollectionLoad = new System.Windows.Forms.Button();
            this.buttonCollectionReset = new System.Windows.Forms.Button();
            this.lblFullOrPartialPlate = new System.Windows.Forms.Label();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.panel2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridCollection)).BeginInit();
            this.SuspendLayout();
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.groupBox1);
            this.panel2.Controls.Add(this.lblFullOrPartialPlate);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(513, 329);
            this.panel2.TabIndex = 1;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.labelCollection);
            this.groupBox1.Controls.Add(this.gridCollection);
            this.groupBox1.Controls.Add(this.buttonCollectionClipboard);
            this.groupBox1.Controls.Add(this.buttonCollectionLoad);
            this.groupBox1.Controls.Add(this.buttonCollectionReset);
            this.groupBox1.Location = new System.Drawing.Point(5, 43);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(502, 279);
            this.groupBox1.TabIndex = 9;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Load the plate data";
            // 
            // labelCollection
            // 
            this.labelCollection.AutoSize = true;
            this.labelCollection.Location = new System.Drawing.Point(6, 26);
            this.labelCollection.Name = "lblCollection";
            this.labelCollection.Size = new System.Drawing.Size(92, 13);
            this.labelCollection.TabIndex = 7;
            this.labelCollection.Text = "Sample plate (AU)";
            // 
            // gridCollection
            // 
            this.gridCollection.AllowUserToAddRows = false;
            this.gridCollection.AllowUserToDeleteRows = false;
            this.gridCollection.AllowUserToResizeColumns = false;
            this.gridCollection.AllowUserToResizeRows = false;
            this.gridCollection.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.gridCollection.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.gridCollection.DefaultCellStyle = dataGridViewCellStyle1;
            this.gridCollection.Location = new System.Drawing.Point(9, 42);
            this.gridCollection.Name = "dgvCollection";
            this.gridCollection.ReadOnly = true;
            this.gridCollection.RowHeadersVisible = false;
            this.gridCollection.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.gridCollection.Size = new System.Drawing.Size(485, 200);
            this.gridCollection.TabIndex = 5;
            this.gridCollection.TabStop = false;
            this.gridCollection.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.OnDataBindingComplete);
            // 
            // buttonCollectionClipboard
            // 
            this.buttonCollectionClipboard.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonCollectionClipboard.Location = new System.Drawing.Point(123, 248);
            this.buttonCollectionClipboard.Name = "btnCollectionClipboard";
            this.buttonCollectionClipboard.Size = new System.Drawing.Size(130, 23);
            this.buttonCollectionClipboard.TabIndex = 1;
            this.buttonCollectionClipboard.Text = "Paste from Clipboard";
            this.buttonCollectionClipboard.UseVisualStyleBackColor = true;
            this.buttonCollectionClipboard.Click += new System.EventHandler(this.OnCollectionClipboardClicked);
            // 
            // buttonCollectionLoad
            // 
            this.buttonCollectionLoad.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonCollectionLoad.Location = new System.Drawing.Point(9, 248);
            this.buttonCollectionLoad.Name = "btnCollectionLoad";
            this.buttonCollectionLoad.Size = new System.Drawing.Size(108, 23);
            this.buttonCollectionLoad.TabIndex = 0;
            this.buttonCollectionLoad.Text = "Load from File...";
            this.buttonCollectionLoad.UseVisualStyleBackColor = true;
            this.buttonCollectionLoad.Click += new System.EventHandler(this.OnCollectionLoadClicked);
            // 
            // buttonCollectionReset
            // 
            this.buttonCollectionReset.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonCollectionReset.Location = new System.Drawing.Point(259, 248);
            this.buttonCollectionReset.Name = "btnCollectionReset";
            this.buttonCollectionReset.Size = new System.Drawing.Size(75, 23);
            this.buttonCollectionReset.TabIndex = 2;
            this.buttonCollectionReset.Text = "Reset";
            this.buttonCollectionReset.UseVisualStyleBackColor = true;
            this.buttonCollectionReset.Click += new System.EventHandler(this.OnResetCollection);
            // 
            // lblFullOrPartialPlate
            // 
            this.lblFullOrPartialPlate.BackColor = System.Drawing.Color.Orange;
            this.lblFullOrPartialPlate.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblFullOrPartialPlate.Location = new System.Drawing.Point(5, 9);
            this.lblFullOrPartialPlate.Name = "lblFullOrPartialPlate";
            this.lblFullOrPartialPlate.Size = new System.Drawing.Size(502, 20);
            this.lblFullOrPartialPlate.TabIndex = 8;
            this.lblFullOrPartialPlate.Text = "Full / Partial Plate";
            this.lblFullOrPartialPlate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // DataLoadAssayControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            // A derived control scales itself; scaling here too would scale its controls twice.
            this.AutoScaleMode = GetType() == typeof(DataLoadAssayControl) ? System.Windows.Forms.AutoScaleMode.Font : System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.panel2);
            this.DoubleBuffered = true;
            this.Name = "DataLoadAssayControl";
            this.Size = new System.Drawing.Size(513, 329);
            this.panel2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridCollection)).EndInit();
            this.ResumeLayout(false);

        }

#pragma warning restore 1591
        #endregion Generated Code
    }

    /// <summary>
    /// Orders cells row-major: by Row first, then by Column when the rows are equal, so (1,5) sorts
    /// before (2,0) and (2,0) before (2,3).
    /// </summary>
    public class CellItemComparer : IComparer<CellItem>
    {
        public int Compare(CellItem x, CellItem y)
        {
            int rowResult = x.Row.CompareTo(y.Row);

            if (rowResult != 0)
                return rowResult;
            else
                return x.Column.CompareTo(y.Column);
        }
    }
}
