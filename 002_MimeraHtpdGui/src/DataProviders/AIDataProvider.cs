using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Mimera.Htpd.Gui.Forms;
using Mimera.Htpd.MLC;
using Mimera.Htpd.PDC;
using System.Drawing;


namespace Mimera.Htpd.Gui.DataProviders
{
    public class AIDataProvider : BaseDataProvider
    {
        #region Sources

        /// <summary>
        /// Slot indices into ftChartItems and elChartItems. Slots 0 to 2 come from
        /// PrepareChartItems and slots 3 and 4 from PrepareAIChartItems, so the order of these
        /// values must match the order of the arrays those methods return.
        /// </summary>
        private const int SOURCE_DATA = 0;
        private const int SOURCE_MODEL = 1;
        private const int RESIDUAL = 2;
        private const int AI_DATA = 3;
        private const int AI_MODEL = 4;
        private const int CHART_COUNT = 5;

        #endregion Sources

        #region Private members

        private AIModelService aiModelService;
        /// <summary>
        /// Data sets loaded once in the constructor. Plotting searches these arrays by condition
        /// tag, and the notification methods test whether both are empty.
        /// </summary>
        private readonly AIDataSet[] ftDataSets;
        private readonly AIDataSet[] elDataSets;
        /// <summary>
        /// Visibility flags for the two data types. They decide which chart items the getters
        /// return and which result columns GetHiddenColumns hides.
        /// </summary>
        private bool showFlowthrough;
        private bool showElution;
        /// <summary>
        /// Position of the selected condition in the sorted DefaultView, not in aiTable.Rows. It is
        /// -1 after SetSorting when the selected condition is missing from the view.
        /// </summary>
        private int selectedIndex;
        /// <summary>
        /// The "Condition #" value of the selected row. It stays fixed across sorting, which lets
        /// SetSorting find the row again.
        /// </summary>
        private int selectedCondition;
        /// <summary>
        /// DataView sort expression such as "Col ASC". It is null until SetSorting runs, and
        /// GenerateDataTable reapplies it to every rebuilt table.
        /// </summary>
        private string sortOrder;
        /// <summary>
        /// Set when fitting threw for that data type. A set flag keeps every chart getter from
        /// returning that type's items.
        /// </summary>
        private bool errorFlowthrough;
        private bool errorElution;
        /// <summary>
        /// Five slots per data type, indexed by the constants above.
        /// PrepareChartItemsForSelectedCondition refills all of them each time the selected
        /// condition changes.
        /// </summary>
        private readonly ChartItem[] ftChartItems = new ChartItem[CHART_COUNT];
        private readonly ChartItem[] elChartItems = new ChartItem[CHART_COUNT];
        /// <summary>
        /// The table behind AIConditions. GenerateDataTable replaces it, so holders of an older
        /// reference do not see later rebuilds.
        /// </summary>
        private DataTable aiTable;
        /// <summary>
        /// Axis limits of the isotherm chart. They stay null until GetPlotOptionsViewState runs at
        /// the end of the constructor.
        /// </summary>
        private PlotOptionValues xAxisplotOptions;
        private PlotOptionValues yAxisplotOptions;

        #endregion Private members

        #region Constructor

        /// <summary>
        /// The order of steps matters. The workspace fits are cleared and regenerated before
        /// FlowthroughModelExists is read. aiTable must exist before the charts are prepared,
        /// because the selected row is looked up in it. The charts must exist before the view state
        /// is read, because the default axis limits come from the chart bounds.
        /// </summary>
        public AIDataProvider(Workspace workspace)
        {
            this.Workspace = workspace;

            aiModelService = new AIModelService(PreDictorPlate.AccessibleFilterLiquidVolume, PreDictorPlate.AccessibleGelVolumeFraction);

            // The selected condition starts as "Condition #" 1, while selectedIndex keeps its
            // default of 0.
            selectedCondition = 1;
            using (var fileServ = new AIDataService(workspace))
            {
                ftDataSets = fileServ.GetAIDataSets(AIDataSet.Type.Flowthrough);
                elDataSets = fileServ.GetAIDataSets(AIDataSet.Type.Eluate);
            }
            // Old fits are cleared first, so a data type with no data sets is left without a fit
            // and its ...ModelExists property returns false.
            Workspace.ClearAIData();
            if (ftDataSets.Length != 0)
            {
                Workspace.FlowthroughAIModelFit = GenerateAIModelFits(ftDataSets);
            }
            if (elDataSets.Length != 0)
            {
                Workspace.ElutionAIModelFit = GenerateAIModelFits(elDataSets);
            }
            // Regenerating the fits has changed the workspace, so it is marked dirty.
            StateMachine.Instance.WorkspaceIsDirty = true;
            showFlowthrough = FlowthroughModelExists;
            // Elution is shown at first only when there is no flowthrough model, so at most one
            // type starts visible.
            showElution = !FlowthroughModelExists && ElutionModelExists;
            aiTable = GenerateDataTable();
            
            PrepareChartItemsForSelectedCondition();
            //check viewstate for old plot option values
            GetPlotOptionsViewState();
        }

        #endregion Constructor

        #region Public properties

        public bool FlowthroughError
        {
            get
            {
                return errorFlowthrough;
            }
        }

        public bool ElutionError
        {
            get
            {
                return errorElution;
            }
        }

        public DataTable AIConditions
        {
            get
            {
                return aiTable;
            }
        }

        /// <summary>
        /// Setting a new index reads the condition number from the current sorted view. It then
        /// rebuilds the chart slots, recomputes auto axis limits from the new bounds and raises
        /// GraphsUpdated. Setting the current value does nothing.
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }

            set
            {
                if (selectedIndex == value) return;
                selectedIndex = value;
                selectedCondition = (int)aiTable.DefaultView[selectedIndex]["Condition #"];
                PrepareChartItemsForSelectedCondition();
                UpdateXPlotOptionsDefaultsIfNoAutoSelected();
                UpdateYPlotOptionsDefaultsIfNoAutoSelected();
                PerformGraphUpdated();
            }
        }

        /// <summary>
        /// There is no equality check, so each set raises DataUpdated. The axis defaults are
        /// updated after the flag changes because GetMinAndMaxForChartItem only counts items of
        /// visible types.
        /// </summary>
        public bool ShowElution
        {
            get { return showElution; }

            set
            {
                showElution = value;
                PerformDataUpdated();
                UpdateXPlotOptionsDefaultsIfNoAutoSelected();
                UpdateYPlotOptionsDefaultsIfNoAutoSelected();
                PerformGraphUpdated();
            }
        }

        public bool ShowFlowthrough
        {
            get { return showFlowthrough; }

            set
            {
                showFlowthrough = value;
                PerformDataUpdated();
                UpdateXPlotOptionsDefaultsIfNoAutoSelected();
                UpdateYPlotOptionsDefaultsIfNoAutoSelected();
                PerformGraphUpdated();
            }
        }

        /// <summary>
        /// True only when a non-empty fit array is on the workspace. The constructor leaves the fit
        /// at null when a data type has no data sets or its fitting threw.
        /// </summary>
        public bool FlowthroughModelExists
        {
            get
            {
                return Workspace.FlowthroughAIModelFit != null && Workspace.FlowthroughAIModelFit.Length != 0;
            }
        }

        public bool ElutionModelExists
        {
            get
            {
                return Workspace.ElutionAIModelFit != null && Workspace.ElutionAIModelFit.Length != 0;
            }
        }

        /// <summary>
        /// Returns descriptive string of the selected condition's parameter columns
        /// </summary>
        public string ConditionDescription
        {
            get
            {
                // Gives "Caption: value" pairs joined by ", ", for example "A: 1, B: 2". It is
                // empty when no row has the selected condition number.
                StringBuilder sb = new StringBuilder();
                DataRow selectedDataRow = GetSelectedDataRow();
                if (selectedDataRow != null)
                {
                    foreach (DataColumn dc in aiTable.Columns)
                    {
                        // Walks the columns in table order and stops at the first result column.
                        // This relies on the parameter columns coming before the Qmax columns.
                        if ((dc.Caption == "CT") || (dc.Caption == "Condition #")) continue;
                        //Quit if we go beyond the regression values
                        if (dc.Caption == "Qmax [flow through] (µg/µL)") break;
                        if (dc.Caption == "Qmax [elution] (µg/µL)") break;
                        if (sb.Length > 0) sb.Append(", ");
                        sb.Append(dc.Caption);
                        sb.Append(": ");
                        sb.Append(selectedDataRow[dc].ToString());
                    }
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Setting either axis option also writes the new limits to view state.
        /// </summary>
        public PlotOptionValues XAxisplotOptions
        {
            get
            {
                return xAxisplotOptions;
            }

            set
            {
                xAxisplotOptions = value;
                SetXPlotOptionsViewState();
            }
        }

        public PlotOptionValues YAxisplotOptions
        {
            get
            {
                return yAxisplotOptions;
            }

            set
            {
                yAxisplotOptions = value;
                SetYPlotOptionsViewState();
            }
        }

        #endregion Public properties

        #region Public Events

        public event EventHandler GraphsUpdated;
        public event EventHandler DataUpdated;

        #endregion Public Events

        #region Public methods

        /// <summary>
        /// "CT" is always hidden. Each data type that is not shown adds its four result columns, so
        /// the array holds 1, 5 or 9 names.
        /// </summary>
        public string[] GetHiddenColumns()
        {
            List<string> hiddenColumns = new List<string>();
            hiddenColumns.Add("CT");

            if (!showFlowthrough)
            {
                hiddenColumns.Add("Qmax [flow through] (µg/µL)");
                hiddenColumns.Add("K [flow through] (µg/µL)");
                hiddenColumns.Add("Max Error [flow through] (µg)");
                hiddenColumns.Add("RMS Error [flow through] (µg)");
            }

            if (!showElution)
            {
                hiddenColumns.Add("Qmax [elution] (µg/µL)");
                hiddenColumns.Add("K [elution] (µg/µL)");
                hiddenColumns.Add("Max Error [elution] (µg)");
                hiddenColumns.Add("RMS Error [elution] (µg)");
            }

            return hiddenColumns.ToArray();
        }

        /// <summary>
        /// Returns 0 to 2 isotherm curves, flowthrough first. Each is skipped when its type is
        /// hidden, in error or has an empty slot. The colour is set on the stored ChartItem itself,
        /// so the slot keeps that colour.
        /// </summary>
        public ChartItem[] IsothermModelChartItem()
        {
            List<ChartItem> tmpList = new List<ChartItem>();

            if (ShowFlowthrough && !errorFlowthrough)
            {
                ChartItem flowThroughModelChartItem = ftChartItems[AI_MODEL];

                if (flowThroughModelChartItem.IsEmpty == false)
                {
                    flowThroughModelChartItem.Color = Color.Red;
                    tmpList.Add(flowThroughModelChartItem);
                }
            }

            if (ShowElution && !errorElution)
            {
                ChartItem elutionModelChartItem = elChartItems[AI_MODEL];

                if (elutionModelChartItem.IsEmpty == false)
                {
                    elutionModelChartItem.Color = Color.Blue;
                    tmpList.Add(elutionModelChartItem);
                }
            }

            return tmpList.ToArray();
        }

        /// <summary>
        /// Residual slots use the same selection and colouring as IsothermModelChartItem: red for
        /// flowthrough, blue for elution.
        /// </summary>
        public ChartItem[] ResidualChartItem()
        {
            List<ChartItem> tmpList = new List<ChartItem>();

            if (ShowFlowthrough && !errorFlowthrough)
            {
                ChartItem flowThroughResidualChartItem = ftChartItems[RESIDUAL];

                if (flowThroughResidualChartItem.IsEmpty == false)
                {
                    flowThroughResidualChartItem.Color = Color.Red;
                    tmpList.Add(flowThroughResidualChartItem);
                }
            }

            if (ShowElution && !errorElution)
            {
                ChartItem elutionResidualChartItem = elChartItems[RESIDUAL];

                if (elutionResidualChartItem.IsEmpty == false)
                {
                    elutionResidualChartItem.Color = Color.Blue;
                    tmpList.Add(elutionResidualChartItem);
                }
            }

            return tmpList.ToArray();
        }

        /// <summary>
        /// Measured mass against gel volume for each visible, error-free type, coloured in the
        /// stored slot.
        /// </summary>
        public ChartItem[] DataChartItem()
        {
            List<ChartItem> tmpList = new List<ChartItem>();

            if (ShowFlowthrough && !errorFlowthrough)
            {
                var flowThroughDataChartItem = ftChartItems[SOURCE_DATA];

                if (!flowThroughDataChartItem.IsEmpty)
                {
                    flowThroughDataChartItem.Color = Color.Red;
                    tmpList.Add(flowThroughDataChartItem);
                }
            }

            if (ShowElution && !errorElution)
            {
                var elutionDataChartItem = elChartItems[SOURCE_DATA];

                if (!elutionDataChartItem.IsEmpty)
                {
                    elutionDataChartItem.Color = Color.Blue;
                    tmpList.Add(elutionDataChartItem);
                }
            }

            return tmpList.ToArray();
        }

        /// <summary>
        /// The model-mass curve slot (SOURCE_MODEL). It is empty when the condition has no fit.
        /// </summary>
        public ChartItem[] DataModelChartItem()
        {

            List<ChartItem> tmpList = new List<ChartItem>();

            if (ShowFlowthrough && !errorFlowthrough)
            {
                var flowThroughDataChartItem = ftChartItems[SOURCE_MODEL];

                if (!flowThroughDataChartItem.IsEmpty)
                {
                    flowThroughDataChartItem.Color = Color.Red;
                    tmpList.Add(flowThroughDataChartItem);
                }
            }

            if (ShowElution && !errorElution)
            {
                var elutionDataChartItem = elChartItems[SOURCE_MODEL];

                if (!elutionDataChartItem.IsEmpty)
                {
                    elutionDataChartItem.Color = Color.Blue;
                    tmpList.Add(elutionDataChartItem);
                }
            }

            return tmpList.ToArray();
        }

        public ChartItem[] IsothermChartItem()
        {
            List<ChartItem> tmpList = new List<ChartItem>();

            if (ShowFlowthrough && !errorFlowthrough)
            {
                var flowThroughAIChartItem = ftChartItems[AI_DATA];

                if (!flowThroughAIChartItem.IsEmpty)
                {
                    flowThroughAIChartItem.Color = Color.Red;
                    tmpList.Add(flowThroughAIChartItem);
                }
            }

            if (ShowElution && !errorElution)
            {
                var elutionAIChartItem = elChartItems[AI_DATA];

                if (!elutionAIChartItem.IsEmpty)
                {
                    elutionAIChartItem.Color = Color.Blue;
                    tmpList.Add(elutionAIChartItem);
                }
            }

            return tmpList.ToArray();
        }

        #endregion Public methods

        #region IDisposable implementation

        /// <summary>
        /// Cleanup runs only when the disposed flag is not yet set. Otherwise the method returns
        /// without clearing the events or calling the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // Dropping the handlers releases subscribers that the provider would otherwise
                // keep alive.
                GraphsUpdated = null;
                DataUpdated = null;
                aiModelService = null;
            }

            base.Dispose(disposing);
        }

        #endregion IDisposable implementation

        #region Public methods

        /// <summary>
        /// The selection follows the condition, not the position. For example, if condition 3 sits
        /// at row 0 and moves to row 4 after the sort, selectedIndex becomes 4. No event is raised,
        /// and selectedIndex is -1 when the condition is not found.
        /// </summary>
        public void SetSorting(string column, SortOrder order)
        {
            // For example, column "Name" with SortOrder.Ascending gives "Name ASC". Any order
            // other than Ascending gives DESC.
            sortOrder = column + " " + ((order == SortOrder.Ascending) ? "ASC" : "DESC");
            aiTable.DefaultView.Sort = sortOrder;
            //find index of selected condition in new view
            selectedIndex = -1;
            for (int i = 0; i < aiTable.DefaultView.Count; i++)
            {
                if ((int)aiTable.DefaultView[i]["Condition #"] == selectedCondition)
                {
                    selectedIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Each GenerateDataTable call rebuilds aiTable from the workspace, so the table used by
        /// the grid is replaced too. Export then drops the same columns GetHiddenColumns hides in
        /// the view and writes the rest through FileService.
        /// </summary>
        public void ExportTable(string filePath)
        {
            if (GenerateDataTable() != null)
            {
                //self made copy of datatable
                DataTable exportTable = new DataTable();
                exportTable = GenerateDataTable().Copy();

                List<DataColumn> columnsToRemove = new List<DataColumn>();

                //build removeable columns list
                foreach (DataColumn column in exportTable.Columns)
                {
                    if (Array.IndexOf(GetHiddenColumns(), column.ColumnName) >= 0)
                    {
                        columnsToRemove.Add(column);
                    }
                }

                //remove columns that are hidden in the gui
                foreach (DataColumn column in columnsToRemove)
                {
                    exportTable.Columns.Remove(column);
                }

                FileService.SaveToFile(exportTable, true, filePath);
            }
        }

        #endregion Public methods

        #region Plotting methods

        /// <summary>
        /// When no row matches the selected condition, conditionTag stays null, nothing matches,
        /// and all ten slots end up as empty ChartItems.
        /// </summary>
        private void PrepareChartItemsForSelectedCondition()
        {

            String conditionTag = null;
            var selectedDataRow = GetSelectedDataRow();
            if (selectedDataRow != null)
            {
                conditionTag = (String)selectedDataRow["CT"];
            }

            //Find the model fit and data set
            var fft = (AIModelFit)null;
            var ftd = (AIDataSet)null;
            // A data set is searched for only when a fit array exists, so with no model its
            // measured data is not plotted either. A fit can still be missing for a condition
            // whose fitting returned null, and then only the data items are built.
            if (FlowthroughModelExists)
            {
                foreach (var dataItem in Workspace.FlowthroughAIModelFit)
                {
                    if (dataItem.ConditionTag.Equals(conditionTag))
                    {
                        fft = dataItem;
                        break;
                    }
                }
                foreach (var dataSet in ftDataSets)
                {
                    if (dataSet.ConditionTag.Equals(conditionTag))
                    {
                        ftd = dataSet;
                        break;
                    }
                }
            }
            //Prepare flowthrough charts
            for (var i = 0; i < ftChartItems.Length; i++)
            {
                // Every slot is replaced first, so items from the previous condition never remain
                // when the new condition has no data set.
                ftChartItems[i] = new ChartItem();
            }
            if (ftd != null)
            {
                // The three items fill slots 0 to 2 and the two items fill slots 3 and 4, in the
                // order of the slot constants.
                PrepareChartItems(ftd, fft).CopyTo(ftChartItems, SOURCE_DATA);
                PrepareAIChartItems(ftd, fft).CopyTo(ftChartItems, AI_DATA);
            }
            
            //find the model fit and data set
            var ef = (AIModelFit)null;
            var ed = (AIDataSet)null;
            if (ElutionModelExists)
            {
                foreach (var dataItem in Workspace.ElutionAIModelFit)
                {
                    if (dataItem.ConditionTag.Equals(conditionTag))
                    {
                        ef = dataItem;
                        break;
                    }
                }
                foreach (var dataSet in elDataSets)
                {
                    if (dataSet.ConditionTag.Equals(conditionTag))
                    {
                        ed = dataSet;
                        break;
                    }
                }
            }
            //Prepare elution charts
            for (var i = 0; i < elChartItems.Length; i++)
            {
                elChartItems[i] = new ChartItem();
            }
            if (ed != null)
            {
                PrepareChartItems(ed, ef).CopyTo(elChartItems, SOURCE_DATA);
                PrepareAIChartItems(ed, ef).CopyTo(elChartItems, AI_DATA);
            }
        }

        /// <summary>
        /// Returns three items: measured mass, model curve and residuals. Residuals are measured
        /// minus model mass at each gel volume. Without a fit, modArr stays all zeros and only the
        /// first item is filled.
        /// </summary>
        private ChartItem[] PrepareChartItems(AIDataSet dataset, AIModelFit dataitem)
        {
            // Check for the no samples case
            if (dataset.MeasurementsCount == 0)
            {
                // The empty case returns early because ArrayMin and ArrayMax throw on empty
                // arrays.
                return new ChartItem[] { new ChartItem(), new ChartItem(), new ChartItem() };
            }

            // Read all values
            double[] gelVols = new double[dataset.MeasurementsCount];
            for (var i = 0; i < dataset.MeasurementsCount; i++)
            {
                gelVols[i] = dataset.GelVolume(i);
            }
            var xMin = ArrayMin(gelVols);
            var xMax = ArrayMax(gelVols);

            var modPars = dataitem != null ? new double[] { dataitem.Qmax, dataitem.K } : null;

            var massArr = new double[dataset.MeasurementsCount];
            var modArr = new double[dataset.MeasurementsCount];

            switch (dataset.DataType)
            {
                // Flowthrough compares the measured flowthrough mass with GetFlowthroughMass.
                // Eluate compares the eluted mass with GetBoundMass. Any other type throws.
                case AIDataSet.Type.Flowthrough:
                    {
                        for (var i = 0; i < dataset.MeasurementsCount; i++)
                        {
                            massArr[i] = dataset.FlowthroughMass(i);
                            if (dataitem != null)
                            {
                                var modelMass = aiModelService.GetFlowthroughMass(dataset.InitialMass, dataset.LiquidVolume, dataset.GelVolume(i), modPars);
                                modArr[i] = massArr[i] - modelMass;
                            }
                        }
                    }
                    break;
                case AIDataSet.Type.Eluate:
                    {
                        for (var i = 0; i < dataset.MeasurementsCount; i++)
                        {
                            massArr[i] = dataset.ElutedMass(i);
                            if (dataitem != null)
                            {
                                var modelMass = aiModelService.GetBoundMass(dataset.InitialMass, dataset.LiquidVolume, dataset.GelVolume(i), modPars);
                                modArr[i] = massArr[i] - modelMass;
                            }
                        }
                    }
                    break;
                default:
                    throw new System.InvalidOperationException();
            }
            var yMin = ArrayMin(massArr);
            var yMax = ArrayMax(massArr);

            // Without model?
            if (dataitem == null)
            {
                var chartItem = new ChartItem(gelVols, massArr)
                {
                    XMin = xMin,
                    XMax = xMax,
                    YMin = yMin,
                    YMax = yMax,
                    XLabel = "Gel volume (µL)",
                    YLabel = "Mass (µg)"
                };
                   
                return new[] { chartItem, new ChartItem(), new ChartItem() };
            }

            // With model
            {
                // Make model volume and mass
                var modVols = new double[1000];
                // The curve has 1000 points from 0.1 to 0.1 + xMax in equal steps. With xMax = 50,
                // it runs from 0.1 to 50.1 in steps of about 0.05.
                var modMass = new double[1000];
                for (var i = 0; i < 1000; i++)
                {
                    modVols[i] = 0.1 + i * xMax / 999.0;
                }
                switch (dataset.DataType)
                {
                    case AIDataSet.Type.Flowthrough:
                        {
                            for (var i = 0; i < 1000; i++)
                            {
                                modMass[i] = aiModelService.GetFlowthroughMass(dataset.InitialMass, dataset.LiquidVolume, modVols[i], modPars);
                            }
                        }
                        break;
                    case AIDataSet.Type.Eluate:
                        {
                            for (var i = 0; i < 1000; i++)
                            {
                                modMass[i] = aiModelService.GetBoundMass(dataset.InitialMass, dataset.LiquidVolume, modVols[i], modPars);
                            }
                        }
                        break;
                    default:
                        throw new System.InvalidOperationException();
                }

                // Update boundaries
                xMin = Math.Min(xMin, ArrayMin(modVols));
                // The bounds are widened to hold both the measured points and the curve, so both
                // charts share one range.
                xMax = Math.Max(xMax, ArrayMax(modVols));
                yMin = Math.Min(yMin, ArrayMin(modMass));
                yMax = Math.Max(yMax, ArrayMax(modMass));

                // Prepare charts
                var massChart = new ChartItem(gelVols, massArr)
                {
                    XMin = xMin,
                    XMax = xMax,
                    YMin = yMin,
                    YMax = yMax,
                    XLabel = "Gel volume (µL)",
                    YLabel = "Mass (µg)"
                };

                // The curve item only carries Y bounds and no labels. X range and labels come from
                // massChart, which is drawn with it.
                var modChart = new ChartItem(modVols, modMass)
                {
                    YMin = yMin,
                    YMax = yMax
                };


                //Residual plot
                var ym = ArrayMin(modArr);
                var yn = ArrayMax(modArr); 
                // The residual axis is symmetric around zero. With residuals from -3 to 2, ymax =
                // 3 and the axis runs from -3 to 3.
                var ymax = Math.Max(-ym, yn);
                var modDiffChart = new ChartItem(gelVols, modArr)
                {
                    XMin = xMin,
                    XMax = xMax,
                    YMin = -ymax,
                    YMax = ymax,
                    XLabel = "Gel volume (µL)",
                    YLabel = "Residual mass (µg)"
                };

                return new[] { massChart, modChart, modDiffChart };
                
            }
        }



        private ChartItem[] PrepareAIChartItems(AIDataSet dataset, AIModelFit dataitem)
        {

            // Check for the no samples case
            if (dataset.MeasurementsCount == 0)
            {
                return new ChartItem[] { new ChartItem(), new ChartItem() };
            }

            // Read all values
            var points = aiModelService.TransformMeasurements(dataset, true);
            
            // Prepare point arrays
            var ptConcs = new double[points.Length];
            var ptHeights = new double[points.Length];
            for (var i = 0; i < points.Length; i++ )
            {
                ptConcs[i] = points[i].C;
                ptHeights[i] = points[i].Q;
            }
            
            // TransformMeasurements can return no points. Fallback ranges of 0 to 1 keep ArrayMin
            // and ArrayMax from throwing.
            var ptYMin = (ptHeights.Length > 0) ? ArrayMin(ptHeights) : 0.0;
            var ptYMax = (ptHeights.Length > 0) ? ArrayMax(ptHeights) : 1.0;
            var ptXMin = (ptConcs.Length > 0) ? ArrayMin(ptConcs) : 0.0;
            var ptXMax = (ptConcs.Length > 0) ? ArrayMax(ptConcs) : 1.0;


            // Make the point items
            var ptPts = new ChartItem(ptConcs, ptHeights)
            {
                XLabel = "C* (µg/µL)",
                YLabel = "q* (µg/µL)",
                XMin = ptXMin,
                XMax = ptXMax,
                YMin = ptYMin,
                YMax = ptYMax
            };

            // Do we have an isotherm?
            if (dataitem == null)
            {
                return new[] { ptPts, new ChartItem() };
            }

            // Make isotherm points
            var modPars = new double[] { dataitem.Qmax, dataitem.K };
            var isoCs = new List<double>();
            var isoQs = new List<double>();
            switch (dataset.DataType)
            {
                case AIDataSet.Type.Flowthrough:
                    {
                        // Make the isotherm - it will plot qm(cf) as a function of cf.

                        var maxQLim = ptYMax + ptYMax * 0.2f;
                        for (var i = 0; i < 1000; i++)
                        {
                            var ccb = (i * ptXMax / 999.0);
                            var qmb = aiModelService.GetQstar(ccb, modPars);
                            if (qmb < 0 || qmb > maxQLim) continue;
                            isoCs.Add(ccb);
                            isoQs.Add(qmb);
                        }

                        break;

                    }
                case AIDataSet.Type.Eluate:
                    {
                        // Here q* is swept from 0 to the largest point q*. C* is computed from q*
                        // and kept only between 0 and 1.2 times the largest point C*.
                        var maxCLim = ptXMax + ptXMax*0.2f;
                        // Make the isotherm - it will plot Cm(qf) as a function of Qf.
                        for (var i = 0; i < 1000; i++)
                        {
                            var qdb = (i * ptYMax / 999.0);
                            var ccb = aiModelService.GetCstar(qdb, modPars);
                            if (ccb < 0 || ccb > maxCLim) continue;
                            isoCs.Add(ccb);
                            isoQs.Add(qdb);
                        }

                        break;
                    }
                default:
                    throw new System.InvalidOperationException();
            }

            if (isoCs.Count == 0 || isoQs.Count == 0)
            {
                // This item holds the same data and bounds as ptPts.
                var defaultChartItem = new ChartItem(ptConcs, ptHeights)
                {
                    XLabel = "C* (µg/µL)",
                    YLabel = "q* (µg/µL)",
                    XMin = ptXMin,
                    XMax = ptXMax,
                    YMin = ptYMin,
                    YMax = ptYMax
                };
                return new[] { defaultChartItem, new ChartItem() };
            }

            var isotCs = isoCs.ToArray();
            var isotQs = isoQs.ToArray();
            
            // Update bounds
            ptXMin = Math.Min(ptXMin, ArrayMin(isotCs));
            ptXMax = Math.Max(ptXMax, ArrayMax(isotCs));
            ptYMin = Math.Min(ptYMin, ArrayMin(isotQs));
            // Bounds are widened so the points and the kept curve share one range.
            ptYMax = Math.Max(ptYMax, ArrayMax(isotQs));

            // Make the point items
            var allPts = new ChartItem(ptConcs, ptHeights)
            {
                XLabel = "C* (µg/µL)",
                YLabel = "q* (µg/µL)",
                XMin = ptXMin,
                XMax = ptXMax,
                YMin = ptYMin,
                YMax = ptYMax
            };

            var isoTherm = new ChartItem(isotCs, isotQs)
            {
                XMin = ptXMin,
                XMax = ptXMax,
                YMin = ptYMin,
                YMax = ptYMax,
                ShowInLegend = true,
                Title = (dataset.DataType == AIDataSet.Type.Eluate) ? "Elution" : "Flow through"
            };

            return new[] { allPts, isoTherm };
        }

        #endregion Plotting methods

        #region Notification methods

        /// <summary>
        /// No event is raised when both data arrays are empty, and none is raised when there are no
        /// subscribers.
        /// </summary>
        private void PerformDataUpdated()
        {
            if (ftDataSets.Length == 0 && elDataSets.Length == 0)
            {
                return;
            }

            if (DataUpdated != null)
            {
                DataUpdated(this, EventArgs.Empty);
            }
        }

        private void PerformGraphUpdated()
        {
            if (ftDataSets.Length == 0 && elDataSets.Length == 0)
            {
                return;
            }

            if (GraphsUpdated != null)
            {
                GraphsUpdated(this, EventArgs.Empty);
            }
        }

        #endregion Notification methods

        #region Private methods

        /// <summary>
        /// For each data set with fit parameters, the method computes the largest absolute error
        /// and the RMS of measured minus model mass. It stores these with Qmax = parameters[0] and
        /// K = parameters[1]. Data sets whose fit returns null are left out. For deltas 1, -2 and
        /// 2, the max error is 2 and the RMS is sqrt(9/3) ≈ 1.73.
        /// </summary>
        private AIModelFit[] GenerateAIModelFits(AIDataSet[] datasets)
        {
            if (datasets == null || datasets.Length == 0)
            {
                return null;
            }
            try
            {
                var modelFitCollection = new List<AIModelFit>();
                foreach (var dataset in datasets)
                {
                    // Calculate error for each data point and keep the maximum error
                    var modelParameters = aiModelService.FitModelParameters(dataset);

                    if (modelParameters != null)
                    {
                        var mErr = 0.0;
                        var sumSq = 0.0;
                        for (var i = 0; i < dataset.MeasurementsCount; i++)
                        {
                            double trueValue;
                            double modelValue;
                            switch (dataset.DataType)
                            {
                                case AIDataSet.Type.Flowthrough:
                                    {
                                        trueValue = dataset.FlowthroughMass(i);
                                        modelValue =
                                            aiModelService.GetFlowthroughMass(
                                                dataset.InitialMass,
                                                dataset.LiquidVolume,
                                                dataset.GelVolume(i),
                                                modelParameters);
                                    }
                                    break;
                                case AIDataSet.Type.Eluate:
                                    {
                                        trueValue = dataset.ElutedMass(i);
                                        modelValue =
                                            aiModelService.GetBoundMass(
                                                dataset.InitialMass,
                                                dataset.LiquidVolume,
                                                dataset.GelVolume(i),
                                                modelParameters);
                                    }
                                    break;
                                default:
                                    throw new System.InvalidOperationException();
                            }

                            // Compare and keep maximum
                            var delta = trueValue - modelValue;
                            if (Math.Abs(delta) > mErr)
                            {
                                mErr = Math.Abs(delta);
                            }
                            sumSq += delta * delta;
                        }
                        // With zero measurements, sumSq stays 0 and is stored as the RMS, which
                        // avoids dividing by zero.
                        if (dataset.MeasurementsCount > 0)
                        {
                            sumSq = Math.Sqrt(sumSq / dataset.MeasurementsCount);
                        }

                        // Store in model fit collection
                        var modelFit = new AIModelFit(dataset.ConditionTag, modelParameters[0], modelParameters[1], mErr, sumSq);
                        modelFitCollection.Add(modelFit);
                    }
                }
                return modelFitCollection.ToArray();
            }
            catch
            {
                // Any exception drops every fit for that call and sets the error flag of the first
                // data set's type. The chart getters then skip that type.
                if (datasets.Length != 0)
                {
                    if (datasets[0].DataType == AIDataSet.Type.Flowthrough)
                    {
                        errorFlowthrough = true;
                    }
                    else
                    {
                        errorElution = true;
                    }
                }
                else
                {
                    errorFlowthrough = true;
                    errorElution = true;
                }
            }

            return null;
        }

        /// <summary>
        /// This scans aiTable.Rows, not the sorted view, so the row found does not depend on the
        /// sort order.
        /// </summary>
        private DataRow GetSelectedDataRow()
        {
            // Find the data row by the id
            foreach (DataRow dr in aiTable.Rows)
            {
                if ((int)dr["Condition #"] == selectedCondition) return dr;
            }

            // Not found
            return null;
        }

        /// <summary>
        /// The table is rebuilt from the workspace. The saved sort is reapplied, and if applying it
        /// throws, the view falls back to unsorted.
        /// </summary>
        private DataTable GenerateDataTable()
        {
            aiTable = AIModelService.GetAIDataTable(Workspace);

            try
            {
                aiTable.DefaultView.Sort = sortOrder;
            }
            catch
            {
                aiTable.DefaultView.Sort = "";
            }
            return aiTable;
        }

        /// <summary>
        /// Linear scans. Callers have to rule out empty arrays first, because both methods throw
        /// PreconditionException on them.
        /// </summary>
        private static double ArrayMin(double[] x)
        {
            if (x.Length < 1)
            {
                throw new PreconditionException("an empty array does not have a min value");
            }
            var min = x[0];
            for (var i = 1; i < x.Length; i++)
            {
                if (x[i] < min) min = x[i];
            }
            return min;
        }

        private static double ArrayMax(double[] x)
        {
            if (x.Length < 1)
            {
                throw new PreconditionException("an empty array does not have a max value");
            }
            var max = x[0];
            for (var i = 1; i < x.Length; i++)
            {
                if (x[i] > max) max = x[i];
            }
            return max;
        }

        #endregion Private methods

        #region Save / Select User Options

        /// <summary>
        /// Four keys per axis. Numbers are written with the invariant culture, and the auto flags
        /// are written as Boolean.ToString text that Boolean.Parse reads back.
        /// </summary>
        public void SetXPlotOptionsViewState()
        {
            var viewStateService = new ViewStateService(Workspace);
            // The values are written with the invariant culture, and
            // GetPlotOptionsViewState reads them back with the invariant culture.
            viewStateService.SetViewState("AIXplot options minimum", xAxisplotOptions.Minimum.ToString(CultureInfo.InvariantCulture));
            viewStateService.SetViewState("AIXplot options mincheck", xAxisplotOptions.MinAuto.ToString());
            viewStateService.SetViewState("AIXplot options maximum", xAxisplotOptions.Maximum.ToString(CultureInfo.InvariantCulture));
            viewStateService.SetViewState("AIXplot options maxcheck", xAxisplotOptions.MaxAuto.ToString());
        }

        public void SetYPlotOptionsViewState()
        {
            var viewStateService = new ViewStateService(Workspace);
            viewStateService.SetViewState("AIYplot options minimum", yAxisplotOptions.Minimum.ToString(CultureInfo.InvariantCulture));
            viewStateService.SetViewState("AIYplot options mincheck", yAxisplotOptions.MinAuto.ToString());
            viewStateService.SetViewState("AIYplot options maximum", yAxisplotOptions.Maximum.ToString(CultureInfo.InvariantCulture));
            viewStateService.SetViewState("AIYplot options maxcheck", yAxisplotOptions.MaxAuto.ToString());
        }

        /// <summary>
        /// Minimum and Maximum start as NaN and are always replaced by the X bounds of the visible
        /// isotherm items, with both auto flags on. When no point items are visible, both limits
        /// are 0. Steps are fixed at 0 and auto.
        /// </summary>
        public PlotOptionValues GetDefaultXPlotOptions()
        {
            var returnValue = new PlotOptionValues(Double.NaN, true, Double.NaN, true, Double.NaN, true);
            double minX = 0;
            double maxX = 1;
            double minY = 0;
            double maxY = 1;
            bool dataAvailable = false;

            GetMinAndMaxForChartItem(out minX, out maxX, out minY, out maxY);

            dataAvailable = true;

            if (Double.IsNaN(returnValue.Minimum) & dataAvailable)
            {
                returnValue.Minimum = minX;
                returnValue.MinAuto = true;
            }
            if (Double.IsNaN(returnValue.Maximum) & dataAvailable)
            {
                returnValue.Maximum = maxX;
                returnValue.MaxAuto = true;
            }

            //not available in that view
            returnValue.Steps = 0;
            returnValue.StepsAuto = true;

            return returnValue;
        }

        /// <summary>
        /// This mirrors GetDefaultXPlotOptions, but takes the Y bounds.
        /// </summary>
        public PlotOptionValues GetDefaultYPlotOptions()
        {
            var returnValue = new PlotOptionValues(Double.NaN, true, Double.NaN, true, Double.NaN, true);
            double minX = 0;
            double maxX = 1;
            double minY = 0;
            double maxY = 1;
            bool dataAvailable = false;

            GetMinAndMaxForChartItem(out minX, out maxX, out minY, out maxY);

            dataAvailable = true;

            if (Double.IsNaN(returnValue.Minimum) & dataAvailable)
            {
                returnValue.Minimum = minY;
                returnValue.MinAuto = true;
            }
            if (Double.IsNaN(returnValue.Maximum) & dataAvailable)
            {
                returnValue.Maximum = maxY;
                returnValue.MaxAuto = true;
            }

            //not available in that view
            returnValue.Steps = 0;
            returnValue.StepsAuto = true;

            return returnValue;
        }

        /// <summary>
        /// Only limits flagged auto take the recomputed value, so limits set by hand survive a
        /// change of condition or visibility. The result is then saved. Nothing happens while the
        /// options are still null.
        /// </summary>
        private void UpdateYPlotOptionsDefaultsIfNoAutoSelected()
        {
            if (yAxisplotOptions != null)
            {
                var resetOptions = GetDefaultYPlotOptions();
                if (!Double.IsNaN(resetOptions.Minimum))
                    if (yAxisplotOptions.MinAuto)
                        yAxisplotOptions.Minimum = resetOptions.Minimum;
                if (!Double.IsNaN(resetOptions.Maximum))
                    if (yAxisplotOptions.MaxAuto)
                        yAxisplotOptions.Maximum = resetOptions.Maximum;
                    
                SetYPlotOptionsViewState();
            }
        }

        private void UpdateXPlotOptionsDefaultsIfNoAutoSelected()
        {
            if (xAxisplotOptions != null)
            {
                var resetOptions = GetDefaultXPlotOptions();
                if (!Double.IsNaN(resetOptions.Minimum))
                    if (xAxisplotOptions.MinAuto)
                        xAxisplotOptions.Minimum = resetOptions.Minimum;
                if (!Double.IsNaN(resetOptions.Maximum))
                    if (xAxisplotOptions.MaxAuto)
                        xAxisplotOptions.Maximum = resetOptions.Maximum;
                SetXPlotOptionsViewState();
            }
        }

        private void GetMinAndMaxForChartItem(out double MinX, out double MaxX, out double MinY, out double MaxY)
        {
            var maxY = Double.MinValue;
            var maxX = Double.MinValue;
            var minX = Double.MaxValue;
            var minY = Double.MaxValue;

            var chartItemsToEval = IsothermChartItem();
            if (chartItemsToEval.Length == 0)
            {
                MinX = 0;
                MaxX = 0;
                MinY = 0;
                MaxY = 0;
                return;
            }


            foreach (var ci in chartItemsToEval)
            {
                if (ci.XMin < minX) minX = ci.XMin;
                if (ci.XMax > maxX) maxX = ci.XMax;
                if (ci.YMin < minY) minY = ci.YMin;
                if (ci.YMax > maxY) maxY = ci.YMax;
            }
            chartItemsToEval = IsothermModelChartItem();

            foreach (var ci in chartItemsToEval)
            {
                if (ci.XMin < minX) minX = ci.XMin;
                if (ci.XMax > maxX) maxX = ci.XMax;
                if (ci.YMin < minY) minY = ci.YMin;
                if (ci.YMax > maxY) maxY = ci.YMax;
            }

            MinX = minX;
            MaxX = maxX;
            MinY = minY;
            MaxY = maxY;
        }

        /// <summary>
        /// Defaults are computed first. Each stored key that is not an empty string then overrides
        /// one limit or flag, so the options a user chose earlier win over freshly computed values.
        /// </summary>
        private void GetPlotOptionsViewState()
        {
            var viewStateService = new ViewStateService(Workspace);
            xAxisplotOptions = GetDefaultXPlotOptions();
            yAxisplotOptions = GetDefaultYPlotOptions();

            var viewState = viewStateService.GetViewState("AIXplot options minimum");
            if (viewState != "") xAxisplotOptions.Minimum = Double.Parse(viewState, CultureInfo.InvariantCulture);

            viewState = viewStateService.GetViewState("AIXplot options mincheck");
            if (viewState != "") xAxisplotOptions.MinAuto = Boolean.Parse(viewState);

            viewState = viewStateService.GetViewState("AIXplot options maximum");
            if (viewState != "") xAxisplotOptions.Maximum = Double.Parse(viewState, CultureInfo.InvariantCulture);

            viewState = viewStateService.GetViewState("AIXplot options maxcheck");
            if (viewState != "") xAxisplotOptions.MaxAuto = Boolean.Parse(viewState);

            viewState = viewStateService.GetViewState("AIYplot options minimum");
            if (viewState != "") yAxisplotOptions.Minimum = Double.Parse(viewState, CultureInfo.InvariantCulture);

            viewState = viewStateService.GetViewState("AIYplot options mincheck");
            if (viewState != "") yAxisplotOptions.MinAuto = Boolean.Parse(viewState);

            viewState = viewStateService.GetViewState("AIYplot options maximum");
            if (viewState != "") yAxisplotOptions.Maximum = Double.Parse(viewState, CultureInfo.InvariantCulture);

            viewState = viewStateService.GetViewState("AIYplot options maxcheck");
            if (viewState != "") yAxisplotOptions.MaxAuto = Boolean.Parse(viewState);
        }

        #endregion

    }
}
