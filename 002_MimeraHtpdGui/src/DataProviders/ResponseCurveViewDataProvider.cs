/*
 * Builds the data behind a response-curve plot: one response column on Y against one variable
 * column on X, while every other variable is split into separate series, merged, or filtered to
 * one value. The SelectedY, SelectedX and SetSelectedTreatment setters change that shared state,
 * recompute axis limits and raise change events. GetDataSeries, GetDataTable and GetHitTestRows
 * then read the state to produce plot series, a grid table and hit-tested row indexes. The
 * CreateDataSeries recursion turns treatments into DataTable filter expressions and series names.
 * Selections, display flags, sort settings and axis limits are saved through ViewStateService and
 * restored by the constructor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Data;
using Mimera.Htpd.PDC;
using Mimera.Htpd.MLC;
using Mimera.Htpd.Gui.Controls;
using System.Windows.Forms;
using Mimera.Htpd.Gui.Forms;

namespace Mimera.Htpd.Gui.DataProviders
{
    /// <summary>
    /// Workspace, the responses and variables arrays, and the methods that fill them are inherited
    /// from the base class. selectedY indexes responses, selectedX indexes variables, and -1 in
    /// either means nothing is selected.
    /// </summary>
    public class ResponseCurveViewDataProvider : ResponsePlotDataProviderBase
    {
        // Variable treatment choices when one variable is not selected for the X values.
        // > Number representing how the values in the graph should be grouped and split.
        public const int SEPARATE_SERIES = 0;
        /// <summary>
        /// Neither filters nor splits on the variable, so rows for all of its values fall into the
        /// same series.
        /// </summary>
        public const int IGNORE = 1;
        /// <summary>
        /// Lowest filter choice. A treatment t of FIRST_VALUE or more keeps only rows whose column
        /// equals Values[t - FIRST_VALUE]. For example, 3 keeps rows holding the variable's second
        /// value.
        /// </summary>
        public const int FIRST_VALUE = 2;

        /// <summary>
        /// All three events are raised synchronously from the setters, and Dispose clears their
        /// handler lists.
        /// </summary>
        public event EventHandler DataTableChanged;
        public event EventHandler SelectedXChanged;
        public event EventHandler SelectedYChanged;
        /// <summary>
        /// Sentinel for "no selection". It also equals the -1 that DataColumnCollection.IndexOf
        /// returns for a missing column, which ExportTable relies on.
        /// </summary>
        private const int isNotValid = -1;
        private int selectedY;
        private int selectedX;
        /// <summary>
        /// One slot per variable, holding SEPARATE_SERIES, IGNORE or a filter choice.
        /// CreateDataSeries does not read the slot of the selected X; it uses its
        /// treatmentForSelectedX argument instead.
        /// </summary>
        private int[] variableTreatment;
        private bool showIndividualDataPoints;
        /// <summary>
        /// Sort settings are only held and persisted here, under the "response surface sort ..."
        /// view-state keys.
        /// </summary>
        private string sortOrder;
        private string sortColumn;
        /// <summary>
        /// Both plot option objects stay null until both selections are valid, either at
        /// construction or at the first real Y change. The Update...PlotOptions methods do nothing
        /// while they are null.
        /// </summary>
        private Forms.PlotOptionValues xAxisplotOptions;
        private Forms.PlotOptionValues yAxisplotOptions;

        public ResponseCurveViewDataProvider(Workspace workspace)
        {
            // Load the workspace.
            this.Workspace = workspace;
            this.LoadData();

            // Initialize internal data based on loaded data.
            this.UpdateResponses();
            // Y is chosen before UpdateVariables because the variable list is built for that
            // response. X and the treatment array are then sized and chosen from the resulting
            // list.
            this.ResetSelectedY();
            this.UpdateVariables(this.selectedY);
            this.ResetSelectedX();
            this.ResetAllVariableTreatments();
            this.showIndividualDataPoints = true;
            // GetViewState may replace these defaults with stored selections.
            // GetPlotOptionsViewState runs after it because axis defaults are computed from the
            // data series of the restored selection.
            this.GetViewState();
            this.GetPlotOptionsViewState();
        }

        public string[] YAxisSelectionValues
        {
            get { return GetResponseColumnNames(); }
        }

        public int SelectedY
        {
            get
            {
                return this.selectedY;
            }
            set
            {
                if (value >= this.responses.Length)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                if (value != this.selectedY)
                {
                    // Get memento of original variables before updating them.
                    string oldMemento = CreateVariablesMemento();
                    this.selectedY = value;
                    this.UpdateVariables(this.selectedY);

                    // If the variables changed, clear X setting because they
                    // don't apply to current Y selection. Note that we don't raise the
                    // events here because the need to make sure that
                    // SelectedY is stable when they are raised.
                    // It means site adding event handlers to these events
                    // should not assume that SelectedY only returns newly
                    // selected Y once it went from one value to another
                    // but event be the same value for several events.
                    bool hasUpdatedVariables = !oldMemento.Equals(this.CreateVariablesMemento());
                    if (hasUpdatedVariables)
                    {
                        this.ResetSelectedX();
                        this.ResetAllVariableTreatments();
                        UpdateXPlotOptionsDefaults();
                    }
                    // Whenever Y really changes and both selections are valid, the Y limits are
                    // recomputed from the data. If the plot options were never created because
                    // there was no valid selection at construction, both axes are created first
                    // with data-derived defaults.
                    if (SelectedX >= 0 && SelectedY >= 0)
                    {
                        if (xAxisplotOptions == null || yAxisplotOptions == null)
                        {
                            xAxisplotOptions = GetDefaultXPlotOptions();
                            yAxisplotOptions = GetDefaultYPlotOptions();
                        }
                        // This variant overwrites the Y limits and turns the auto flags back on,
                        // so a manual Y range is discarded when the response changes.
                        UpdateYPlotOptionsDefaults();
                    }
                    // Events fire in this order: DataTableChanged, SelectedYChanged, then
                    // SelectedXChanged only when X was reset by a changed variable list.
                    this.OnDataTableChanged();
                    this.OnSelectedYChanged();
                    if (hasUpdatedVariables)
                    {
                        this.OnSelectedXChanged();
                    }
                }

                // Store selection as part of view state.
                ViewStateService vss = new ViewStateService(this.Workspace);
                // Written on every assignment, even an unchanged one. The column name is stored
                // rather than the index, and GetViewState matches it back by name.
                vss.SetViewState("response curve selected y", this.responses[this.selectedY].ColumnName);
            }
        }

        public string[] XAxisSelectionValues
        {
            get { return GetVariableColumnNames(); }
        }

        public int SelectedX
        {
            get
            {
                return this.selectedX;
            }
            set
            {
                if (value >= this.variables.Length)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                if (value != this.selectedX)
                {
                    // The previous X becomes an ordinary grouping variable again, so its slot gets
                    // its default treatment. With no previous selection (-1) there is no slot to
                    // restore.
                    if (this.selectedX >= 0)
                    {
                        this.variableTreatment[this.selectedX]
                            = this.GetDefaultVariableTreatment(this.selectedX);
                    }

                    this.selectedX = value;
                    // The new X's slot is also set to its default, although series building
                    // ignores the slot for whichever variable is X.
                    this.variableTreatment[this.selectedX]
                        = this.GetDefaultVariableTreatment(this.selectedX);

                    // X limits and auto flags are fully reset to the new variable's data range. Y
                    // limits change only where their auto flag is still set, so a manual Y range
                    // survives a change of X.
                    if (SelectedX >= 0 && SelectedY >= 0)
                    {
                        UpdateXPlotOptionsDefaults();
                        UpdateYPlotOptionsDefaultsCheckMinMax();
                    }
                    // Here the X event comes before the table event, the reverse of the order used
                    // in SelectedY.
                    this.OnSelectedXChanged();
                    this.OnDataTableChanged();
                }

                // Save selection in view state.
                ViewStateService vss = new ViewStateService(this.Workspace);
                vss.SetViewState("response curve selected x", this.variables[this.selectedX].ColumnName);
            }
        }

        public string XAxisLabel
        {
            get
            {
                // The axis properties throw while nothing is selected, so callers can check
                // HasValidSelections first.
                if (this.selectedX < 0)
                {
                    throw new InvalidOperationException();
                }

                return this.variables[this.selectedX].ColumnName;
            }
        }

        public bool IsXAxisQualitative
        {
            get
            {
                if (this.selectedX < 0)
                {
                    throw new InvalidOperationException();
                }
                return this.variables[this.selectedX].IsQualitative;
            }
        }

        public Label[] XAxisLabels
        {
            get
            {
                if (this.selectedX < 0)
                {
                    throw new InvalidOperationException();
                }
                return this.variables[this.selectedX].GetLabels();
            }
        }

        public string YAxisLabel
        {
            get
            {
                if (this.selectedY < 0)
                {
                    throw new InvalidOperationException();
                }

                return this.responses[this.selectedY].ColumnName;
            }
        }

        public bool HasValidSelections
        {
            // True only when neither index is the -1 sentinel.
            get { return this.selectedY != isNotValid && this.selectedX != isNotValid; }
        }

        public bool ShowIndividualDataPoints
        {
            get { return this.showIndividualDataPoints; }
            set
            {
                this.showIndividualDataPoints = value;
                ViewStateService vss = new ViewStateService(this.Workspace);
                // Stored as "True" or "False" and read back with Convert.ToBoolean in
                // GetViewState.
                vss.SetViewState("response curve show points", this.showIndividualDataPoints.ToString());
            }
        }

        public bool IsDegenerateVariable(int variableIndex)
        {
            // A variable with zero or one value counts as degenerate. GetDefaultVariableTreatment
            // filters a non-empty degenerate variable to its single value.
            return this.variables[variableIndex].Values.Length <= 1;
        }

        public void SetSelectedTreatment(int variableIndex, int choice)
        {
            if (variableIndex < 0 || variableIndex >= this.variables.Length)
            {
                throw new ArgumentOutOfRangeException("variableIndex");
            }
            // Valid choices run from 0 to FIRST_VALUE + n - 1, matching the positions in the list
            // from GetTreatments. For a variable with two values, choices 0 to 3 are accepted and
            // 4 throws.
            if (choice < 0 || choice >= FIRST_VALUE + this.variables[variableIndex].Values.Length)
            {
                throw new ArgumentOutOfRangeException("choice");
            }

            this.variableTreatment[variableIndex] = choice;
            // Axis limits are refreshed only on sides whose auto flag is set. Only
            // DataTableChanged is raised, because no selection changed.
            UpdateYPlotOptionsDefaultsCheckMinMax();
            UpdateXPlotOptionsDefaultsCheckMinMax();
            this.OnDataTableChanged();
        }

        public int GetSelectedTreatment(int variableIndex)
        {
            if (variableIndex < 0 || variableIndex >= this.variables.Length)
            {
                throw new ArgumentOutOfRangeException("variableIndex");
            }

            return this.variableTreatment[variableIndex];
        }

        public string[] GetTreatments(int variableIndex)
        {
            if (variableIndex < 0 || variableIndex >= this.variables.Length)
            {
                throw new ArgumentOutOfRangeException("variableIndex");
            }

            // The position in this list equals the treatment number. For values {"A","B"} the list
            // is Separate, Ignore, "Filter by value: A", "Filter by value: B", so choice 3 filters
            // to B.
            List<string> result = new List<string>();
            result.Add("Separate series for each value");              // SEPARATE_SERIES = 0
            result.Add("Ignore");                               // IGNORE = 1;

            foreach (string value in this.variables[variableIndex].Values)
            { 
                // An empty value is still its own filter choice; only its label shows "<empty>".
                if (value.Length > 0)
                { 
                    result.Add("Filter by value: " + value);   // VALUE    = 2;
                } 
                else
                {
                    result.Add("Filter by value: " + "<empty>");
                }
            }

            return result.ToArray();
        }
        public GraphDataSeries[] GetDataSeries()
        {
            List<GraphDataSeries> resultList = new List<GraphDataSeries>();
            // Series can only be built while both a response and an X variable are selected.
            if (this.selectedY < 0 || this.selectedX < 0)
            {
                throw new InvalidOperationException();
            }

            // Get the table with response values and the appropriate
            // columns to be selected from it.
            DataTable table = this.responses[this.selectedY].Table;
            string yColumnName = this.responses[this.selectedY].ColumnName;
            string xColumnName = this.variables[this.selectedX].ColumnName;

            // Filter the data by selecting the values for the groupings
            // not mentioned in variableTreatment, and filter out actual
            // values equal to the values selected in variableTreatment.
            foreach (DataSeries series in this.GetDataSeriesWithoutSelectedX())
            {
                List<PointF> points = new List<PointF>();

                // When no variable filters or splits, SqlQuery is empty, and DataTable.Select with
                // an empty filter returns every row.
                DataRow[] rows = table.Select(series.SqlQuery);
                for (int i = 0; i < rows.Length; i++)
                {
                    if (rows[i].IsNull(yColumnName))
                    {
                        // For now we don't care about replicates where the response
                        // hasn't actually been tested yet.
                        continue;
                    }

                    PointF p = new PointF();
                    if (this.variables[this.selectedX].IsQualitative)
                    {
                        //// For qualitative variables we need to do some additional work.
                        //// First convert the column data into a number. The first value
                        //// equals one, the next two. When the graph is drawn, we must
                        //// take extra care that values are placed so that they don't
                        //// overlap one another.
                        int index = Array.IndexOf(this.variables[this.selectedX].Values, rows[i][xColumnName]);
                        p.X = index + 1;
                    }
                    else
                    {
                        if (rows[i].IsNull(xColumnName))
                        {
                            continue;
                        }
                        // The unboxing cast only works when the column holds float values. Rows
                        // with a null X are skipped only on this continuous path.
                        p.X = (float)rows[i][xColumnName];
                    }
                    p.Y = (float)rows[i][yColumnName];
                    points.Add(p);
                }

                // Sort on x value, which we sometimes need to be uniform
                // (among other reasons
                // to be able to produce interpolated spline data later.
                points.Sort(new IncreasingXComparer());

                // First we create a point series from the list of points.
                List<float> x = new List<float>();
                List<float> y = new List<float>();
                foreach (PointF point in points)
                {
                    x.Add(point.X);
                    y.Add(point.Y);
                }
                // A raw-point series (spline flag false) is added only when individual points are
                // shown and the series has at least one point.
                if (this.showIndividualDataPoints && x.Count > 0)
                {
                    GraphDataSeries pointSeries = new GraphDataSeries(
                        series.Name, x.ToArray(), y.ToArray(), false);
                    pointSeries.MaxX = Max(x);
                    pointSeries.MaxY = Max(y);
                    pointSeries.MinX = Min(x);
                    pointSeries.MinY = Min(y);
                    resultList.Add(pointSeries);
                }

                // Then we replace this series with a new series where the average
                // value of the Y points for a given X value replaces all separate Y
                // points with that X value. Also, the spline attribute is set to true
                // to indicate that the control internally needs to curve fit the values
                // to produce a good looking graph.
                List<float> averageX = new List<float>();
                List<float> averageY = new List<float>();
                List<int> countPointsForX = new List<int>();

                // Points are grouped by exact X. For example, x = [1, 1, 2] and y = [3, 5, 4] give
                // averageX [1, 2], sums [8, 4] and counts [2, 1], so the averages are [4, 4].
                // Because the input is sorted, averageX stays in increasing order.
                for (int i = 0; i < x.Count; i++)
                {
                    // A linear search with exact float equality, so X values that differ only
                    // slightly form separate groups.
                    int index = averageX.IndexOf(x[i]);
                    if (index < 0)
                    {
                        averageX.Add(x[i]);
                        averageY.Add(y[i]);
                        countPointsForX.Add(1);
                    }
                    else
                    {
                        averageY[index] += y[i];
                        countPointsForX[index]++;
                    }
                }

                for (int i = 0; i < averageX.Count; i++)
                {
                    averageY[i] = averageY[i] / countPointsForX[i];
                }

                x = averageX;
                y = averageY;
                // The averaged spline series is added even when individual points are hidden.
                if (x.Count > 0)
                {
                    GraphDataSeries spline = new GraphDataSeries(series.Name, x.ToArray(), y.ToArray(), true);
                    spline.MaxX = Max(x);
                    spline.MaxY = Max(y);
                    spline.MinX = Min(x);
                    spline.MinY = Min(y);
                    resultList.Add(spline);
                }

            }

            return resultList.ToArray();
        }

        public DataTable GetDataTable()
        {
            if (this.selectedY < 0 || this.selectedX < 0)
            {
                throw new InvalidOperationException();
            }

            // The result has the X column first (source type), then every other variable in list
            // order as text, then Y (source type), then HTPDIndex. With variables [Temp, Resin,
            // Time] and X = Time, the columns are Time, Temp, Resin, Y, HTPDIndex.
            DataTable sourceTable = this.responses[this.selectedY].Table;
            string yAxisColumnName = this.responses[this.selectedY].ColumnName;
            string xAxisColumnName = this.variables[this.selectedX].ColumnName;

            DataTable table = new DataTable();
            table.Locale = CultureInfo.InvariantCulture; //current culture does not have any impact on data Table
            table.Columns.Add(xAxisColumnName, sourceTable.Columns[xAxisColumnName].DataType);
            for (int i = 0; i < this.variables.Length; i++)
            {
                if (i != this.selectedX)
                {
                    // Grouping columns are typed as strings whatever their source type, so they
                    // can also hold the "<All levels>" marker.
                    table.Columns.Add(this.variables[i].ColumnName, typeof(string));
                }
            }
            table.Columns.Add(yAxisColumnName, sourceTable.Columns[yAxisColumnName].DataType);

            // The table holds either one row per measured replicate or one averaged row per group,
            // following the same flag that controls raw points in the plot.
            if (this.showIndividualDataPoints)
            {
                AddOneRowForEachDataPoint(table, sourceTable, xAxisColumnName, yAxisColumnName);
            }
            else
            {
                AddOneRowForEachReplicateGroup(table, sourceTable, xAxisColumnName, yAxisColumnName);
            }

            // Add column that refers back to original data table indexes.
            try
            {
                // HTPDIndex is added after the rows, so the row builders do not supply it. The
                // loop below fills it with row positions 0..n-1, and GetHitTestRows returns those
                // numbers.
                DataColumn column = new DataColumn("HTPDIndex");
                column.DataType = System.Type.GetType("System.Int32");
                table.Columns.Add(column);
            }
            catch (ArgumentException ex)
            {
                Logger.LogException(ex);
                throw;
            }
            catch (DuplicateNameException ex)
            {
                Logger.LogException(ex);
                throw;
            }

            if (table.Columns.Contains("HTPDIndex"))
            {
                DataColumn col = table.Columns["HTPDIndex"];
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    table.Rows[i][col] = i;
                }
            }
            return table;
        }

        public Color GetColor(int colorIndex)
        {
            return ColorService.GetDiagramColor(colorIndex);
        }

        public void ExportTable(string filePath)
        {
            // HTPDIndex is removed so that only the plotted columns are written to the file.
            DataTable table = GetDataTable().Copy();
            if (table.Columns.IndexOf("HTPDIndex") != isNotValid)
            {
                table.Columns.Remove("HTPDIndex");
            }

            FileService.SaveToFile(table, true, filePath);
        }

        private void AddOneRowForEachDataPoint(DataTable table, DataTable sourceTable,
            string xAxisColumnName, string yAxisColumnName)
        {
            // Only filter-by-value treatments restrict rows here. Separate-series and ignored
            // variables keep all their rows, so each source row appears at most once.
            StringBuilder selectCommand = new StringBuilder();
            for (int i = 0; i < this.variables.Length; i++)
            {
                if (i != this.selectedX && this.variables[i].Values.Length > 0)
                {
                    if (this.variableTreatment[i] >= FIRST_VALUE)
                    {
                        if (selectCommand.Length > 0)
                        {
                            selectCommand.Append(" AND ");
                        }

                        int index = this.variableTreatment[i] - FIRST_VALUE;
                        // Column names are bracketed with "]" escaped as "\]", and quotes in
                        // values are doubled. For example, Resin filtered to B' becomes
                        // [Resin]='B'''.
                        selectCommand.Append("[" + this.variables[i].ColumnName.Replace("]", "\\]") + "]='"
                            + this.variables[i].Values[index].Replace("'", "''") + "'");
                    }
                }
            }
            string select = selectCommand.ToString();

            foreach (DataRow row in sourceTable.Select(select))
            {
                if (row.IsNull(yAxisColumnName))
                {
                    continue;
                }

                List<object> values = new List<object>();
                // Values are added in the same order as the columns created in GetDataTable: X,
                // the other variables, then Y.
                values.Add(row[xAxisColumnName]);
                for (int i = 0; i < this.variables.Length; i++)
                {
                    if (i != this.selectedX)
                    {
                        values.Add(row[this.variables[i].ColumnName]);
                    }
                }
                values.Add(row[yAxisColumnName]);

                table.Rows.Add(values.ToArray());
            }
        }

        private void AddOneRowForEachReplicateGroup(DataTable table, DataTable sourceTable,
            string xAxisColumnName, string yAxisColumnName)
        {
            // X is expanded, so each series is one combination of an X value and every
            // separate-series value. The rows selected for it form one replicate group.
            var inner = this.GetDataSeriesWithSelectedXExpanded();
            foreach (DataSeries series in inner)
            {
                DataRow[] rows = sourceTable.Select(series.SqlQuery);
                if (rows.Length == 0)
                {
                    continue;
                }

                List<object> values = new List<object>();
                values.Add(rows[0][xAxisColumnName]);

                for (int i = 0; i < this.variables.Length; i++)
                {
                    if (i != this.selectedX)
                    {
                        // Filtered and split variables are constant within a group. Ignored ones
                        // can vary, and then the cell shows "<All levels>" instead of a value.
                        bool valuesAreUnique = true;
                        for (int j = 1; j < rows.Length; j++)
                        {
                            if (!rows[0][this.variables[i].ColumnName].Equals(rows[j][this.variables[i].ColumnName]))
                            {
                                valuesAreUnique = false;
                                break;
                            }
                        }

                        if (valuesAreUnique)
                        {
                            values.Add(rows[0][this.variables[i].ColumnName]);
                        }
                        else
                        {
                            values.Add("<All levels>");
                        }
                    }
                }

                // The mean is taken over non-null Y only. For Y values {2, null, 4}, count is 2
                // and the cell gets 3. If every Y is null, the cell is given null.
                int count = 0;
                float sum = 0.0f;
                foreach (DataRow row in rows)
                {
                    if (!row.IsNull(yAxisColumnName))
                    {
                        count++;
                        sum += (float)row[yAxisColumnName];
                    }
                }

                if (count > 0)
                {
                    values.Add(sum / count);
                }
                else
                {
                    values.Add(null);
                }

                table.Rows.Add(values.ToArray());
            }
        }

        private void ResetSelectedY()
        {
            // The first response is the default whenever one exists.
            this.selectedY = (this.responses.Length > 0 ? 0 : isNotValid);
        }

        private void ResetSelectedX()
        {
            // Default to the first continuous variable.
            this.selectedX = (this.variables.Length > 0 ? 0 : isNotValid);
            for (int i = 0; i < this.variables.Length; i++)
            {
                if (!this.variables[i].IsQualitative)
                {
                    this.selectedX = i;
                    break;
                }
            }
        }

        private void ResetAllVariableTreatments()
        {
            // The array is reallocated because UpdateVariables may have changed the number of
            // variables.
            this.variableTreatment = new int[this.variables.Length];
            for (int i = 0; i < this.variables.Length; i++)
            {
                this.variableTreatment[i] = this.GetDefaultVariableTreatment(i);
            }
        }

        private void OnDataTableChanged()
        {
            // Handlers run synchronously on the caller's thread.
            if (DataTableChanged != null)
            {
                DataTableChanged(this, EventArgs.Empty);
            }
        }

        private void OnSelectedXChanged()
        {
            if (SelectedXChanged != null)
            {
                SelectedXChanged(this, EventArgs.Empty);
            }
        }

        private void OnSelectedYChanged()
        {
            if (SelectedYChanged != null)
            {
                SelectedYChanged(this, EventArgs.Empty);
            }
        }

        private int GetDefaultVariableTreatment(int variableIndex)
        {
            // Checks run in this order: a single-valued variable is filtered to its one value; a
            // column starting with "resin type" (case-insensitive) is split into series; otherwise
            // qualitative variables are ignored and continuous ones split.
            if (this.variables[variableIndex].Values.Length > 0)
            {
                // If only one value exist in variable column,
                // then it should be set to that value to avoid
                // showing a useless group-by option in GUI.
                if (this.IsDegenerateVariable(variableIndex))
                {
                    return FIRST_VALUE;
                }

                // If this is the resin type, then default to mixing all types.
                if (this.variables[variableIndex].ColumnName.StartsWith("resin type",
                    StringComparison.OrdinalIgnoreCase))
                {
                    return SEPARATE_SERIES;
                }
            }

            // Qualitative values.
            if (this.variables[variableIndex].IsQualitative)
            {
                return IGNORE;
            }
            else
            {
                return SEPARATE_SERIES;
            }
        }

        private List<DataSeries> GetDataSeriesWithoutSelectedX()
        {
            List<DataSeries> result = new List<DataSeries>();
            // Recursion starts at the first variable with an empty filter and an empty name.
            this.CreateDataSeries(0, IGNORE, result, String.Empty, String.Empty);
            return result;
        }

        private List<DataSeries> GetDataSeriesWithSelectedXExpanded()
        {
            List<DataSeries> result = new List<DataSeries>();
            this.CreateDataSeries(0, SEPARATE_SERIES, result, String.Empty, String.Empty);
            return result;
        }
        /// <summary>
        /// Walks the variables by index, carrying the filter and name built so far. A filtered
        /// variable adds one condition, an ignored one adds nothing, and a split variable branches
        /// once per value. The number of series is the product of the value counts of the split
        /// variables. Temp split {10, 20} plus Resin filtered to "B" gives two series, "Temp 10,
        /// Resin B" with [Temp]='10' AND [Resin]='B', and "Temp 20, Resin B".
        /// </summary>
        private void CreateDataSeries(int index, int treatmentForSelectedX, List<DataSeries> dataSeries,
            string selectStringBase, string seriesNameBase)
        {
            if (index == this.variables.Length)
            {
                // We're at the base case, ready to add an element to the resulting dataseries array.
                dataSeries.Add(new DataSeries(seriesNameBase, selectStringBase));
                return;
            }

            // The treatment for the variables depends on how we will apply them.
            bool haveAllCombinations;
            // The X variable follows the caller's choice: ignored for plot series, split for
            // replicate groups.
            if (index == this.selectedX)
            {
                // If this is the selected x variable we follow what's set in treatmentForSelectedX.
                haveAllCombinations = (treatmentForSelectedX == SEPARATE_SERIES);
            }
            else if (this.variableTreatment[index] >= FIRST_VALUE)
            {
                // Filter by value.

                if (selectStringBase.Length > 0)
                {
                    // The separators are keyed on the filter already being non-empty, so neither
                    // the filter nor the name starts with a separator.
                    selectStringBase += " AND ";
                    seriesNameBase += ", ";
                }

                string value = this.variables[index].Values[this.variableTreatment[index] - FIRST_VALUE];
                selectStringBase += "[" + this.variables[index].ColumnName.Replace("]", "\\]") + "]='" + value.Replace("'", "''") + "'";
                seriesNameBase += this.variables[index].ColumnName + " " + value;

                haveAllCombinations = false;
            }
            else
            {
                // Ignore or separate series.
                haveAllCombinations = (this.variableTreatment[index] == SEPARATE_SERIES);
            }

            if (!haveAllCombinations)
            {
                CreateDataSeries(index + 1, treatmentForSelectedX, dataSeries, selectStringBase, seriesNameBase);
                return;
            }

            // Go back and recursively add all combinations.
            foreach (string value in this.variables[index].Values)
            {
                string newSelectStringBase = selectStringBase;
                string newSeriesNameBase = seriesNameBase;
                if (selectStringBase.Length > 0)
                {
                    newSelectStringBase += " AND ";
                    newSeriesNameBase += ", ";
                }
                newSelectStringBase += "[" + this.variables[index].ColumnName.Replace("]", "\\]") + "]='" + value.Replace("'", "''") + "'";
                newSeriesNameBase += this.variables[index].ColumnName + " " + value;

                CreateDataSeries(index + 1, treatmentForSelectedX, dataSeries, newSelectStringBase, newSeriesNameBase);
            }
        }

        private static float Min(List<float> values)
        {
            // An empty list yields 0 here and 1 from Max, giving a unit range.
            if (values.Count == 0)
            {
                return 0.0f;
            }

            float min = values[0];
            for (int i = 1; i < values.Count; i++)
            {
                if (values[i] < min)
                {
                    min = values[i];
                }
            }
            return min;
        }

        private static float Max(List<float> values)
        {
            if (values.Count == 0)
            {
                return 1.0f;
            }

            float max = values[0];
            for (int i = 1; i < values.Count; i++)
            {
                if (values[i] > max)
                {
                    max = values[i];
                }
            }
            return max;
        }

        protected override void Dispose(bool disposing)
        {
            // The disposed flag belongs to the base class, so repeated calls return early.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // Clearing the handler lists drops this object's references to subscribers.
                this.DataTableChanged = null;
                this.SelectedYChanged = null;
                this.SelectedXChanged = null;
            }

            base.Dispose(disposing);
        }

        private void GetViewState()
        {
            ViewStateService vss = new ViewStateService(this.Workspace);
            // An empty string means nothing was stored. A stored name that no longer matches any
            // response leaves the current Y in place.
            string value = vss.GetViewState("response curve selected y");
            if (value != "")
            {
                for (int i = 0; i < this.responses.Length; i++)
                {
                    if (value == this.responses[i].ColumnName)
                    {
                        this.selectedY = i;
                        break;
                    }
                }
            }

            // The variable list depends on Y, so it is rebuilt before X is restored, and X and the
            // treatments are reset first.
            this.UpdateVariables(this.selectedY);
            this.ResetSelectedX();
            this.ResetAllVariableTreatments();

            // X is matched by name among the rebuilt variables. If the name is not found,
            // ResetSelectedX's default stands.
            value = vss.GetViewState("response curve selected x");
            if (value != "")
            {
                for (int i = 0; i < this.variables.Length; i++)
                {
                    if (value == this.variables[i].ColumnName)
                    {
                        this.selectedX = i;
                        break;
                    }
                }
            }

            value = vss.GetViewState("response curve show points");
            if (value != "")
            {
                // Convert.ToBoolean throws on text that is not a boolean name.
                this.showIndividualDataPoints = Convert.ToBoolean(value, CultureInfo.InvariantCulture);
            }
            // The sort settings use "response surface" keys and are only loaded when non-empty.
            value = vss.GetViewState("response surface sort order");
            if (value != "")
            {
                this.sortOrder = value;
            }
            value = vss.GetViewState("response surface sort column");
            if (value != "")
            {
                this.sortColumn = value;
            }
        }

        public string SortOrder
        {
            get { return this.sortOrder; }
            set
            {
                this.sortOrder = value;
                ViewStateService vss = new ViewStateService(this.Workspace);
                vss.SetViewState("response surface sort order", this.sortOrder);
            }
        }

        public string SortColumn
        {
            get { return this.sortColumn; }
            set
            {
                this.sortColumn = value;
                ViewStateService vss = new ViewStateService(this.Workspace);
                vss.SetViewState("response surface sort column", this.sortColumn);
            }
        }

        /// <summary>
        /// Returns the HTPDIndex numbers of table rows whose point lies inside a selection box, and
        /// fills the out lists with those points' plot coordinates. Both lists are created empty
        /// even when nothing matches.
        /// </summary>
        public int[] GetHitTestRows(double x1, double x2, double y1, double y2,
            out List<float> xaxisCoordinateCollection, out List<float> yaxisCordinatesCollection) //For Trend view
        {           
            List<int> rows = new List<int>();
            xaxisCoordinateCollection = new List<float> { };
            yaxisCordinatesCollection = new List<float> { };
            // Every exception, including the InvalidOperationException thrown below when nothing
            // is selected, is logged and turned into a return of whatever was collected so far.
            try
            {
                if (this.selectedY < 0 || this.selectedX < 0)
                {
                    throw new InvalidOperationException();
                }
                if (this.responses == null || this.variables == null)
                {
                    return rows.ToArray();
                }

                // Hit testing runs on a fresh GetDataTable result, so the returned indexes refer
                // to rows of the table built for the current state.
                DataTable copyMainTable = this.GetDataTable().Copy();
                string xaxisColumnName, yaxisColumnName;
                int xcolumnIndex, ycolumnIndex;
                if(!GetXYColumnIndex(copyMainTable, out xaxisColumnName, out yaxisColumnName, out xcolumnIndex, out ycolumnIndex))
                {
                    return rows.ToArray();
                }
                Dictionary<double, string> qualitativeColumnValues = new Dictionary<double, string>();
                StringBuilder selectCommand = new StringBuilder();
                // For a qualitative X only x1 is used. It matches category k when it lies strictly
                // between 0.95k and 1.05k. For example, category 2 matches x1 in (1.9, 2.1), and
                // category 10 matches (9.5, 10.5).
                if (this.variables[this.selectedX].IsQualitative)
                {
                    //for log scale [-,] in column name gives compalation error
                    xaxisColumnName = xaxisColumnName.Replace("]", "\\]");
                    for (int valueIndex = 0; valueIndex < this.variables[this.SelectedX].Values.Length; valueIndex++)
                    {                        
                        qualitativeColumnValues.Add((valueIndex+1), this.variables[this.selectedX].Values[valueIndex].ToString());
                    }
                    if(qualitativeColumnValues != null && qualitativeColumnValues.Keys.Count > 0)
                    {
                        foreach (double key in qualitativeColumnValues.Keys)
                        {
                            double valueminus5partsC = key - (key * 0.05);
                            double valueplus5partsC = key + (key * 0.05);
                            if (x1 > valueminus5partsC && x1 < valueplus5partsC)
                            {
                                selectCommand.Append("[" + xaxisColumnName + "] = '" + qualitativeColumnValues[key].Replace("'", "''") + "'");
                            }                            
                        }                        
                        // An x1 that falls in no category window selects nothing.
                        if(selectCommand.Length == 0)
                        {
                            return rows.ToArray();
                        }                            
                    }
                    else
                    {
                        return rows.ToArray();
                    }                    
                }
                else
                {
                    //for log scale [-,] in column name gives compalation error
                    xaxisColumnName = xaxisColumnName.Replace("]", "\\]");
                    selectCommand.Append("[" + xaxisColumnName + "]>" + x1.ToString(CultureInfo.InvariantCulture));
                    selectCommand.Append(" AND [" + xaxisColumnName + "]<" +
                        x2.ToString(CultureInfo.InvariantCulture));
                }

                yaxisColumnName = yaxisColumnName.Replace("]", "\\]");
                // Y must satisfy y2 < Y < y1, so y1 is the upper edge of the box and y2 the lower.
                StringBuilder yaxisCondition = new StringBuilder(" AND [" + yaxisColumnName + "]<" +
                        y1.ToString(CultureInfo.InvariantCulture));
                yaxisCondition.Append(" AND [" + yaxisColumnName + "]>" +
                        y2.ToString(CultureInfo.InvariantCulture));
                selectCommand.Append(yaxisCondition);
                
                // The filter is applied through the copy's DefaultView, so the rows of the table
                // itself are not changed.
                copyMainTable.DefaultView.RowFilter = selectCommand.ToString();                
                foreach (DataRowView dataRow in copyMainTable.DefaultView)
                {
                    DataRow dbrow = dataRow.Row;
                    if (copyMainTable.Rows.IndexOf(dbrow) != -1)
                    {
                        DataColumn columnIndex = copyMainTable.Columns["HTPDIndex"];
                        if (columnIndex != null)
                        {
                            rows.Add(int.Parse(dbrow[columnIndex].ToString(), CultureInfo.InvariantCulture));
                        }
                        if (this.variables[this.selectedX].IsQualitative)
                        {
                            // The category text is mapped back to its 1-based position, matching
                            // the X used by GetDataSeries for the same row.
                            string xaxisColumnValue = dbrow[xcolumnIndex].ToString();
                            if (qualitativeColumnValues.ContainsValue(xaxisColumnValue))
                            {
                                foreach (double qualitativeValue in qualitativeColumnValues.Keys)
                                {
                                    int qualitativeValueInt = (int)qualitativeValue;
                                    if(xaxisColumnValue == qualitativeColumnValues[qualitativeValueInt])
                                    {
                                        xaxisCoordinateCollection.Add(qualitativeValueInt);
                                        string yaxisValue = Convert.ToString(dbrow[ycolumnIndex], CultureInfo.InvariantCulture);
                                        yaxisCordinatesCollection.Add(float.Parse(yaxisValue, CultureInfo.InvariantCulture));
                                    }
                                }
                            }
                            
                        }
                        else
                        {
                            // Values go through invariant-culture strings to become floats,
                            // whatever numeric type the column holds.
                            string xaxisValue = Convert.ToString(dbrow[xcolumnIndex], CultureInfo.InvariantCulture);
                            string yaxisValue = Convert.ToString(dbrow[ycolumnIndex], CultureInfo.InvariantCulture);
                            xaxisCoordinateCollection.Add(float.Parse(xaxisValue, CultureInfo.InvariantCulture));
                            yaxisCordinatesCollection.Add(float.Parse(yaxisValue, CultureInfo.InvariantCulture));
                        }
                    }
                }
                return rows.ToArray();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return rows.ToArray();
            }
        }

        public Dictionary<double,string> GetQualitativeColumnValues(bool xaxisColumnFlag)
        {
            Dictionary<double, string> qualitativeColumnValues = new Dictionary<double, string>();
            
            if (xaxisColumnFlag)
            {
                if (this.selectedX < 0)
                {
                    throw new InvalidOperationException();
                }

                // Returns a 1-based position-to-text map for a qualitative X, for example {1:"A",
                // 2:"B"}. For a continuous X or for Y the map is empty.
                if (this.variables[this.selectedX].IsQualitative)
                {
                    for (int valueIndex = 0; valueIndex < this.variables[this.SelectedX].Values.Length; valueIndex++)
                    {
                        qualitativeColumnValues.Add((valueIndex + 1), this.variables[this.selectedX].Values[valueIndex].ToString());
                    }

                    return qualitativeColumnValues;
                }
            }
            else
            {
                if (this.selectedY < 0)
                {
                    throw new InvalidOperationException();
                }
                // The Y axis holds a response, and a response is never qualitative.
            }

            return qualitativeColumnValues;
        }

        /// <summary>
        /// get the Column name and Index of X and Y axis of Plot
        /// </summary>
        /// <param name="xaxisColumnName">returns X axis column name</param>
        /// <param name="yaxisColumnName">returns Y axis column name</param>
        /// <param name="xcolumnIndex">returns X axis column index from captured from table</param>
        /// <param name="ycolumnIndex">returns Y axis column index from captured from table</param>
        /// <returns></returns>
        public bool GetXYColumnIndex(DataTable copyMainTable, out string xaxisColumnName, out string yaxisColumnName, out int xcolumnIndex, out int ycolumnIndex)
        {
            // Returns false only when a selection is missing. A name not found in the table leaves
            // its index at 0.
            if (this.selectedY < 0 || this.selectedX < 0)
            {
                yaxisColumnName = null;
                xaxisColumnName = null;
                xcolumnIndex = 0;
                ycolumnIndex = 0;
                return false;
            }
            yaxisColumnName = this.responses[this.selectedY].ColumnName;
            xaxisColumnName = this.variables[this.selectedX].ColumnName;
            xcolumnIndex = 0;
            ycolumnIndex = 0;
            
            // Names are matched exactly. In a GetDataTable result X is column 0 and Y is column
            // variables.Length, so with three variables Y is at 3.
            foreach (DataColumn item in copyMainTable.Columns)
            {
                if(item.ColumnName.ToString() == xaxisColumnName)
                {
                    xcolumnIndex = copyMainTable.Columns.IndexOf(item);
                    break;
                }
            }

            foreach (DataColumn item in copyMainTable.Columns)
            {
                if (item.ColumnName.ToString() == yaxisColumnName)
                {
                    ycolumnIndex = copyMainTable.Columns.IndexOf(item);
                    break;
                }
            }

            return true;
        }
        /// <summary>
        /// Name is built from "column value" pairs joined by ", ". SqlQuery is a DataTable filter
        /// expression, and an empty one selects every row.
        /// </summary>
        private struct DataSeries
        {
            public string Name;
            public string SqlQuery;

            public DataSeries(string name, string sqlQuery)
            {
                this.Name = name;
                this.SqlQuery = sqlQuery;
            }
        }
        /// <summary>
        /// Assigning either option object persists it to view state immediately.
        /// </summary>
        public PlotOptionValues XAxisplotOptions
        {
            get { return xAxisplotOptions; }
            set { this.xAxisplotOptions = value;
                SetXPlotOptionsViewState();
            }
        }
        public PlotOptionValues YAxisplotOptions
        {
            get { return yAxisplotOptions; }
            set { this.yAxisplotOptions = value;
                SetYPlotOptionsViewState();
            }
        }
        /// <summary>
        /// Minimum and maximum are written with the invariant culture, and the auto flags as "True"
        /// or "False" for bool.Parse. Steps is not persisted.
        /// </summary>
        public void SetXPlotOptionsViewState()
        {
            ViewStateService vss = new ViewStateService(this.Workspace);
            vss.SetViewState("CXplot options minimum", xAxisplotOptions.Minimum.ToString(CultureInfo.InvariantCulture));
            vss.SetViewState("CXplot options mincheck", xAxisplotOptions.MinAuto.ToString());
            vss.SetViewState("CXplot options maximum", xAxisplotOptions.Maximum.ToString(CultureInfo.InvariantCulture));
            vss.SetViewState("CXplot options maxcheck", xAxisplotOptions.MaxAuto.ToString());
        }
        public void SetYPlotOptionsViewState()
        {
            ViewStateService vss = new ViewStateService(this.Workspace);
            vss.SetViewState("CYplot options minimum", yAxisplotOptions.Minimum.ToString(CultureInfo.InvariantCulture));
            vss.SetViewState("CYplot options mincheck", yAxisplotOptions.MinAuto.ToString());
            vss.SetViewState("CYplot options maximum", yAxisplotOptions.Maximum.ToString(CultureInfo.InvariantCulture));
            vss.SetViewState("CYplot options maxcheck", yAxisplotOptions.MaxAuto.ToString());
        }
        /// <summary>
        /// Minimum and Maximum start as NaN, so they always take the data range with the auto flags
        /// on. If GetDataSeries yields no series, the range stays 0 to 1. GetDataSeries throws
        /// while nothing is selected, so callers check the selections first.
        /// </summary>
        public PlotOptionValues GetDefaultXPlotOptions()
        {
            PlotOptionValues result = new PlotOptionValues(double.NaN, true, double.NaN, true,
                double.NaN, true);
            double minX = 0.0;
            double maxX = 1.0;
            bool isValid = false;

            this.FindMinX(ref minX, ref maxX);
            isValid = true;

            if (double.IsNaN(result.Minimum) && isValid)
            {
                result.Minimum = minX;
                result.MinAuto = true;
            }
            if (double.IsNaN(result.Maximum) && isValid)
            {
                result.Maximum = maxX;
                result.MaxAuto = true;
            }
            result.Steps = 0.0;
            result.StepsAuto = true;
            return result;
        }
        /// <summary>
        /// The range covers raw-point and spline series alike.
        /// </summary>
        private void FindMinX(ref double minX, ref double maxX)
        {
            GraphDataSeries[] series = this.GetDataSeries();
            if (series.Length > 0)
            {
                minX = series[0].MinX;
                maxX = series[0].MaxX;
                for (int i = 0; i < series.Length; i++)
                {
                    if (series[i].MinX < minX)
                    {
                        minX = series[i].MinX;
                    }
                    if (series[i].MaxX > maxX)
                    {
                        maxX = series[i].MaxX;
                    }
                }
            }
        }
        /// <summary>
        /// Same rules as GetDefaultXPlotOptions, applied to the Y values.
        /// </summary>
        public PlotOptionValues GetDefaultYPlotOptions()
        {
            PlotOptionValues result = new PlotOptionValues(double.NaN, true, double.NaN, true,
                double.NaN, true);
            double minY = 0.0;
            double maxY = 1.0;
            bool isValid = false;

            this.FindMinY(ref minY, ref maxY);
            isValid = true;

            if (double.IsNaN(result.Minimum) && isValid)
            {
                result.Minimum = minY;
                result.MinAuto = true;
            }
            if (double.IsNaN(result.Maximum) && isValid)
            {
                result.Maximum = maxY;
                result.MaxAuto = true;
            }
            result.Steps = 0.0;
            result.StepsAuto = true;
            return result;
        }
        private void FindMinY(ref double minY, ref double maxY)
        {
            GraphDataSeries[] series = this.GetDataSeries();
            if (series.Length > 0)
            {
                minY = series[0].MinY;
                maxY = series[0].MaxY;
                for (int i = 0; i < series.Length; i++)
                {
                    if (series[i].MinY < minY)
                    {
                        minY = series[i].MinY;
                    }
                    if (series[i].MaxY > maxY)
                    {
                        maxY = series[i].MaxY;
                    }
                }
            }
        }
        /// <summary>
        /// Replaces both X limits with the data range and resets both auto flags, discarding any
        /// manual limits.
        /// </summary>
        private void UpdateXPlotOptionsDefaults()
        {
            if (xAxisplotOptions == null)
                return;
            PlotOptionValues result = GetDefaultXPlotOptions();
            if (!double.IsNaN(result.Minimum) && result.MinAuto)
            {
                this.xAxisplotOptions.Minimum = result.Minimum;
            }
            if (!double.IsNaN(result.Maximum) && result.MaxAuto)
            {
                this.xAxisplotOptions.Maximum = result.Maximum;
            }
            this.xAxisplotOptions.MinAuto = result.MinAuto;
            this.xAxisplotOptions.MaxAuto = result.MaxAuto;
            SetXPlotOptionsViewState();
        }
        private void UpdateYPlotOptionsDefaults()
        {
            if (yAxisplotOptions == null)
                return;
            PlotOptionValues result = GetDefaultYPlotOptions();
            if (!double.IsNaN(result.Minimum) && result.MinAuto)
            {
                this.yAxisplotOptions.Minimum = result.Minimum;
            }
            if (!double.IsNaN(result.Maximum) && result.MaxAuto)
            {
                this.yAxisplotOptions.Maximum = result.Maximum;
            }
            this.yAxisplotOptions.MinAuto = result.MinAuto;
            this.yAxisplotOptions.MaxAuto = result.MaxAuto;
            SetYPlotOptionsViewState();
        }
        /// <summary>
        /// Only sides whose auto flag is set are refreshed, so manual limits and the flags
        /// themselves are kept.
        /// </summary>
        private void UpdateYPlotOptionsDefaultsCheckMinMax()
        {
            if (yAxisplotOptions == null)
                return;
            PlotOptionValues result = GetDefaultYPlotOptions();
            if (!double.IsNaN(result.Minimum) && yAxisplotOptions.MinAuto == true)
            {
                this.yAxisplotOptions.Minimum = result.Minimum;
            }
            if (!double.IsNaN(result.Maximum) && yAxisplotOptions.MaxAuto == true)
            {
                this.yAxisplotOptions.Maximum = result.Maximum;
            }
            SetYPlotOptionsViewState();
        }
        /// <summary>
        /// X counterpart used after a treatment change: manual X limits are kept.
        /// </summary>
        private void UpdateXPlotOptionsDefaultsCheckMinMax()
        {
            if (xAxisplotOptions == null)
                return;
            PlotOptionValues result = GetDefaultXPlotOptions();
            if (!double.IsNaN(result.Minimum) && xAxisplotOptions.MinAuto == true)
            {
                this.xAxisplotOptions.Minimum = result.Minimum;
            }
            if (!double.IsNaN(result.Maximum) && xAxisplotOptions.MaxAuto == true)
            {
                this.xAxisplotOptions.Maximum = result.Maximum;
            }
            SetXPlotOptionsViewState();
        }
        /// <summary>
        /// Stored values override the data-derived defaults one field at a time, so any key missing
        /// from view state keeps its default.
        /// </summary>
        private void GetPlotOptionsViewState()
        {
            ViewStateService vss = new ViewStateService(this.Workspace);
            // With either selection missing, GetDataSeries would throw, so both option objects
            // stay null until SelectedY creates them.
            if (selectedY >= 0 && selectedX >= 0)
            {
                xAxisplotOptions = GetDefaultXPlotOptions();
                yAxisplotOptions = GetDefaultYPlotOptions();
                string value = vss.GetViewState("CXplot options minimum");
                if (value != "")
                {
                    this.xAxisplotOptions.Minimum = double.Parse(value, CultureInfo.InvariantCulture);
                }
                value = vss.GetViewState("CXplot options mincheck");
                if (value != "")
                {
                    this.xAxisplotOptions.MinAuto = bool.Parse(value);
                }
                value = vss.GetViewState("CXplot options maximum");
                if (value != "")
                {
                    this.xAxisplotOptions.Maximum = double.Parse(value, CultureInfo.InvariantCulture);
                }
                value = vss.GetViewState("CXplot options maxcheck");
                if (value != "")
                {
                    this.xAxisplotOptions.MaxAuto = bool.Parse(value);
                }

                value = vss.GetViewState("CYplot options minimum");
                if (value != "")
                {
                    this.yAxisplotOptions.Minimum = double.Parse(value, CultureInfo.InvariantCulture);
                }
                value = vss.GetViewState("CYplot options mincheck");
                if (value != "")
                {
                    this.yAxisplotOptions.MinAuto = bool.Parse(value);
                }
                value = vss.GetViewState("CYplot options maximum");
                if (value != "")
                {
                    this.yAxisplotOptions.Maximum = double.Parse(value, CultureInfo.InvariantCulture);
                }
                value = vss.GetViewState("CYplot options maxcheck");
                if (value != "")
                {
                    this.yAxisplotOptions.MaxAuto = bool.Parse(value);
                }
            }
        }
    }
}
