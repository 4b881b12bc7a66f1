/*
 * Serves a replicate-quality view: it builds a data quality DataSet from the workspace, then
 * exposes per-step and per-data-type slices of its Conditions and Replicates tables as grid tables
 * and chart series. Step, data type, selected conditions, sort order and selected replicate rows
 * are the shared state that every table and plot reads; each setter raises a change event and
 * writes its value to the workspace view state. The constructor restores that state after the data
 * is built, because restoring looks names up in the step and data type arrays. Excluding or
 * including wells changes the workspace data, marks it dirty and rebuilds the whole DataSet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Mimera.Htpd.MLC;
using Mimera.Htpd.PDC;

namespace Mimera.Htpd.Gui.DataProviders 
{
    public class ReplicateViewDataProvider : BaseDataProvider 
    {
        /// <summary>
        /// Order matters here: GenerateData fills steps and dataTypes while selectedStep still
        /// holds its default 0, and UpdateViewState then maps the saved names onto those arrays.
        /// </summary>
        public ReplicateViewDataProvider(Mimera.Htpd.MLC.Workspace workspace) 
        {
            Workspace = workspace;
            // These columns are used for row selection but are left out of every table handed to
            // the view.
            hiddenFields = new List<string>(new string[] { "Step", "Data Type" });
            selectedConditions = new List<int>();
            xAxis = new string[0];

            GenerateData();
            UpdateViewState();
        }

        #region Public Methods and Properties

        public event EventHandler DataTypesChanged;
        public event EventHandler MainDataChanged;
        public event EventHandler ReplicateDataChanged;
        public event EventHandler SelectedConditionsChanged;
        public event EventHandler SortOrderChanged;
        public event EventHandler SelectedReplicatesChanged;

        public string[] XAxisLabels 
        {
            get 
            {
                return xAxis;
            }
        }

        public string YAxisLabel 
        {
            get 
            {
                return "Mass (µg)";
            }
        }

        /// <summary>
        /// The setter replaces the whole list, raises SelectedConditionsChanged and persists the
        /// list as a space-separated string.
        /// </summary>
        public int[] SelectedConditions 
        {
            get 
            {
                return selectedConditions.ToArray();
            }
            set 
            {
                selectedConditions.Clear();
                selectedConditions.AddRange(value);
                PerformSelectedConditionsChanged();
                SaveSelectedConditionsViewState();
            }
        }

        /// <summary>
        /// Holds row indexes into ReplicateTable, not condition numbers, so they only stay
        /// meaningful while the selected conditions and data are unchanged.
        /// </summary>
        public int[] SelectedReplicateTableIndexes 
        {
            get 
            {
                return selectedReplicateIndexes;
            }
        }

        public string[] Steps 
        {
            get 
            {
                return steps;
            }
        }

        public int SelectedStep 
        {
            get 
            {
                if (selectedStep >= 0 && selectedStep < steps.Length) 
                {
                    return selectedStep;
                }
                // Returns -1 when the stored index falls outside the current steps array, for
                // example after GenerateData produced fewer steps.
                return -1;
            }
            set 
            {
                if (value >= 0 && value < steps.Length) 
                {
                    selectedStep = value;
                    // The data type name is captured before the list is rebuilt so the same type
                    // can be reselected in the new step. Example: with types [Raw, Normalized] and
                    // Normalized selected, moving to a step with only [Normalized] finds index 0;
                    // a step without Normalized falls back to 0.
                    string currentDataType = DataTypes[selectedDatatype];
                    GenerateDataTypes();
                    int index = Array.FindIndex<string>(dataTypes, v => currentDataType.Equals(v));
                    selectedDatatype = (index < 0) ? 0 : index;
                    // MainDataChanged is not raised here; listeners get DataTypesChanged and
                    // ReplicateDataChanged.
                    PerformDataTypesChanged();
                    PerformReplicateDataChanged();
                    // The step is stored by name rather than index so UpdateViewState can find it
                    // again even if step order changes.
                    new ViewStateService(Workspace).SetViewState("replicate view selected step", steps[selectedStep]);
                }
            }
        }

        public string[] DataTypes 
        {
            get 
            {
                return dataTypes;
            }
        }

        public int SelectedDataType 
        {
            get 
            {
                if (selectedDatatype >= 0 && selectedDatatype < dataTypes.Length) 
                {
                    return selectedDatatype;
                }
                return -1;
            }
            set 
            {
                if (value >= 0 && value < dataTypes.Length) 
                {
                    selectedDatatype = value;
                    PerformMainDataChanged();
                    PerformReplicateDataChanged();
                    // Persisted by name, matching how UpdateViewState looks it up.
                    new ViewStateService(Workspace).SetViewState("replicate view selected data type", dataTypes[selectedDatatype]);
                }
            }
        }

        /// <summary>
        /// Each read builds a fresh filtered copy and applies the current sort to its DefaultView,
        /// so callers that index by view position see conditions in sorted order; positions 1..n
        /// here are the x positions used by every plot.
        /// </summary>
        public DataTable MainTable 
        {
            get 
            {
                DataTable table = this.FilterTable(dataSet.Tables["Conditions"]);
                if (table.DefaultView != null) 
                {
                    table.DefaultView.Sort = sortOrder;
                }
                return table;
            }
        }

        /// <summary>
        /// Not sorted, so row order follows the DataSet and matches the indexes held in
        /// SelectedReplicateTableIndexes.
        /// </summary>
        public DataTable ReplicateTable 
        {
            get 
            {
                return this.FilterConditions(dataSet.Tables["Replicates"]);
            }
        }

        public string ConditionColumnName
        {
            get
            {
                return "Condition #";
            }
        }

        public void ExcludeDataPoint(WellItem[] wells) 
        {
            // The step label is taken to be space-separated words followed by a numeric id.
            // Example: "Wash Step 3" gives stepType "Wash Step" and stepId 3; a label whose last
            // word is not a number makes Convert.ToInt32 throw.
            string[] splitStep = steps[selectedStep].Split(new char[] { ' ' });
            string stepType = "";
            for (int i = 0; i < splitStep.Length - 1; i++) 
            {
                stepType += " " + splitStep[i];
            }
            int stepId = Convert.ToInt32(splitStep[splitStep.Length - 1], CultureInfo.InvariantCulture);
            ExpProtocolStepTypes convertedStepType = ExpProtocolService.ConvertFrom(stepType.Trim());
            ExpDataFromStep stepData = Workspace.ExperimentalData.Get(convertedStepType, stepId);
            foreach (WellItem well in wells) 
            {
                this.SetExludedFlag(stepData, well.Row, well.Column, true);
            }

            // GenerateData rebuilds the DataSet from the workspace, so the flags just set in the
            // old Replicates table are replaced by whatever the workspace now reports.
            StateMachine.Instance.WorkspaceIsDirty = true;
            GenerateData();
            PerformMainDataChanged();
            PerformReplicateDataChanged();
        }

        /// <summary>
        /// Mirror of ExcludeDataPoint: same step parsing and rebuild, but clears the exclusion
        /// flag.
        /// </summary>
        public void IncludeDataPoint(WellItem[] wells) 
        {
            string[] splitStep = steps[selectedStep].Split(new char[] { ' ' });
            string stepType = "";
            for (int i = 0; i < splitStep.Length - 1; i++) 
            {
                stepType += " " + splitStep[i];
            }
            int stepId = Convert.ToInt32(splitStep[splitStep.Length - 1], CultureInfo.InvariantCulture);
            ExpProtocolStepTypes convertedStepType = ExpProtocolService.ConvertFrom(stepType.Trim());
            ExpDataFromStep stepData = Workspace.ExperimentalData.Get(convertedStepType, stepId);
            foreach (WellItem well in wells)  
            {
                this.SetExludedFlag(stepData, well.Row, well.Column, false);
            }

            StateMachine.Instance.WorkspaceIsDirty = true;
            GenerateData();
            PerformMainDataChanged();
            PerformReplicateDataChanged();
        }

        /// <summary>
        /// Rebuilds the DataSet and the step list but keeps selectedStep and selectedDatatype as
        /// indexes, so after a rebuild they point at whatever now sits at those positions.
        /// </summary>
        public void GenerateData() 
        {
            DataQualityService dataQualityService = new DataQualityService(Workspace, false);
            dataSet = dataQualityService.GenerateDataQualityDataSet();
            List<string> stepList = new List<string>();
            // An empty filter string selects every row; steps are collected in first-seen order
            // with empty values and duplicates dropped.
            DataRow[] rows = dataSet.Tables["Conditions"].Select("");
            foreach (DataRow row in rows) 
            {
                string step = row["Step"].ToString();
                if (!string.IsNullOrEmpty(step) && !stepList.Contains(step)) 
                {
                    stepList.Add(step);
                }
            }
            steps = stepList.ToArray();

            GenerateDataTypes();
        }

        /// <summary>
        /// The array is stored as given, not copied. View state holds the count under one key and
        /// each value under a key ending in its position, e.g. indexes [2, 5] give size "2", value
        /// 0 "2", value 1 "5".
        /// </summary>
        public void SetSelectedReplicates(int[] indexes) 
        {
            selectedReplicateIndexes = indexes;
            this.PerformSelectedReplicatesChanged();
            ViewStateService viewStateService = new ViewStateService(Workspace);
            viewStateService.SetViewState("replicate view selected replicate size", selectedReplicateIndexes.Length.ToString(CultureInfo.InvariantCulture));
            for (int i = 0; i < selectedReplicateIndexes.Length; i++) 
            {
                viewStateService.SetViewState("replicate view selected replicate value " + i, selectedReplicateIndexes[i].ToString(CultureInfo.InvariantCulture));
            }
        }

        public void SetSorting(string column, SortOrder order) 
        {
            // Brackets let column names with spaces or "#" work in a DataView sort. Example:
            // column "Mass (µg)" descending gives "[Mass (µg)] DESC".
            sortOrder = "[" + column + "] " + ((order == SortOrder.Ascending) ? "ASC" : "DESC");
            PerformSortOrderChanged();
            new ViewStateService(Workspace).SetViewState("replicate view sort order", sortOrder);
        }

        /// <summary>
        /// x holds condition numbers and y holds masses picked on the chart; conditions are
        /// collected in sorted view order, then replicate rows whose mass equals a picked y value
        /// exactly are selected.
        /// </summary>
        public void SetGraphSelection(int[] x, float[] y) 
        {
            DataTable localTable = this.MainTable;
            // SelectedConditionsChanged is not raised by this method; only
            // SelectedReplicatesChanged fires through SetSelectedReplicates.
            selectedConditions.Clear();
            for (int i = 0; i < localTable.DefaultView.Count; i++) 
            {
                int columnValue = (int)localTable.DefaultView[i]["Condition #"];
                if (Array.IndexOf<int>(x, columnValue) >= 0) 
                {
                    selectedConditions.Add(columnValue);
                }
            }

            // This table has no sort or row filter, so view index i equals row index i, which is
            // how CalculateSelectedReplicates reads the stored indexes back.
            localTable = this.FilterConditions(dataSet.Tables["Replicates"]);
            List<float> yList = new List<float>(y);
            List<int> selectedReplicates = new List<int>();
            for (int i = 0; i < localTable.DefaultView.Count; i++) 
            {
                if (localTable.DefaultView[i]["Mass (µg)"] != DBNull.Value) 
                {
                    float value = (float)localTable.DefaultView[i]["Mass (µg)"];
                    // Matching is exact float equality, so a y value only selects replicates whose
                    // stored mass is bit-identical to it.
                    if (yList.Contains(value)) 
                    {
                        selectedReplicates.Add(i);
                    }
                }
            }
            this.SetSelectedReplicates(selectedReplicates.ToArray());
            SaveSelectedConditionsViewState();
        }

        /// <summary>
        /// Each condition in sorted order gets x position 1, 2, 3...; a null mean skips the point
        /// but still advances x so points stay under their labels. Example: means 2.0, null, 5.0
        /// give X [1, 3], Y [2, 5] and three labels.
        /// </summary>
        public ChartItem CalculateMeanPlot() 
        {
            ChartItem result = new ChartItem();

            DataTable localTable = this.MainTable;

            List<double> yValues = new List<double>();
            List<double> xValues = new List<double>();
            double x = 1;
            List<string> xAxisLabels = new List<string>();
            foreach (DataRowView view in localTable.DefaultView) 
            {
                double value;
                object temp = view["Mean (µg)"];
                xAxisLabels.Add(view["Condition #"].ToString());
                if (temp != DBNull.Value) 
                {
                    value = (float)temp;
                    yValues.Add(value);
                    xValues.Add(x);
                }
                x++;
            }
            // Side effect: XAxisLabels now reflects this plot's condition order.
            xAxis = xAxisLabels.ToArray();
            result.XValues = xValues.ToArray();
            result.YValues = yValues.ToArray();

            return result;
        }

        /// <summary>
        /// Plots every non-excluded replicate mass at its condition's x position; all replicates of
        /// one condition share one x.
        /// </summary>
        public ChartItem CalculateReplicatePlot() 
        {
            ChartItem result = new ChartItem();

            DataTable localTable = this.MainTable;
            DataTable replicateTable = this.FilterTable(dataSet.Tables["Replicates"]);
            double x = 1;
            List<double> yValues = new List<double>();
            List<double> xValues = new List<double>();
            List<string> xAxisLabels = new List<string>();

            int maxSize = 0;
            float maxMass = float.MinValue;
            float minMass = float.MaxValue;
            foreach (DataRowView view in localTable.DefaultView) 
            {
                xAxisLabels.Add(view["Condition #"].ToString());
                // Parsing then reformatting the condition number turns the cell into a plain
                // integer literal for the filter expression.
                string conditionColumnValue = Convert.ToInt32(view["Condition #"].ToString(), CultureInfo.InvariantCulture).ToString();
                // The filter is replaced on each pass, so the inner loop sees only the current
                // condition's non-excluded rows.
                replicateTable.DefaultView.RowFilter = "[Excluded]='' AND [Condition #]=" + conditionColumnValue;
                foreach (DataRowView subView in replicateTable.DefaultView) 
                {
                    object temp = subView["Mass (µg)"];
                    if (temp != DBNull.Value) 
                    {
                        yValues.Add((float)temp);
                        xValues.Add(x);
                        if ((float)temp > maxMass) 
                        {
                            maxMass = (float)temp;
                        }
                        if (minMass > (float)temp) 
                        {
                            minMass = (float)temp;
                        }
                    }
                }
                // Since x only grows, maxSize ends equal to the number of conditions.
                if (x > maxSize) 
                {
                    maxSize = (int)x;
                }
                x++;
            }

            xAxis = xAxisLabels.ToArray();
            // Fallbacks when there is nothing to plot: XMax 1, YMax 1, YMin 0. Example: masses 3.5
            // and 7.0 over four conditions give XMax 4, YMin 3.5, YMax 7.0.
            result.XMax = (maxSize == 0) ? 1 : maxSize;
            result.YMax = (maxMass == float.MinValue) ? 1 : maxMass;
            result.YMin = (minMass == float.MaxValue) ? 0 : minMass;
            result.XValues = xValues.ToArray();
            result.YValues = yValues.ToArray();

            return result;
        }

        /// <summary>
        /// Same layout as CalculateReplicatePlot, but only for replicates marked "excluded" with a
        /// non-null mass.
        /// </summary>
        public ChartItem CalculateExcludedPlot() 
        {
            ChartItem result = new ChartItem();

            DataTable localTable = this.MainTable;
            DataTable replicateTable = this.FilterTable(dataSet.Tables["Replicates"]);
            double x = 1;
            List<double> yValues = new List<double>();
            List<double> xValues = new List<double>();

            float yMax = float.MinValue;
            float yMin = float.MaxValue;
            int xMax = 0;
            foreach (DataRowView view in localTable.DefaultView) 
            {
                int conditionColumnValue = Convert.ToInt32(view["Condition #"].ToString(), CultureInfo.InvariantCulture);
                replicateTable.DefaultView.RowFilter = "NOT [Mass (µg)] IS NULL AND [Excluded]='excluded' AND [Condition #]=" + conditionColumnValue;
                foreach (DataRowView subView in replicateTable.DefaultView) 
                {
                    object temp = subView["Mass (µg)"];
                    if (temp != DBNull.Value) {
                        yValues.Add((float)temp);
                        xValues.Add(x);
                        if ((float)temp > yMax) {
                            yMax = (float)temp;
                        }
                        if (yMin > (float)temp) {
                            yMin = (float)temp;
                        }
                    }
                }
                if (x > xMax) {
                    xMax = (int)x;
                }
                x++;
            }
            // No fallbacks are applied here: with no excluded points YMax stays float.MinValue and
            // YMin float.MaxValue, and XMax is 0 when there are no conditions.
            result.XValues = xValues.ToArray();
            result.YValues = yValues.ToArray();
            result.YMax = yMax;
            result.YMin = yMin;
            result.XMax = xMax;

            return result;
        }

        /// <summary>
        /// Places each selected replicate row at the x position its condition holds in the sorted
        /// main view, so selection markers line up with the other plots.
        /// </summary>
        public ChartItem CalculateSelectedReplicates() 
        {
            ChartItem result = new ChartItem();

            DataTable localTable = this.ReplicateTable;
            DataTable mainTable = this.MainTable;
            List<double> yValues = new List<double>();
            List<double> xValues = new List<double>();
            Hashtable hashMain = new Hashtable();

            // Maps condition number to 1-based position. Example: sorted view [7, 2, 5] gives 7→1,
            // 2→2, 5→3.
            for (int i = 0; i < mainTable.DefaultView.Count; i++) 
            {
                int indexKey = (int)mainTable.DefaultView[i]["Condition #"];
                hashMain[indexKey] = i + 1;
            }


            foreach (int i in selectedReplicateIndexes) 
            {
                // Stored indexes can outrun the table, for example when they were restored from
                // view state or the conditions changed, so those are skipped.
                if (i < 0 || i >= localTable.Rows.Count) 
                {
                    continue;
                }
                object temp = localTable.Rows[i]["Mass (µg)"];
                if (temp != DBNull.Value) {
                    int conditionTemp = (int)localTable.Rows[i]["Condition #"];
                    yValues.Add((float)temp);
                    xValues.Add((int)hashMain[conditionTemp]);
                }
            }
            result.XValues = xValues.ToArray();
            result.YValues = yValues.ToArray();

            return result;
        }

        /// <summary>
        /// Hit items carry a condition number as X (see GetHitTestRows); this turns it back into
        /// the 1-based chart position.
        /// </summary>
        public ChartItem CalculateHoverPlot(HitTestResultItem[] hitResult) 
        {
            ChartItem result = new ChartItem();

            DataTable localTable = this.MainTable;
            List<double> xValues = new List<double>();
            List<double> yValues = new List<double>();
            foreach (HitTestResultItem item in hitResult) 
            {
                for (int i = 0; i < localTable.DefaultView.Count; i++) 
                {
                    if ((int)localTable.DefaultView[i]["Condition #"] == item.X) 
                    {
                        xValues.Add(i + 1);
                        break;
                    }
                }
                yValues.Add(item.Y);
            }
            result.XValues = xValues.ToArray();
            result.YValues = yValues.ToArray();

            return result;
        }

        /// <summary>
        /// Returns replicates whose chart position lies strictly between x1 and x2 and whose mass
        /// lies strictly between y2 and y1, so y1 is the upper bound. Example: x1 1.5, x2 3.5
        /// covers positions 2 and 3. Excluded replicates are included, since no Excluded filter is
        /// applied.
        /// </summary>
        public HitTestResultItem[] GetHitTestRows(double x1, double x2, double y1, double y2) 
        {
            List<HitTestResultItem> result = new List<HitTestResultItem>();

            DataTable localTable = this.MainTable;
            DataTable replicateTable = this.FilterTable(dataSet.Tables["Replicates"]);
            for (int i = 0; i < localTable.DefaultView.Count; i++) 
            {
                if (!(i + 1 <= x1) && !(i + 1 >= x2)) 
                {
                    int condition = (int)localTable.DefaultView[i]["Condition #"];
                    StringBuilder filter = new StringBuilder();
                    filter.Append("[Condition #]=" + condition.ToString(CultureInfo.InvariantCulture));
                    filter.Append(" AND [Mass (µg)]<" + y1.ToString(CultureInfo.InvariantCulture));
                    filter.Append(" AND [Mass (µg)]>" + y2.ToString(CultureInfo.InvariantCulture));
                    replicateTable.DefaultView.RowFilter = filter.ToString();
                    foreach (DataRowView view in replicateTable.DefaultView) 
                    {
                        float mass = (float)view["Mass (µg)"];
                        // The item stores the condition number, not the chart position.
                        HitTestResultItem item = new HitTestResultItem(condition, mass);
                        result.Add(item);
                    }
                }
            }

            return result.ToArray();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Stored as space-separated invariant integers, e.g. [1, 4, 7] becomes "1 4 7", which
        /// UpdateViewState splits back on spaces.
        /// </summary>
        private void SaveSelectedConditionsViewState() 
        {
            ViewStateService viewStateService = new ViewStateService(Workspace);
            string[] conditionList = new string[selectedConditions.Count];
            for (int i = 0; i < selectedConditions.Count; i++) 
            {
                conditionList[i] = selectedConditions[i].ToString(CultureInfo.InvariantCulture);
            }
            viewStateService.SetViewState("replicate view selected conditions", string.Join(" ", conditionList));
        }

        /// <summary>
        /// Restores the selections in dependency order: step, then data types for that step, then
        /// data type, conditions, sort order and replicate indexes. A saved name that no longer
        /// exists leaves the index at its current value.
        /// </summary>
        private void UpdateViewState() 
        {
            ViewStateService viewStateService = new ViewStateService(Workspace);

            string temp = viewStateService.GetViewState("replicate view selected step");
            if (!string.IsNullOrEmpty(temp)) 
            {
                int index = 0;
                foreach (string item in steps) 
                {
                    if (temp.Equals(item)) 
                    {
                        selectedStep = index;
                        break;
                    }
                    index++;
                }
            } 
            else if (steps.Length > 0) 
            {
                selectedStep = 0;
            } 
            else 
            {
                selectedStep = -1;
            }

            // Must follow the step restore, since the data type list depends on the selected step.
            this.GenerateDataTypes();
            temp = viewStateService.GetViewState("replicate view selected data type");
            if (!string.IsNullOrEmpty(temp)) 
            {
                int index = 0;
                foreach (string item in dataTypes) 
                {
                    if (temp.Equals(item)) 
                    {
                        selectedDatatype = index;
                        break;
                    }
                    index++;
                }
            } 
            else if (dataTypes.Length > 0) 
            {
                selectedDatatype = 0;
            } 
            else 
            {
                selectedDatatype = -1;
            }

            DataTable table = this.FilterTable(dataSet.Tables["Conditions"]);
            selectedConditions.Clear();
            temp = viewStateService.GetViewState("replicate view selected conditions");
            if (!string.IsNullOrEmpty(temp)) 
            {
                string[] savedConditions = temp.Split(new char[] { ' ' });
                for (int i = 0; i < savedConditions.Length; i++) 
                {
                    // A saved entry that is not an integer makes int.Parse throw.
                    selectedConditions.Add(int.Parse(savedConditions[i], CultureInfo.InvariantCulture));
                }
            } 
            else 
            {
                // With nothing saved, condition number 1 is selected by default.
                selectedConditions.Add(1);
            }

            sortOrder = "Condition #";
            temp = viewStateService.GetViewState("replicate view sort order");
            if (!string.IsNullOrEmpty(temp)) 
            {
                sortOrder = temp;
            }

            DataTable replicateConditionTable = this.FilterConditions(dataSet.Tables["Replicates"]);
            foreach (DataRowView view in table.DefaultView) 
            {
                int conditionColumnValue = Convert.ToInt32(view["Condition #"].ToString(), CultureInfo.InvariantCulture);
                replicateConditionTable.DefaultView.RowFilter = "[Excluded]='' AND [Condition #]=" + conditionColumnValue;
            }

            // Rows.Count below counts all rows regardless of the RowFilter set in the loop above.
            selectedReplicateIndexes = new int[0];
            temp = viewStateService.GetViewState("replicate view selected replicate size");
            if (!string.IsNullOrEmpty(temp)) 
            {
                int size = Convert.ToInt32(temp, CultureInfo.InvariantCulture);
                selectedReplicateIndexes = new int[size];
                for (int i = 0; i < size; i++) 
                {
                    temp = viewStateService.GetViewState("replicate view selected replicate value " + i.ToString());
                    if (!string.IsNullOrEmpty(temp)) 
                    {
                        selectedReplicateIndexes[i] = Convert.ToInt32(temp, CultureInfo.InvariantCulture);
                    }
                }
            } 
            else 
            {
                // With no saved selection, the first replicate row is selected when any exist.
                if (replicateConditionTable.Rows.Count > 0) 
                {
                    selectedReplicateIndexes = new int[1];
                    selectedReplicateIndexes[0] = 0;
                }
            }
        }

        /// <summary>
        /// Clearing the events drops all subscriber references so the view's handlers are not kept
        /// alive by this provider.
        /// </summary>
        protected override void Dispose(bool disposing) 
        {
            if (disposed) 
            {
                return;
            }
            if (disposing) 
            {
                if (dataSet != null) 
                {
                    dataSet.Dispose();
                    dataSet = null;
                }
                this.DataTypesChanged = null;
                this.MainDataChanged = null;
                this.ReplicateDataChanged = null;
                this.SelectedConditionsChanged = null;
                this.SortOrderChanged = null;
                this.SelectedReplicatesChanged = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Writes the flag in two places: the workspace collection matrix for the current data
        /// type, and the matching Replicates rows in the current DataSet so tables read before the
        /// next rebuild already show it.
        /// </summary>
        private void SetExludedFlag(ExpDataFromStep stepData, string row, int column, bool value) 
        {
            stepData.GetDataItem(dataTypes[selectedDatatype]).CollectionMatrix.SetExclusionState(row, column, value);

            DataTable table = this.dataSet.Tables["Replicates"];
            // Well names are the row letter followed by the column number, e.g. "B" and 7 give
            // "B7".
            string wellName = row + column.ToString();
            DataRow[] rows = table.Select("[Step]='" + steps[selectedStep] + "' AND [Data Type]='" + dataTypes[selectedDatatype] + "'");
            foreach (DataRow activeRow in rows) 
            {
                if (activeRow["Well"].ToString().Equals(wellName)) 
                {
                    activeRow["Excluded"] = value ? "excluded" : "";
                }
            }
        }

        /// <summary>
        /// Lists the data types present in the selected step, in first-seen order without empties
        /// or duplicates; callers must set selectedStep first.
        /// </summary>
        private void GenerateDataTypes() 
        {
            List<string> dataTypeList = new List<string>();
            string currentStep = steps[selectedStep];
            DataRow[] rows = dataSet.Tables["Conditions"].Select("[Step]='" + currentStep + "'");
            foreach (DataRow row in rows) 
            {
                string dataType = row["Data Type"].ToString();
                if (!string.IsNullOrEmpty(dataType) && !dataTypeList.Contains(dataType)) 
                {
                    dataTypeList.Add(dataType);
                }
            }
            dataTypes = dataTypeList.ToArray();
        }

        /// <summary>
        /// Each Perform method checks for null because an event with no subscribers is null.
        /// </summary>
        private void PerformDataTypesChanged() 
        {
            if (this.DataTypesChanged != null) 
            {
                this.DataTypesChanged(this, EventArgs.Empty);
            }
        }

        private void PerformMainDataChanged() 
        {
            if (this.MainDataChanged != null) 
            {
                this.MainDataChanged(this, EventArgs.Empty);
            }
        }

        private void PerformReplicateDataChanged() 
        {
            if (this.ReplicateDataChanged != null) 
            {
                this.ReplicateDataChanged(this, EventArgs.Empty);
            }
        }

        private void PerformSelectedConditionsChanged() 
        {
            if (this.SelectedConditionsChanged != null) 
            {
                this.SelectedConditionsChanged(this, EventArgs.Empty);
            }
        }

        private void PerformSortOrderChanged() 
        {
            if (this.SortOrderChanged != null) 
            {
                this.SortOrderChanged(this, EventArgs.Empty);
            }
        }

        private void PerformSelectedReplicatesChanged() 
        {
            if (this.SelectedReplicatesChanged != null) 
            {
                this.SelectedReplicatesChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds a detached copy of the rows for the current step and data type without the hidden
        /// columns; sorting or filtering the result never touches the DataSet.
        /// </summary>
        private DataTable FilterTable(DataTable table) 
        {
            DataTable result = new DataTable();
            result.Locale = CultureInfo.InvariantCulture;
            foreach (DataColumn column in table.Columns) 
            {
                if (!hiddenFields.Contains(column.ColumnName)) 
                {
                    result.Columns.Add(column.ColumnName, column.DataType);
                }
            }
            DataRow[] rows = table.Select("[Step]='" + steps[selectedStep] + "' AND [Data Type]='" + dataTypes[selectedDatatype] + "'");
            foreach (DataRow row in rows) 
            {
                List<object> objects = new List<object>();
                foreach (DataColumn column in table.Columns) 
                {
                    if (!hiddenFields.Contains(column.ColumnName)) 
                    {
                        objects.Add(row[column]);
                    }
                }
                result.Rows.Add(objects.ToArray());
            }
            return result;
        }

        /// <summary>
        /// Like FilterTable, but also keeps only rows whose condition number is in the selected
        /// conditions.
        /// </summary>
        private DataTable FilterConditions(DataTable table) 
        {
            DataTable result = new DataTable();
            table.Locale = CultureInfo.InvariantCulture;

            // Copy columns to be shown
            foreach (DataColumn column in table.Columns) 
            {
                if (!hiddenFields.Contains(column.ColumnName)) 
                {
                    result.Columns.Add(column.ColumnName, column.DataType);
                }
            }

            // Copy rows that match the selected condition
            List<int> conditions = new List<int>(selectedConditions);
            DataRow[] rows = table.Select("[Step]='" + steps[selectedStep] + "' AND [Data Type]='" + dataTypes[selectedDatatype] + "'");
            foreach (DataRow row in rows) 
            {
                int temp = Convert.ToInt32(row["Condition #"].ToString(), CultureInfo.InvariantCulture);
                if (conditions.Contains(temp)) 
                {
                    List<object> objects = new List<object>();
                    foreach (DataColumn column in table.Columns) 
                    {
                        if (!hiddenFields.Contains(column.ColumnName)) 
                        {
                            objects.Add(row[column]);
                        }
                    }
                    result.Rows.Add(objects.ToArray());
                }
            }
            return result;
        }
        #endregion

        #region Private Fields

        private List<string> hiddenFields;
        private DataSet dataSet;
        private string[] steps;
        private string[] dataTypes;
        /// <summary>
        /// Index into steps; -1 when no step is selected.
        /// </summary>
        private int selectedStep;
        /// <summary>
        /// Index into dataTypes for the selected step; -1 when none.
        /// </summary>
        private int selectedDatatype;
        private List<int> selectedConditions;
        private int[] selectedReplicateIndexes;
        private string sortOrder;
        /// <summary>
        /// Condition labels from the last CalculateMeanPlot or CalculateReplicatePlot call.
        /// </summary>
        private string[] xAxis;

        #endregion
    }
}
