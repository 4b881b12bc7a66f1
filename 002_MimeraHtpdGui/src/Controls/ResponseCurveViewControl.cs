/*
 * Shows a response variable plotted against one chosen factor, with the same rows listed in a grid
 * beside the plot. Init binds the control to a single provider and subscribes to its
 * DataTableChanged, SelectedXChanged and SelectedYChanged events; the combo boxes, check box and
 * factor controls write the user's choices back to the provider, and those events drive the
 * reloads. Two flags guard against feedback loops: supressEvents stops the UI handlers from
 * writing to the provider while Init or Dispose set control values, and
 * SupressSelectionChangeEvent stops grid selection changes from redrawing highlights while code
 * reloads, selects or sorts rows. Moving over the plot finds nearby rows, selects them in the grid
 * and draws highlight squares; selecting grid rows draws the same squares. The last matched row
 * identifiers and coordinates are kept so a re-sort of the grid can restore both the selection and
 * the highlight.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Mimera.Htpd.Gui.Component;
using Mimera.Htpd.Gui.DataProviders;
using Mimera.Htpd.Gui.Forms;
using NPlot;

namespace Mimera.Htpd.Gui.Controls
{
	/// <summary>
	/// Summary description for ResponseCurvesView.
	/// </summary>
	public partial class ResponseCurveViewControl : UserControl
	{
        /// <summary>
        /// Half-width in pixels of the hit-test box around the mouse; a mouse at (100, 50) tests
        /// the box from (97, 47) to (103, 53) after conversion to world values.
        /// </summary>
        private const int FUZZYNESS = 3;
        /// <summary>
        /// Coordinates of the currently highlighted points, kept so sortOrderChanged can draw the
        /// highlight again after the grid is re-sorted.
        /// </summary>
        private List<Single> xaxisCoordinateCollection = new List<Single>();
        private List<Single> yaxisCoordinateCollection = new List<Single>();
        /// <summary>
        /// Display format for Single columns: three fixed decimals, so 1.5 shows as 1.500.
        /// </summary>
        private const string FORMATVALUE = "F3";
        /// <summary>
        /// Assigned once by Init; a second Init call throws while it is set.
        /// </summary>
        private ResponseCurveViewDataProvider dataProvider;
        /// <summary>
        /// The single extra plot layer used for highlighting; UpdateHoverOnGraph removes the
        /// previous one before adding a new one.
        /// </summary>
        private PointPlot hoverPlot = null;
        /// <summary>
        /// True while code itself changes the grid (rebinding, programmatic selection, sort
        /// bookkeeping), so SelectDataPoints returns at once instead of redrawing the highlight.
        /// </summary>
        private bool SupressSelectionChangeEvent = false;
        /// <summary>
        /// HTPDIndex values of the rows last matched by a plot hit test, or captured at a column
        /// header click; sortOrderChanged selects them again.
        /// </summary>
        private Int32[] rowIndexArray;
        /// <summary>
        /// True during Init and Dispose so the change handlers of the combo boxes, check box and
        /// factor controls do not write values back to the provider.
        /// </summary>
        private bool supressEvents;

        public ResponseCurveViewControl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

		}

       

        /// <summary>
        /// initializes the class
        /// </summary>
        public void Init(ResponseCurveViewDataProvider provider)
        {
            // Preconditions: a provider is required, and a control can be bound to only one
            // provider.
            if (provider == null) { throw new ArgumentNullException("provider"); }
            if (this.dataProvider != null) { throw new DataProviderExistsException(); }

            this.dataProvider = provider;
            // These subscriptions are removed again in Dispose before the provider is disposed.
            this.dataProvider.DataTableChanged += new EventHandler(dataProvider_DataTableChanged);
            this.dataProvider.SelectedXChanged += new EventHandler(dataProvider_SelectedXChanged);
            this.dataProvider.SelectedYChanged += new EventHandler(dataProvider_SelectedYChanged);

            // Setting SelectedIndex and Checked below raises the change handlers; with this flag
            // set they return early, so the provider is not handed back the values it just
            // supplied.
            this.supressEvents = true;

            // Items must be added before SelectedIndex is set, because the index has to lie within
            // the item list.
            this.cboYaxis.Items.AddRange(this.dataProvider.YAxisSelectionValues);
            this.cboYaxis.SelectedIndex = this.dataProvider.SelectedY;

            this.cboXaxis.Items.AddRange(this.dataProvider.XAxisSelectionValues);
            this.cboXaxis.SelectedIndex = this.dataProvider.SelectedX;

            this.cbShowIndividuals.Checked = this.dataProvider.ShowIndividualDataPoints;

            // Order matters: the table must be bound by DataTableChanged before SortTable can find
            // its columns.
            this.UpdateAdditionalFactorsControl();
            this.DataTableChanged();
            this.SortTable();
            this.supressEvents = false;
        }

        /// <summary>
        /// Sorts the datagridview so that it matches the last user sort order
        /// </summary>
        private void SortTable()
        {
            //get column index
            int index = 0;
            // Finds the column whose name matches the stored sort column; when none matches, index
            // stays 0 and the first column is used.
            for (int i = 0; i < this.dgwTable.Columns.Count; i++)
            {
                if (this.dgwTable.Columns[i].Name == dataProvider.SortColumn)
                {
                    index = i;
                    break;
                }
            }

            // With no columns there is nothing to sort, and Columns[index] would fail.
            if (this.dgwTable.Columns.Count == 0) { return; }

            //sort accordingly
            if (this.dataProvider.SortOrder == ListSortDirection.Ascending.ToString())
            {
                this.dgwTable.Sort(this.dgwTable.Columns[index],ListSortDirection.Ascending);
            }
            else if (this.dataProvider.SortOrder == ListSortDirection.Descending.ToString())
            {
                this.dgwTable.Sort(this.dgwTable.Columns[index],ListSortDirection.Descending);
            }
        }

        /// <summary>
        /// reloads the table and updates the graph
        /// </summary>
        private void DataTableChanged()
        {
            // Clearing and rebinding the data source changes the grid selection; the flag keeps
            // SelectDataPoints from running meanwhile.
            this.SupressSelectionChangeEvent = true;

            // Unbinding first means that when the selections are not valid the grid ends up empty
            // instead of showing old rows.
            this.dgwTable.DataSource = null;

            if (this.dataProvider.HasValidSelections)
            {
                this.dgwTable.DataSource = this.dataProvider.GetDataTable();

                // hide HTPDIndex column
                foreach (DataGridViewColumn column in this.dgwTable.Columns)
                {
                    // HTPDIndex holds the row identifiers used to match plot hits to grid rows; it
                    // is hidden but still read by SetRowSelection and dgwTable_CellMouseClick.
                    if (column.Name.Equals("HTPDIndex"))
                    {
                        column.Visible = false;
                    }
                    // if numeric type, show it with the right format
                    if (column.ValueType == typeof(Single))
                    {
                        column.DefaultCellStyle.Format = FORMATVALUE;
                        column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                    }
                }
            }
            // The graph is redrawn even when the selections are not valid, so the plot is cleared
            // as well.
            this.UpdateGraph();

            this.SupressSelectionChangeEvent = false;
        }

        /// <summary>
        /// update the additional factors area
        /// </summary>
        private void UpdateAdditionalFactorsControl()
        {
            // The factor controls are rebuilt from scratch each time, so the current x-axis factor
            // is never among them.
            this.fpAdditionalFactors.Controls.Clear();
            // index counts every entry of XAxisSelectionValues, including the skipped one, so each
            // control carries the factor's position in the provider's list; with factors A, B, C
            // and SelectedX 1, controls are built for A (0) and C (2).
            int index = 0;
            foreach (string label in this.dataProvider.XAxisSelectionValues)
            {
                // skip over the label that is currently being used as the x-axis
                // as we dont need to select a value for it
                if (index == this.dataProvider.SelectedX) { index++; continue; }

                AdditionalExperimentalFactorControl ctrl = new AdditionalExperimentalFactorControl(index);
                ctrl.FactorName = label;
                ctrl.SetValues(this.dataProvider.GetTreatments(index));
                ctrl.SetSelected(this.dataProvider.GetSelectedTreatment(index));
                ctrl.ValueChanged += new EventHandler<AdditionalExperimentalFactorEventArgs>(additionalFactorControl_ValueChanged);
                // Factors the provider reports as degenerate are still listed but cannot be
                // changed.
                ctrl.Enabled = !this.dataProvider.IsDegenerateVariable(index);
                this.fpAdditionalFactors.Controls.Add(ctrl);
                index++;
            }
        }

        /// <summary>
        /// updates the graph
        /// </summary>
        private void UpdateGraph()
        {
            // The wait cursor stays on for the whole rebuild and is reset after Refresh.
            this.Cursor = Cursors.WaitCursor;

            this.plotSurface.Clear();

            if (this.dataProvider.HasValidSelections)
            {
                // User limits are used only when both axis options exist and none of the four
                // values is NaN; otherwise the bounds start at inverted extremes so the first
                // series' minimum and maximum replace them.
                bool noLimitsProvided = true;
                Double minX = Double.MaxValue;
                Double minY = Double.MaxValue;
                Double maxX = Double.MinValue;
                Double maxY = Double.MinValue;

                if ((this.dataProvider.XAxisplotOptions != null) && (this.dataProvider.YAxisplotOptions!=null))
                {
                    minX = this.dataProvider.XAxisplotOptions.Minimum;
                    maxX = this.dataProvider.XAxisplotOptions.Maximum;
                    minY = this.dataProvider.YAxisplotOptions.Minimum;
                    maxY = this.dataProvider.YAxisplotOptions.Maximum;
                    if (Double.IsNaN(minX) || Double.IsNaN(maxX) || Double.IsNaN(minY) || Double.IsNaN(maxY))
                    {
                        noLimitsProvided = true;
                        minX = Double.MaxValue;
                        minY = Double.MaxValue;
                        maxX = Double.MinValue;
                        maxY = Double.MinValue;
                    }
                    else
                    {
                        noLimitsProvided = false;
                    }
                }

                // Maps series names to colour indexes in order of first appearance, so series
                // sharing a name share a colour; names "A", "B", "A" give indexes 0, 1, 0.
                List<string> seriesList = new List<string>();

                // Counts only the entries that will be shown in the legend; it sets the legend's
                // row count below.
                int legendItemCount = 0; // starts with 0

                GraphDataSeries[] seriesCollection = this.dataProvider.GetDataSeries();
                for (int i = 0; i < seriesCollection.Length; i++)
                {
                    int seriesIndex = seriesList.IndexOf(seriesCollection[i].SeriesName);
                    if (seriesIndex < 0)
                    {
                        seriesIndex = seriesList.Count;
                        seriesList.Add(seriesCollection[i].SeriesName);
                    }
                    Color color = dataProvider.GetColor(seriesIndex);

                    // Group means are drawn as filled triangles joined by a 2-pixel line; the
                    // triangles get a legend entry only when individual points are hidden, since
                    // individual points are always listed under the same series name.
                    if (seriesCollection[i].IsGroupMeanSeries)
                    {
                        PointPlot centrePlot = new PointPlot(new Marker(Marker.MarkerType.Triangle2, 9) { Color = color, FillBrush = new SolidBrush(color), Filled = true });
                        centrePlot.AbscissaData = seriesCollection[i].XValues;
                        centrePlot.OrdinateData = seriesCollection[i].YValues;
                        centrePlot.Label = seriesCollection[i].SeriesName;
                        if (this.dataProvider.ShowIndividualDataPoints)
                        {
                            centrePlot.ShowInLegend = false; // this must be set after the label is set
                        }
                        else
                        {
                            centrePlot.ShowInLegend = true;
                            ++legendItemCount;
                        }
                        this.plotSurface.Add(centrePlot);

                        LinePlot connectingLine = new LinePlot();
                        connectingLine.Color = color;
                        connectingLine.Pen = new Pen(color, 2);
                        connectingLine.ShowInLegend = false;
                        connectingLine.AbscissaData = seriesCollection[i].XValues;
                        connectingLine.OrdinateData = seriesCollection[i].YValues;
                        plotSurface.Add(connectingLine);
                    }
                    else
                    {
                        // Individual observations are drawn as filled circles and always listed in
                        // the legend.
                        PointPlot p = new PointPlot(new Marker(Marker.MarkerType.FilledCircle, 8, new System.Drawing.Pen(color, 2)) { Color = color, FillBrush = new SolidBrush(color), Filled = true });
                        p.AbscissaData = seriesCollection[i].XValues;
                        p.OrdinateData = seriesCollection[i].YValues;
                        p.Label = seriesCollection[i].SeriesName;
                        p.ShowInLegend = true;
                        ++legendItemCount;

                        this.plotSurface.Add(p);
                    }
                    // Bounds are taken from the data only when no usable user limits were found.
                    if (noLimitsProvided)
                    {
                        if (seriesCollection[i].MinY < minY) { minY = seriesCollection[i].MinY; }
                        if (seriesCollection[i].MaxY > maxY) { maxY = seriesCollection[i].MaxY; }
                        if (seriesCollection[i].MinX < minX) { minX = seriesCollection[i].MinX; }
                        if (seriesCollection[i].MaxX > maxX) { maxX = seriesCollection[i].MaxX; }
                    }
                }

                // if the axis' are not set, fill with some defaults
                if (this.plotSurface.XAxis1 == null)
                {
                    // When no series was added the surface has no axes; a 0..1 axis is created and
                    // the bounds set to match, overriding both the extremes and any user limits.
                    this.plotSurface.XAxis1 = new Axis(0, 1);
                    minX = 0;
                    maxX = 1;
                }
                if (this.plotSurface.YAxis1 == null)
                {
                    this.plotSurface.YAxis1 = new Axis(0, 1);
                    minY = 0;
                    maxY = 1;
                }
                // For a qualitative x factor the label positions widen the x range so every label
                // falls inside it, and a label axis built on the current x axis replaces it; with
                // no labels the numeric axis is kept.
                if (this.dataProvider.IsXAxisQualitative)
                {
                    ResponsePlotDataProviderBase.Label[] labels = this.dataProvider.XAxisLabels;
                    if (labels.Length > 0)
                    {
                        foreach (ResponsePlotDataProviderBase.Label l in labels)
                        {
                            if (l.Position < minX) { minX = l.Position; }
                            if (l.Position > maxX) { maxX = l.Position; }
                        }

                        LabelAxis labelAxis = new LabelAxis(this.plotSurface.XAxis1);
                        foreach (ResponsePlotDataProviderBase.Label l in labels)
                        {
                            labelAxis.AddLabel(l.Text, l.Position);
                        }
                        this.plotSurface.XAxis1 = labelAxis;
                    }
                }
                Legend lgnd = new Legend();
                lgnd.AttachTo(NPlot.Windows.PlotSurface2D.XAxisPosition.Top, NPlot.Windows.PlotSurface2D.YAxisPosition.Left);
                // Legend rows are half the item count, with at least one; 5 items give 2 rows by
                // integer division, and 1 item gives 1.
                lgnd.NumberItemsVertically = legendItemCount < 2 ? 1 : legendItemCount / 2;
                lgnd.VerticalEdgePlacement = Legend.Placement.Inside;
                lgnd.HorizontalEdgePlacement = Legend.Placement.Outside;
                lgnd.XOffset -= 10; // shuffle left by a few points for asthetic reasons
                lgnd.YOffset -= 10; // shuffle up by a few points for asthetic reasons
                lgnd.BorderStyle = LegendBase.BorderType.Line;
                this.plotSurface.Legend = lgnd;
                this.plotSurface.XAxis1.Label = this.dataProvider.XAxisLabel;
                this.plotSurface.YAxis1.Label = this.dataProvider.YAxisLabel;

                // A zero-width range is widened by 0.5 on each side; all x values at 3 give 2.5 to
                // 3.5.
                if (minX == maxX)
                {
                    minX = minX - 0.5;
                    maxX = maxX + 0.5;
                }
                if (minY == maxY ) 
                {
                    minY = minY-0.5;
                    maxY = maxY+0.5;
                }

                // Bounds are rounded to two decimals before padding is applied.
                minX = Math.Round(minX, 2);
                maxX = Math.Round(maxX, 2);
                minY = Math.Round(minY, 2);
                maxY = Math.Round(maxY, 2);

                // Each axis is padded by 5% of its span on both sides; minX 0 and maxX 10 give a
                // world range of -0.5 to 10.5.
                this.plotSurface.XAxis1.WorldMin = minX - ((maxX - minX) * (1 / 20.0f)); // the range includes this extra space, so adjust it down to get the correct values
                this.plotSurface.XAxis1.WorldMax = maxX + ((maxX - minX) * (1 / 20.0f));
                this.plotSurface.YAxis1.WorldMin = minY - ((maxY - minY) * (1 / 20.0f));
                this.plotSurface.YAxis1.WorldMax = maxY + ((maxY - minY) * (1 / 20.0f));


            }
            // Refresh runs in every case, so an invalid selection shows the cleared surface.
            this.plotSurface.Refresh();

            this.Cursor = Cursors.Default;
        }

        private void GetHitTestRows(Point mouseLocation)
        {
            // Without both physical axis caches there is no mapping from pixels to world values,
            // so the hit test is skipped.
            if ((this.plotSurface.PhysicalXAxis1Cache == null) || (this.plotSurface.PhysicalYAxis1Cache == null)) { return; }

            try
            {
                // Both box corners are converted through the x and the y cache; because screen y
                // grows downward, y1 and y2 can come out in either order and are passed on as
                // computed.
                Point p1 = new Point(mouseLocation.X - FUZZYNESS, mouseLocation.Y - FUZZYNESS);
                Double x1 = this.plotSurface.PhysicalXAxis1Cache.PhysicalToWorld(p1, false);
                Double y1 = this.plotSurface.PhysicalYAxis1Cache.PhysicalToWorld(p1, false);

                Point p2 = new Point(mouseLocation.X + FUZZYNESS, mouseLocation.Y + FUZZYNESS);
                Double x2 = this.plotSurface.PhysicalXAxis1Cache.PhysicalToWorld(p2, false);
                Double y2 = this.plotSurface.PhysicalYAxis1Cache.PhysicalToWorld(p2, false);
                List<Single> xCoOrdinateColl=null;
                List<Single> yCoOrdinateColl=null;
                // The provider returns the matching row identifiers and, through the out lists,
                // the coordinates of the matched points.
                Int32[] rowIdxs = this.dataProvider.GetHitTestRows(x1, x2, y1, y2,out xCoOrdinateColl,out yCoOrdinateColl);
                // When nothing is hit, the previous selection and highlight are left in place.
                if ((rowIdxs != null) && (rowIdxs.Length != 0))
                {
                    SetRowSelection(rowIdxs);
                    if (xCoOrdinateColl.Count > 0 && yCoOrdinateColl.Count > 0)
                    {
                        this.xaxisCoordinateCollection.Clear();
                        this.yaxisCoordinateCollection.Clear();

                        UpdateHoverOnGraph(xCoOrdinateColl.ToArray(), yCoOrdinateColl.ToArray());
                        this.rowIndexArray = rowIdxs;
                        this.xaxisCoordinateCollection = xCoOrdinateColl;
                        this.yaxisCoordinateCollection = yCoOrdinateColl;
                    }
                }
            }
            catch (Exception ex) 
            {
                // Any failure during the hit test is logged and swallowed, so mouse events never
                // end with an exception.
                Logger.LogException(ex);
            }
        }

        private void SetRowSelection(int[] RowIndex)
        {
            // An empty array leaves the current selection unchanged.
            if (RowIndex.Length == 0) { return; }
            // Set so ClearSelection and the row selections below do not trigger SelectDataPoints.
            SupressSelectionChangeEvent = true;

            this.dgwTable.ClearSelection();

            DataGridViewColumn indexColumn = null;

            if (this.dgwTable.Columns.Contains("HTPDIndex"))
            {
                indexColumn = this.dgwTable.Columns["HTPDIndex"];
            }

            if (indexColumn != null)
            {
                foreach (DataGridViewRow r in this.dgwTable.Rows)
                {
                    // Rows are matched by their HTPDIndex value, parsed from text with the
                    // invariant culture, not by grid position, so matching still works after
                    // sorting.
                    if (Array.IndexOf(RowIndex, Int32.Parse(r.Cells[indexColumn.Index].Value.ToString(), System.Globalization.CultureInfo.InvariantCulture)) != -1)
                    {
                        r.Selected = true;
                    }
                }
            }
            // Scrolls so the first entry of the selected-rows collection is visible.
            if (this.dgwTable.SelectedRows.Count > 0) 
            {
                this.dgwTable.FirstDisplayedScrollingRowIndex = dgwTable.SelectedRows[0].Index;
            }
            SupressSelectionChangeEvent = false;
        }

        private void UpdateHoverOnGraph(Single[] XAxisCoOrdinates, Single[] YAxisCoOrdinates)
        {
            // These checks skip the update when either array is null, empty, or the two lengths
            // differ, leaving any previous highlight in place.
            if (XAxisCoOrdinates == null || YAxisCoOrdinates == null)
                return;

            if (XAxisCoOrdinates.Length == 0 || YAxisCoOrdinates.Length == 0)
                return;

            if (XAxisCoOrdinates.Length != YAxisCoOrdinates.Length)
                return;
            // The previous highlight layer is removed first so only one hover layer exists at a
            // time.
            this.plotSurface.Remove(hoverPlot, false);

            //update the Axis value..let it be in the side view after adding hover on given plot 
            double xaxisMin = plotSurface.XAxis1.WorldMin;
            double xaxisMax = plotSurface.XAxis1.WorldMax;
            double yaxisMin = plotSurface.YAxis1.WorldMin;
            double yaxisMax = plotSurface.YAxis1.WorldMax;

            // Blue filled squares of size 11, larger than the 8 and 9 sized data markers, so they
            // surround the highlighted points.
            Pen pen = new Pen(Color.Blue, 2);
            Marker m = new Marker(NPlot.Marker.MarkerType.FilledSquare, 11, pen);
            hoverPlot = new PointPlot(m);
            hoverPlot.AbscissaData = XAxisCoOrdinates;
            hoverPlot.OrdinateData = YAxisCoOrdinates;
            hoverPlot.ShowInLegend = false;
            // Restoring the world ranges saved above keeps the padded view set up by UpdateGraph
            // after the new layer is added.
            this.plotSurface.Add(hoverPlot);

            //set the back axis value
            plotSurface.XAxis1.WorldMin = xaxisMin;
            plotSurface.XAxis1.WorldMax = xaxisMax;
            plotSurface.YAxis1.WorldMin = yaxisMin;
            plotSurface.YAxis1.WorldMax = yaxisMax;

            this.plotSurface.Refresh();
        }


        private void SelectDataPoints()
        {
            // Returns while code drives the selection, so only user selections redraw the
            // highlight.
            if (SupressSelectionChangeEvent == true) 
            {
                return; 
            }
          
            if (this.dgwTable.SelectedRows.Count <= 0) { return; }
           
            List<Single> xCoOrdinates = new List<Single>();
            List<Single> yCoOrdinates = new List<Single>();
            try
            {
                String xName;
                String yName;
                Int32 xIndex;
                Int32 yIndex;
                // The x and y column indexes come from the provider's table and are used directly
                // as grid cell indexes, so the grid columns must keep the table's order.
                if (!this.dataProvider.GetXYColumnIndex(this.dataProvider.GetDataTable(), out xName, out yName, out xIndex, out yIndex)) { return; }

                foreach (DataGridViewRow row in this.dgwTable.SelectedRows)
                {
                    if (this.dataProvider.IsXAxisQualitative)
                    {
                        // For a qualitative factor the cell text is looked up among the label
                        // texts and its position used as the x coordinate; the first matching
                        // label wins.
                        Dictionary<Double, String> labels = new Dictionary<Double, String>();
                        labels = this.dataProvider.GetQualitativeColumnValues(true);

                        DataGridViewCell cell = row.Cells[xIndex];
                        if (cell.Value != null)
                        {
                            foreach (Double position in labels.Keys)
                            {
                                if (labels[position] == cell.Value.ToString())
                                {
                                    xCoOrdinates.Add((Single)position);
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        DataGridViewCell cell = row.Cells[xIndex];
                        if (cell.Value != null)
                        {
                            // Numeric cells are turned into invariant text and parsed back as
                            // Single.
                            xCoOrdinates.Add(Single.Parse(Convert.ToString(cell.Value, System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture));
                        }
                    }

                    // y values are collected independently of x, so a null cell or an unmatched
                    // label yields lists of different lengths, and UpdateHoverOnGraph then draws
                    // nothing.
                    DataGridViewCell c = row.Cells[yIndex];
                    if (c.Value != null) { yCoOrdinates.Add(Single.Parse(Convert.ToString(c.Value, System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture)); }
                }

                // The stored coordinates are replaced only when both lists have entries; the hover
                // update runs regardless and applies its own checks.
                if (xCoOrdinates.Count > 0 && yCoOrdinates.Count > 0)
                {
                    this.xaxisCoordinateCollection = xCoOrdinates;
                    this.yaxisCoordinateCollection = yCoOrdinates;
                }
                this.UpdateHoverOnGraph(xCoOrdinates.ToArray(), yCoOrdinates.ToArray());
            }
            catch (Exception ex) 
            {
                Logger.LogException(ex);
            }
        }

        private void groupBox1_SizeChanged(object sender, System.EventArgs e)
        {
            // Keeps every factor control as wide as the flow panel when the group box is resized.
            foreach (Control c in this.fpAdditionalFactors.Controls)
            {
                AdditionalExperimentalFactorControl ctrl = c as AdditionalExperimentalFactorControl;
                if (ctrl != null)
                {
                    ctrl.SetWidth(this.fpAdditionalFactors.Width);
                }
            }
        }

        #region event handlers

        private void dataProvider_SelectedXChanged(object sender, EventArgs e)
        {
            // Rebuilding the factor controls leaves out the newly chosen x-axis factor.
            this.UpdateAdditionalFactorsControl();

            //refresh the form before updating the selection indexes. 
            //This is required becuase while updating the selection the form is not getting refreshed
            Application.DoEvents(); 
        }

        private void dataProvider_SelectedYChanged(object sender, EventArgs e)
        {
            // A new response variable can change the available x factors, so the list is rebuilt
            // and the provider's current x selection shown again; setting SelectedIndex raises
            // cboXaxis_SelectedIndexChanged.
            this.cboXaxis.Items.Clear();
            this.cboXaxis.Items.AddRange(this.dataProvider.XAxisSelectionValues);
            this.cboXaxis.SelectedIndex = this.dataProvider.SelectedX;
        }

        private void dataProvider_DataTableChanged(object sender, EventArgs e)
        {
            this.DataTableChanged();
        }

        private void cboYaxis_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.supressEvents) { return; } // stop recursive calls on the event
            this.dataProvider.SelectedY = this.cboYaxis.SelectedIndex;
        }

        private void cboXaxis_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.supressEvents) { return; } // stop recursive calls on the event
            this.dataProvider.SelectedX = this.cboXaxis.SelectedIndex;
        }

        private void additionalFactorControl_ValueChanged(object sender, AdditionalExperimentalFactorEventArgs e)
        {
            if (this.supressEvents) { return; } // stop recursive calls on the event
            this.dataProvider.SetSelectedTreatment(e.FactorIndex, e.Index);

        }

        private void cbShowIndividuals_CheckedChanged(object sender, EventArgs e)
        {
            if (this.supressEvents) { return; } // stop recursive calls on the event
            // Unlike the combo box handlers, this one rebuilds the table and graph directly after
            // updating the provider.
            this.dataProvider.ShowIndividualDataPoints = this.cbShowIndividuals.Checked;
            DataTableChanged();
        }
        #endregion

        private void btnSaveGraph_Click(object sender, EventArgs e)
        {
            DialogResult result = this.sfdSaveGraph.ShowDialog();
            if (result == DialogResult.OK)
            {
                try
                {
                    // The EMF export uses the plot's screen device context as reference, creates
                    // the metafile at the chosen path, and draws the plot into it at the control's
                    // current client size.
                    using (Graphics g1 = this.plotSurface.CreateGraphics())
                    {
                        IntPtr ipHdc = g1.GetHdc();

                        using (Metafile mfSave = new Metafile(sfdSaveGraph.FileName, ipHdc, EmfType.EmfOnly))
                        {
                            using (Graphics gmf = Graphics.FromImage(mfSave))
                            {
                                this.plotSurface.Draw(gmf, this.plotSurface.ClientRectangle);
                            }
                        }
                        g1.ReleaseHdc(ipHdc);
                    }
                }
                #region Disabling Code analysis
#pragma warning disable 168
                catch (Exception ex)
#pragma warning restore 168
                #endregion
                {
                    // After a failure the message depends on whether a file exists at the chosen
                    // path.
                    if (System.IO.File.Exists(this.sfdSaveGraph.FileName))
                    {
                        MessageBox.Show(@"An error occurred while trying to save the file. Verify that the target file doesn’t exist and is read-only.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        MessageBox.Show(@"An error occurred while trying to save the file.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                }
            }
        }

        private void btnSaveTable_Click(object sender, EventArgs e)
        {
            DialogResult result = this.sfdSaveTable.ShowDialog();
            if (result == DialogResult.OK)
            {
                try
                {
                     // The provider writes the table to the chosen file.
                     dataProvider.ExportTable(sfdSaveTable.FileName);
                }
                 #region Disabling Code analysis
#pragma warning disable 168
                catch (Exception ex)
#pragma warning restore 168
                #endregion
                {
                    if (System.IO.File.Exists(this.sfdSaveTable.FileName))
                    {
                        MessageBox.Show(@"An error occurred while trying to save the file. Verify that the target file doesn’t exist and is read-only.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        MessageBox.Show(@"An error occurred while trying to save the file.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    return;
                }
            }
        }

        private void sortOrderChanged(object sender, EventArgs e)
        {
            this.SupressSelectionChangeEvent = true;
            // The enum name of the grid's sort order and the sorted column name are stored so
            // SortTable can reapply them after a reload.
            this.dataProvider.SortOrder= this.dgwTable.SortOrder.ToString();
            this.dataProvider.SortColumn=this.dgwTable.SortedColumn.Name;
            this.SupressSelectionChangeEvent = false;
            // Sorting moves rows, so the remembered rows are selected again by HTPDIndex and the
            // highlight redrawn from the stored coordinates.
            if (this.rowIndexArray != null && this.xaxisCoordinateCollection != null && this.yaxisCoordinateCollection != null)
            {
                if (this.rowIndexArray.Length != 0)
                {
                    SetRowSelection(this.rowIndexArray);
                }

                if (this.xaxisCoordinateCollection.Count >= 0 && this.yaxisCoordinateCollection.Count > 0)
                {
                    UpdateHoverOnGraph(xaxisCoordinateCollection.ToArray(), yaxisCoordinateCollection.ToArray());
                }
            }
        }

        private void btnXAxisOptions_Click(object sender, EventArgs e)
        {
            // Plot options apply only when both a response variable and an x factor are selected.
            if (this.dataProvider.SelectedX < 0 || this.dataProvider.SelectedY < 0) { return; }

            GraphDataSeries[] seriesCollection = this.dataProvider.GetDataSeries();
            if (seriesCollection == null ||seriesCollection.Length==0)
            {
                MessageBox.Show("No data available for plotting.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The form is seeded with default and current options for both axes; on OK both are
            // stored, the graph rebuilt, and the highlight redrawn for the rows still selected.
            using (FormXYPlotOption xyplotOptionForm = new FormXYPlotOption())
            {
                PlotOptionValues xValueUpdated = this.dataProvider.XAxisplotOptions;
                PlotOptionValues xValueDefault = this.dataProvider.GetDefaultXPlotOptions();
                PlotOptionValues yValueUpdated = this.dataProvider.YAxisplotOptions;
                PlotOptionValues yValueDefault = this.dataProvider.GetDefaultYPlotOptions();
                
                xyplotOptionForm.Init(xValueDefault, xValueUpdated, yValueDefault, yValueUpdated);

                if (xyplotOptionForm.ShowDialog() == DialogResult.OK)
                {
                    this.dataProvider.XAxisplotOptions = xyplotOptionForm.GetXUpdatesPlotOptions();
                    this.dataProvider.YAxisplotOptions = xyplotOptionForm.GetYUpdatesPlotOptions();
                    
                    this.UpdateGraph();
                    this.SelectDataPoints();
                }
            }         
        }

        private void plotSurface_MouseMove(object sender, MouseEventArgs e)
        {
            // Each mouse movement reruns the hit test, so selection and highlight follow the
            // pointer.
            GetHitTestRows(e.Location);
        }

        private void plotSurface_MouseClick(object sender, MouseEventArgs e)
        {
            // A click runs the same hit test as mouse movement.
            GetHitTestRows(e.Location);
        }

        private void dgwTable_SelectionChanged(object sender, EventArgs e)
        {
            // Handles every selection change; SelectDataPoints itself checks the suppression flag.
            SelectDataPoints();
        }

        private void dgwTable_MouseLeave(object sender, EventArgs e)
        {
            // Clears the flag set by a column header click, so later user selections redraw the
            // highlight again.
            SupressSelectionChangeEvent = false ;
        }

        private void dgwTable_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A RowIndex of -1 marks a click on a column header; the HTPDIndex values of the
            // selected rows are captured into rowIndexArray so sortOrderChanged can select them
            // again, and the flag stays set until sortOrderChanged or dgwTable_MouseLeave clears
            // it.
            if ((e != null) && (e.RowIndex == -1))
            {
                SupressSelectionChangeEvent = true;
                List<Int32> holdIndexes = new List<Int32>();
                DataGridViewSelectedRowCollection rowColl = this.dgwTable.SelectedRows;
                if (this.dgwTable.Columns.Contains("HTPDIndex") && this.dgwTable.Columns["HTPDIndex"] != null)
                {
                    foreach (DataGridViewRow selectedRow in rowColl)
                    {
                        DataGridViewCell cell = selectedRow.Cells["HTPDIndex"];
                        if (cell.Value != null)
                        {
                            holdIndexes.Add(Int32.Parse(cell.Value.ToString(), System.Globalization.CultureInfo.InvariantCulture));
                        }
                    }
                }
                if (holdIndexes.Count > 0)
                {
                    rowIndexArray = holdIndexes.ToArray();
                  }
            }
        }
    }
}
