/*
 * Shows a response surface as filled contour bands with the measured points drawn on top, next to
 * a grid of the underlying rows, and keeps both in step with a ResponseSurfaceViewDataProvider.
 * Init binds the provider once, then fills the axis combos, one selector for each remaining
 * factor, the grid and the plot. After that, combo and selector changes are written to the
 * provider, and its DataTableChanged and SelectedXYChanged events rebuild the grid, graph or
 * selectors. Grid rows and plot points are linked through the hidden HTPDIndex column, so
 * selecting rows rings their points and hovering or clicking the plot selects the rows under the
 * cursor. Two flags stop provider and control updates from echoing each other, and a third keeps
 * programmatic grid selection from re-entering the hover logic.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using NPlot;
using NPlot.Windows;
using System.IO;
using Mimera.Htpd.Gui.Forms;
using Mimera.Htpd.Gui.Component;
using Mimera.Htpd.Gui.DataProviders;
using System.Drawing.Imaging;
using Mimera.Htpd.Gui.Printing;
using Mimera.Htpd.Surface3D;

namespace Mimera.Htpd.Gui.Controls
{
    #region Class HTPDResponseSurfaceViewControl
    /// <summary>
    /// User control that owns its provider after Init: Dispose unhooks the provider's events and
    /// disposes it.
    /// </summary>
    public class ResponseSurfaceViewControl : UserControl
    {
        #region Fields and Properties
        /// <summary>
        /// Stays null until Init; nearly every method after Init reads it without a null check, so
        /// Init must run before the control is used.
        /// </summary>
        ResponseSurfaceViewDataProvider dataProvider = null;
        
        // Used to lock outgoing/incoming events when setting properties.
        bool supressOutgoingEvents = false;
        /// <summary>
        /// Incoming means provider events handled here; outgoing means combo and factor-selector
        /// changes written to the provider.
        /// </summary>
        bool supressIncomingEvents = false;
        
        // Used in the data grid view display
        private const string FORMATVALUE = "F3";

        // Constant controling mouse interaction for the selection of plot coordinates
        private const int FUZZYNESS = 3;
        
        // Used for the hover functionality in the graph plotting surface
        PointPlot hoverPlot;
        /// <summary>
        /// Plot coordinates of the points last ringed by the hover plot, kept so sortOrderChanged
        /// can draw the ring again after a sort.
        /// </summary>
        List<float> xaxisCoordinateCollection = new List<float>();
        List<float> yaxisCoordinateCollection = new List<float>();
        /// <summary>
        /// HTPDIndex values of the rows last found under the mouse or saved from a header click,
        /// reselected after the grid is sorted.
        /// </summary>
        int[] rowIndexArray;

        // Used for selection changes
        private bool SupressSelectionChangeEvent = false;

        #endregion // Fields and Properties

        #region Constructor(s)
        /// <summary>
        /// Builds only the child controls; nothing is bound or drawn until Init supplies a
        /// provider.
        /// </summary>
        public ResponseSurfaceViewControl()
        {
            InitializeComponent();
        }
        #endregion // Constructors

        #region Public methods

        /// <summary>
        /// Can be called only once: a second call throws DataProviderExistsException instead of
        /// rebinding.
        /// </summary>
        public void Init(ResponseSurfaceViewDataProvider provider)
        {
            if (provider == null)
                throw new ArgumentNullException("provider");

            if (dataProvider != null)
                throw new DataProviderExistsException();

            this.dataProvider = provider;

            // Handlers are attached before the UI is filled, but incoming events stay suppressed
            // until the end of Init, so events raised during setup do not cause an extra rebuild.
            this.dataProvider.DataTableChanged += dataProvider_DataTableChanged;
            this.dataProvider.SelectedXYChanged += dataProvider_SelectedXYChanged;

            this.supressIncomingEvents = true;

            // 1. Dynamically add 'z' axis
            this.cboZaxis.Items.AddRange(this.dataProvider.ZAxisSelectionValues);
            // Outgoing events are still enabled here, so setting SelectedIndex fires
            // cboZaxis_SelectedIndexChanged, which writes the same index back to the provider; any
            // event the provider raises in reply is ignored while incoming events are suppressed.
            this.cboZaxis.SelectedIndex = this.dataProvider.SelectedZ;

            // 2. Dynamically add 'x' & 'y' axis
            this.UpdateXYValues();

            // 3. Dynamically create additional factors
            this.supressOutgoingEvents = true;
            // Outgoing events are suppressed from here on, so the factor selectors being built do
            // not push their initial selection back into the provider.
            this.UpdateAdditionalFactorsControl();

            // 4. Update grid
            this.DataTableChanged();

            //Sort table
            this.SortTable();

            // Both flags are cleared only after the grid is filled and sorted, so the later
            // handlers see a complete UI.
            this.supressIncomingEvents = false;
            this.supressOutgoingEvents = false;
        }

        /// <summary>
        /// Restores the sort last recorded by sortOrderChanged. The column is matched by name and
        /// falls back to column 0 when no name matches. The stored order string is compared with
        /// the ListSortDirection names; because SortOrder.ToString also yields "Ascending" or
        /// "Descending", a saved grid order round-trips, while "None" or any other text leaves the
        /// rows unsorted.
        /// </summary>
        private void SortTable()
        {
            int currentColIndex = 0;
            for (int colCount = 0; colCount < dgwTable.Columns.Count; colCount++)
            {
                if (dgwTable.Columns[colCount].Name == this.dataProvider.SortColumn)
                {
                    currentColIndex = colCount;
                    break;
                }
            }
            if (this.dataProvider.SortOrder == ListSortDirection.Ascending.ToString())
            {
                dgwTable.Sort(dgwTable.Columns[currentColIndex], ListSortDirection.Ascending);
            }
            else if (this.dataProvider.SortOrder == ListSortDirection.Descending.ToString())
            {
                dgwTable.Sort(dgwTable.Columns[currentColIndex], ListSortDirection.Descending);
            }
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// The underlying data structure has been changed, so update the grid and restore some states
        /// </summary>
        private void DataTableChanged()
        {
            // Rebinding the grid raises SelectionChanged; the flag makes SelectDataPoints ignore
            // those events until the rebuild and redraw are done.
            SupressSelectionChangeEvent = true;

            // Update grid
            this.dgwTable.DataSource = null;
            // Setting DataSource to null first makes the grid drop its old columns. When the
            // selections are not valid the grid stays empty, but the graph is still redrawn
            // (cleared) below.
            if (this.dataProvider.HasValidSelections)
            {
                this.dgwTable.DataSource = this.dataProvider.GetDataTable();

                // Hide the index column and format the float columns.
                foreach (DataGridViewColumn dataGridViewColumn in this.dgwTable.Columns)
                {
                    // HTPDIndex holds the provider's row index; it is hidden but still read by
                    // SetRowSelection and dgwTable_CellMouseClick to map grid rows to data points.
                    if (dataGridViewColumn.Name.Equals("HTPDIndex"))
                    {
                        dataGridViewColumn.Visible = false;
                    }

                    if (dataGridViewColumn.ValueType == (typeof(float)))
                    {
                        // Float columns show three decimals, for example 2.5 is displayed as
                        // 2.500.
                        dataGridViewColumn.DefaultCellStyle.Format = FORMATVALUE;
                        dataGridViewColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                    }
                }
            }
            this.UpdateGraph();
            SupressSelectionChangeEvent = false;
        }

        /// <summary>
        /// Creates one selector for each factor that is not currently on the X or Y axis.
        /// factorCount is the factor's index in XYAxisSelectionValues and is given to the selector,
        /// which reports it back as FactorIndex. For example, with four factors, X = 0 and Y = 2,
        /// selectors are built for factors 1 and 3; if X equals Y, only one factor is skipped.
        /// </summary>
        private void UpdateAdditionalFactorsControl()
        {
            this.fpAdditionalFactors.Controls.Clear();
            int factorCount = 0;
            foreach (string name in this.dataProvider.XYAxisSelectionValues)
            {
                if ((factorCount == this.dataProvider.SelectedX) ||
                    (factorCount == this.dataProvider.SelectedY))
                {
                    factorCount++;
                    continue;
                }

                AdditionalExperimentalFactorControl additionalFactorControl = new AdditionalExperimentalFactorControl(factorCount);
                additionalFactorControl.FactorName = name;
                additionalFactorControl.SetValues(this.dataProvider.GetTreatments(factorCount));
                additionalFactorControl.SetSelected(this.dataProvider.GetSelectedTreatment(factorCount));
                additionalFactorControl.ValueChanged += additionalFactorControl_ValueChanged;
                // Degenerate factors still get a selector showing their treatment, but it cannot
                // be changed.
                additionalFactorControl.Enabled = !this.dataProvider.IsDegenerateVariable(factorCount);
                this.fpAdditionalFactors.Controls.Add(additionalFactorControl);
                factorCount++;
            }
        }

        /// <summary>
        /// Clears and redraws the whole plot: contour regions from the provider's points, a cross
        /// for each point, then axes with labels and padded ranges. Explicit minimum and maximum
        /// values from the plot options win; NaN values fall back to the data range. With no valid
        /// selections only the cleared surface is refreshed.
        /// </summary>
        private void UpdateGraph()
        {
            this.Cursor = Cursors.WaitCursor;

            plotSurface.Clear();
            if (this.dataProvider.HasValidSelections)
            {
                PointSet pointSet = GetPointSet();

                // These zeros only stand when an options object is null; the NaN checks below then
                // leave them in place, because zero is not NaN.
                double xValueMin = 0;
                double xValueMax = 0;
                double yValueMin = 0;
                double yValueMax = 0;
                double zValueMin = 0;
                double zValueMax = 0;

                if (this.dataProvider.XAxisplotOptions != null)
                {
                    xValueMin = this.dataProvider.XAxisplotOptions.Minimum;
                    xValueMax = this.dataProvider.XAxisplotOptions.Maximum;
                }
                if (this.dataProvider.YAxisplotOptions != null)
                {
                    yValueMin = this.dataProvider.YAxisplotOptions.Minimum;
                    yValueMax = this.dataProvider.YAxisplotOptions.Maximum;
                }
                if (this.dataProvider.PlotOptions != null)
                {
                    zValueMin = this.dataProvider.PlotOptions.Minimum;
                    zValueMax = this.dataProvider.PlotOptions.Maximum;
                }

                if (pointSet.PointCount > 0)
                {
                    if (double.IsNaN(zValueMin))
                        zValueMin = pointSet.ZRange.Min;
                    if (double.IsNaN(zValueMax))
                        zValueMax = pointSet.ZRange.Max;

                    if (double.IsNaN(xValueMin))
                        xValueMin = pointSet.XRange.Min;
                    if (double.IsNaN(xValueMax))
                        xValueMax = pointSet.XRange.Max;

                    if (double.IsNaN(yValueMin))
                        yValueMin = pointSet.YRange.Min;
                    if (double.IsNaN(yValueMax))
                        yValueMax = pointSet.YRange.Max;

                    // Default to 30 steps
                    int steps = (this.dataProvider.PlotOptions == null || double.IsNaN(this.dataProvider.PlotOptions.Steps)) ? 30 : (int)this.dataProvider.PlotOptions.Steps;
                    this.surfacePlotLegendControl1.SetupContourLevels(zValueMin, zValueMax, steps);
                }
                else
                {
                    // With no points, a minimal 0 to 1 legend with two levels is still set up so
                    // the colour map exists for the code below.
                    this.surfacePlotLegendControl1.SetupContourLevels(0, 1, 2);
                }

                        
                try
                {
                    // regions[i] holds the polygons whose z lies between contour levels i and i +
                    // 1, and each one is filled with the legend colour at the same index, so the
                    // plot and the legend share one colour scale.
                    List<Polygon2D>[] regions = Surface.GetInterContourRegions(pointSet, surfacePlotLegendControl1.ContourZLevels);
                    for (int i = 0; i < regions.Length; i++)
                    {
                        Brush brush = new SolidBrush(this.surfacePlotLegendControl1.ColorMap[i]);

                        foreach (Polygon2D region in regions[i])
                        {
                            Point2D[] points = region.ToArray();
                            double[] x = new double[points.Length];
                            double[] y = new double[points.Length];
                            for (int j = 0; j < points.Length; j++)
                            {
                                x[j] = points[j].X;
                                y[j] = points[j].Y;
                            }
                            // The y array is passed first and x second, matching this LinePlot
                            // constructor's ordinate-then-abscissa order. The empty second plot
                            // gives the filled region its other boundary.
                            FilledRegion filledRegion = new FilledRegion(
                                new NPlot.LinePlot(y, x), new NPlot.LinePlot());
                            filledRegion.Brush = brush;
                            plotSurface.Add(filledRegion);
                        }
                    }
                    // Add data points
                    Pen pen = new Pen(Brushes.Black, 2);
                    PointPlot points1 = new PointPlot(new Marker(Marker.MarkerType.Cross1, 6, pen));
                    // The data points are drawn after all the regions so the crosses stay on top
                    // of the filled bands.
                    int numberOfPoints = pointSet.PointCount;
                    double[] xInput1 = new double[numberOfPoints];
                    double[] yInput1 = new double[numberOfPoints];
                    for (int i = 0; i < numberOfPoints; i++)
                    {
                        xInput1[i] = pointSet.GetPoint(i).X;
                        yInput1[i] = pointSet.GetPoint(i).Y;
                    }
                    points1.AbscissaData = xInput1;
                    points1.OrdinateData = yInput1;
                    plotSurface.Add(points1);
                }
                catch (System.Exception exception)
                {
                    // A failure in contouring is only logged; the axes are still set up below, so
                    // the user sees an empty plot rather than an error.
                    Logger.LogException(exception);
                }
                            
                // Add 'x' and 'y' axis. The returned axis has correct min & max.
                if (plotSurface.XAxis1 == null)
                {
                    // The designer leaves the axes null, and they stay null when nothing could be
                    // added above, so a 0 to 1 axis is created and the computed range is replaced
                    // to match it.
                    plotSurface.XAxis1 = new Axis(0, 1);
                    xValueMin = 0.0;
                    xValueMax = 1.0;
                }

  
                    
                if (plotSurface.YAxis1 == null)
                {
                    plotSurface.YAxis1 = new Axis(0, 1);
                    yValueMin = 0.0;
                    yValueMax = 1.0;
                }
                    

                // Add labels corresponding to values
                if (dataProvider.IsXAxisQualitative)
                {
                    // For a qualitative axis the range is widened to include every label position.
                    // For example, a data range of 0.5 to 2.5 with labels at 0, 1, 2 and 3 becomes
                    // 0 to 3.
                    var labels = dataProvider.XAxisLabels;
                    if (labels.Length > 0)
                    {
                        // Get min & max of positions of the labels.
                        foreach (var label in labels)
                        {
                            if (label.Position < xValueMin)
                                xValueMin = label.Position;
                            if (label.Position > xValueMax)
                                xValueMax = label.Position;
                        }

                        // LabelAxis is built from the current axis so its settings carry over, and
                        // it then replaces that axis.
                        LabelAxis newAxis = new LabelAxis(plotSurface.XAxis1);
                        foreach (var label in labels)
                            newAxis.AddLabel(label.Text, label.Position);

                        plotSurface.XAxis1 = newAxis;
                    }
                }

                if (dataProvider.IsYAxisQualitative)
                {
                    var labels = dataProvider.YAxisLabels;
                    if (labels.Length > 0)
                    {
                        // Get min & max of positions of the labels.
                        foreach (var label in labels)
                        {
                            if (label.Position < yValueMin)
                                yValueMin = label.Position;
                            if (label.Position > yValueMax)
                                yValueMax = label.Position;
                        }
                        {
                            LabelAxis newAxis = new LabelAxis(plotSurface.YAxis1);
                            foreach (var label in labels)
                                newAxis.AddLabel(label.Text, label.Position);

                            plotSurface.YAxis1 = newAxis;
                        }
                    }
                }

                // Adjust plot surface.

                plotSurface.Title = this.dataProvider.PlotTitle;
                // The labels are set after any LabelAxis swap so they land on the axis that is
                // actually shown.
                plotSurface.XAxis1.Label = this.dataProvider.XAxisLabel;
                plotSurface.YAxis1.Label = this.dataProvider.YAxisLabel;
                
                // Avoid identical axis min and max
                if (xValueMin == xValueMax)
                {
                    // A zero-width range would give a zero span and so no padding below; widening
                    // by 0.5 on each side turns 2 to 2 into 1.5 to 2.5.
                    xValueMin -= 0.5;
                    xValueMax += 0.5;
                }
                if (yValueMin == yValueMax)
                {
                    yValueMin -= 0.5;
                    yValueMax += 0.5;
                }

                // Rounding happens before padding. For example, 0.123 to 9.876 becomes 0.12 to
                // 9.88.
                xValueMin = Math.Round(xValueMin, 2);
                xValueMax = Math.Round(xValueMax, 2);
                yValueMin = Math.Round(yValueMin, 2);
                yValueMax = Math.Round(yValueMax, 2);

                // Adds 5% of the span on each side so edge points are not clipped: a range of 0 to
                // 10 is shown as -0.5 to 10.5.
                plotSurface.XAxis1.WorldMin = xValueMin - (xValueMax - xValueMin) * 0.05f;
                plotSurface.XAxis1.WorldMax = xValueMax + (xValueMax - xValueMin) * 0.05f;

                plotSurface.YAxis1.WorldMin = yValueMin - (yValueMax - yValueMin) * 0.05f;
                plotSurface.YAxis1.WorldMax = yValueMax + (yValueMax - yValueMin) * 0.05f;
            }
            plotSurface.Refresh();

            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Each provider row is read as x, y and z from its first three values. With invalid
        /// selections an empty set is returned, which btnPlotOptions_Click treats as having no
        /// data.
        /// </summary>
        private PointSet GetPointSet()
        {
            List<Point3D> pts = new List<Point3D>();
            if (this.dataProvider.HasValidSelections)
            {
                var rows = this.dataProvider.GetDataPoints();
                foreach (var row in rows)
                    pts.Add(new Point3D(row[0], row[1], row[2]));
            }

            return new PointSet(pts);
        }

        /// <summary>
        /// Both combos list the same factor names. Whether setting SelectedIndex writes back to the
        /// provider depends on the outgoing flag the caller has set.
        /// </summary>
        private void UpdateXYValues()
        {
            this.cboXaxis.Items.Clear();
            this.cboXaxis.Items.AddRange(this.dataProvider.XYAxisSelectionValues);
            this.cboXaxis.SelectedIndex = this.dataProvider.SelectedX;

            this.cboYaxis.Items.Clear();
            this.cboYaxis.Items.AddRange(this.dataProvider.XYAxisSelectionValues);
            this.cboYaxis.SelectedIndex = this.dataProvider.SelectedY;
        }

        /// <summary>
        /// Turns the grid's selected rows into plot coordinates and rings those points. Numeric
        /// cells are converted directly. A qualitative cell is matched by its text against the
        /// provider's position-to-label map, and the first position with that label is used. The
        /// resulting x and y arrays must be the same length, or UpdateHoverOnGraph draws nothing.
        /// </summary>
        private void SelectDataPoints()
        {
            if (SupressSelectionChangeEvent == true)
                return;

            var xValues = new List<float>();
            var yValues = new List<float>();

            try
            {
                if (this.dgwTable.SelectedRows.Count <= 0)
                    return;

                string xAxisText;
                string yAxisText;
                int xIndex;
                int yIndex;

                // The provider supplies which grid columns hold the current X and Y factors;
                // without them no coordinates can be read.
                if (this.dataProvider.GetXYColumnIndex(this.dataProvider.GetDataTable(), out xAxisText, out yAxisText, out xIndex, out yIndex) == false)
                    return;

                foreach (DataGridViewRow row in this.dgwTable.SelectedRows)
                {
                    if (dataProvider.IsXAxisQualitative)
                    {
                        Dictionary<double, string> values = new Dictionary<double, string>();
                        // The flag chooses the X (true) or Y (false) label map; the map is fetched
                        // again for every selected row.
                        values = this.dataProvider.GetQualitativeColumnValues(true);

                        var cellValue = row.Cells[xIndex];
                        if (cellValue.Value != null)
                        {
                            foreach (var pair in values)
                            {
                                if (pair.Value == cellValue.Value.ToString())
                                {
                                    xValues.Add((float)pair.Key);
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        var cellValue = row.Cells[xIndex]; //x
                        if (cellValue.Value != null)
                            xValues.Add(Convert.ToSingle(cellValue.Value, CultureInfo.InvariantCulture));
                    }

                    if (dataProvider.IsYAxisQualitative)
                    {
                        Dictionary<double, string> values = new Dictionary<double, string>();
                        values = this.dataProvider.GetQualitativeColumnValues(false);

                        var cellValue = row.Cells[yIndex];
                        if (cellValue.Value != null)
                        {
                            foreach (var pair in values)
                            {
                                if (pair.Value == cellValue.Value.ToString())
                                {
                                    yValues.Add((float)pair.Key);
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        var cellValue = row.Cells[yIndex]; //y
                        if (cellValue.Value != null)
                            yValues.Add(Convert.ToSingle(cellValue.Value, CultureInfo.InvariantCulture));
                    }
                }

                // The stored coordinates are replaced only when both lists have values, so an
                // empty result keeps the previous ring for sortOrderChanged to restore.
                if (xValues.Count > 0 && yValues.Count > 0)
                {
                    xaxisCoordinateCollection = xValues;  
                    yaxisCoordinateCollection = yValues;
                }

                this.UpdateHoverOnGraph(xValues.ToArray(), yValues.ToArray());
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Hit-tests the plot: a square of plus or minus FUZZYNESS pixels around the mouse is
        /// converted to world coordinates without clamping and passed to the provider, which
        /// returns the HTPDIndex values of the points inside it along with their coordinates.
        /// Matching rows are selected in the grid and their points ringed. When nothing is hit, the
        /// previous selection and ring are kept.
        /// </summary>
        private void GetHitTestRows(Point mouseLocation)
        {
            // The physical axis caches are filled only once the surface has been drawn; before
            // that there is nothing to convert.
            if (this.plotSurface.PhysicalXAxis1Cache == null ||
                this.plotSurface.PhysicalYAxis1Cache == null)
                return;

            try
            {
                // In screen coordinates y grows downward, so the corner at -FUZZYNESS is the
                // upper-left one. For a pointer at (100, 50), the corners are (97, 47) and (103,
                // 53).
                Point pt = new Point(mouseLocation.X - FUZZYNESS, mouseLocation.Y - FUZZYNESS);
                double xa = this.plotSurface.PhysicalXAxis1Cache.PhysicalToWorld(pt, false);
                double ya = this.plotSurface.PhysicalYAxis1Cache.PhysicalToWorld(pt, false);

                Point pt2 = new Point(mouseLocation.X + FUZZYNESS, mouseLocation.Y + FUZZYNESS);
                double xb = this.plotSurface.PhysicalXAxis1Cache.PhysicalToWorld(pt2, false);
                double yb = plotSurface.PhysicalYAxis1Cache.PhysicalToWorld(pt2, false);
                List<float> Xcoordinates = null;
                List<float> Ycoordinates = null;

                int[] RowIndex = this.dataProvider.GetHitTestRows(xa, xb, ya, yb, out Xcoordinates, out Ycoordinates);
                if (RowIndex != null && RowIndex.Length != 0)
                {
                    SetRowSelection(RowIndex);
                    if (Xcoordinates.Count > 0 && Ycoordinates.Count > 0)
                    {
                        xaxisCoordinateCollection.Clear();
                        yaxisCoordinateCollection.Clear();
                        this.UpdateHoverOnGraph(Xcoordinates.ToArray(), Ycoordinates.ToArray());
                        // The hit rows and coordinates are stored so a later sort can reselect the
                        // same rows and redraw the ring.
                        rowIndexArray = RowIndex;
                        xaxisCoordinateCollection = Xcoordinates;
                        yaxisCoordinateCollection = Ycoordinates;
                    }
                }
            }
            catch (System.Exception ex) 
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Selects the grid rows whose HTPDIndex appears in RowIndex. Each row's index is parsed
        /// from its cell text and searched linearly, so the cost grows with rows times hits. The
        /// flag keeps these selection changes from running SelectDataPoints.
        /// </summary>
        private void SetRowSelection(int[] RowIndex) 
        {
            if (RowIndex.Length == 0)
                return;
            
            SupressSelectionChangeEvent = true;

            dgwTable.ClearSelection();
            //Add rows to the table
            DataGridViewColumn HTPDIndexColumnRow = null;
            HTPDIndexColumnRow = dgwTable.Columns["HTPDIndex"];
            if (HTPDIndexColumnRow != null)
            {
                foreach (DataGridViewRow Row in dgwTable.Rows)
                {
                    if (Array.IndexOf(RowIndex, Int32.Parse(Row.Cells[HTPDIndexColumnRow.Index].Value.ToString(), CultureInfo.InvariantCulture)) != -1)
                    {
                        Row.Selected = true;
                    }
                }
            }

            //Move to the row to the top of the table control
            if (dgwTable.SelectedRows.Count > 0)
            {
                // Scrolls the first selected row to the top of the grid so a hit from the plot is
                // visible.
                dgwTable.FirstDisplayedScrollingRowIndex = dgwTable.SelectedRows[0].Index;
            }

            SupressSelectionChangeEvent = false;
        }

        /// <summary>
        /// Replaces the ring markers with one circle per coordinate pair. Null, empty or mismatched
        /// arrays leave the current ring unchanged.
        /// </summary>
        private void UpdateHoverOnGraph(float[] xaxisCoordinates, float[] yaxisCoordinates)
        {
            if (xaxisCoordinates == null || yaxisCoordinates == null)
                return;
            if (xaxisCoordinates.Length == 0 || yaxisCoordinates.Length == 0)
                return;
            if (xaxisCoordinates.Length != yaxisCoordinates.Length)
                return;
            //Remove last hover 
            plotSurface.Remove(hoverPlot, false);
           
            // Adding a plot can change the surface's axis ranges, so the current world ranges are
            // saved here and restored after the Add to keep the view still.
            double xValueMin = plotSurface.XAxis1.WorldMin;
            double xValueMax = plotSurface.XAxis1.WorldMax;
            double yValueMin = plotSurface.YAxis1.WorldMin;
            double yValueMax = plotSurface.YAxis1.WorldMax;
            
            //Add Plot
            Pen Pen = new Pen(Color.Blue, 2);
            Marker Marker = new Marker(Marker.MarkerType.Circle, 11, Pen);
            hoverPlot = new PointPlot(Marker);
            hoverPlot.AbscissaData = xaxisCoordinates;
            hoverPlot.OrdinateData = yaxisCoordinates;
            hoverPlot.ShowInLegend = false;
            plotSurface.Add(hoverPlot);
            
            
            //Set axis
            plotSurface.XAxis1.WorldMin = xValueMin;
            plotSurface.XAxis1.WorldMax = xValueMax;
        
            plotSurface.YAxis1.WorldMin = yValueMin;
            plotSurface.YAxis1.WorldMax = yValueMax;
            
            //Refresh plotsurface
            plotSurface.Refresh();
            
        }

        #endregion // Private methods

        #region Event (Are not included in pattern) and Logger methods

        /// <summary>
        /// Forwards a treatment choice to the provider, which is expected to raise DataTableChanged
        /// and so redraw the grid and graph.
        /// </summary>
        private void additionalFactorControl_ValueChanged(object sender, AdditionalExperimentalFactorEventArgs e)
        {
            if (this.supressOutgoingEvents)
                return;

            this.dataProvider.SetSelectedTreatment(e.FactorIndex, e.Index);
        }

        private void dataProvider_DataTableChanged(object sender, EventArgs e)
        {
            if (this.supressIncomingEvents)
                return;

            this.DataTableChanged();
        }

        /// <summary>
        /// The provider changed X or Y, so the combos and factor selectors are rebuilt with
        /// outgoing events suppressed, keeping the rebuild from writing the values back. DoEvents
        /// handles pending messages while the flag is still set, so queued combo or selector events
        /// are ignored as well.
        /// </summary>
        private void dataProvider_SelectedXYChanged(object sender, EventArgs e)
        {
            if (this.supressIncomingEvents)
                return;

            this.supressOutgoingEvents = true;
            this.UpdateXYValues();
            this.UpdateAdditionalFactorsControl();
            Application.DoEvents();
            this.supressOutgoingEvents = false;
        }

        /// <summary>
        /// Each combo handler only writes the new index to the provider; the redraw comes back
        /// through the provider's events.
        /// </summary>
        private void cboZaxis_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (this.supressOutgoingEvents)
                return;

            this.dataProvider.SelectedZ = this.cboZaxis.SelectedIndex;
        }

        private void cboXaxis_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.supressOutgoingEvents)
                return;

            this.dataProvider.SelectedX = this.cboXaxis.SelectedIndex;
        }

        private void cboYaxis_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.supressOutgoingEvents)
                return;

            this.dataProvider.SelectedY = this.cboYaxis.SelectedIndex;
        }

        /// <summary>
        /// Exports the plot and legend as an EMF file. The metafile is made with the plot's device
        /// context as its reference, and the HDC is released once the metafile is closed.
        /// </summary>
        private void btnSaveGraph_Click(object sender, EventArgs e)
        {
            if (this.sfdSaveGraph.ShowDialog() != DialogResult.OK)
                return;

            try
            {
                using (Graphics PlotGraphics = this.plotSurface.CreateGraphics())
                {
                    IntPtr hdc = PlotGraphics.GetHdc();
                    using (Metafile metafile = new Metafile(this.sfdSaveGraph.FileName, hdc, EmfType.EmfOnly))
                    {
                        using (Graphics graphics = Graphics.FromImage(metafile))
                        {
                            this.plotSurface.Draw(graphics, this.plotSurface.ClientRectangle);
                            Rectangle rect = this.surfacePlotLegendControl1.ClientRectangle;
                            // Places the legend to the right of the plot's width, shifted down by
                            // the difference between the two controls' Top values, so the file
                            // shows both side by side.
                            rect.Offset(this.plotSurface.Width, this.surfacePlotLegendControl1.Top - this.plotSurface.Top);
                            this.surfacePlotLegendControl1.Draw(graphics, rect);
                        }
                    }
                    PlotGraphics.ReleaseHdc(hdc);
                }
            }
            catch
            {
                // Any failure is shown as a message box; the wording depends only on whether a
                // file exists at the chosen path.
                if (File.Exists(this.sfdSaveGraph.FileName))
                    MessageBox.Show("An error occurred while trying to save the file. Verify that the target file doesn’t exist and is read-only.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show("An error occurred while trying to save the file.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Exports the table bound to the grid; the provider writes the file, and any exception is
        /// shown to the user.
        /// </summary>
        private void btnExport_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.sfdExport.ShowDialog() == DialogResult.OK)
                    this.dataProvider.ExportTable((DataTable)this.dgwTable.DataSource, this.sfdExport.FileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Assist", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Keeps each factor selector as wide as the flow panel when the group box resizes; the
        /// panel flows top-down without wrapping.
        /// </summary>
        private void groupBox1_SizeChanged(object sender, EventArgs e)
        {
            foreach (Control control in this.fpAdditionalFactors.Controls)
            {
                AdditionalExperimentalFactorControl additionalController = control as AdditionalExperimentalFactorControl;
                if (additionalController != null)
                    additionalController.SetWidth(this.fpAdditionalFactors.Width);
            }
        }

        /// <summary>
        /// Opens the options dialog for the z range and steps and for the x and y ranges, passing
        /// the provider's defaults and current values for each. On OK the provider stores the new
        /// values and only the graph is redrawn; the grid is left as it is.
        /// </summary>
        private void btnPlotOptions_Click(object sender, EventArgs e)
        {
            PointSet pointSets = GetPointSet();
            if (pointSets == null || pointSets.PointCount == 0)
            {
                string message = "No data available for plotting.";
                MessageBox.Show(message, "Assist", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            using (FormSurfaceXYZPlotoptions form = new FormSurfaceXYZPlotoptions())
            {

                PlotOptionValues currentZPlotOptions = this.dataProvider.PlotOptions;
                PlotOptionValues defaultZPlotOptions = this.dataProvider.GetDefaultPlotOptions();
                PlotOptionValues currentXPlotOptions = this.dataProvider.XAxisplotOptions;
                PlotOptionValues defaultXPlotOptions = this.dataProvider.GetDefaultXPlotOptions();
                PlotOptionValues currentYPlotOptions = this.dataProvider.YAxisplotOptions;
                PlotOptionValues defaultYPlotOptions = this.dataProvider.GetDefaultYPlotOptions();
                form.Init(defaultZPlotOptions, currentZPlotOptions, defaultXPlotOptions, currentXPlotOptions, defaultYPlotOptions, currentYPlotOptions);

                if (form.ShowDialog() == DialogResult.OK)
                {
                    this.dataProvider.PlotOptions = form.GetZUpdatesPlotOptions();
                    this.dataProvider.XAxisplotOptions = form.GetXUpdatesPlotOptions();
                    this.dataProvider.YAxisplotOptions = form.GetYUpdatesPlotOptions();
                    this.UpdateGraph();
                }
            }
        }

        /// <summary>
        /// Raised after the grid sorts: the new order and column are saved in the provider for
        /// SortTable. The last hit rows are then selected again by HTPDIndex and their ring
        /// redrawn, so sorting does not lose the user's selection.
        /// </summary>
        private void sortOrderChanged(object sender, EventArgs e)
        {
            SupressSelectionChangeEvent = true;
            dataProvider.SortOrder = dgwTable.SortOrder.ToString();
            dataProvider.SortColumn = dgwTable.SortedColumn.Name;
            SupressSelectionChangeEvent = false;

            if (this.rowIndexArray != null && xaxisCoordinateCollection != null && yaxisCoordinateCollection != null)
            {
                if (this.rowIndexArray.Length != 0)
                {
                    this.SetRowSelection(this.rowIndexArray);
                }

                if (xaxisCoordinateCollection.Count >= 0 && yaxisCoordinateCollection.Count > 0)
                {
                    this.UpdateHoverOnGraph(xaxisCoordinateCollection.ToArray(), yaxisCoordinateCollection.ToArray());
                }
            }

        }

        private void dgwTable_SelectionChanged(object sender, EventArgs e)
        {
            this.SelectDataPoints();
        }

        private void plotSurface_MouseMove(object sender, MouseEventArgs e)
        {
            this.GetHitTestRows(e.Location);
        }

        private void plotSurface_MouseClick(object sender, MouseEventArgs e)
        {
            this.GetHitTestRows(e.Location);
        }

        /// <summary>
        /// RowIndex -1 means the column header was clicked. The HTPDIndex values of the selected
        /// rows are saved so sortOrderChanged can reselect them after the sort. The flag set here
        /// is cleared by sortOrderChanged or when the mouse leaves the grid.
        /// </summary>
        private void dgwTable_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e != null && e.RowIndex == -1)
            {
                SupressSelectionChangeEvent = true;

                List<int> RowIndexCollection = new List<int>();
                var DataRowCollection = dgwTable.SelectedRows;
                if (dgwTable.Columns.Contains("HTPDIndex") && dgwTable.Columns["HTPDIndex"] != null)
                {
                    foreach (DataGridViewRow DataRow in DataRowCollection)
                    {
                        var cellValue = DataRow.Cells["HTPDIndex"];
                        if (cellValue.Value != null)
                            RowIndexCollection.Add(Int32.Parse(cellValue.Value.ToString(), CultureInfo.InvariantCulture));
                    }
                }

                if (RowIndexCollection.Count > 0) 
                {
                    this.rowIndexArray = RowIndexCollection.ToArray();
                }
            }
        }

        /// <summary>
        /// Clears the selection-suppression flag in case a header click set it and no sort
        /// followed.
        /// </summary>
        private void dgwTable_MouseLeave(object sender, EventArgs e)
        {
            SupressSelectionChangeEvent = false;
        }

        #endregion // Event (Are not included in pattern) and Logger methods

        #region Dispose
        /// <summary>
        /// The suppression flags are set first so events raised while children are torn down are
        /// ignored.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            if (disposing)
            {
                supressOutgoingEvents = true;
                supressIncomingEvents = true;

                if (this.components != null)
                {
                    this.components.Dispose();
                    this.components = null;
                }

                if (this.plotSurface != null)
                {
                    this.plotSurface.Dispose();
                    this.plotSurface = null;
                }

                if (this.fpAdditionalFactors != null)
                {
                    Control[] controls = new Control[this.fpAdditionalFactors.Controls.Count];
                    this.fpAdditionalFactors.Controls.CopyTo(controls, 0);
                    foreach (Control control in controls)
                    {
                        // Every child of the flow panel is cast as a factor selector, so only
                        // UpdateAdditionalFactorsControl may add controls to that panel.
                        AdditionalExperimentalFactorControl additionalFactorControl = (AdditionalExperimentalFactorControl)control;
                        additionalFactorControl.ValueChanged -= additionalFactorControl_ValueChanged;
                        additionalFactorControl.Dispose();
                    }
                    this.fpAdditionalFactors.Controls.Clear();
                    this.fpAdditionalFactors.Dispose();
                    this.fpAdditionalFactors = null;
                }

                if (this.helpButton1 != null)
                {
                    this.helpButton1.Dispose();
                    this.helpButton1 = null;
                }

                if (this.dgwTable != null)
                {
                    try
                    {
                        this.dgwTable.Dispose();
                    }
                    catch (OutOfMemoryException ex)
                    {
                        // Only an OutOfMemoryException wrapping a NullReferenceException is ignored
                        if (ex.InnerException == null || (ex.InnerException is NullReferenceException) == false)
                            throw;
                    }
                    this.dgwTable = null;
                }

                if (this.sfdExport != null)
                {
                    this.sfdExport.Dispose();
                    this.sfdExport = null;
                }

                if (this.sfdSaveGraph != null)
                {
                    this.sfdSaveGraph.Dispose();
                    this.sfdSaveGraph = null;
                }

               

                // The provider's handlers are removed before it is disposed, so it no longer holds
                // a reference to this control.
                if (this.dataProvider != null)
                {
                    this.dataProvider.DataTableChanged -= dataProvider_DataTableChanged;
                    this.dataProvider.SelectedXYChanged -= dataProvider_SelectedXYChanged;

                    this.dataProvider.Dispose();
                    this.dataProvider = null;
                }

            }
            base.Dispose(disposing);
        }

        #endregion // Dispose

        #region Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.SplitContainer splitTopBottom;
        private System.Windows.Forms.Panel pCmd;
        private System.Windows.Forms.Button btnSaveGraph;
        private System.Windows.Forms.Button btnExport;
        private System.Windows.Forms.SplitContainer splitLeftRight;
        private System.Windows.Forms.DataGridView dgwTable;
        private System.Windows.Forms.SaveFileDialog sfdSaveGraph;
        private System.Windows.Forms.GroupBox groupBox1;
        private DoubleBufferedFlowPanel fpAdditionalFactors;
        private System.Windows.Forms.ComboBox cboXaxis;
        private System.Windows.Forms.ComboBox cboZaxis;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cboYaxis;
        private System.Windows.Forms.Label label3;
        private HelpButton helpButton1;
        private SurfacePlotLegendControl surfacePlotLegendControl1;
        private NPlot.Windows.PlotSurface2D plotSurface;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.SaveFileDialog sfdExport;
        private Label label4;
        private Button btnPlotOptions;

        #endregion // Designer generated code

        /// <summary>
        /// Creates the layout: the response and axis combos with the factor group box on top; plot
        /// and legend on the left; grid on the right; export and options buttons at the bottom. It
        /// wires the event handlers. The plot axes start null, which UpdateGraph checks for.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResponseSurfaceViewControl));
            this.splitTopBottom = new System.Windows.Forms.SplitContainer();
            this.helpButton1 = new Mimera.Htpd.Gui.Component.HelpButton();
            this.label4 = new System.Windows.Forms.Label();
            this.cboYaxis = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cboXaxis = new System.Windows.Forms.ComboBox();
            this.cboZaxis = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.fpAdditionalFactors = new Mimera.Htpd.Gui.Component.DoubleBufferedFlowPanel();
            this.splitLeftRight = new System.Windows.Forms.SplitContainer();
            this.plotSurface = new NPlot.Windows.PlotSurface2D();
            this.panel1 = new System.Windows.Forms.Panel();
            this.surfacePlotLegendControl1 = new Mimera.Htpd.Gui.Component.SurfacePlotLegendControl();
            this.dgwTable = new System.Windows.Forms.DataGridView();
            this.pCmd = new System.Windows.Forms.Panel();
            this.btnPlotOptions = new System.Windows.Forms.Button();
            this.btnExport = new System.Windows.Forms.Button();
            this.btnSaveGraph = new System.Windows.Forms.Button();
            this.sfdSaveGraph = new System.Windows.Forms.SaveFileDialog();
            this.sfdExport = new System.Windows.Forms.SaveFileDialog();
            this.splitTopBottom.Panel1.SuspendLayout();
            this.splitTopBottom.Panel2.SuspendLayout();
            this.splitTopBottom.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.splitLeftRight.Panel1.SuspendLayout();
            this.splitLeftRight.Panel2.SuspendLayout();
            this.splitLeftRight.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgwTable)).BeginInit();
            this.pCmd.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitTopBottom
            // 
            this.splitTopBottom.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.splitTopBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitTopBottom.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitTopBottom.Location = new System.Drawing.Point(0, 0);
            this.splitTopBottom.Name = "splitTopBottom";
            this.splitTopBottom.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitTopBottom.Panel1
            // 
            this.splitTopBottom.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.splitTopBottom.Panel1.Controls.Add(this.helpButton1);
            this.splitTopBottom.Panel1.Controls.Add(this.label4);
            this.splitTopBottom.Panel1.Controls.Add(this.cboYaxis);
            this.splitTopBottom.Panel1.Controls.Add(this.label3);
            this.splitTopBottom.Panel1.Controls.Add(this.cboXaxis);
            this.splitTopBottom.Panel1.Controls.Add(this.cboZaxis);
            this.splitTopBottom.Panel1.Controls.Add(this.label2);
            this.splitTopBottom.Panel1.Controls.Add(this.label1);
            this.splitTopBottom.Panel1.Controls.Add(this.groupBox1);
            // 
            // splitTopBottom.Panel2
            // 
            this.splitTopBottom.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.splitTopBottom.Panel2.Controls.Add(this.splitLeftRight);
            this.splitTopBottom.Panel2.Controls.Add(this.pCmd);
            this.splitTopBottom.Size = new System.Drawing.Size(860, 560);
            this.splitTopBottom.SplitterDistance = 159;
            this.splitTopBottom.TabIndex = 0;
            // 
            // helpButton1
            // 
            this.helpButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.helpButton1.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.helpButton1.Image = ((System.Drawing.Image)(resources.GetObject("helpButton1.Image")));
            this.helpButton1.Location = new System.Drawing.Point(3, 132);
            this.helpButton1.Name = "helpButton1";
            this.helpButton1.Size = new System.Drawing.Size(23, 23);
            this.helpButton1.TabIndex = 7;
            this.helpButton1.TabStop = false;
            this.helpButton1.TopicName = "Response Surface View";
            this.helpButton1.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(3, 6);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(308, 13);
            this.label4.TabIndex = 12;
            this.label4.Text = "Plot a response variable as a function of two factors.";
            // 
            // cboYaxis
            // 
            this.cboYaxis.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboYaxis.FormattingEnabled = true;
            this.cboYaxis.Location = new System.Drawing.Point(108, 98);
            this.cboYaxis.Name = "cboYaxis";
            this.cboYaxis.Size = new System.Drawing.Size(271, 21);
            this.cboYaxis.TabIndex = 2;
            this.cboYaxis.SelectedIndexChanged += new System.EventHandler(this.cboYaxis_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 101);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(68, 13);
            this.label3.TabIndex = 11;
            this.label3.Text = "Y axis factor:";
            // 
            // cboXaxis
            // 
            this.cboXaxis.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboXaxis.FormattingEnabled = true;
            this.cboXaxis.Location = new System.Drawing.Point(108, 71);
            this.cboXaxis.Name = "cboXaxis";
            this.cboXaxis.Size = new System.Drawing.Size(271, 21);
            this.cboXaxis.TabIndex = 1;
            this.cboXaxis.SelectedIndexChanged += new System.EventHandler(this.cboXaxis_SelectedIndexChanged);
            // 
            // cboZaxis
            // 
            this.cboZaxis.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboZaxis.FormattingEnabled = true;
            this.cboZaxis.Location = new System.Drawing.Point(108, 34);
            this.cboZaxis.Name = "cboZaxis";
            this.cboZaxis.Size = new System.Drawing.Size(271, 21);
            this.cboZaxis.TabIndex = 0;
            this.cboZaxis.SelectedIndexChanged += new System.EventHandler(this.cboZaxis_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 74);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(68, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "X axis factor:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 37);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(98, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Response variable:";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.fpAdditionalFactors);
            this.groupBox1.Location = new System.Drawing.Point(403, 34);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(454, 121);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Select how to treat remaining factors";
            this.groupBox1.SizeChanged += new System.EventHandler(this.groupBox1_SizeChanged);
            // 
            // fpAdditionalFactors
            // 
            this.fpAdditionalFactors.AutoScroll = true;
            this.fpAdditionalFactors.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fpAdditionalFactors.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.fpAdditionalFactors.Location = new System.Drawing.Point(3, 16);
            this.fpAdditionalFactors.Name = "fpAdditionalFactors";
            this.fpAdditionalFactors.Size = new System.Drawing.Size(448, 102);
            this.fpAdditionalFactors.TabIndex = 0;
            this.fpAdditionalFactors.WrapContents = false;
            // 
            // splitLeftRight
            // 
            this.splitLeftRight.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.splitLeftRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitLeftRight.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitLeftRight.Location = new System.Drawing.Point(0, 0);
            this.splitLeftRight.Name = "splitLeftRight";
            // 
            // splitLeftRight.Panel1
            // 
            this.splitLeftRight.Panel1.Controls.Add(this.plotSurface);
            this.splitLeftRight.Panel1.Controls.Add(this.panel1);
            // 
            // splitLeftRight.Panel2
            // 
            this.splitLeftRight.Panel2.Controls.Add(this.dgwTable);
            this.splitLeftRight.Size = new System.Drawing.Size(860, 367);
            this.splitLeftRight.SplitterDistance = 551;
            this.splitLeftRight.TabIndex = 3;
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
            this.plotSurface.Size = new System.Drawing.Size(459, 367);
            this.plotSurface.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            this.plotSurface.TabIndex = 2;
            this.plotSurface.TabStop = false;
            this.plotSurface.Text = "plotSurface2D1";
            this.plotSurface.Title = "";
            this.plotSurface.TitleFont = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.plotSurface.XAxis1 = null;
            this.plotSurface.XAxis2 = null;
            this.plotSurface.YAxis1 = null;
            this.plotSurface.YAxis2 = null;
            this.plotSurface.MouseMove += new System.Windows.Forms.MouseEventHandler(this.plotSurface_MouseMove);
            this.plotSurface.MouseClick += new System.Windows.Forms.MouseEventHandler(this.plotSurface_MouseClick);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Info;
            this.panel1.Controls.Add(this.surfacePlotLegendControl1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel1.Location = new System.Drawing.Point(459, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(92, 367);
            this.panel1.TabIndex = 1;
            // 
            // surfacePlotLegendControl1
            // 
            this.surfacePlotLegendControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.surfacePlotLegendControl1.Border = Mimera.Htpd.Gui.Component.SurfacePlotLegendControl.BorderType.Line;
            this.surfacePlotLegendControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.surfacePlotLegendControl1.Location = new System.Drawing.Point(3, 32);
            this.surfacePlotLegendControl1.Name = "surfacePlotLegendControl1";
            this.surfacePlotLegendControl1.Size = new System.Drawing.Size(86, 329);
            this.surfacePlotLegendControl1.TabIndex = 0;
            this.surfacePlotLegendControl1.TabStop = false;
            this.surfacePlotLegendControl1.Text = "surfacePlotLegendControl1";
            // 
            // dgwTable
            // 
            this.dgwTable.AllowUserToAddRows = false;
            this.dgwTable.AllowUserToDeleteRows = false;
            this.dgwTable.AllowUserToResizeRows = false;
            this.dgwTable.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgwTable.BackgroundColor = System.Drawing.SystemColors.Info;
            this.dgwTable.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgwTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgwTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgwTable.Location = new System.Drawing.Point(0, 0);
            this.dgwTable.Margin = new System.Windows.Forms.Padding(0);
            this.dgwTable.Name = "dgwTable";
            this.dgwTable.ReadOnly = true;
            this.dgwTable.RowHeadersVisible = false;
            this.dgwTable.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgwTable.Size = new System.Drawing.Size(305, 367);
            this.dgwTable.TabIndex = 1;
            this.dgwTable.TabStop = false;
            this.dgwTable.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgwTable_CellMouseClick);
            this.dgwTable.Sorted += new System.EventHandler(this.sortOrderChanged);
            this.dgwTable.MouseLeave += new System.EventHandler(this.dgwTable_MouseLeave);
            this.dgwTable.SelectionChanged += new System.EventHandler(this.dgwTable_SelectionChanged);
            // 
            // pCmd
            // 
            this.pCmd.BackColor = System.Drawing.SystemColors.Info;
            this.pCmd.Controls.Add(this.btnPlotOptions);
            this.pCmd.Controls.Add(this.btnExport);
            this.pCmd.Controls.Add(this.btnSaveGraph);
            this.pCmd.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pCmd.Location = new System.Drawing.Point(0, 367);
            this.pCmd.Name = "pCmd";
            this.pCmd.Size = new System.Drawing.Size(860, 30);
            this.pCmd.TabIndex = 2;
            // 
            // btnPlotOptions
            // 
            this.btnPlotOptions.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnPlotOptions.Location = new System.Drawing.Point(199, 3);
            this.btnPlotOptions.Name = "btnPlotOptions";
            this.btnPlotOptions.Size = new System.Drawing.Size(120, 23);
            this.btnPlotOptions.TabIndex = 5;
            this.btnPlotOptions.Text = "Plot Options...";
            this.btnPlotOptions.UseVisualStyleBackColor = true;
            this.btnPlotOptions.Click += new System.EventHandler(this.btnPlotOptions_Click);
            // 
            // btnExport
            // 
            this.btnExport.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnExport.Location = new System.Drawing.Point(101, 3);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(92, 23);
            this.btnExport.TabIndex = 4;
            this.btnExport.Text = "Export Table...";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // btnSaveGraph
            // 
            this.btnSaveGraph.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnSaveGraph.Location = new System.Drawing.Point(3, 3);
            this.btnSaveGraph.Name = "btnSaveGraph";
            this.btnSaveGraph.Size = new System.Drawing.Size(92, 23);
            this.btnSaveGraph.TabIndex = 3;
            this.btnSaveGraph.Text = "Export Plot...";
            this.btnSaveGraph.UseVisualStyleBackColor = true;
            this.btnSaveGraph.Click += new System.EventHandler(this.btnSaveGraph_Click);
            // 
            // sfdSaveGraph
            // 
            this.sfdSaveGraph.DefaultExt = "emf";
            this.sfdSaveGraph.Filter = "Enhanced Metafile|*.emf";
            this.sfdSaveGraph.InitialDirectory = "c:\\";
            this.sfdSaveGraph.Title = "Export plot";
            // 
            // sfdExport
            // 
            this.sfdExport.DefaultExt = "txt";
            this.sfdExport.Filter = "Text files|*.txt|All files|*.*";
            this.sfdExport.InitialDirectory = "c:\\";
            // 
            // ResponseSurfaceViewControl
            // 
            this.Controls.Add(this.splitTopBottom);
            this.Name = "ResponseSurfaceViewControl";
            this.Size = new System.Drawing.Size(860, 560);
            this.splitTopBottom.Panel1.ResumeLayout(false);
            this.splitTopBottom.Panel1.PerformLayout();
            this.splitTopBottom.Panel2.ResumeLayout(false);
            this.splitTopBottom.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.splitLeftRight.Panel1.ResumeLayout(false);
            this.splitLeftRight.Panel2.ResumeLayout(false);
            this.splitLeftRight.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgwTable)).EndInit();
            this.pCmd.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
    #endregion // Class
}
