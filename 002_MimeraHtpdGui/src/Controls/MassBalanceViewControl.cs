/*
 * Shows the provider's mass or percent table in a grid and charts the wells selected in it. The
 * provider holds the sort order, the unit flags and the selected well indexes, and the grid only
 * mirrors them. A rebind ends in OnDataBindingComplete, and a sort change raises SortOrderChanged;
 * both lead to RestoreSelection. RestoreSelection reselects the stored rows once the grid's own
 * binding work is done, and supressEvents keeps that selection from being reported back. Mouse and
 * key actions call UpdateSelectedWells, which passes the selected row indexes to the provider.
 * SelectedWellsChanged and SortOrderChanged then redraw the chart.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Mimera.Htpd.Gui.Component;
using Mimera.Htpd.Gui.DataProviders;
using Mimera.Htpd.Gui.Resources;
using NPlot;

namespace Mimera.Htpd.Gui.Controls
{
    /// <summary>
    /// The mass table of all wells (in µg or percent), sorted by a clicked column; the selected
    /// rows are charted as stacked bars of their masses per step.
    /// </summary>
    public class MassBalanceViewControl : UserControl
    {
        private MassBalanceViewDataProvider dataProvider;
        /// <summary>
        /// Set by Init, BindTable and RestoreSelection, and cleared only at the end of
        /// SelectStoredRows. While it is set, the unit handlers and UpdateSelectedWells ignore
        /// changes made by code.
        /// </summary>
        private bool supressEvents;
        private DataGridView dgwMain;
        private RadioButton rbMass;
        private RadioButton rbPercent;
        private CheckBox chkPlotPercent;
        private NPlot.Windows.PlotSurface2D plotSurface;
        private SaveFileDialog sfdExportTable;

        public MassBalanceViewControl()
        {
            InitializeComponent();
        }

        public void Init(MassBalanceViewDataProvider provider)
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
            dataProvider.SelectedWellsChanged += OnSelectedWellsChanged;
            dataProvider.SortOrderChanged += OnSortOrderChanged;
            supressEvents = true;
            rbPercent.Checked = dataProvider.ShowTableInPercentage;
            // rbMass is set explicitly as well, so both buttons match the provider even before
            // they switch each other off.
            rbMass.Checked = !rbPercent.Checked;
            chkPlotPercent.Checked = dataProvider.ShowPlotInPercentage;
            BindTable();
        }

        /// <summary>
        /// Shows the mass or percent table in the stored sort order; the stored well selection is
        /// restored once the grid has bound the rows.
        /// </summary>
        private void BindTable()
        {
            supressEvents = true;
            dataProvider.UpdateSortOrderFromIndex();
            dataProvider.SetSortOrderForTable();
            dgwMain.DataSource = dataProvider.ShowTableInPercentage ? dataProvider.GeneratePercentData() : dataProvider.GenerateMassData();
            dataProvider.SetSelectedWells(dataProvider.SelectedWellIndexes);
        }

        private void SelectStoredRows()
        {
            supressEvents = true;
            // Clearing the current cell first stops the grid's current row from staying selected
            // alongside the stored rows.
            dgwMain.CurrentCell = null;
            dgwMain.ClearSelection();
            foreach (int index in dataProvider.SelectedWellIndexes)
            {
                // Stored indexes past the table's end are skipped. For example, index 12 is
                // ignored when the table has 10 rows.
                if (index < dgwMain.Rows.Count)
                {
                    dgwMain.Rows[index].Selected = true;
                }
            }
            supressEvents = false;
        }

        private void OnDataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // The sort glyphs are read from DataView.Sort. With Sort "Mass DESC", the column whose
            // DataPropertyName is "Mass" gets the descending glyph. The trailing space in the
            // match keeps a column named "Mass2" from matching.
            DataView view = ((DataTable)dgwMain.DataSource).DefaultView;
            foreach (DataGridViewColumn column in dgwMain.Columns)
            {
                // Programmatic mode stops the grid from sorting by itself.
                // OnColumnHeaderMouseClick hands the sort to the provider instead.
                column.SortMode = DataGridViewColumnSortMode.Programmatic;
                column.HeaderCell.SortGlyphDirection = SortOrder.None;
                if (!String.IsNullOrEmpty(view.Sort) && view.Sort.StartsWith(column.DataPropertyName + " ", StringComparison.Ordinal))
                {
                    column.HeaderCell.SortGlyphDirection = view.Sort.EndsWith("DESC", StringComparison.Ordinal) ? SortOrder.Descending : SortOrder.Ascending;
                }
                if (column.ValueType == typeof(float) || column.ValueType == typeof(double))
                {
                    // Floating-point columns show two decimals, so 12.3456 appears as 12.35.
                    column.DefaultCellStyle.Format = "F2";
                }
            }
            RestoreSelection();
        }

        /// <summary>
        /// The grid makes its first row current once it has bound the rows, so the stored
        /// selection is put back after the pending messages.
        /// </summary>
        private void RestoreSelection()
        {
            supressEvents = true;
            if (IsHandleCreated)
            {
                // BeginInvoke throws while the control has no window handle, so the stored rows
                // are then selected at once.
                BeginInvoke(new MethodInvoker(SelectStoredRows));
            }
            else
            {
                SelectStoredRows();
            }
        }

        private void OnColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridViewColumn column = dgwMain.Columns[e.ColumnIndex];
            // The sort toggles. An ascending column becomes descending, and an unsorted or
            // descending column becomes ascending.
            SortOrder order = column.HeaderCell.SortGlyphDirection == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            dataProvider.SetSorting(column.DataPropertyName, order);
            // Only the clicked column keeps a glyph. All others are reset.
            foreach (DataGridViewColumn other in dgwMain.Columns)
            {
                other.HeaderCell.SortGlyphDirection = SortOrder.None;
            }
            column.HeaderCell.SortGlyphDirection = order;
        }

        /// <summary>
        /// Only the user's selection counts (a click on a cell or a key), since the grid also
        /// changes it by itself while binding.
        /// </summary>
        private void OnCellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            // RowIndex -1 is the header row, whose clicks are handled as sorting.
            if (e.RowIndex >= 0)
            {
                UpdateSelectedWells();
            }
        }

        private void UpdateSelectedWells()
        {
            if (supressEvents)
            {
                return;
            }
            List<int> rows = new List<int>();
            foreach (DataGridViewRow row in dgwMain.SelectedRows)
            {
                rows.Add(row.Index);
            }
            // SelectedRows follows the order of selection, so the indexes are sorted. Rows picked
            // as 5, 2, 7 reach the provider as 2, 5, 7.
            rows.Sort();
            dataProvider.SetSelectedWells(rows.ToArray());
        }

        private void OnSelectedWellsChanged(object sender, EventArgs e)
        {
            DrawPlot();
        }

        private void OnSortOrderChanged(object sender, EventArgs e)
        {
            RestoreSelection();
            DrawPlot();
        }

        private void OnTableUnitChanged(object sender, EventArgs e)
        {
            // Comparing with the provider's flag means only a real change of unit rebinds the
            // table.
            if (!supressEvents && rbPercent.Checked != dataProvider.ShowTableInPercentage)
            {
                dataProvider.ShowTableInPercentage = rbPercent.Checked;
                BindTable();
            }
        }

        private void OnPlotUnitChanged(object sender, EventArgs e)
        {
            if (!supressEvents)
            {
                dataProvider.ShowPlotInPercentage = chkPlotPercent.Checked;
                DrawPlot();
            }
        }

        /// <summary>
        /// One bar per selected well at x = 1, 2, ...; each step adds a segment in its colour on
        /// top of the steps before it.
        /// </summary>
        private void DrawPlot()
        {
            // Each item's YValues is read at the same positions as the well names, so
            // item.YValues[i] belongs to wells[i].
            ChartItem[] items = dataProvider.CalculateWellChartItems();
            string[] wells = dataProvider.SelectedWellNames;
            plotSurface.Clear();
            plotSurface.Title = "Mass balance of the selected wells";
            // bottom[i] is the current height of bar i, and top is the tallest stack, used later
            // for the y axis.
            double[] bottom = new double[wells.Length];
            double top = 0;
            foreach (ChartItem item in items)
            {
                for (int i = 0; i < wells.Length; i++)
                {
                    double y = item.YValues[i];
                    // Zero or negative values draw no segment and leave the stack height
                    // unchanged.
                    if (y > 0)
                    {
                        double x = i + 1;
                        // A closed rectangle 0.7 wide around x, given as y values then x values.
                        // For well 2 with bottom 10 and y 5, the corners are (1.65,10), (1.65,15),
                        // (2.35,15) and (2.35,10).
                        LinePlot outline = new LinePlot(new double[] { bottom[i], bottom[i] + y, bottom[i] + y, bottom[i], bottom[i] }, new double[] { x - 0.35, x - 0.35, x + 0.35, x + 0.35, x - 0.35 });
                        FilledRegion bar = new FilledRegion(outline, new LinePlot());
                        bar.Brush = new SolidBrush(item.Color);
                        plotSurface.Add(bar);
                        bottom[i] += y;
                        top = Math.Max(top, bottom[i]);
                    }
                }
                // An empty line with a thick pen draws nothing. It only adds one legend entry per
                // item in the item's colour, even if no bar used that item.
                LinePlot legendItem = new LinePlot(new double[0], new double[0]);
                legendItem.Label = item.Title;
                legendItem.Pen = new Pen(item.Color, 8);
                plotSurface.Add(legendItem);
            }
            // With no selected wells, no axes or legend are set, and the chart shows only its
            // title.
            if (wells.Length > 0)
            {
                // The range 0.5 to n+0.5 leaves half a unit beside the outer bars, and labels sit
                // at 1..n.
                LabelAxis xAxis = new LabelAxis(new Axis(0.5, wells.Length + 0.5));
                for (int i = 0; i < wells.Length; i++)
                {
                    xAxis.AddLabel(wells[i], i + 1);
                }
                xAxis.Label = "Well";
                plotSurface.XAxis1 = xAxis;
                LinearAxis yAxis = new LinearAxis();
                yAxis.WorldMin = 0;
                // The y axis gets 10% headroom, so a top of 80 gives 88. If every value is zero,
                // the range is 0 to 1.
                yAxis.WorldMax = top > 0 ? top * 1.1 : 1;
                yAxis.Label = dataProvider.ShowPlotInPercentage ? "Mass (%)" : "Mass (µg)";
                plotSurface.YAxis1 = yAxis;
                plotSurface.Legend = new Legend();
            }
            plotSurface.Refresh();
        }

        private void OnExportTableClicked(object sender, EventArgs e)
        {
            if (sfdExportTable.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            try
            {
                // The table currently bound is exported, so the file has the unit and order shown
                // on screen.
                dataProvider.ExportTable((DataTable)dgwMain.DataSource, sfdExportTable.FileName);
            }
            catch (Exception ex)
            {
                if (!(ex is IOException || ex is UnauthorizedAccessException))
                {
                    throw;
                }
                // If the file exists after the failure, the read-only message is chosen. Otherwise
                // the general save error is shown.
                MessageBox.Show(File.Exists(sfdExportTable.FileName) ? GUIResources.strErrorSaveFileReadOnly : GUIResources.strErrorSaveFile, GUIResources.strProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                sfdExportTable.Dispose();
                if (dataProvider != null)
                {
                    // The grid is unbound before the provider that produced its table is disposed.
                    dgwMain.DataSource = null;
                    dataProvider.SelectedWellsChanged -= OnSelectedWellsChanged;
                    dataProvider.SortOrderChanged -= OnSortOrderChanged;
                    dataProvider.Dispose();
                    dataProvider = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only rbMass is wired to OnTableUnitChanged. rbPercent sits in the same panel and
        /// switches with it, so that one handler sees every unit change. KeyUp is wired so that
        /// selection by keyboard also reaches the provider.
        /// </summary>
        private void InitializeComponent()
        {
            this.dgwMain = new DataGridView();
            this.rbMass = new RadioButton();
            this.rbPercent = new RadioButton();
            this.chkPlotPercent = new CheckBox();
            this.plotSurface = new NPlot.Windows.PlotSurface2D();
            this.sfdExportTable = new SaveFileDialog();
            SplitContainer splitter = new SplitContainer();
            FlowLayoutPanel pnlTable = new FlowLayoutPanel();
            Panel pnlPlot = new Panel();
            Button btnExport = new Button();
            ((System.ComponentModel.ISupportInitialize)this.dgwMain).BeginInit();
            splitter.SuspendLayout();
            this.SuspendLayout();

            this.rbMass.Text = "Mass (µg)";
            this.rbMass.AutoSize = true;
            this.rbMass.Margin = new Padding(3, 6, 3, 0);
            this.rbMass.CheckedChanged += new EventHandler(this.OnTableUnitChanged);
            this.rbPercent.Text = "Percent";
            this.rbPercent.AutoSize = true;
            this.rbPercent.Margin = new Padding(3, 6, 3, 0);
            btnExport.Text = "Export Table...";
            btnExport.AutoSize = true;
            btnExport.Click += new EventHandler(this.OnExportTableClicked);
            pnlTable.Dock = DockStyle.Top;
            pnlTable.Height = 30;
            pnlTable.Controls.AddRange(new Control[] { this.rbMass, this.rbPercent, btnExport });

            this.dgwMain.Dock = DockStyle.Fill;
            this.dgwMain.ReadOnly = true;
            this.dgwMain.AllowUserToAddRows = false;
            this.dgwMain.AllowUserToDeleteRows = false;
            this.dgwMain.RowHeadersVisible = false;
            this.dgwMain.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgwMain.MultiSelect = true;
            this.dgwMain.BackgroundColor = SystemColors.ControlLightLight;
            this.dgwMain.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(this.OnDataBindingComplete);
            this.dgwMain.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(this.OnColumnHeaderMouseClick);
            this.dgwMain.CellMouseUp += new DataGridViewCellMouseEventHandler(this.OnCellMouseUp);
            this.dgwMain.KeyUp += delegate { UpdateSelectedWells(); };

            this.chkPlotPercent.Text = "Plot in percent";
            this.chkPlotPercent.AutoSize = true;
            this.chkPlotPercent.Location = new Point(3, 6);
            this.chkPlotPercent.CheckedChanged += new EventHandler(this.OnPlotUnitChanged);
            pnlPlot.Dock = DockStyle.Top;
            pnlPlot.Height = 30;
            pnlPlot.Controls.Add(this.chkPlotPercent);
            this.plotSurface.Dock = DockStyle.Fill;
            this.plotSurface.BackColor = SystemColors.ControlLightLight;

            splitter.Dock = DockStyle.Fill;
            splitter.Orientation = Orientation.Horizontal;
            splitter.Panel1.Controls.Add(this.dgwMain);
            splitter.Panel1.Controls.Add(pnlTable);
            splitter.Panel2.Controls.Add(this.plotSurface);
            splitter.Panel2.Controls.Add(pnlPlot);
            splitter.Size = new Size(800, 560);
            splitter.SplitterDistance = 260;

            this.sfdExportTable.Title = "Export table";
            this.sfdExportTable.Filter = "Text File|*.txt|All Files|*.*";
            this.Controls.Add(splitter);
            this.Name = "MassBalanceViewControl";
            this.Size = new Size(800, 560);
            ((System.ComponentModel.ISupportInitialize)this.dgwMain).EndInit();
            splitter.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
