/*
 * Displays replicate measurements in a WinForms control made of two linked grids and an NPlot
 * scatter plot, all fed by the ReplicateViewDataProvider passed to Init. The user can choose
 * experimental conditions in the main grid, choose replicate rows in the second grid, or click
 * points on the plot. Each choice goes to the provider, which raises events that rebind the grids
 * and redraw the plot. Setting a grid selection or a combo index from code raises the same
 * WinForms events a user would, so several boolean flags mute handlers while the control copies
 * provider state back into the UI. Init must run once before any interaction, and Dispose detaches
 * every provider handler and disposes the provider.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using Mimera.Htpd.Gui.DataProviders;

using NPlot;
using NPlot.Windows;

namespace Mimera.Htpd.Gui.Controls
{
    /// <summary>
    /// Holds one provider for its lifetime, and routes every UI-to-provider path through a handler
    /// guarded by one or more of the flags below.
    /// </summary>
    public class ReplicateViewControl : UserControl
    {
        /// <summary>
        /// Half-width in screen pixels of the hit-test box: a cursor at (100, 50) tests the world
        /// area between pixels (97, 47) and (103, 53).
        /// </summary>
        private const int FUZZYNESS = 3;
        /// <summary>
        /// Format for every Single column in both grids, so 1.23456 shows as "1.235".
        /// </summary>
        private const string FORMATVALUE = "F3";

        // Actual dataProvider and handlers for the provider events
        private ReplicateViewDataProvider dataProvider;

        // Is set by the dgwMain_Sorted event handler so the selection
        // of the dgwMain_SelectionChanged is only done once.
        private bool isSortingMainTable;

        // Is set by the dgwReplicates_SelectionChanged event handler
        // so that the dgwReplicates_SelectionChanged is only done once.
        private bool isSelectingFromGraph;

        // Plot that contains the selected data points
        private PointPlot selectedPlot;

        // Plot that contains the hover data points
        private PointPlot hoverPlot;

        // Plot that contains the excluded data points
        private PointPlot excludedPlot;

        // Same as "visible" for the binding controls, handled by
        // DataProvider, but is also set to true when "isSelectingFromGraph
        private bool supressReplicatesSelectedEvent;

        // Same as "visible" for the binding controls, handled by
        // DataProvider, but is also set to true when data is missing
        // eg. when the provider hasn't set the combobox values.
        // The state of the variable is saved between setting this
        // true/false because it will fire an event to the dataProvider
        // which will fire an event and consequently calls the update
        // of the combobox.
        private bool supressSelectedDataTypeChangedEvent;
        /// <summary>
        /// Mutes dgwMain_SelectionChanged while the control rebinds the main grid and restores its
        /// selection from the provider.
        /// </summary>
        private bool supressSelectedMainRowEvent;
        /// <summary>
        /// Mutes cboStep_SelectedIndexChanged while the step list is bound, so the index reset that
        /// binding causes is not written to the provider.
        /// </summary>
        private bool supressSelectedStepEvent;
        /// <summary>
        /// Set while DrawViewFirstTime binds every control; most handlers return at once while it
        /// is true, but cboStep_SelectedIndexChanged does not check it.
        /// </summary>
        private bool supressAllEvents;

        public ReplicateViewControl()
        {
            InitializeComponent();

            // To avoid "collapsing the whole datagri on sort. (Mono throws on a null cell; it is a no-op on .NET.)
            if (dgwMain.FirstDisplayedCell != null) dgwMain.FirstDisplayedCell = null;
        }

        /// <summary>
        /// Attaches the provider once; a second call throws. Handlers are subscribed before
        /// GenerateData so events it raises already reach this control, and
        /// SelectedConditionsChanged shares the replicate-table handler so a new condition
        /// selection rebinds the replicate grid.
        /// </summary>
        public void Init(ReplicateViewDataProvider provider)
        {
            if (dataProvider != null)
            {
                throw new Component.DataProviderExistsException();
            }

            this.dataProvider = provider;
            this.dataProvider.DataTypesChanged += dataProvider_DataTypesChanged;
            this.dataProvider.MainDataChanged += dataProvider_MainDataChanged;
            this.dataProvider.ReplicateDataChanged += dataProvider_ReplicateDataChanged;
            this.dataProvider.SelectedConditionsChanged += dataProvider_ReplicateDataChanged;
            this.dataProvider.SortOrderChanged += new EventHandler(dataProvider_SortOrderChanged);
            this.dataProvider.SelectedReplicatesChanged += dataProvider_SelectedReplicatesChanged;
            this.dataProvider.GenerateData();

            // Binding a DataSource moves the combo to index 0 and raises SelectedIndexChanged; the
            // flag keeps that reset from overwriting the provider's step before DrawViewFirstTime
            // applies it.
            supressSelectedStepEvent = true;
            this.cboStep.DataSource = this.dataProvider.Steps;
            supressSelectedStepEvent = false;

            DrawViewFirstTime();
        }

        /// <summary>
        /// Mirrors a provider-side replicate change, such as one from a graph click, into both
        /// grids and the selected-point markers. It returns when the change came from the replicate
        /// grid or from a graph operation, and before the main grid is bound.
        /// </summary>
        private void dataProvider_SelectedReplicatesChanged(object sender, EventArgs e)
        {
            if (supressReplicatesSelectedEvent || isSelectingFromGraph || this.dgwMain.DataSource == null)
            {
                return;
            }

            // to kill the dgwMain_SelectionChanged event
            isSelectingFromGraph = true;
            this.SetSelectionStateOnMainTableRows();
            isSelectingFromGraph = false;

            // make sure the same replicates are selected
            // in the dgw, don't generat the event again
            this.supressReplicatesSelectedEvent = true;
            SetSelectionStateOnReplicateTableRows();
            this.supressReplicatesSelectedEvent = false;

            // Passing true restores the saved axis limits after the blue markers are replaced and
            // repaints at once.
            UpdateSelectedOnGraph(true);
        }

        private void dataProvider_SortOrderChanged(object sender, EventArgs e)
        {
            UpdatePlot();
        }

        private void dataProvider_DataTypesChanged(object sender, EventArgs e)
        {
            if (supressAllEvents)
            {
                return;
            }

            // Rebinding resets the combo to index 0. The change handler is muted only when the
            // provider's type is not 0, because pushing 0 back is harmless when 0 is already
            // selected. The index set after the flag is cleared raises the handler again with the
            // provider's own value.
            supressSelectedDataTypeChangedEvent = this.dataProvider.SelectedDataType != 0;
            // Databind Combobox for data types
            cboDataType.DataSource = dataProvider.DataTypes;
            supressSelectedDataTypeChangedEvent = false;
            cboDataType.SelectedIndex = dataProvider.SelectedDataType;
        }

        /// <summary>
        /// Rebinds the main grid to the provider's table view, reapplies the selected conditions by
        /// value and rebuilds the whole plot.
        /// </summary>
        private void dataProvider_MainDataChanged(object sender, EventArgs e)
        {
            if (supressAllEvents)
            {
                return;
            }

            // to kill the dgwMain_SelectionChanged event
            supressSelectedMainRowEvent = true;

            // Rebinding raises dgwMain_DataSourceChanged, which formats the Single columns, and
            // also raises selection events that the flag above mutes.
            dgwMain.DataSource = dataProvider.MainTable.DefaultView;

            SetSelectionStateOnMainTableRows();

            supressSelectedMainRowEvent = false;

            UpdatePlot();
        }

        private void dataProvider_ReplicateDataChanged(object sender, EventArgs e)
        {
            if (supressAllEvents)
            {
                return;
            }

            // The datasouce is bound after !isSelectiongFromGraph is tested b/c the width
            // of the labels are dependent of the width of the grid.
            dgwReplicates.DataSource = dataProvider.ReplicateTable;

            // A rebind not driven by the graph selects every replicate row. SelectAll raises
            // dgwReplicates_SelectionChanged, which reports all row indexes to the provider.
            if (!isSelectingFromGraph)
            {
                dgwReplicates.SelectAll();
                return;
            }

            // to break event handling loops.
            supressReplicatesSelectedEvent = true;

            // move from object to an int id table
            List<int> list = new List<int>(dataProvider.SelectedReplicateTableIndexes);

            // select the same rows as which are selected in the graph
            foreach (DataGridViewRow row in dgwReplicates.Rows)
            {
                // Row.Index equals the position in ReplicateTable because
                // dgwMain_DataSourceChanged makes the replicate columns unsortable; provider
                // indexes {0, 2} select the first and third rows.
                row.Selected = list.Contains(row.Index);
            }

            supressReplicatesSelectedEvent = false;
        }

        /// <summary>
        /// Wired to the DataSourceChanged event of both grids, so it runs after every rebind of
        /// either grid and reapplies column settings to the newly generated columns.
        /// </summary>
        private void dgwMain_DataSourceChanged(object sender, EventArgs e)
        {
            DataGridView dgw = sender as DataGridView;
            if (dgw == null) { return; }

            // We do not want sorting for the replicate table
            foreach (DataGridViewColumn col in dgw.Columns)
            {
                if (dgw == dgwReplicates) { col.SortMode = DataGridViewColumnSortMode.NotSortable; }

                if (col.ValueType == typeof(Single))
                {
                    col.DefaultCellStyle.Format = FORMATVALUE;
                    col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                }
            }
        }

        private void cboStep_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (supressSelectedStepEvent) { return; }
            // Only user changes reach this line; the provider stores the new step.
            dataProvider.SelectedStep = cboStep.SelectedIndex;
        }

        private void cboDataType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (supressAllEvents) { return; }
            if (supressSelectedDataTypeChangedEvent) { return; }

            // Notify provider of change to let it generate new series data
            dataProvider.SelectedDataType = cboDataType.SelectedIndex;
        }

        private void dgwMain_SelectionChanged(object sender, EventArgs e)
        {
            if (supressAllEvents) { return; }
            if (supressSelectedMainRowEvent) { return; }

            // Rule, the replcate main has selected an item if
            //       a) no sorting has taken place.
            //       b) nothing is selected.
            if (dgwMain.SelectedRows.Count < 1 || isSortingMainTable) { return; }

            // Conditions are identified by the value in the provider's condition column, not by
            // row position, so the list is correct in any sort order. The cast requires that
            // column to hold int values.
            string exConColumnname = dataProvider.ConditionColumnName;

            List<int> list = new List<int>();

            // Use dataGridView1.SelectedRows since this will work even when sorting
            // the column
            foreach (DataGridViewRow row in dgwMain.SelectedRows)
            {
                list.Add((int)row.Cells[exConColumnname].Value);
            }

            // The provider's SelectedConditionsChanged event is wired to
            // dataProvider_ReplicateDataChanged, which rebinds the replicate grid for the new
            // conditions.
            dataProvider.SelectedConditions = list.ToArray();
        }

        /// <summary>
        /// Collects replicate row positions and hands them to the provider. It returns before the
        /// main grid has a data source, and stays quiet during exclude, include and graph-driven
        /// updates so the provider's own selection is not echoed back.
        /// </summary>
        private void dgwReplicates_SelectionChanged(object sender, EventArgs e)
        {
            if (supressAllEvents) { return; }
            if (dgwMain == null || dgwMain.DataSource == null) { return; }

            // DataGridView is bound, which means that it will fire the event
            // when they are not respective event is created by the user.
            List<int> list = new List<int>();

            // Use dataGridView1.SelectedRows since this will work even when sorting
            // the column
            foreach (DataGridViewRow row in dgwReplicates.SelectedRows)
            {
                list.Add(row.Index);
            }

            // Only notify the dataProvider on user activity, to prevent recursive loops.
            if (!this.isSelectingFromGraph)
            {
                dataProvider.SetSelectedReplicates(list.ToArray());
            }
        }

        // Catches the mouse down event on the graph
        private void plotSurface_MouseDown(object sender, MouseEventArgs e)
        {
            // Null means the plot has not been drawn yet or the hit test failed, and an empty
            // array means nothing is under the cursor. Both leave the selection unchanged.
            HitTestResultItem[] list = GetHitTestRows(e.Location);
            if (list == null || list.Length == 0) { return; }

            List<int> xs = new List<int>();
            List<float> ys = new List<float>();

            foreach (HitTestResultItem item in list)
            {
                xs.Add(item.X);
                ys.Add(item.Y);
            }

            // Each hit is split into parallel X and Y arrays of equal length, so the same index in
            // both arrays describes one point.
            dataProvider.SetGraphSelection(xs.ToArray(), ys.ToArray());

            // Sets the firstdisplayed row to the top.
            if (dgwMain.SelectedRows.Count > 0)
            {
                dgwMain.FirstDisplayedScrollingRowIndex = dgwMain.SelectedRows[0].Index;
            }
        }

        // Redraws the hover points.
        private void plotSurface_MouseMove(object sender, MouseEventArgs e)
        {
            HitTestResultItem[] list = GetHitTestRows(e.Location);
            // Only null stops here. An empty hit list still goes on, so UpdateHoverOnGraph can
            // remove the old hover markers when the returned item holds no points.
            if (list == null) { return; }

            ChartItem ch = dataProvider.CalculateHoverPlot(list);
            UpdateHoverOnGraph(ch);
        }

        // Because if the user presses a column header, and then drag it to the graph, it
        // might cause a exception stating that that "Selected = true can't be used when sorting"
        private void dgwMain_MouseLeave(object sender, EventArgs e)
        {
            isSortingMainTable = false;
        }

        private void dgwMain_MouseDown(object sender, MouseEventArgs e)
        {
            // A press on a column header starts a sort. The flag makes dgwMain_SelectionChanged
            // ignore the selection changes made during the sort until dgwMain_Sorted clears it.
            if (this.dgwMain.HitTest(e.X, e.Y).Type == DataGridViewHitTestType.ColumnHeader)
            {
                isSortingMainTable = true;
            }
        }

        // Sorting needs to be handled because the egl IsSelected == true doesn't work
        // for the sorted grid.
        private void dgwMain_Sorted(object sender, EventArgs e)
        {
            // Save the new col and order
            dataProvider.SetSorting(dgwMain.SortedColumn.Name, dgwMain.SortOrder);

            // Get back the selection state for anything that could be selected before the sorting.
            // Will also restore the replicate main windows
            SetSelectionStateOnMainTableRows();

            // Cleared only after the selection has been restored, so the restore is not reported
            // to the provider as a user choice.
            isSortingMainTable = false;

            // Sets the firstdisplayed row to the top.
            if (dgwMain.SelectedRows.Count > 0)
            {
                // Scrolls so the first selected condition is the top visible row.
                dgwMain.FirstDisplayedScrollingRowIndex = dgwMain.SelectedRows[0].Index;
            }
        }

        // The exclude/include events do not need to generate the ReplicateTable
        // selection event, so isSelectingFromGraph is set while they run.
        private void btnExclude_Click(object sender, EventArgs e)
        {
            // While this is set, replicate-table events raised by the provider copy its selection
            // into the grid instead of selecting every row, and
            // dataProvider_SelectedReplicatesChanged returns early.
            isSelectingFromGraph = true;

            // Get the selected items
            List<WellItem> li = new List<WellItem>();
            foreach (DataGridViewRow row in this.dgwReplicates.SelectedRows)
            {
                // Each selected row's Well text becomes a WellItem; for example, "C7" gives row
                // "C" and column 7.
                li.Add(ExtractDataPointCoordinates(row));
            }

            dataProvider.ExcludeDataPoint(li.ToArray());

            isSelectingFromGraph = false;

            // Sets the firstdisplayed row to the top.
            if (dgwMain.SelectedRows.Count > 0)
            {
                dgwMain.FirstDisplayedScrollingRowIndex = dgwMain.SelectedRows[0].Index;
            }
        }

        // We want to get the same functionlality as described in btnExclude_Click.
        private void btnInclude_Click(object sender, EventArgs e)
        {
            isSelectingFromGraph = true;

            // Get the selected items
            List<WellItem> li = new List<WellItem>();
            foreach (DataGridViewRow row in this.dgwReplicates.SelectedRows)
            {
                li.Add(ExtractDataPointCoordinates(row));
            }

            dataProvider.IncludeDataPoint(li.ToArray());

            isSelectingFromGraph = false;

            // Sets the firstdisplayed row to the top.
            if (dgwMain.SelectedRows.Count > 0)
            {
                dgwMain.FirstDisplayedScrollingRowIndex = dgwMain.SelectedRows[0].Index;
            }
        }

        /// <summary>
        /// Writes the current plot to an Enhanced Metafile that the user chooses, without the blue
        /// selected-point markers.
        /// </summary>
        private void btnSaveGraph_Click(object sender, EventArgs e)
        {
            if (this.sfdSaveGraph.ShowDialog() != DialogResult.OK) { return; }

            try
            {
                // Remove selected plot
                if (selectedPlot != null)
                {
                    plotSurface.Remove(selectedPlot, false);
                }

                using (Graphics gr = this.plotSurface.CreateGraphics())
                {
                    // The plot surface's device context is the reference for the metafile's
                    // resolution and units. It is released only after the metafile has been
                    // disposed.
                    IntPtr hdc = gr.GetHdc();

                    using (Metafile mf = new Metafile(sfdSaveGraph.FileName, hdc, EmfType.EmfOnly))
                    {
                        using (Graphics mfgr = Graphics.FromImage(mf))
                        {
                            // Draws into the metafile's Graphics at the on-screen client size, so
                            // the exported file has the same layout as the visible plot.
                            plotSurface.Draw(mfgr, this.plotSurface.ClientRectangle);
                        }
                    }
                    gr.ReleaseHdc(hdc);
                }

                // Restore selected plot
                if (selectedPlot != null)
                {
                    plotSurface.Add(selectedPlot);
                }
            }
            catch
            {
                // The message chosen depends only on whether a file already exists at the chosen
                // path.
                if (File.Exists(sfdSaveGraph.FileName))
                {
                    MessageBox.Show("An error occurred while trying to save the file. Verify that the target file doesn’t exist and is read-only."
                     , "Assist", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show("An error occurred while trying to save the file.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        // Cycle datatype
        private void buttonPrev_Click(object sender, EventArgs e)
        {
            // Steps back through the data types. At the first type it wraps to the previous step
            // and that step's last type: with 4 steps and 3 types, step 0 type 0 becomes step (0 +
            // 4 - 1) % 4 = 3, type 2.
            if (this.cboDataType.SelectedIndex > 0)
            {
                this.cboDataType.SelectedIndex--;
                return;
            }

            // Each assignment raises its combo's change handler, so the provider receives the new
            // step first and then the new data type.
            this.cboStep.SelectedIndex = (this.cboStep.SelectedIndex + this.cboStep.Items.Count - 1) % this.cboStep.Items.Count;
            this.cboDataType.SelectedIndex = this.cboDataType.Items.Count - 1;
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            // The forward counterpart: after the last type it moves to the next step and type 0,
            // so step 3 of 4 wraps to step 0.
            if (this.cboDataType.SelectedIndex + 1 < this.cboDataType.Items.Count)
            {
                this.cboDataType.SelectedIndex++;
                return;
            }

            this.cboStep.SelectedIndex = (this.cboStep.SelectedIndex + 1) % this.cboStep.Items.Count;
            this.cboDataType.SelectedIndex = 0;
        }

        #region UI/Plot helper methods

        /// <summary>
        /// Selects each main-grid row whose condition value is in the provider's SelectedConditions
        /// and deselects every other row. Matching by value keeps the result correct after sorting.
        /// </summary>
        private void SetSelectionStateOnMainTableRows()
        {
            string exConColumnname = dataProvider.ConditionColumnName;
            List<int> eiDataPoint = new List<int>(dataProvider.SelectedConditions);

            foreach (DataGridViewRow row in dgwMain.Rows)
            {
                row.Selected = eiDataPoint.Contains((int)row.Cells[exConColumnname].Value);
            }
        }

        /// <summary>
        /// Selects replicate rows by position from the provider's SelectedReplicateTableIndexes and
        /// deselects the rest.
        /// </summary>
        private void SetSelectionStateOnReplicateTableRows()
        {
            List<int> eiDataPoint = new List<int>(dataProvider.SelectedReplicateTableIndexes);

            foreach (DataGridViewRow row in dgwReplicates.Rows)
            {
                row.Selected = eiDataPoint.Contains(row.Index);
            }
        }

        /// <summary>
        /// Performs the first full render after Init. It binds the grids and combos with handlers
        /// muted, runs the main-data handler directly, copies the provider's replicate selection
        /// into the grid and then draws the plot.
        /// </summary>
        private void DrawViewFirstTime()
        {
            // Sets the binding sources to the list and bind the
            // comboboxes and also set the selection.
            supressAllEvents = true;
            this.dgwMain.DataSource = dataProvider.MainTable.DefaultView;
            this.cboDataType.DataSource = dataProvider.DataTypes;
            this.cboDataType.SelectedIndex = dataProvider.SelectedDataType;
            // cboStep_SelectedIndexChanged checks only its own flag, so this assignment also
            // writes the same step back to the provider.
            this.cboStep.SelectedIndex = dataProvider.SelectedStep;
            this.dgwReplicates.DataSource = dataProvider.ReplicateTable;
            supressAllEvents = false;

            // Set the grid
            this.dataProvider_MainDataChanged(this, null);

            // Select "standard" selected regardless of provider
            this.supressAllEvents = true;
            // Replicate rows are cleared and reselected from the provider with events muted, so
            // the provider is not told about its own selection.
            foreach (DataGridViewRow row in this.dgwReplicates.Rows)
            {
                row.Selected = false;
            }
            foreach (int i in dataProvider.SelectedReplicateTableIndexes)
            {
                this.dgwReplicates.Rows[i].Selected = true;
            }

            UpdatePlot();
            this.supressAllEvents = false;

            // Events are live again at this point. If no condition matched, selecting row 0
            // reports that condition to the provider, and replicate row 0 is then selected if the
            // replicate grid still has no selection.
            if (dgwMain.Rows.Count > 0 && dgwMain.SelectedRows.Count == 0)
            {
                dgwMain.Rows[0].Selected = true;

                if (dgwReplicates.Rows.Count > 0 && dgwReplicates.SelectedRows.Count == 0)
                {
                    dgwReplicates.Rows[0].Selected = true;
                }
            }
        }

        // The well is splitted up in a row character and a column number part.
        static private WellItem ExtractDataPointCoordinates(DataGridViewRow row)
        {
            // Matches one or more non-digit characters followed by one or more digits. "B12"
            // becomes "B:12" and splits into "B" and "12". A value that does not match is left
            // unchanged, so the split yields one part and reading part[1] throws.
            Regex wellsRegExp = new Regex("^(\\D+)(\\d{1,})$");

            string[] part = wellsRegExp.Replace((string)row.Cells["Well"].Value, "$1:$2").Split(':');
            return new WellItem(part[0], Convert.ToInt32(part[1], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Replaces the grey hover circles with the points in item and keeps the axis ranges that
        /// UpdatePlot set.
        /// </summary>
        private void UpdateHoverOnGraph(ChartItem item)
        {
            // Currently no plot
            plotSurface.Remove(hoverPlot, false);

            // No data to plot
            if (item.XValues.Length == 0)
            {
                this.plotSurface.Refresh();
                return;
            }

            // Save axis values to see if they need to be changed
            double worldMin1X = this.plotSurface.XAxis1.WorldMin;
            double worldMax1X = this.plotSurface.XAxis1.WorldMax;
            double worldMin1Y = this.plotSurface.YAxis1.WorldMin;
            double worldMax1Y = this.plotSurface.YAxis1.WorldMax;

            Pen p = new Pen(Color.Gray, 2.0f);
            Marker m = new Marker(Marker.MarkerType.Circle, 11, p);
            hoverPlot = new PointPlot(m);

            hoverPlot.AbscissaData = item.XValues;
            hoverPlot.OrdinateData = item.YValues;
            hoverPlot.ShowInLegend = false;

            plotSurface.Add(hoverPlot);

            this.plotSurface.XAxis1.WorldMin = worldMin1X;
            this.plotSurface.XAxis1.WorldMax = worldMax1X;
            this.plotSurface.YAxis1.WorldMin = worldMin1Y;
            this.plotSurface.YAxis1.WorldMax = worldMax1Y;

            this.plotSurface.Refresh();
        }

        /// <summary>
        /// Replaces the blue selected-point markers with the provider's current selection. When
        /// doRefresh is false, as in the call from UpdatePlot, it neither restores the saved limits
        /// nor repaints, and leaves both to the caller.
        /// </summary>
        private void UpdateSelectedOnGraph(bool doRefresh)
        {
            // Remove the selected plot, if it exists
            if (selectedPlot != null)
            {
                plotSurface.Remove(selectedPlot, false);
            }

            // These stay 0 when no axis exists yet, and they are written back only when an axis
            // exists.
            double worldMin1X = 0.0;
            double worldMax1X = 0.0;
            double worldMin1Y = 0.0;
            double worldMax1Y = 0.0;

            // Save axis values to see if they need to be changed
            if (plotSurface.XAxis1 != null)
            {
                worldMin1X = this.plotSurface.XAxis1.WorldMin;
                worldMax1X = this.plotSurface.XAxis1.WorldMax;
                worldMin1Y = this.plotSurface.YAxis1.WorldMin;
                worldMax1Y = this.plotSurface.YAxis1.WorldMax;
            }

            // Add the selected plot
            ChartItem ch = dataProvider.CalculateSelectedReplicates();

            if (ch.XValues.Length != 0)
            {
                Pen p = new Pen(Color.Blue, 2.0f);
                Marker m = new Marker(Marker.MarkerType.Circle, 11, p);
                selectedPlot = new PointPlot(m);

                selectedPlot.AbscissaData = ch.XValues;
                selectedPlot.OrdinateData = ch.YValues;
                selectedPlot.ShowInLegend = false;

                plotSurface.Add(selectedPlot);
            }
            else
            {
                // A null field tells btnSaveGraph_Click and the next call that no selected plot is
                // on the surface.
                selectedPlot = null;
            }

            if (doRefresh)
            {
                // Restore axis values if necessary
                if (plotSurface.XAxis1 != null)
                {
                    this.plotSurface.XAxis1.WorldMin = worldMin1X;
                    this.plotSurface.XAxis1.WorldMax = worldMax1X;
                    this.plotSurface.YAxis1.WorldMin = worldMin1Y;
                    this.plotSurface.YAxis1.WorldMax = worldMax1Y;
                }

                this.plotSurface.Refresh();
            }
        }

        /// <summary>
        /// Rebuilds the whole plot: black crosses for data points, red crosses for excluded points,
        /// the blue selection, an X axis labelled at 1, 2, 3 and so on, the title, the legend, the
        /// axis ranges, and a grey zero line when values are negative.
        /// </summary>
        private void UpdatePlot()
        {
            plotSurface.Clear();

            plotSurface.AutoScaleAutoGeneratedAxes = false;

            #region Points for plotting
            // Add the plot with data points
            ChartItem chExistingSteps = this.dataProvider.CalculateReplicatePlot();
            Pen dataPointPen = new Pen(Color.Black, 1.0f);
            PointPlot dataPointsPlot = new PointPlot(new Marker(Marker.MarkerType.Cross2, 7, dataPointPen));

            dataPointsPlot.AbscissaData = chExistingSteps.XValues;
            dataPointsPlot.OrdinateData = chExistingSteps.YValues;
            dataPointsPlot.Label = "Data Points";

            // An empty series is never added to the surface.
            if (chExistingSteps.XValues.Length != 0)
            {
                plotSurface.Add(dataPointsPlot);
            }

            // Add the plot for excluded data points
            ChartItem chExcluded = this.dataProvider.CalculateExcludedPlot();
            Pen excludedPlotPen = new Pen(Color.Red, 1.0f);
            Marker m = new Marker(Marker.MarkerType.Cross1, 7, excludedPlotPen);
            excludedPlot = new PointPlot(m);

            excludedPlot.AbscissaData = chExcluded.XValues;
            excludedPlot.OrdinateData = chExcluded.YValues;
            excludedPlot.Label = "Excluded Data Points";

            if (chExcluded.XValues.Length != 0)
            {
                plotSurface.Add(excludedPlot);
            }
            #endregion // Points for plotting

            // XAxis1 is null when nothing on the surface has produced axes; in that case only the
            // refresh at the end runs.
            if (this.plotSurface.XAxis1 != null)
            {
                // Built from the generated X axis, which it replaces below. It has one label per
                // entry in XAxisLabels, starting at position 1, so the second label sits at x = 2.
                LabelAxis la = new LabelAxis(plotSurface.XAxis1);

                Int32 index = 1;
                foreach (string s in dataProvider.XAxisLabels)
                {
                    la.AddLabel(s, index);
                    index++;
                }

                // NPlot does not support per tick color or styles.
                UpdateSelectedOnGraph(false);

                this.plotSurface.XAxis1 = la;

                // Sets title of plot & axises
                this.plotSurface.Title = "Replicates by experimental condition, " + this.dataProvider.Steps[this.dataProvider.SelectedStep] + ", " + dataProvider.DataTypes[this.dataProvider.SelectedDataType];
                this.plotSurface.XAxis1.Label = "Condition #";
                this.plotSurface.YAxis1.Label = dataProvider.YAxisLabel;

                // Expand the Y-axis label with offset &
                // Expand the X-axis.
                double maxUpperLimitX = chExistingSteps.XMax;
                if (chExcluded.XMax > maxUpperLimitX) { maxUpperLimitX = chExcluded.XMax; }
                double maxUpperLimitY = chExistingSteps.YMax;
                double minLowerLimitY = chExistingSteps.YMin;
                if (chExcluded.YMax > maxUpperLimitY) { maxUpperLimitY = chExcluded.YMax; }
                if (chExcluded.YMin < minLowerLimitY) { minLowerLimitY = chExcluded.YMin; }

                // Pads the X range by one unit: the left edge moves one below its generated
                // minimum and the right edge goes to one past the largest X, so an XMax of 5 gives
                // a WorldMax of 6.
                this.plotSurface.XAxis1.WorldMin -= 1.0;
                this.plotSurface.XAxis1.WorldMax = maxUpperLimitX + 1.0;

                // correct for negative numbers
                this.plotSurface.YAxis1.WorldMin = minLowerLimitY - (maxUpperLimitY * 0.1f);
                // Both Y margins are 10% of the largest value: a YMin of 2 and a YMax of 10 give a
                // range of 1 to 11, and a YMin of -5 and a YMax of 10 give -6 to 11.
                this.plotSurface.YAxis1.WorldMax = maxUpperLimitY * (1.0f + 0.1f);

                // Show legend
                this.plotSurface.Legend = new NPlot.Legend();
                this.plotSurface.Legend.Font = new Font(this.plotSurface.Legend.Font.FontFamily.Name, 10);
                this.plotSurface.Legend.BorderStyle = LegendBase.BorderType.Line;

                // Widens the X range, with a 0.2 margin, to cover every label position: with 5
                // labels and a WorldMax of 4, label 5 raises WorldMax to 5.2.
                for (int i = 1; i < this.dataProvider.XAxisLabels.Length + 1; i++)
                {
                    if (i > this.plotSurface.XAxis1.WorldMax) { this.plotSurface.XAxis1.WorldMax = i + 0.2; }
                    if (i < this.plotSurface.XAxis1.WorldMin) { this.plotSurface.XAxis1.WorldMin = i - 0.2; }
                }

                // Draw 0-line
                if (this.plotSurface.YAxis1.WorldMin < 0.0)
                {
                    // A two-point line at y = 0 spanning the current X range, drawn only when the
                    // lower Y limit is below zero.
                    LinePlot zeroLine = new LinePlot(new double[2], new double[2] { this.plotSurface.XAxis1.WorldMin, this.plotSurface.XAxis1.WorldMax });
                    zeroLine.ShowInLegend = false;
                    zeroLine.Color = Color.Gray;
                    plotSurface.Add(zeroLine);
                }
            }

            this.plotSurface.Refresh();
        }

        /// <summary>
        /// Converts a small pixel box around the cursor to world coordinates and asks the provider
        /// which points lie inside it. The axis caches are null before the plot is first drawn.
        /// </summary>
        private HitTestResultItem[] GetHitTestRows(Point mouseLocation)
        {
            if (plotSurface.PhysicalXAxis1Cache == null ||
                plotSurface.PhysicalYAxis1Cache == null)
            {
                // Data is missing
                return null;
            }

            try
            {
                // Create a new rectangle 3 scr. pixels x 3 scr. pixels dimention.
                Point p1 = new Point(mouseLocation.X - FUZZYNESS, mouseLocation.Y - FUZZYNESS);
                // Passing false for clipping lets points outside the plot area convert as well.
                double x1 = plotSurface.PhysicalXAxis1Cache.PhysicalToWorld(p1, false);
                double y1 = plotSurface.PhysicalYAxis1Cache.PhysicalToWorld(p1, false);

                Point p2 = new Point(mouseLocation.X + FUZZYNESS, mouseLocation.Y + FUZZYNESS);
                double x2 = plotSurface.PhysicalXAxis1Cache.PhysicalToWorld(p2, false);
                double y2 = plotSurface.PhysicalYAxis1Cache.PhysicalToWorld(p2, false);

                // With a normal Y axis, y1 comes from the upper screen corner and is the larger
                // world value; the provider receives the corners as converted.
                return this.dataProvider.GetHitTestRows(x1, x2, y1, y2);
            }
            catch
            {
                // Is thrown due to too low scale exponent. Also happens when plot has no data.
                return null;
            }
        }

        #endregion // UI/Plot helper methods

        #region Disposed/InitializeComponent

        /// <summary>
        /// Mutes handlers and disposes the child controls. It then detaches all six provider
        /// handlers before disposing the provider, so the provider cannot call into a control that
        /// is being torn down.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.supressReplicatesSelectedEvent = true;
                this.supressSelectedDataTypeChangedEvent = true;
                this.supressSelectedMainRowEvent = false;

                if (components != null)
                {
                    components.Dispose();
                    components = null;
                }

                if (this.helpButton1 != null)
                {
                    this.helpButton1.Dispose();
                    this.helpButton1 = null;
                }

                if (this.plotSurface != null)
                {
                    this.plotSurface.Dispose();
                    this.plotSurface = null;
                }

                if (this.dgwMain != null)
                {
                    // Crashes Backoffice Deployment project - but catch it just in case.
                    try
                    {
                        this.dgwMain.Dispose();
                    }
                    catch (OutOfMemoryException out_ex)
                    {
                        // Only an OutOfMemoryException wrapping a NullReferenceException is
                        // swallowed; one with any other inner exception, or with none, is
                        // rethrown.
                        if (out_ex.InnerException == null || !(out_ex.InnerException is System.NullReferenceException))
                        {
                            throw;
                        }
                    }

                    // The field is set to null whether or not Dispose threw.
                    this.dgwMain = null;
                }

                if (this.dgwReplicates != null)
                {
                    // Crashes Backoffice Deployment project - but catch it just in case.
                    try
                    {
                        this.dgwReplicates.Dispose();
                    }
                    catch (OutOfMemoryException out_ex)
                    {
                        if (out_ex.InnerException == null || !(out_ex.InnerException is System.NullReferenceException))
                        {
                            throw;
                        }
                    }

                    this.dgwReplicates = null;
                }

                if (this.sfdSaveGraph != null)
                {
                    this.sfdSaveGraph.Dispose();
                    this.sfdSaveGraph = null;
                }

                // Each handler is removed from the event it was added to in Init, including
                // SelectedConditionsChanged, which uses the replicate-table handler.
                if (dataProvider != null)
                {
                    this.dataProvider.DataTypesChanged -= dataProvider_DataTypesChanged;
                    this.dataProvider.MainDataChanged -= dataProvider_MainDataChanged;
                    this.dataProvider.ReplicateDataChanged -= dataProvider_ReplicateDataChanged;
                    this.dataProvider.SortOrderChanged -= dataProvider_SortOrderChanged;
                    this.dataProvider.SelectedConditionsChanged -= dataProvider_ReplicateDataChanged;
                    this.dataProvider.SelectedReplicatesChanged -= dataProvider_SelectedReplicatesChanged;

                    // Once Init has run, disposing the control also disposes the provider.
                    this.dataProvider.Dispose();
                    this.dataProvider = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReplicateViewControl));
            this.helpButton1 = new Mimera.Htpd.Gui.Component.HelpButton();
            this.btnSaveGraph = new System.Windows.Forms.Button();
            this.splitUpDown = new System.Windows.Forms.SplitContainer();
            this.splitLeftRight = new System.Windows.Forms.SplitContainer();
            this.pDGWMain = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.dgwMain = new System.Windows.Forms.DataGridView();
            this.pDWGReplicates = new System.Windows.Forms.Panel();
            this.btnInclude = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.btnExclude = new System.Windows.Forms.Button();
            this.dgwReplicates = new System.Windows.Forms.DataGridView();
            this.plotSurface = new PlotSurface2D();
            this.pBottom = new System.Windows.Forms.Panel();
            this.cboStep = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.pTop = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.buttonPrev = new System.Windows.Forms.Button();
            this.buttonNext = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.cboDataType = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.sfdSaveGraph = new System.Windows.Forms.SaveFileDialog();
            this.splitUpDown.Panel1.SuspendLayout();
            this.splitUpDown.Panel2.SuspendLayout();
            this.splitUpDown.SuspendLayout();
            this.splitLeftRight.Panel1.SuspendLayout();
            this.splitLeftRight.Panel2.SuspendLayout();
            this.splitLeftRight.SuspendLayout();
            this.pDGWMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgwMain)).BeginInit();
            this.pDWGReplicates.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgwReplicates)).BeginInit();
            this.pBottom.SuspendLayout();
            this.pTop.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // helpButton1
            // 
            this.helpButton1.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.helpButton1.Image = ((System.Drawing.Image)(resources.GetObject("helpButton1.Image")));
            this.helpButton1.Location = new System.Drawing.Point(6, 64);
            this.helpButton1.Name = "helpButton1";
            this.helpButton1.Size = new System.Drawing.Size(23, 23);
            this.helpButton1.TabIndex = 6;
            this.helpButton1.TabStop = false;
            this.helpButton1.TopicName = "Replicate View";
            this.helpButton1.UseVisualStyleBackColor = true;
            // 
            // btnSaveGraph
            // 
            this.btnSaveGraph.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnSaveGraph.Location = new System.Drawing.Point(6, 3);
            this.btnSaveGraph.Name = "btnSaveGraph";
            this.btnSaveGraph.Size = new System.Drawing.Size(92, 23);
            this.btnSaveGraph.TabIndex = 0;
            this.btnSaveGraph.Text = "Export Plot...";
            this.btnSaveGraph.UseVisualStyleBackColor = true;
            this.btnSaveGraph.Click += new System.EventHandler(this.btnSaveGraph_Click);
            // 
            // splitUpDown
            // 
            this.splitUpDown.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.splitUpDown.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitUpDown.Location = new System.Drawing.Point(0, 94);
            this.splitUpDown.Name = "splitUpDown";
            this.splitUpDown.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitUpDown.Panel1
            // 
            this.splitUpDown.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.splitUpDown.Panel1.Controls.Add(this.splitLeftRight);
            // 
            // splitUpDown.Panel2
            // 
            this.splitUpDown.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.splitUpDown.Panel2.Controls.Add(this.plotSurface);
            this.splitUpDown.Panel2.Controls.Add(this.pBottom);
            this.splitUpDown.Size = new System.Drawing.Size(752, 446);
            this.splitUpDown.SplitterDistance = 139;
            this.splitUpDown.TabIndex = 1;
            // 
            // splitLeftRight
            // 
            this.splitLeftRight.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.splitLeftRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitLeftRight.Location = new System.Drawing.Point(0, 0);
            this.splitLeftRight.Name = "splitLeftRight";
            // 
            // splitLeftRight.Panel1
            // 
            this.splitLeftRight.Panel1.Controls.Add(this.pDGWMain);
            // 
            // splitLeftRight.Panel2
            // 
            this.splitLeftRight.Panel2.Controls.Add(this.pDWGReplicates);
            this.splitLeftRight.Size = new System.Drawing.Size(752, 139);
            this.splitLeftRight.SplitterDistance = 388;
            this.splitLeftRight.TabIndex = 0;
            // 
            // pDGWMain
            // 
            this.pDGWMain.BackColor = System.Drawing.SystemColors.Info;
            this.pDGWMain.Controls.Add(this.label3);
            this.pDGWMain.Controls.Add(this.dgwMain);
            this.pDGWMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pDGWMain.Location = new System.Drawing.Point(0, 0);
            this.pDGWMain.Name = "pDGWMain";
            this.pDGWMain.Size = new System.Drawing.Size(388, 139);
            this.pDGWMain.TabIndex = 0;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 3);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(121, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Experimental conditions:";
            // 
            // dgwMain
            // 
            this.dgwMain.AllowUserToAddRows = false;
            this.dgwMain.AllowUserToDeleteRows = false;
            this.dgwMain.AllowUserToResizeRows = false;
            this.dgwMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dgwMain.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgwMain.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dgwMain.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgwMain.Location = new System.Drawing.Point(6, 19);
            this.dgwMain.Name = "dgwMain";
            this.dgwMain.ReadOnly = true;
            this.dgwMain.RowHeadersVisible = false;
            this.dgwMain.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgwMain.Size = new System.Drawing.Size(379, 116);
            this.dgwMain.TabIndex = 1;
            this.dgwMain.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dgwMain_MouseDown);
            this.dgwMain.MouseLeave += new System.EventHandler(this.dgwMain_MouseLeave);
            this.dgwMain.Sorted += new System.EventHandler(this.dgwMain_Sorted);
            this.dgwMain.DataSourceChanged += new System.EventHandler(this.dgwMain_DataSourceChanged);
            this.dgwMain.SelectionChanged += new System.EventHandler(this.dgwMain_SelectionChanged);
            // 
            // pDWGReplicates
            // 
            this.pDWGReplicates.BackColor = System.Drawing.SystemColors.Info;
            this.pDWGReplicates.Controls.Add(this.btnInclude);
            this.pDWGReplicates.Controls.Add(this.label5);
            this.pDWGReplicates.Controls.Add(this.btnExclude);
            this.pDWGReplicates.Controls.Add(this.dgwReplicates);
            this.pDWGReplicates.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pDWGReplicates.Location = new System.Drawing.Point(0, 0);
            this.pDWGReplicates.Name = "pDWGReplicates";
            this.pDWGReplicates.Size = new System.Drawing.Size(360, 139);
            this.pDWGReplicates.TabIndex = 0;
            // 
            // btnInclude
            // 
            this.btnInclude.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnInclude.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnInclude.Location = new System.Drawing.Point(116, 112);
            this.btnInclude.Name = "btnInclude";
            this.btnInclude.Size = new System.Drawing.Size(75, 23);
            this.btnInclude.TabIndex = 3;
            this.btnInclude.Text = "Include";
            this.btnInclude.UseVisualStyleBackColor = true;
            this.btnInclude.Click += new System.EventHandler(this.btnInclude_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(3, 3);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(272, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "Replicate data points (selected experimental conditions):";
            // 
            // btnExclude
            // 
            this.btnExclude.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnExclude.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnExclude.Location = new System.Drawing.Point(6, 112);
            this.btnExclude.Name = "btnExclude";
            this.btnExclude.Size = new System.Drawing.Size(104, 23);
            this.btnExclude.TabIndex = 2;
            this.btnExclude.Text = "Exclude Point(s)";
            this.btnExclude.UseVisualStyleBackColor = true;
            this.btnExclude.Click += new System.EventHandler(this.btnExclude_Click);
            // 
            // dgwReplicates
            // 
            this.dgwReplicates.AllowUserToAddRows = false;
            this.dgwReplicates.AllowUserToDeleteRows = false;
            this.dgwReplicates.AllowUserToResizeRows = false;
            this.dgwReplicates.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dgwReplicates.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgwReplicates.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dgwReplicates.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgwReplicates.Location = new System.Drawing.Point(6, 19);
            this.dgwReplicates.Name = "dgwReplicates";
            this.dgwReplicates.ReadOnly = true;
            this.dgwReplicates.RowHeadersVisible = false;
            this.dgwReplicates.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgwReplicates.Size = new System.Drawing.Size(351, 87);
            this.dgwReplicates.TabIndex = 1;
            this.dgwReplicates.DataSourceChanged += new System.EventHandler(this.dgwMain_DataSourceChanged);
            this.dgwReplicates.SelectionChanged += new System.EventHandler(this.dgwReplicates_SelectionChanged);
            // 
            // plotSurface
            // 
            this.plotSurface.AutoScaleAutoGeneratedAxes = false;
            this.plotSurface.AutoScaleTitle = false;
            this.plotSurface.BackColor = System.Drawing.SystemColors.Info;
            this.plotSurface.DateTimeToolTip = false;
            this.plotSurface.Dock = System.Windows.Forms.DockStyle.Fill;
            this.plotSurface.Legend = null;
            this.plotSurface.LegendZOrder = -1;
            this.plotSurface.Location = new System.Drawing.Point(0, 0);
            this.plotSurface.Name = "plotSurface";
            this.plotSurface.RightMenu = null;
            this.plotSurface.ShowCoordinates = false;
            this.plotSurface.Size = new System.Drawing.Size(752, 273);
            this.plotSurface.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            this.plotSurface.TabIndex = 0;
            this.plotSurface.Text = "plotSurface2D1";
            this.plotSurface.Title = "";
            this.plotSurface.TitleFont = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.plotSurface.XAxis1 = null;
            this.plotSurface.XAxis2 = null;
            this.plotSurface.YAxis1 = null;
            this.plotSurface.YAxis2 = null;
            this.plotSurface.MouseDown += new System.Windows.Forms.MouseEventHandler(this.plotSurface_MouseDown);
            this.plotSurface.MouseMove += new System.Windows.Forms.MouseEventHandler(this.plotSurface_MouseMove);
            // 
            // pBottom
            // 
            this.pBottom.BackColor = System.Drawing.SystemColors.Info;
            this.pBottom.Controls.Add(this.btnSaveGraph);
            this.pBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pBottom.Location = new System.Drawing.Point(0, 273);
            this.pBottom.Name = "pBottom";
            this.pBottom.Size = new System.Drawing.Size(752, 30);
            this.pBottom.TabIndex = 1;
            // 
            // cboStep
            // 
            this.cboStep.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboStep.FormattingEnabled = true;
            this.cboStep.Location = new System.Drawing.Point(41, 34);
            this.cboStep.Name = "cboStep";
            this.cboStep.Size = new System.Drawing.Size(151, 21);
            this.cboStep.TabIndex = 2;
            this.cboStep.SelectedIndexChanged += new System.EventHandler(this.cboStep_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 37);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(32, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Step:";
            // 
            // pTop
            // 
            this.pTop.Controls.Add(this.groupBox1);
            this.pTop.Controls.Add(this.label2);
            this.pTop.Controls.Add(this.helpButton1);
            this.pTop.Controls.Add(this.cboDataType);
            this.pTop.Controls.Add(this.label4);
            this.pTop.Controls.Add(this.cboStep);
            this.pTop.Controls.Add(this.label1);
            this.pTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pTop.Location = new System.Drawing.Point(0, 0);
            this.pTop.Name = "pTop";
            this.pTop.Size = new System.Drawing.Size(752, 94);
            this.pTop.TabIndex = 0;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.buttonPrev);
            this.groupBox1.Controls.Add(this.buttonNext);
            this.groupBox1.Location = new System.Drawing.Point(521, 14);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(91, 51);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Cycle";
            // 
            // buttonPrev
            // 
            this.buttonPrev.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonPrev.Location = new System.Drawing.Point(6, 19);
            this.buttonPrev.Name = "buttonPrev";
            this.buttonPrev.Size = new System.Drawing.Size(35, 23);
            this.buttonPrev.TabIndex = 0;
            this.buttonPrev.Text = "<";
            this.buttonPrev.UseVisualStyleBackColor = true;
            this.buttonPrev.Click += new System.EventHandler(this.buttonPrev_Click);
            // 
            // buttonNext
            // 
            this.buttonNext.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonNext.Location = new System.Drawing.Point(47, 19);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(35, 23);
            this.buttonNext.TabIndex = 1;
            this.buttonNext.Text = ">";
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(3, 6);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(263, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Browse the raw data set and remove outliers.";
            // 
            // cboDataType
            // 
            this.cboDataType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDataType.FormattingEnabled = true;
            this.cboDataType.Location = new System.Drawing.Point(270, 34);
            this.cboDataType.Name = "cboDataType";
            this.cboDataType.Size = new System.Drawing.Size(216, 21);
            this.cboDataType.TabIndex = 4;
            this.cboDataType.SelectedIndexChanged += new System.EventHandler(this.cboDataType_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(208, 37);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(56, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Data type:";
            // 
            // sfdSaveGraph
            // 
            this.sfdSaveGraph.DefaultExt = "emf";
            this.sfdSaveGraph.Filter = "Enhanced Metafile|*.emf";
            this.sfdSaveGraph.InitialDirectory = "c:\\";
            this.sfdSaveGraph.Title = "Export plot";
            // 
            // ReplicateViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitUpDown);
            this.Controls.Add(this.pTop);
            this.Name = "ReplicateViewControl";
            this.Size = new System.Drawing.Size(752, 540);
            this.splitUpDown.Panel1.ResumeLayout(false);
            this.splitUpDown.Panel2.ResumeLayout(false);
            this.splitUpDown.ResumeLayout(false);
            this.splitLeftRight.Panel1.ResumeLayout(false);
            this.splitLeftRight.Panel2.ResumeLayout(false);
            this.splitLeftRight.ResumeLayout(false);
            this.pDGWMain.ResumeLayout(false);
            this.pDGWMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgwMain)).EndInit();
            this.pDWGReplicates.ResumeLayout(false);
            this.pDWGReplicates.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgwReplicates)).EndInit();
            this.pBottom.ResumeLayout(false);
            this.pTop.ResumeLayout(false);
            this.pTop.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        private Mimera.Htpd.Gui.Component.HelpButton helpButton1;
        private System.Windows.Forms.SplitContainer splitUpDown;
        /// <summary>
        /// Shared by UpdatePlot, the hover and selection helpers, the mouse handlers and the
        /// export. The designer starts it with every axis null.
        /// </summary>
        private PlotSurface2D plotSurface;
        private System.Windows.Forms.SplitContainer splitLeftRight;
        private System.Windows.Forms.Panel pDGWMain;
        private System.Windows.Forms.Panel pDWGReplicates;
        /// <summary>
        /// Its rows carry a condition column named by the provider's ConditionColumnName, which is
        /// used to keep the selection across sorts.
        /// </summary>
        private System.Windows.Forms.DataGridView dgwMain;
        private System.Windows.Forms.ComboBox cboStep;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Its rows map one to one, by position, to the rows of ReplicateTable, and its columns are
        /// made unsortable.
        /// </summary>
        private System.Windows.Forms.DataGridView dgwReplicates;
        private System.Windows.Forms.Button btnExclude;
        private System.Windows.Forms.Button btnInclude;
        private System.Windows.Forms.Panel pTop;
        private System.Windows.Forms.ComboBox cboDataType;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnSaveGraph;
        private System.Windows.Forms.SaveFileDialog sfdSaveGraph;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel pBottom;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button buttonPrev;
        private System.Windows.Forms.Button buttonNext;
        #endregion // Disposed/InitializeComponent
    }
}
