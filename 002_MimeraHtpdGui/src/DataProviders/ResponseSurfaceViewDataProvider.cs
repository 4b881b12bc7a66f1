/*
 * Supplies the data behind a response-surface plot: one response column as Z, two variable columns
 * as X and Y, and a treatment for each remaining variable that either ignores it or keeps only
 * rows with one of its values. Selections, sort settings and three sets of axis options are
 * restored from the workspace view state by column name and written back on each change, so they
 * survive sessions. Changing Z can change the variable list, which resets X, Y and treatments.
 * Each selection or treatment change recomputes automatic axis ranges from GetDataPoints and
 * raises events so the view rebuilds from GetDataTable. GetHitTestRows maps a plotted region back
 * to row positions through an HTPDIndex column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using Mimera.Htpd.MLC;
using Mimera.Htpd.PDC;
using Mimera.Htpd.Gui.Forms;

namespace Mimera.Htpd.Gui.DataProviders
{
    /// <summary>
    /// Holds the selections as indexes into the inherited responses and variables arrays, and holds
    /// the treatments as an array parallel to variables.
    /// </summary>
    public class ResponseSurfaceViewDataProvider : ResponsePlotDataProviderBase
    {
        #region Constants

        /// <summary>
        /// Marks an absent selection for X, Y or Z; the selection setters accept it as their lowest
        /// legal value.
        /// </summary>
        public const int INVALID = -1;
        /// <summary>
        /// Treatment value meaning the variable does not filter rows.
        /// </summary>
        public const int IGNORE = 0;
        /// <summary>
        /// Offset of one used in two ways: treatment k filters by Values[k - 1], and a qualitative
        /// axis value at Values[j] is plotted at position j + 1, so positions start at 1 rather
        /// than 0.
        /// </summary>
        public const int FIRST_VALUE = 1;
        #region Axis Constants
        /// <summary>
        /// Indexes into each three-element point returned by GetDataPoints; also the axis argument
        /// of FindMinAndMax.
        /// </summary>
        public const int XAxis = 0;
        public const int YAxis = 1;
        public const int ZAxis = 2;
        #endregion
        #endregion

        #region Member Variables

        #region Selections Variables

        /// <summary>
        /// Index into variables for the X axis, or INVALID; the setter allows any value from
        /// INVALID to variables.Length - 1.
        /// </summary>
        private int selectedX;
        private int selectedY;
        /// <summary>
        /// Index into responses for the plotted response, or INVALID when there are none.
        /// </summary>
        private int selectedZ;

        #endregion

        /// <summary>
        /// One entry per variable: IGNORE, or k &gt;= FIRST_VALUE to keep only rows whose column
        /// equals Values[k - FIRST_VALUE]. Entries for the current X and Y are kept but skipped
        /// when filtering. The array is rebuilt whenever the variable list may have changed.
        /// </summary>
        private int[] variableTreatment;

        /// <summary>
        /// Sort settings are held for the view and written to the view state on each set; nothing
        /// in this class uses them to order rows.
        /// </summary>
        private string sortOrder;
        private string sortColumn;

        /// <summary>
        /// Options for the response range and step count, which GetDefaultPlotOptions fills from
        /// the Z values.
        /// </summary>
        private PlotOptionValues plotOptions;

        /// <summary>
        /// X and Y options persist only min, max and their Auto flags; their defaults set steps to
        /// 0.
        /// </summary>
        private PlotOptionValues xAxisplotOptions;
        private PlotOptionValues yAxisplotOptions;
        #endregion

        #region Constructors

        /// <summary>
        /// Order matters: Z must be chosen before UpdateVariables(selectedZ), X, Y and treatments
        /// need the resulting variable list, GetViewState then replaces the defaults with names
        /// saved earlier, and only after that can GetPlotOptionsViewState compute ranges from the
        /// final selections through GetDataPoints.
        /// </summary>
        public ResponseSurfaceViewDataProvider(Workspace workspace)
        {
            Workspace = workspace;

            LoadData();
            UpdateResponses();

            ResetSelectedZ();

            UpdateVariables(selectedZ);

            ResetSelectedXY();

            ResetAllVariableTreatments();

            // Saved names win over the defaults chosen above; a saved name not found in the
            // current lists leaves the default index in place.
            GetViewState();

            GetPlotOptionsViewState();

        }
        #endregion

        #region Properties

        /// <summary>
        /// Response column names offered for Z; SelectedZ takes an index into this array.
        /// </summary>
        public string[] ZAxisSelectionValues
        {
            get { return GetResponseColumnNames(); }
        }

        /// <summary>
        /// Setting a different index reloads the variables for that response. A memento of the
        /// variable list, taken before and after, tells whether the list changed; if it did, X, Y
        /// and treatments are reset and the X and Y options recomputed. Events go out as
        /// DataTableChanged, then SelectedZChanged, then SelectedXYChanged only if the variables
        /// changed. Out-of-range values throw before any state changes.
        /// </summary>
        public int SelectedZ
        {
            get
            {
                return selectedZ;
            }

            set
            {
                if (value >= responses.Length || value < INVALID)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                if (value != selectedZ)
                {
                    //this flag is used to determine whether the GUI should reset the x/y selections
                    //because this method can result in different variables
                    string oldMemento = CreateVariablesMemento();

                    selectedZ = value;
                    UpdateVariables(selectedZ);

                    bool variablesChanged = !oldMemento.Equals(CreateVariablesMemento());

                    if (variablesChanged)
                    {
                        ResetSelectedXY();
                        ResetAllVariableTreatments();
                        // Assigning the current values skips the change blocks of the setters but
                        // still runs their view-state writes, so the names of the reset X and Y
                        // are persisted.
                        SelectedX = selectedX;
                        SelectedY = selectedY;
                        //after a z selection is made, update the initial x and y values if Auto is checked in dialog.
                        UpdateXPlotOptionsDefaults();
                        UpdateYPlotOptionsDefaults();
                    }

                    //after a z selection is made, update the initial z values if Auto is checked.
                    UpdateZPlotOptionsDefaults();

                    //if vars change, always call one of the *Changed() Methods.
                    //if only one variable changed, call OnDataTableChanged.
                    OnDataTableChanged();
                    OnSelectedZChanged();

                    //if so, call both *Changed() Methods.
                    if (variablesChanged) OnSelectedXYChanged();
                }

                // store the selected Z in the Observation Set view state
                if(selectedZ != INVALID)
                    new ViewStateService(Workspace).SetViewState("response surface selected z", responses[selectedZ].ColumnName);
            }
        }

        /// <summary>
        /// Variable column names offered for X and Y; SelectedX and SelectedY take indexes into
        /// this array.
        /// </summary>
        public string[] XYAxisSelectionValues
        {
            get { return GetVariableColumnNames(); }
        }

        /// <summary>
        /// Setting a new index gives both the previous X and the new X their default treatment, so
        /// a filter picked while a variable was a treatment does not stay on it after it becomes an
        /// axis or goes back to being a treatment. X options are refreshed, then SelectedXYChanged
        /// fires before DataTableChanged. The name is written to view state on every set while X is
        /// valid, whether or not the value changed.
        /// </summary>
        public int SelectedX
        {
            get
            {
                return selectedX;

            }

            set
            {
                if (value >= variables.Length || value < INVALID)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                if (value != selectedX)
                {
                    // The old index may be INVALID, which has no treatment slot.
                    if (selectedX >= 0)
                    {
                        variableTreatment[selectedX] = GetDefaultVariableTreatment(selectedX);
                    }

                    selectedX = value;
                    if (selectedX >= 0)
                    {
                        variableTreatment[selectedX] = GetDefaultVariableTreatment(selectedX);
                    }

                    //after a x selection is made, update the initial x values if Auto is checked.
                    UpdateXPlotOptionsDefaults();

                    OnSelectedXYChanged();
                    OnDataTableChanged();
                }

                // store the selected X in the Observation Set view state
                if (selectedX != INVALID)
                    new ViewStateService(Workspace).SetViewState("response surface selected x", variables[selectedX].ColumnName);
            }

        }

        /// <summary>
        /// Mirrors SelectedX for the Y axis, including the treatment reset of the old and new index
        /// and the event order. Y may equal X, and GetDataTable then emits one shared column.
        /// </summary>
        public int SelectedY
        {
            get
            {
                return selectedY;
            }

            set
            {
                if (value >= variables.Length || value < INVALID)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                if (value != selectedY)
                {
                    if (selectedY >= 0)
                    {
                        variableTreatment[selectedY] = GetDefaultVariableTreatment(selectedY);
                    }

                    selectedY = value;
                    if (selectedY >= 0)
                    {
                        variableTreatment[selectedY] = GetDefaultVariableTreatment(selectedY);
                    }

                    //after a y selection is made, update the initial y values if Auto is checked.
                    UpdateYPlotOptionsDefaults();

                    OnSelectedXYChanged();
                    OnDataTableChanged();
                }

                // store the selected Y in the Observation Set view state
                if (selectedY != INVALID)
                    new ViewStateService(Workspace).SetViewState("response surface selected y", variables[selectedY].ColumnName);
            }
        }

        #region X-Axis Column Properties

        /// <summary>
        /// Axis title for X is the column name of the selected variable. Throws
        /// InvalidOperationException while X is unselected, as do the other axis properties below.
        /// </summary>
        public string XAxisLabel
        {
            get
            {
                if (selectedX < 0)
                {
                    throw new InvalidOperationException();
                }

                return variables[selectedX].ColumnName;
            }
        }

        public bool IsXAxisQualitative
        {
            get
            {
                if (selectedX < 0)
                {
                    throw new InvalidOperationException();
                }

                return variables[selectedX].IsQualitative;
            }
        }

        /// <summary>
        /// Tick labels for a qualitative X axis come from the variable itself and need a valid X.
        /// </summary>
        public Label[] XAxisLabels
        {
            get
            {
                if (selectedX < 0)
                {
                    throw new InvalidOperationException();
                }

                return variables[selectedX].GetLabels();
            }
        }

        #endregion

        #region Y-Axis Column Properties

        public string YAxisLabel
        {
            get
            {
                if (selectedY < 0)
                {
                    throw new InvalidOperationException();
                }

                return variables[selectedY].ColumnName;
            }
        }

        public bool IsYAxisQualitative
        {
            get
            {
                if (selectedY < 0)
                {
                    throw new InvalidOperationException();
                }

                return variables[selectedY].IsQualitative;
            }
        }

        public Label[] YAxisLabels
        {
            get
            {
                if (selectedY < 0)
                {
                    throw new InvalidOperationException();
                }

                return variables[selectedY].GetLabels();
            }
        }
        #endregion

        /// <summary>
        /// The title is the response column name, so it changes with SelectedZ.
        /// </summary>
        public string PlotTitle
        {
            get
            {
                if (selectedZ < 0)
                {
                    throw new InvalidOperationException();
                }

                return responses[selectedZ].ColumnName;
            }
        }

        /// <summary>
        /// True only when all three indexes are set. The default plot option methods check this
        /// before calling FindMinAndMax, because GetDataPoints throws otherwise.
        /// </summary>
        public bool HasValidSelections
        {
            get
            {
                return ((selectedX != INVALID) && (selectedY != INVALID) && (selectedZ != INVALID));
            }
        }

        /// <summary>
        /// Each set writes straight to view state, so GetViewState restores the value in a later
        /// session.
        /// </summary>
        public string SortOrder
        {
            get { return sortOrder; }
            set
            {
                sortOrder = value;

                new ViewStateService(Workspace).SetViewState("response surface sort order", sortOrder);
            }
        }

        public string SortColumn
        {
            get { return sortColumn; }
            set
            {
                sortColumn = value;

                new ViewStateService(Workspace).SetViewState("response surface sort column", sortColumn);
            }
        }

        /// <summary>
        /// Setting replaces the Z options and persists all six of their fields at once.
        /// </summary>
        public PlotOptionValues PlotOptions
        {
            get { return plotOptions; }
            set
            {
                plotOptions = value;
                SetPlotOptionsViewState();
            }
        }

        /// <summary>
        /// Setting persists the four X fields; steps are not stored for X or Y.
        /// </summary>
        public PlotOptionValues XAxisplotOptions
        {
            get { return xAxisplotOptions; }
            set
            {
                xAxisplotOptions = value;
                SetXPlotOptionsViewState();
            }
        }

        public PlotOptionValues YAxisplotOptions
        {
            get { return yAxisplotOptions; }
            set
            {
                yAxisplotOptions = value;
                SetYPlotOptionsViewState();
            }
        }
        #endregion

        #region ResponsePlotDataProviderBase Methods

        /// <summary>
        /// Counts distinct values, not rows: a variable with zero or one value is degenerate, e.g.
        /// Values.Length 1 gives 1 &lt;= 1, true.
        /// </summary>
        public bool IsDegenerateVariable(int variableIndex)
        {
            return (variables[variableIndex].Values.Length <= FIRST_VALUE);
        }

        /// <summary>
        /// Choice 0 means Ignore and choice k filters by Values[k - 1], matching the list from
        /// GetTreatments; for a variable with three values the legal range is 0 to 3. Z options are
        /// recomputed under their default flags, while X and Y bounds only move where the user left
        /// Auto on; then DataTableChanged fires.
        /// </summary>
        public void SetSelectedTreatment(int variableIndex, int choice)
        {
            if (variableIndex < 0 || variableIndex >= variables.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(variableIndex));
            }

            if (choice < 0 || choice >= FIRST_VALUE + variables[variableIndex].Values.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(choice));
            }

            variableTreatment[variableIndex] = choice;

            //after a variable selection is made, update all 3 axis plot options dialog values
            UpdateZPlotOptionsDefaults();
            UpdateYPlotOptionsDefaultsCheckMinMax();
            UpdateXPlotOptionsDefaultsCheckMinMax();

            OnDataTableChanged();
        }

        /// <summary>
        /// Returns the stored choice even for the current X or Y, whose treatment is skipped when
        /// filtering.
        /// </summary>
        public int GetSelectedTreatment(int variableIndex)
        {
            if (variableIndex < 0 || variableIndex >= variables.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(variableIndex));
            }

            return variableTreatment[variableIndex];
        }

        /// <summary>
        /// Builds the table from the current selections, copies it, and drops the HTPDIndex helper
        /// column before saving through FileService.
        /// </summary>
        public void ExportTable(DataTable table, string filePath)
        {
            //Htpd Index should not be included in table for Export.
            DataTable copyTable = GetDataTable().Copy();

            if (copyTable.Columns.IndexOf("HTPDIndex") != -1)
                copyTable.Columns.Remove("HTPDIndex");

            FileService.SaveToFile(copyTable, true, filePath);
        }

        /// <summary>
        /// Column order is X, Y (left out when Y equals X), every other variable as a string
        /// column, the response, then HTPDIndex; AddOneRowForEachDataPoint must fill values in the
        /// same order. For variables A, B, C with X = A, Y = C and response R, the columns are A,
        /// C, B, R, HTPDIndex. Throws InvalidOperationException while any selection is INVALID.
        /// </summary>
        public DataTable GetDataTable()
        {
            if (selectedZ < 0 || selectedY < 0 || selectedX < 0)
            {
                throw new InvalidOperationException();
            }

            // at this point, we know that selectedX, selectedY, and selectedZ
            // are valid indexes of actual variables/responses.
            // No more checking needed.
            DataTable sourceTable = responses[selectedZ].Table;

            string xAxisColumnName = variables[selectedX].ColumnName;
            // When X and Y share an index, a null name tells both the column builder and the row
            // builder to skip the Y column.
            string yAxisColumnName = selectedY != selectedX ? variables[selectedY].ColumnName : null;
            string zAxisColumnName = responses[selectedZ].ColumnName;

            // create table to return with columns that specify the x-axis
            // (first column), y-axis (second column), treatments (other columns),
            // and response.
            DataTable table = new DataTable
            {
                Locale = CultureInfo.InvariantCulture
            };
            // Axis and response columns keep the source data types, unlike the treatment columns
            // below.
            table.Columns.Add(xAxisColumnName, sourceTable.Columns[xAxisColumnName].DataType);

            if (yAxisColumnName != null)
            {
                table.Columns.Add(yAxisColumnName, sourceTable.Columns[yAxisColumnName].DataType);
            }

            for (int i = 0; i < variables.Length; i++)
            {
                if (i != selectedX && i != selectedY)
                {
                    //we don't know the variable type between these, but we do know
                    //we are using qualitative variables as treatments so use string.
                    table.Columns.Add(variables[i].ColumnName, typeof(string));
                }
            }

            table.Columns.Add(zAxisColumnName, sourceTable.Columns[zAxisColumnName].DataType);

            // add rows
            AddOneRowForEachDataPoint(table, sourceTable, xAxisColumnName, yAxisColumnName, zAxisColumnName);

            // add HTPDIndex column
            try
            {
                // HTPDIndex records the position of each row in this generated table, 0 to
                // Rows.Count - 1; GetHitTestRows returns these numbers for rows inside a
                // selection.
                DataColumn htpdIndex = new DataColumn("HTPDIndex");
                htpdIndex.DataType = Type.GetType("System.Int32");

                table.Columns.Add(htpdIndex);
            }
            catch (ArgumentException ex)
            {
                // Failures adding the column are logged and rethrown unchanged, so callers still
                // see the exception.
                Logger.LogException(ex);
                throw;
            }
            catch (DuplicateNameException ex)
            {
                Logger.LogException(ex);
                throw;
            }

            // set row values for HTPDIndex
            if (table.Columns.Contains("HTPDIndex"))
            {
                // Numbering follows the order rows were added, which is the order Select returned
                // the source rows.
                DataColumn tempDataColumn = table.Columns["HTPDIndex"];
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    table.Rows[i][tempDataColumn] = i;
                }
            }
            return table;
        }

        /// <summary>
        /// Produces one (x, y, z) point per source row that passes the treatment filter and has
        /// non-null X, Y and Z. Quantitative values are unboxed straight to float, so those columns
        /// must hold System.Single values or the cast throws InvalidCastException. Qualitative
        /// values become their position in Values plus one.
        /// </summary>
        public float[][] GetDataPoints()
        {
            if (selectedZ < 0 || selectedY < 0 || selectedX < 0)
            {
                throw new InvalidOperationException();
            }

            // at this point, we know that selectedX, selectedY, and selectedZ
            // are valid indexes of actual variables/responses.
            // No more checking needed.
            DataTable sourceTable = responses[selectedZ].Table;

            string xAxisColumnName = variables[selectedX].ColumnName;
            string yAxisColumnName = variables[selectedY].ColumnName;
            string zAxisColumnName = responses[selectedZ].ColumnName;

            // collect one point (x, y, z) for each row matching the selected treatments.
            List<float[]> points = new List<float[]>();

            // An empty filter string makes DataTable.Select return every row.
            string treatmentFilter = GetFilterForSelectedTreatments();

            DataRow[] rows = sourceTable.Select(treatmentFilter);
            foreach (DataRow row in rows)
            {
                if (!row.IsNull(xAxisColumnName) && !row.IsNull(yAxisColumnName) && !row.IsNull(zAxisColumnName))
                {
                    float[] point = new float[3];

                    if (variables[selectedX].IsQualitative)
                    {
                        // For Values {"a", "b", "c"}, a cell "b" plots at 1 + 1 = 2; a cell not in
                        // Values gives -1 + 1 = 0.
                        point[XAxis] =
                            Array.IndexOf(variables[selectedX].Values, row[xAxisColumnName]) + FIRST_VALUE;
                    }
                    else
                    {
                        point[XAxis] = (float)row[xAxisColumnName];
                    }

                    if (variables[selectedY].IsQualitative)
                    {
                        point[YAxis] =
                            Array.IndexOf(variables[selectedY].Values, row[yAxisColumnName]) + FIRST_VALUE;
                    }
                    else
                    {
                        point[YAxis] = (float)row[yAxisColumnName];
                    }

                    point[ZAxis] = (float)row[zAxisColumnName];

                    points.Add(point);
                }
            }

            return points.ToArray();
        }

        /// <summary>
        /// Index 0 of the result is Ignore and index k describes Values[k - 1], so list positions
        /// are the choices SetSelectedTreatment accepts. Empty strings are shown as &lt;empty&gt;.
        /// </summary>
        public string[] GetTreatments(int variableIndex)
        {
            if (variableIndex < 0 || variableIndex >= variables.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(variableIndex));
            }

            List<string> treatments = new List<string>();
            treatments.Add("Ignore");

            foreach (string value in variables[variableIndex].Values)
            {
                if (value.Length > 0)
                {
                    treatments.Add("Filter by value: " + value);
                }
                else
                {
                    treatments.Add("Filter by value: <empty>");
                }
            }

            return treatments.ToArray();
        }

        /// <summary>
        /// Writes the Z options as text. Numbers use the invariant culture so
        /// GetPlotOptionsViewState can parse them back with the same culture, and the flags use
        /// bool.ToString, which Boolean.Parse reads.
        /// </summary>
        public void SetPlotOptionsViewState()
        {
            ViewStateService viewStateService = new ViewStateService(Workspace);
            viewStateService.SetViewState("plot options minimum", plotOptions.Minimum.ToString(CultureInfo.InvariantCulture));
            viewStateService.SetViewState("plot options mincheck", plotOptions.MinAuto.ToString());
            viewStateService.SetViewState("plot options maximum", plotOptions.Maximum.ToString(CultureInfo.InvariantCulture));
            viewStateService.SetViewState("plot options maxcheck", plotOptions.MaxAuto.ToString());
            viewStateService.SetViewState("plot options steps", plotOptions.Steps.ToString(CultureInfo.InvariantCulture));
            viewStateService.SetViewState("plot options stepscheck", plotOptions.StepsAuto.ToString());
        }

        /// <summary>
        /// Writes only min, max and their Auto flags for X; there is no step entry.
        /// </summary>
        public void SetXPlotOptionsViewState()
        {
            ViewStateService viewStateService = new ViewStateService(Workspace);
            viewStateService.SetViewState("Xplot options minimum", xAxisplotOptions.Minimum.ToString(CultureInfo.InvariantCulture));
            viewStateService.SetViewState("Xplot options mincheck", xAxisplotOptions.MinAuto.ToString());
            viewStateService.SetViewState("Xplot options maximum", xAxisplotOptions.Maximum.ToString(CultureInfo.InvariantCulture));
            viewStateService.SetViewState("Xplot options maxcheck", xAxisplotOptions.MaxAuto.ToString());

        }

        public void SetYPlotOptionsViewState()
        {
            ViewStateService viewStateService = new ViewStateService(Workspace);
            viewStateService.SetViewState("Yplot options minimum", yAxisplotOptions.Minimum.ToString(CultureInfo.InvariantCulture));
            viewStateService.SetViewState("Yplot options mincheck", yAxisplotOptions.MinAuto.ToString());
            viewStateService.SetViewState("Yplot options maximum", yAxisplotOptions.Maximum.ToString(CultureInfo.InvariantCulture));
            viewStateService.SetViewState("Yplot options maxcheck", yAxisplotOptions.MaxAuto.ToString());
        }

        /// <summary>
        /// Builds Z defaults: min and max are the response range over the current points, steps
        /// default to 30, and all three are marked Auto. Without valid selections, or when no row
        /// survives filtering, the range stays 0 to 0.
        /// </summary>
        public PlotOptionValues GetDefaultPlotOptions()
        {
            PlotOptionValues plotOptionValues = new PlotOptionValues(Double.NaN, true, Double.NaN, true, Double.NaN, true);

            double minZ = 0.0;
            double maxZ = 0.0;
            bool defaultsLoaded = false;

            if (HasValidSelections)
            {
                FindMinAndMax(ref minZ, ref maxZ, ZAxis);
            }
            defaultsLoaded = true;

            if ( double.IsNaN( plotOptionValues.Minimum) && defaultsLoaded == true)
            {
                plotOptionValues.Minimum = minZ;
                plotOptionValues.MinAuto = true;
            }

            if (double.IsNaN(plotOptionValues.Maximum) && defaultsLoaded == true)
            {
                plotOptionValues.Maximum = maxZ;
                plotOptionValues.MaxAuto = true;
            }
            if (double.IsNaN(plotOptionValues.Steps) && defaultsLoaded == true)
            {
                plotOptionValues.Steps = 30;
                plotOptionValues.StepsAuto = true;
            }

            return plotOptionValues;
        }

        /// <summary>
        /// X defaults: min and max come from the X coordinates of the current points and fall back
        /// to 0 and 1; steps is fixed at 0. A qualitative X is measured in plotted positions, so
        /// three categories give a range inside 1 to 3 when every cell matches a value.
        /// </summary>
        public PlotOptionValues GetDefaultXPlotOptions()
        {
            PlotOptionValues plotOptionValues = new PlotOptionValues(Double.NaN, true, Double.NaN, true, Double.NaN, true);

            double minX = 0.0;
            double maxX = 1.0;
            bool defaultsLoaded = false;

            if (HasValidSelections)
            {
                FindMinAndMax(ref minX, ref maxX, XAxis);
            }
            defaultsLoaded = true;

            if (double.IsNaN(plotOptionValues.Minimum) && defaultsLoaded == true)
            {
                plotOptionValues.Minimum = minX;
                plotOptionValues.MinAuto = true;
            }

            if (double.IsNaN(plotOptionValues.Maximum) && defaultsLoaded == true)
            {
                plotOptionValues.Maximum = maxX;
                plotOptionValues.MaxAuto = true;
            }

            // Steps value for X axis will always be zero since any step calculation is done in
            // the backend drawing software...with % calcs based on range of min-max values.
            plotOptionValues.Steps = 0;
            plotOptionValues.StepsAuto = true;

            return plotOptionValues;
        }

        /// <summary>
        /// Same as GetDefaultXPlotOptions, but over the Y coordinates.
        /// </summary>
        public PlotOptionValues GetDefaultYPlotOptions()
        {
            PlotOptionValues plotOptionValues = new PlotOptionValues(Double.NaN, true, Double.NaN, true, Double.NaN, true);

            double minY = 0.0;
            double maxY = 1.0;
            bool defaultsLoaded = false;

            if (HasValidSelections)
            {
                FindMinAndMax(ref minY, ref maxY, YAxis);
            }
            defaultsLoaded = true;

            if (double.IsNaN(plotOptionValues.Minimum) && defaultsLoaded == true)
            {
                plotOptionValues.Minimum = minY;
                plotOptionValues.MinAuto = true;
            }

            if (double.IsNaN(plotOptionValues.Maximum) && defaultsLoaded == true)
            {
                plotOptionValues.Maximum = maxY;
                plotOptionValues.MaxAuto = true;
            }

            // Steps value for Y axis will always be zero since any step calculation is done in
            // the backend drawing software...with % calcs based on range of min-max values.
            plotOptionValues.Steps = 0;
            plotOptionValues.StepsAuto = true;

            return plotOptionValues;
        }

        /// <summary>
        /// Scans one coordinate of every point from GetDataPoints; for points whose Z values are 4,
        /// 1 and 7 it sets min 1 and max 7. With no points it leaves the caller's starting values,
        /// which is how the 0/1 fallbacks survive. It needs valid selections, since GetDataPoints
        /// throws otherwise.
        /// </summary>
        private void FindMinAndMax(ref double min, ref double max, int Axis)
        {
            float[][] pointValues = GetDataPoints();

            if (pointValues.Length != 0)
            {
                min = pointValues[0][Axis];
                max = pointValues[0][Axis];

                for (int i = 1; i < pointValues.Length; i++)
                {
                    min = Math.Min(pointValues[i][Axis], min);
                    max = Math.Max(pointValues[i][Axis], max);
                }
            }
        }

        /// <summary>
        /// Finds the rows of GetDataTable inside a selected plot region and returns their HTPDIndex
        /// values, filling the out lists with the plotted X and Y of each match in the same order.
        /// A quantitative X keeps x1 &lt; X &lt; x2 and a quantitative Y keeps y2 &lt; Y &lt; y1,
        /// so y1 is the upper bound. A qualitative axis uses only x1 or y1 to pick one category.
        /// Any exception, including the invalid-selection check, is logged and yields what was
        /// collected so far.
        /// </summary>
        public int[] GetHitTestRows(Double x1, Double x2, Double y1, Double y2, out List<float> xaxisCoordinateCollection, out List<float> yaxisCordinatesCollection)
        {
            xaxisCoordinateCollection = new List<float>();
            yaxisCordinatesCollection = new List<float>();
            List<int> dataRowArray = new List<int>();
            try
            {
                #region Null Checker for Response Surface
                if (selectedY < 0 || selectedX < 0 || selectedZ < 0)
                {
                    throw new InvalidOperationException();
                }
                if (responses == null || variables == null)
                {
                    return dataRowArray.ToArray();
                }
                #endregion
                // Filtering a copy means setting RowFilter changes no table held elsewhere;
                // HTPDIndex still carries the original positions.
                DataTable tableResultSet = GetDataTable().Copy();
                if (!GetXYColumnIndex(tableResultSet, out string xAxisColumnName, out string yAxisColumnName, out int xcolumnIndex, out int ycolumnIndex))
                    return dataRowArray.ToArray();
                #region Response Surface Logic
                StringBuilder filter = new StringBuilder();
                Dictionary<double, string> tempTableXColumnQualative = new Dictionary<double, string>();
                Dictionary<double, string> tempTableYColumnQualative = new Dictionary<double, string>();
                // qualitative xaxis column
                if (variables[selectedX].IsQualitative)
                {
                    // Column names go inside brackets in the filter expression, so a closing
                    // bracket in a name is escaped with a backslash.
                    var bracketReplaceX = xAxisColumnName.Replace("]", "\\]");
                    for (int j = 0; j < variables[SelectedX].Values.Length; j++)
                    {
                        // A null entry in Values ends the search with no matches.
                        if (variables[selectedX].Values[j] == null)
                            return dataRowArray.ToArray();
                        // Keys are the plotted positions, 1 to Values.Length, matching those
                        // GetDataPoints produces.
                        tempTableXColumnQualative.Add(j + FIRST_VALUE, variables[selectedX].Values[j].ToString());
                    }
                    // Get the value whose position lies close to x1
                    if (tempTableXColumnQualative != null && tempTableXColumnQualative.Keys.Count > 0)
                    {
                        foreach (double values in tempTableXColumnQualative.Keys)
                        {
                            // A click picks category k when x1 lies strictly within 2 percent of
                            // k: position 1 accepts 0.98 to 1.02, position 10 accepts 9.8 to 10.2.
                            // If no category matches, the empty result is returned.
                            double decreasedValue = values - (values * 0.02);
                            double increasedValue = values + (values * 0.02);
                            if (x1 > decreasedValue && x1 < increasedValue)
                            {
                                // Single quotes in the value are doubled so the literal stays
                                // intact in the filter expression.
                                filter.Append("[" + bracketReplaceX + "] = '" + tempTableXColumnQualative[values].ToString(CultureInfo.InvariantCulture).Replace("'", "''") + "'");
                            }
                        }
                        if (filter.Length == 0)
                            return dataRowArray.ToArray();
                    }
                    else
                        return dataRowArray.ToArray();
                }
                //quantitative xaxis column
                else
                {
                    var bracketReplaceX = xAxisColumnName.Replace("]", "\\]");
                    // Comparisons are strict, so a point exactly on x1 or x2 is left out. The
                    // invariant culture writes the decimal separator as a point.
                    filter.Append("[" + bracketReplaceX + "]>" + x1.ToString(CultureInfo.InvariantCulture));
                    filter.Append(" AND [" + bracketReplaceX + "]<" + x2.ToString(CultureInfo.InvariantCulture));
                }
                // qualitative yaxis column
                if (variables[SelectedY].IsQualitative)
                {
                    var bracketReplaceY = yAxisColumnName.Replace("]", "\\]");
                    for (int j = 0; j < variables[SelectedY].Values.Length; j++)
                    {
                        if (variables[SelectedY].Values[j] == null)
                            return dataRowArray.ToArray();
                        tempTableYColumnQualative.Add(j + FIRST_VALUE, variables[SelectedY].Values[j].ToString());
                    }
                    if (tempTableYColumnQualative != null && tempTableYColumnQualative.Keys.Count > 0)
                    {
                        string temporaryFilter = string.Empty;
                        foreach (double values in tempTableYColumnQualative.Keys)
                        {
                            double decreasedYValue = values - (values * 0.02);
                            double increasedYValue = values + (values * 0.02);
                            if (y1 > decreasedYValue && y1 < increasedYValue)
                            {
                                // If several categories matched, the last one wins, since the
                                // filter is reassigned rather than appended.
                                temporaryFilter = " AND [" + bracketReplaceY + "] = '" + tempTableYColumnQualative[values].ToString(CultureInfo.InvariantCulture).Replace("'", "''") + "'";
                            }
                        }
                        if (temporaryFilter.Length == 0)
                            return dataRowArray.ToArray();
                        filter.Append(temporaryFilter);

                    }
                    else
                        return dataRowArray.ToArray();
                }
                else
                {
                    //quantitative yaxis column
                    var bracketReplaceY = yAxisColumnName.Replace("]", "\\]");
                    // Y bounds are reversed relative to X: values must be below y1 and above y2.
                    StringBuilder temporaryFilter = new StringBuilder(" AND [" + bracketReplaceY + "]<" + y1.ToString(CultureInfo.InvariantCulture));
                    temporaryFilter.Append(" AND [" + bracketReplaceY + "]>" + y2.ToString(CultureInfo.InvariantCulture));
                    filter.Append(temporaryFilter);
                }
                // The combined filter, e.g. [A]>0.5 AND [A]<2 AND [B]<9 AND [B]>3, goes on the
                // default view of the copy, which then enumerates only matching rows.
                tableResultSet.DefaultView.RowFilter = filter.ToString();
                #region Filter Logic
                foreach (DataRowView currentView in tableResultSet.DefaultView)
                {
                    DataRow result = currentView.Row;
                    // Get complete row index
                    if (tableResultSet.Rows.IndexOf(result) != INVALID)
                    {
                        // Each matched row contributes its HTPDIndex, which numbers rows in
                        // GetDataTable order.
                        DataColumn findIndexColumn = tableResultSet.Columns["HTPDIndex"];
                        if (findIndexColumn != null)
                            dataRowArray.Add(int.Parse(result[findIndexColumn].ToString(),CultureInfo.InvariantCulture));
                        #region xAxis Column Plotted Point
                        //xaxis data points
                        if (variables[selectedX].IsQualitative)
                        {
                            // A qualitative cell is turned back into its plotted position by
                            // finding the key whose value equals the text; the keys are whole
                            // numbers, so the int cast is exact.
                            var pointValueX = result[xcolumnIndex].ToString();
                            if (tempTableXColumnQualative.ContainsValue(pointValueX))
                            {
                                foreach (double values in tempTableXColumnQualative.Keys)
                                {
                                    int increasedValue = (int)values;
                                    if (pointValueX == tempTableXColumnQualative[increasedValue])
                                    {
                                        xaxisCoordinateCollection.Add(increasedValue);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Quantitative cells are converted through invariant-culture text into
                            // a float for the coordinate list.
                            var pointValueX = Convert.ToString(result[xcolumnIndex], CultureInfo.InvariantCulture);
                            xaxisCoordinateCollection.Add(float.Parse(pointValueX,CultureInfo.InvariantCulture));
                        }
                        #endregion
                        #region yAxis Colummn Plotted Point
                        //yaxis data Points
                        if (variables[selectedY].IsQualitative)
                        {
                            var pointValueY = result[ycolumnIndex].ToString();
                            if (tempTableYColumnQualative.ContainsValue(pointValueY))
                            {
                                foreach (double values in tempTableYColumnQualative.Keys)
                                {
                                    int increasedYValue = (int)values;
                                    if (pointValueY == tempTableYColumnQualative[increasedYValue])
                                    {
                                        yaxisCordinatesCollection.Add(increasedYValue);
                                    }
                                }
                            }
                        }
                        else
                        {
                            var pointValueY = Convert.ToString(result[ycolumnIndex], CultureInfo.InvariantCulture);
                            yaxisCordinatesCollection.Add(float.Parse(pointValueY,CultureInfo.InvariantCulture));
                        }
                        #endregion
                    }
                }
                #endregion
                return dataRowArray.ToArray();
                #endregion
                
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                return dataRowArray.ToArray();
            }


        }

        /// <summary>
        /// Returns the map from plotted position to value for the X axis when the flag is true,
        /// else for Y, e.g. {1: "a", 2: "b"}; for a quantitative axis the map is empty. Throws
        /// InvalidOperationException when that axis is unselected.
        /// </summary>
        public Dictionary<double, string> GetQualitativeColumnValues(bool xaxisColumnFlag)
        {
            Dictionary<double, string> tempTableEachColumnQualative = new Dictionary<double, string>();
            // for getting qualitative values of X axis
            if (xaxisColumnFlag)
            {
                #region Null Checker for Response Surface
                if (selectedX < 0)
                {
                    throw new InvalidOperationException();
                }
                #endregion
                if (variables[selectedX].IsQualitative)
                {

                    for (int j = 0; j < variables[SelectedX].Values.Length; j++)
                    {
                        tempTableEachColumnQualative.Add(j + FIRST_VALUE, variables[selectedX].Values[j].ToString());
                    }
                    return tempTableEachColumnQualative;

                }
            }

            // for getting qualitative values of Y axis
            else
            {
                #region Null Checker for Response Surface
                if (selectedY < 0)
                {
                    throw new InvalidOperationException();
                }
                #endregion
                if (variables[selectedY].IsQualitative)
                {
                    for (int j = 0; j < variables[selectedY].Values.Length; j++)
                    {
                        tempTableEachColumnQualative.Add(j + FIRST_VALUE, variables[selectedY].Values[j].ToString());
                    }
                    return tempTableEachColumnQualative;

                }
            }
            return tempTableEachColumnQualative;
        }

        /// <summary>
        /// Looks up the X and Y variable names and their column positions in the given table.
        /// Returns false only when X or Y is unselected; a name not present in the table leaves its
        /// index at 0 while still returning true. With columns A, C, B, R, HTPDIndex and X = A, Y =
        /// C, it yields 0 and 1.
        /// </summary>
        public bool GetXYColumnIndex(DataTable copyMainTable, out string xAxisColumnName, out string yAxisColumnName, out int xcolumnIndex, out int ycolumnIndex)
        {
            xAxisColumnName = null;
            yAxisColumnName = null;
            xcolumnIndex = 0;
            ycolumnIndex = 0;
            #region Null Checker for Response Surface
            if (selectedY < 0 || selectedX < 0)
            {
                yAxisColumnName = null;
                xAxisColumnName = null;
                xcolumnIndex = 0;
                ycolumnIndex = 0;
                return false;
            }
            #endregion
            // Get xaxis column Index
            xAxisColumnName = variables[selectedX].ColumnName;
            yAxisColumnName = variables[selectedY].ColumnName;
            xcolumnIndex = 0;
            ycolumnIndex = 0;
            //search in copy table for columns that matches with xaxis column name
            foreach (DataColumn col in copyMainTable.Columns)
            {
                if (col.ColumnName.ToString() == xAxisColumnName)
                {
                    // Get complete column index
                    xcolumnIndex = copyMainTable.Columns.IndexOf(col);
                }
            }

            //search in copy table for columns that matches with yaxis column name
            foreach (DataColumn col in copyMainTable.Columns)
            {
                if (col.ColumnName.ToString() == yAxisColumnName)
                {
                    // Get complete column index
                    ycolumnIndex = copyMainTable.Columns.IndexOf(col);
                }
            }
            return true;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Copies each source row that passes the treatment filter and has a non-null response into
        /// the new table, in the column order GetDataTable created. Null X or Y cells are copied
        /// along, unlike GetDataPoints, which drops such rows.
        /// </summary>
        private void AddOneRowForEachDataPoint(DataTable table, DataTable sourceTable, string xAxisColumnName, string yAxisColumnName, string zAxisColumnName)
        {
            if (selectedY < 0 || selectedX < 0)
            {
                throw new InvalidOperationException();
            }

            string treatmentFilter = GetFilterForSelectedTreatments();

            DataRow[] rows = sourceTable.Select(treatmentFilter);
            foreach (DataRow row in rows)
            {
                if (!row.IsNull(zAxisColumnName))
                {
                    List<object> newRow = new List<object>();

                    newRow.Add(row[xAxisColumnName]);

                    if (yAxisColumnName != null)
                    {
                        newRow.Add(row[yAxisColumnName]);
                    }

                    for (int i = 0; i < variables.Length; i++)
                    {
                        if (i != selectedX && i != selectedY)
                        {
                            newRow.Add(row[variables[i].ColumnName]);
                        }
                    }

                    newRow.Add(row[zAxisColumnName]);

                    table.Rows.Add(newRow.ToArray());
                }
            }
        }

        /// <summary>
        /// Builds an equality clause for each variable other than X and Y that has values and a
        /// treatment of at least FIRST_VALUE, joined by AND. With treatments {A: 2, B: 0} and
        /// Values of A {"x", "y"}, the result is [A]='y'. With no filtering treatment the result is
        /// empty, which Select treats as no filter.
        /// </summary>
        private string GetFilterForSelectedTreatments()
        {
            if (selectedY < 0 || selectedX < 0)
            {
                throw new InvalidOperationException();
            }

            StringBuilder filter = new StringBuilder();

            for (int i = 0; i < variables.Length; i++)
            {
                if (i != selectedX && i != selectedY && variables[i].Values.Length != 0 && variableTreatment[i] >= FIRST_VALUE)
                {
                    if (filter.Length > 0)
                    {
                        filter.Append(" AND ");
                    }

                    int valueIndex = variableTreatment[i] - FIRST_VALUE;
                    // Brackets in names and single quotes in values are escaped so the DataTable
                    // expression reads the name and literal as written.
                    filter.Append("[" + variables[i].ColumnName.Replace("]", "\\]") + "]='" + Convert.ToString(variables[i].Values[valueIndex]).Replace("'", "''") + "'");
                }
            }


            return filter.ToString();
        }

        private void ResetSelectedZ()
        {
            // FIRST_VALUE - FIRST_VALUE is 0, so the first response is chosen whenever any exist.
            selectedZ = responses.Length != 0 ? FIRST_VALUE - FIRST_VALUE : INVALID;
        }

        /// <summary>
        /// Prefers two distinct quantitative variables, e.g. kinds {qualitative, quantitative,
        /// quantitative} give X = 1, Y = 2. With one quantitative variable at index 2, X = 2 and Y
        /// = 0; at index 0, Y = 1. With none, X = 0 and Y = 1. A single variable serves both axes,
        /// and no variables leaves both INVALID.
        /// </summary>
        private void ResetSelectedXY()
        {
            if (variables.Length >= 2)
            {
                List<int> quantitativeVariables = new List<int>();
                for (int i = 0; i < variables.Length; i++)
                {
                    if (!variables[i].IsQualitative)
                    {
                        quantitativeVariables.Add(i);
                    }
                }

                // FIRST_VALUE + FIRST_VALUE is 2, and quantitativeVariables[FIRST_VALUE] is the
                // second entry.
                if (quantitativeVariables.Count >= FIRST_VALUE + FIRST_VALUE)
                {
                    selectedX = quantitativeVariables[0];
                    selectedY = quantitativeVariables[FIRST_VALUE];
                }
                else if (quantitativeVariables.Count == 1)
                {
                    selectedX = quantitativeVariables[0];
                    selectedY = selectedX != 0 ? 0 : 1;
                }
                else
                {
                    selectedX = 0;
                    selectedY = 1;
                }
            }
            else if (variables.Length == FIRST_VALUE)
            {
                selectedX = 0;
                selectedY = 0;
            }
            else
            {
                selectedX = INVALID;
                selectedY = INVALID;
            }
        }

        /// <summary>
        /// Allocates a fresh array sized to the current variable list, so it must run after any
        /// change to variables; an older, shorter array could be indexed out of range.
        /// </summary>
        private void ResetAllVariableTreatments()
        {
            variableTreatment = new int[variables.Length];
            for (int i = 0; i < variables.Length; i++)
            {
                variableTreatment[i] = GetDefaultVariableTreatment(i);
            }
        }

        /// <summary>
        /// Variables with exactly one value, or whose name starts with resin type in any case,
        /// default to filtering by their first value; all others, including those with no values,
        /// default to IGNORE.
        /// </summary>
        private int GetDefaultVariableTreatment(int variableIndex)
        {
            if (variables[variableIndex].Values.Length != 0)
            {
                // if the number of items is one, we know we should filter this by the value.
                if (IsDegenerateVariable(variableIndex))
                {
                    return FIRST_VALUE;
                }

                if (variables[variableIndex].ColumnName.StartsWith("resin type", StringComparison.OrdinalIgnoreCase))
                {
                    return FIRST_VALUE;
                }
            }

            return IGNORE;
        }

        private void OnDataTableChanged()
        {
            if (DataTableChanged != null)
            {
                DataTableChanged(this, EventArgs.Empty);
            }
        }

        private void OnSelectedZChanged()
        {
            if (SelectedZChanged != null)
            {
                SelectedZChanged(this, EventArgs.Empty);
            }
        }

        private void OnSelectedXYChanged()
        {
            if (SelectedXYChanged != null)
            {
                SelectedXYChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Raised after X, Y, Z or a treatment changes, so the view can rebuild the table and plot.
        /// </summary>
        public event EventHandler DataTableChanged;

        /// <summary>
        /// Raised only when SelectedZ actually changes.
        /// </summary>
        public event EventHandler SelectedZChanged;

        /// <summary>
        /// Raised when X or Y changes, and after a Z change that replaced the variable list.
        /// </summary>
        public event EventHandler SelectedXYChanged;

        #endregion

        #region IDisposable Members

        #region Dispose Methods
        /// <summary>
        /// Clearing the event fields on explicit disposal drops every subscriber reference; the
        /// disposed flag makes repeat calls return at once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                DataTableChanged = null;
                SelectedZChanged = null;
                SelectedXYChanged = null;
            }

            base.Dispose(disposing);
        }
        #endregion

        #endregion

        /// <summary>
        /// Matches saved names against the current columns, so a saved choice follows its column
        /// even if the column's position changes. An empty string means nothing was saved and keeps
        /// the current value. Z is resolved first because the variable list depends on it, and
        /// treatments are rebuilt for that list before X and Y are matched.
        /// </summary>
        private void GetViewState()
        {
            ViewStateService viewStateService = new ViewStateService(Workspace);
            
            // get the currently selected Z column
            string viewState = viewStateService.GetViewState("response surface selected z");
            if (viewState != "")
            {
                for (int i = 0; i < responses.Length; i++)
                    if (viewState == responses[i].ColumnName)
                    {
                        selectedZ = i;
                        break;
                    }
            }

            // load variables
            UpdateVariables(selectedZ);
            ResetAllVariableTreatments();

            // get the currently selected X column
            viewState = viewStateService.GetViewState("response surface selected x");
            if (viewState != "")
            {
                for (int i = 0; i < variables.Length; i++)
                    if (viewState == variables[i].ColumnName)
                    {
                        selectedX = i;
                        break;
                    }
            }

            // get the currently selected Y column
            viewState = viewStateService.GetViewState("response surface selected y");
            if (viewState != "")
            {
                for (int i = 0; i < variables.Length; i++)
                    if (viewState == variables[i].ColumnName)
                    {
                        selectedY = i;
                        break;
                    }
            }

            // Sort settings are restored straight into the fields, bypassing the setters, so
            // nothing is written back.
            viewState = viewStateService.GetViewState("response surface sort order");
            if (viewState != "")
                sortOrder = viewState;

            viewState = viewStateService.GetViewState("response surface sort column");
            if (viewState != "")
                sortColumn = viewState;
        }

        /// <summary>
        /// Defaults come first, computed from the restored selections, then each saved field
        /// replaces its default under the same keys the Set*PlotOptionsViewState methods write.
        /// Numbers parse with the invariant culture used when writing; a stored value that does not
        /// parse throws FormatException during construction.
        /// </summary>
        private void GetPlotOptionsViewState()
        {
            ViewStateService viewStateService = new ViewStateService(Workspace);

            // calls the updating of values dependant on the overall selections made.
            plotOptions = GetDefaultPlotOptions();
            xAxisplotOptions = GetDefaultXPlotOptions();
            yAxisplotOptions = GetDefaultYPlotOptions();

            // then changes those values based on the user options from last session.
            string viewState = viewStateService.GetViewState("plot options minimum");
            if (viewState != "")
            {
                plotOptions.Minimum = Double.Parse(viewState, CultureInfo.InvariantCulture);
            }
            viewState = viewStateService.GetViewState("plot options mincheck");
            if (viewState != "")
            {
                plotOptions.MinAuto = Boolean.Parse(viewState);
            }

            viewState = viewStateService.GetViewState("plot options maximum");
            if (viewState != "")
            {
                plotOptions.Maximum = Double.Parse(viewState, CultureInfo.InvariantCulture);
            }
            viewState = viewStateService.GetViewState("plot options maxcheck");
            if (viewState != "")
            {
                plotOptions.MaxAuto = Boolean.Parse(viewState);
            }

            viewState = viewStateService.GetViewState("plot options steps");
            if (viewState != "")
            {
                plotOptions.Steps = Double.Parse(viewState, CultureInfo.InvariantCulture);
            }
            viewState = viewStateService.GetViewState("plot options stepscheck");
            if (viewState != "")
            {
                plotOptions.StepsAuto = Boolean.Parse(viewState);
            }


            viewState = viewStateService.GetViewState("Xplot options minimum");
            if (viewState != "")
            {
                xAxisplotOptions.Minimum = Double.Parse(viewState, CultureInfo.InvariantCulture);
            }
            viewState = viewStateService.GetViewState("Xplot options mincheck");
            if (viewState != "")
            {
                xAxisplotOptions.MinAuto = Boolean.Parse(viewState);
            }

            viewState = viewStateService.GetViewState("Xplot options maximum");
            if (viewState != "")
            {
                xAxisplotOptions.Maximum = Double.Parse(viewState, CultureInfo.InvariantCulture);
            }
            viewState = viewStateService.GetViewState("Xplot options maxcheck");
            if (viewState != "")
            {
                xAxisplotOptions.MaxAuto = Boolean.Parse(viewState);
            }

            viewState = viewStateService.GetViewState("Yplot options minimum");
            if (viewState != "")
            {
                yAxisplotOptions.Minimum = Double.Parse(viewState, CultureInfo.InvariantCulture);
            }
            viewState = viewStateService.GetViewState("Yplot options mincheck");
            if (viewState != "")
            {
                yAxisplotOptions.MinAuto = Boolean.Parse(viewState);
            }

            viewState = viewStateService.GetViewState("Yplot options maximum");
            if (viewState != "")
            {
                yAxisplotOptions.Maximum = Double.Parse(viewState, CultureInfo.InvariantCulture);
            }
            viewState = viewStateService.GetViewState("Yplot options maxcheck");
            if (viewState != "")
            {
                yAxisplotOptions.MaxAuto = Boolean.Parse(viewState);
            }
        }

        /// <summary>
        /// Recomputes the Z defaults and copies min, max and steps where the defaults mark them
        /// Auto, then takes the default Auto flags for min and max and persists. It goes by the
        /// default flags rather than the user's, so a manually entered range is replaced. The steps
        /// Auto flag keeps its current value.
        /// </summary>
        private void UpdateZPlotOptionsDefaults()
        {
            PlotOptionValues defaultValues = GetDefaultPlotOptions();

            if (!double.IsNaN(defaultValues.Minimum) && defaultValues.MinAuto == true)
            {
                plotOptions.Minimum = defaultValues.Minimum;
            }
            if (!double.IsNaN(defaultValues.Maximum) && defaultValues.MaxAuto == true)
            {
                plotOptions.Maximum = defaultValues.Maximum;
            }
            if (!double.IsNaN(defaultValues.Steps) && defaultValues.StepsAuto == true)
            {
                plotOptions.Steps = defaultValues.Steps;
            }

            plotOptions.MinAuto = defaultValues.MinAuto;
            plotOptions.MaxAuto = defaultValues.MaxAuto;

            SetPlotOptionsViewState();
        }

        /// <summary>
        /// Used after X or Z changes: replaces min and max with the new data range under the
        /// default flags, then persists.
        /// </summary>
        private void UpdateXPlotOptionsDefaults()
        {
            PlotOptionValues defaultValues = GetDefaultXPlotOptions();

            if (!double.IsNaN(defaultValues.Minimum) && defaultValues.MinAuto == true)
            {
                xAxisplotOptions.Minimum = defaultValues.Minimum;
            }
            if (!double.IsNaN(defaultValues.Maximum) && defaultValues.MaxAuto == true)
            {
                xAxisplotOptions.Maximum = defaultValues.Maximum;
            }

            xAxisplotOptions.MinAuto = defaultValues.MinAuto;
            xAxisplotOptions.MaxAuto = defaultValues.MaxAuto;

            SetXPlotOptionsViewState();
        }

        /// <summary>
        /// Used after Y or Z changes, with the same rules as the X version.
        /// </summary>
        private void UpdateYPlotOptionsDefaults()
        {
            PlotOptionValues defaultValues = GetDefaultYPlotOptions();

            if (!double.IsNaN(defaultValues.Minimum) && defaultValues.MinAuto == true)
            {
                yAxisplotOptions.Minimum = defaultValues.Minimum;
            }
            if (!double.IsNaN(defaultValues.Maximum) && defaultValues.MaxAuto == true)
            {
                yAxisplotOptions.Maximum = defaultValues.Maximum;
            }

            yAxisplotOptions.MinAuto = defaultValues.MinAuto;
            yAxisplotOptions.MaxAuto = defaultValues.MaxAuto;

            SetYPlotOptionsViewState();
        }

        /// <summary>
        /// Used after a treatment change: refreshes Y min or max only where the user's own Auto
        /// flag is set, so a manual bound survives. Skipped while the Y options are not yet
        /// assigned.
        /// </summary>
        private void UpdateYPlotOptionsDefaultsCheckMinMax()
        {
            if (yAxisplotOptions != null)
            {
                PlotOptionValues defaultValues = GetDefaultYPlotOptions();

                if (!double.IsNaN(defaultValues.Minimum) && yAxisplotOptions.MinAuto == true)
                {
                    yAxisplotOptions.Minimum = defaultValues.Minimum;
                }
                if (!double.IsNaN(defaultValues.Maximum) && yAxisplotOptions.MaxAuto == true)
                {
                    yAxisplotOptions.Maximum = defaultValues.Maximum;
                }

                SetYPlotOptionsViewState();
            }
        }

        /// <summary>
        /// Applies the same rule to X: only bounds the user left on Auto follow the newly filtered
        /// data.
        /// </summary>
        private void UpdateXPlotOptionsDefaultsCheckMinMax()
        {
            if (xAxisplotOptions != null)
            {
                PlotOptionValues defaultValues = GetDefaultXPlotOptions();

                if (!double.IsNaN(defaultValues.Minimum) && xAxisplotOptions.MinAuto == true)
                {
                    xAxisplotOptions.Minimum = defaultValues.Minimum;
                }
                if (!double.IsNaN(defaultValues.Maximum) && xAxisplotOptions.MaxAuto == true)
                {
                    xAxisplotOptions.Maximum = defaultValues.Maximum;
                }

                SetXPlotOptionsViewState();
            }
        }
    }
}
