/*
 * Backs a factor-level configuration tab for one selected factor. It keeps an in-memory DataSet of
 * editable level grids, with one table per root level, or one per root-level/HIC-root-level pair
 * on screening plates whose design has a HIC root factor. Beside the grids it keeps a matching
 * array of min/max ranges. Init must run first: it resolves the placeholder, builds the tables and
 * then the range array. Grid edits and range changes feed one shared list of string error keys,
 * may copy values to the other root levels, and raise events for the view. SaveToWorkspace writes
 * every table and range back through FactorLevelService and marks the workspace dirty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using Mimera.Htpd.Gui.Component.ExperimentalDesignSetup;
using Mimera.Htpd.MLC;
using Mimera.Htpd.PDC;

namespace Mimera.Htpd.Gui.DataProviders {
    public class ExperimentalDesignFactorLevelConfigurationDataProvider : BaseDataProvider, IExperimentalFactorConfig {
        /// <summary>
        /// Set by Init. Null means the tab is unused. ValuesTable, IsQuantitative and the save and
        /// copy paths dereference it without a check, so they need Init with a non-null factor
        /// first.
        /// </summary>
        private Factor currentFactor;

        /// <summary>
        /// Resolved from the factor's PlaceholderId in Init. Its Levels count sets the number of
        /// rows in each value table and the number of generated values in SetValuesFromRange.
        /// </summary>
        private FactorPlaceholder currentPlaceholder;

        /// <summary>
        /// One range per grid. Without HIC it is indexed by root level minus one. For a non-root
        /// factor on a HIC screening plate it is indexed root-major as
        /// (rootLevel-1)*hicLevels+(hicLevel-1), so with 2 HIC levels root 2/HIC 1 is index 2.
        /// Unset bounds are NaN.
        /// </summary>
        private MinMaxValue[] minMaxArray;

        /// <summary>
        /// One-based. It is both the name of the current table (as text) and one more than its
        /// range index in the simple layout.
        /// </summary>
        private int selectedRootLevel;

        /// <summary>
        /// One-based. It is appended after the root level to form table names in the HIC screening
        /// layout, so root 2 with HIC level 3 gives table "23".
        /// </summary>
        private int selectedHicRootLevel;

        /// <summary>
        /// Holds all grids for the current factor, named "1", "2", … or "11", "12", …. Init
        /// replaces it, and Dispose unhooks and disposes its tables.
        /// </summary>
        private DataSet valuesTables;

        /// <summary>
        /// Keys have the form "t{table}:r{row}c{col}". Range errors for a table use row -1 and
        /// column -1, so an empty list means no grid or range error anywhere.
        /// </summary>
        private readonly List<string> cellErrors;

        /// <summary>
        /// When true, an edit to one root level's grid, and its range, is copied to the other root
        /// levels. The UseSameRange getter reloads it from view state.
        /// </summary>
        private bool useSameRange;

        /// <summary>
        /// Both flags are computed once in the constructor from the workspace's design and are not
        /// refreshed when Init is called again.
        /// </summary>
        private bool designhasHICRootFactor;

        private bool plateTypeIsScreening;
        /// <summary>
        /// This is used during the validation
        /// this value tells us which root factor was selected before we entered into the validation state
        /// this value is for to get correct rootlevels during the validation
        /// </summary>
        private int selectedRootLevelDuringValidation;
        // this flag is used to supress the OnDataValueChanged event during copy values from fist wellplate(for one root factor) or then the user click the same range radio button
        private bool supressTableChangeEvent;

        /// <summary>
        /// Used only as the prefix of the view-state key "{factorNumber}SameRange", so each factor
        /// keeps its own same-range choice.
        /// </summary>
        private int factorNumber;

        /// <summary>
        /// Quantitative grid values must be strictly greater than this bound and at most the
        /// maximum bound. Both come from ExperimentalFactorConfigControl constants.
        /// </summary>
        private int minAllowedGridConfigValue;

        private int maxAllowedGridConfigValue;

        /// <summary>
        /// ValidateValue rejects non-quantitative first-column values longer than this many
        /// characters.
        /// </summary>
        private const int maxAllowedCharacterForQualititiveType = 20;
        #region Initialization

        /// <summary>
        /// Workspace must be assigned before the two Whether… calls, because both read
        /// Workspace.ExperimentalDesign. No factor is set here, so the provider stays unused until
        /// Init.
        /// </summary>
        public ExperimentalDesignFactorLevelConfigurationDataProvider(Workspace workspace) {
            Workspace = workspace;
            selectedRootLevel = 1;
            selectedHicRootLevel = 1;
            cellErrors = new List<string>();
            useSameRange = true;
            // Cached here for the provider's lifetime. Later changes to the design's root factors
            // or plate type are not picked up.
            designhasHICRootFactor = WhetherDesignHasHICRootFactor();
            plateTypeIsScreening = WhetherPlateTypeIsScreening();
            minAllowedGridConfigValue = Component.ExperimentalDesignSetup.ExperimentalFactorConfigControl.configurationMinimumValue;
            maxAllowedGridConfigValue = Component.ExperimentalDesignSetup.ExperimentalFactorConfigControl.configurationMaximumValue;
        }

        /// <summary>
        /// True only for a current factor that is a root factor and not hidden. It returns false
        /// when no factor is set, which is why it guards the null before reading IsRoot.
        /// </summary>
        public bool IsCurrentRootFactorIsHIC {
            get {
                if (currentFactor != null)
                    if (currentFactor.IsRoot && !currentFactor.Hidden)
                        return true;
                return false;
            }
        }

        /// <summary>
        /// Tells if any cell on the configuration tab has an invalid value
        /// </summary>
        public bool HaveCellValueErrors { get { return cellErrors.Count > 0; } }

        /// <summary>
        /// Unit of the selected factor
        /// </summary>
        public string FactorUnit {
            // Returns an empty string rather than null when no factor is set, so bindings can show
            // it directly.
            get {
                if (!IsInUse)
                    return "";
                return currentFactor.Unit;
            }
        }

        /// <summary>
        /// Tells if the configuration tab is in use (has a factor)
        /// </summary>
        public bool IsInUse {
            get { return !(currentFactor == null); }
        }

        /// <summary>
        ///  This function checks if current Experimental design uses HICRootfactor
        /// </summary>
        /// <returns></returns>
        public bool WhetherDesignHasHICRootFactor() {
            // Each call opens a short-lived FactorLevelService on the design, and the using block
            // disposes it before the result is used.
            using (FactorLevelService service = new FactorLevelService(Workspace.ExperimentalDesign)) {
                return service.HasHICRootFactor;
            }
        }
        #endregion
        /// <summary>
        /// Return array of possible RootLevels
        /// </summary>
        public RootLevelItems[] RootLevels { get { return GenerateRootLevelItems(); } }

        /// <summary>
        /// Array of Possible RootHicLevels
        /// </summary>
        public RootLevelItems[] RootLevelsInHICDesign { get { return GenerateHicRootLevelItems(); } }

        /// <summary>
        /// Data table with factor values (used to fill the grid view)
        /// </summary>
        public DataTable ValuesTable {
            // Picks the grid shown for the current selection. A visible non-root factor on a HIC
            // screening plate uses the concatenated name (root 2, HIC 1 gives "21"); every other
            // case uses the root-level name ("2"). It returns null if no table has that name.
            get {
                if (designhasHICRootFactor && plateTypeIsScreening && !currentFactor.IsRoot && !currentFactor.Hidden)
                    return valuesTables.Tables[selectedRootLevel.ToString(CultureInfo.InvariantCulture) + selectedHicRootLevel.ToString(CultureInfo.InvariantCulture)];
                else
                    return valuesTables.Tables[selectedRootLevel.ToString(CultureInfo.InvariantCulture)];
            }
        }

        /// <summary>
        /// Returns 0 instead of NaN when the HIC screening index is -1, that is, when the range
        /// array is not in the root×HIC layout.
        /// </summary>
        public float RangeMin {
            get {
                float minValue = 0;
                if (designhasHICRootFactor && plateTypeIsScreening && !IsCurrentRootFactorIsHIC) {
                    // Passing false with zeros makes the index come from the current
                    // selectedRootLevel and selectedHicRootLevel.
                    int indexOfRange = GetMinAndMaxArrayIndexForHicScreeningPlate(false, 0, 0);
                    if (indexOfRange != -1)
                        minValue = minMaxArray[indexOfRange].Min;
                }
                else
                    minValue = minMaxArray[selectedRootLevel - 1].Min;
                return minValue;
            }
            // Stores the bound in the same entry the getter reads. It then records the table-level
            // error: both bounds NaN clears it, one NaN sets it, and min ≥ max sets it (min 5, max
            // 5 is an error). Finally it regenerates the grid and raises ValuesChanged.
            set {
                float maxValue;
                if (designhasHICRootFactor && plateTypeIsScreening && !IsCurrentRootFactorIsHIC) {
                    int indexOfRange = GetMinAndMaxArrayIndexForHicScreeningPlate(false, 0, 0);
                    if (indexOfRange != -1)
                        minMaxArray[indexOfRange].Min = value;
                }
                else
                    minMaxArray[selectedRootLevel - 1].Min = value;

                maxValue = RangeMax;
                if (float.IsNaN(maxValue) && float.IsNaN(value)) {
                    SetCellError(ValuesTable.TableName, -1, -1, false);
                }
                else if (float.IsNaN(maxValue) || float.IsNaN(value)) {
                    SetCellError(ValuesTable.TableName, -1, -1, true);
                }
                else if (value >= maxValue) {
                    SetCellError(ValuesTable.TableName, -1, -1, true);
                }
                else {
                    SetCellError(ValuesTable.TableName, -1, -1, false);
                }
                // Overwrites the first column of every row in the current grid. Each write raises
                // ColumnChanged, so validation and same-range copying run during this call.
                SetValuesFromRange();
                PerformValuesChanged();
            }
        }

        /// <summary>
        /// Mirrors RangeMin and reads the same array entry's Max, with 0 returned when no HIC
        /// screening index can be computed.
        /// </summary>
        public float RangeMax {
            get {
                float maxValue = 0;

                if (designhasHICRootFactor && plateTypeIsScreening && !IsCurrentRootFactorIsHIC) {
                    int indexOfRange = GetMinAndMaxArrayIndexForHicScreeningPlate(false, 0, 0);
                    if (indexOfRange != -1)
                        maxValue = minMaxArray[indexOfRange].Max;
                }
                else
                    maxValue = minMaxArray[selectedRootLevel - 1].Max;
                return maxValue;
            }
            // Same sequence as the RangeMin setter, with the comparison reversed: the error is set
            // when the stored minimum is greater than or equal to the new maximum.
            set {
                float minValue;

                if (designhasHICRootFactor && plateTypeIsScreening && !IsCurrentRootFactorIsHIC) {
                    int indexOfRange = GetMinAndMaxArrayIndexForHicScreeningPlate(false, 0, 0);
                    if (indexOfRange != -1)
                        minMaxArray[indexOfRange].Max = value;
                }

                else
                    minMaxArray[selectedRootLevel - 1].Max = value;

                minValue = RangeMin;

                if (float.IsNaN(minValue) && float.IsNaN(value)) {
                    SetCellError(ValuesTable.TableName, -1, -1, false);
                }
                else if (float.IsNaN(minValue) || float.IsNaN(value)) {

                    SetCellError(ValuesTable.TableName, -1, -1, true);
                }

                else if (minValue >= value) {
                    SetCellError(ValuesTable.TableName, -1, -1, true);
                }
                else {
                    SetCellError(ValuesTable.TableName, -1, -1, false);
                }

                SetValuesFromRange();

                PerformValuesChanged();
            }
        }
        /// <summary>
        /// This is used in case when Range was not entered we show a warning message 
        /// which tell us that Range should be defined first
        /// </summary>
        public bool IsRangeDefined {
            // Both bounds start at 0, so when the HIC screening index is -1 this returns true even
            // though no range entry was read.
            get {
                float minValue = 0;
                float maxValue = 0;
                if (designhasHICRootFactor && plateTypeIsScreening && !IsCurrentRootFactorIsHIC) {
                    int indexOfRange = GetMinAndMaxArrayIndexForHicScreeningPlate(false, 0, 0);
                    if (indexOfRange != -1) {
                        minValue = minMaxArray[indexOfRange].Min;
                        maxValue = minMaxArray[indexOfRange].Max;
                    }
                }

                else {
                    minValue = minMaxArray[selectedRootLevel - 1].Min;
                    maxValue = minMaxArray[selectedRootLevel - 1].Max;
                }
                return !float.IsNaN(minValue) && !float.IsNaN(maxValue);
            }
        }

        /// <summary>
        /// Current factor in use name and phase in "Phase - Factor name" format
        /// </summary>
        public string FactorNameAndPhase {
            get {
                if (!IsInUse)
                    return "";
                // Builds text such as "{step display name} - {factor name}" from the step the
                // factor is varied in.
                return ExpProtocolStepTypeNames.GetDisplayValue(currentFactor.VariedInStep) + " - " + currentFactor.Name;
            }
        }
        /// <summary>
        /// Check if the factor is not configured i.e if it an empty gird or have empty values
        ///this used to in  configuration tab  to check if the factors are configured are not by using job validation service
        /// </summary>
        public bool IsNotConfigured {
            // Returns false, meaning configured, when no factor is set. Otherwise it delegates the
            // whole decision to ValidationService for the current factor.
            get {
                if (!IsInUse)
                    return false;
                using (ValidationService service = new ValidationService(Workspace)) {
                    return !service.CheckIfAllFactorLevelsAreValid(currentFactor);
                }
            }
        }

        public bool IsQuantitative {
            // Numerical and sample-loading factors count as quantitative. This switches on the
            // comma, parse, ordering and range checks in ValidateValue and switches off the length
            // check.
            get { return (currentFactor.PrincipalDataType == PropertyDataType.Numerical || currentFactor.PrincipalDataType == PropertyDataType.SampleLoading); }
        }

        public int SelectedRootLevel {
            get { return selectedRootLevel; }
        }

        /// <summary>
        /// The getter reloads the value from view state on every read, so the persisted choice
        /// overrides whatever was last held in memory.
        /// </summary>
        public bool UseSameRange {
            get {
                GetViewState();
                return useSameRange;
            }
            // Clears the suppression flag so the next grid edit can copy again, then persists the
            // choice under the factor's view-state key.
            set {
                useSameRange = value;
                supressTableChangeEvent = false;
                SetViewState();
            }
        }

        public int FactorNumber {
            get { return factorNumber; }
            set { factorNumber = value; }
        }

        /// <summary>
        /// Index of the current RootLevel in the RootLevels Array
        /// </summary>
        public int SelectedRootLevelIndex {
            // The getter returns the matching item's one-based level number, which equals
            // selectedRootLevel, or -1 when nothing matches. The setter instead reads value as a
            // zero-based position into RootLevels, so 0 selects level 1. Each access rebuilds
            // RootLevels through the service.
            get {
                foreach (var item in RootLevels) {
                    if (item.Index == selectedRootLevel) {
                        return item.Index;
                    }
                }
                return -1;
            }

            set {
                // No bounds check is made: a position outside RootLevels throws from the array
                // access before any event is raised.
                selectedRootLevel = RootLevels[value].Index;
                PerformViewChanged();
                PerformRefresh();
            }
        }

        /// <summary>
        /// Like SelectedRootLevelIndex, the getter returns the one-based HIC level. It throws when
        /// the current HIC level is not among the generated items, for example when the design has
        /// no root factor and the list is empty.
        /// </summary>
        public int SelectedRootHicLevelIndex {
            get {
                foreach (var item in RootLevelsInHICDesign) {
                    if (item.Index == selectedHicRootLevel) {
                        return item.Index;
                    }
                }

                throw new ArgumentOutOfRangeException("Root Level in HIC Design");
            }
            set {
                // Out-of-range positions are ignored, leaving the selection unchanged and raising
                // no events.
                if (value >= 0 && value < RootLevelsInHICDesign.Length) {
                    selectedHicRootLevel = RootLevelsInHICDesign[value].Index;
                    PerformViewChanged();
                    PerformRefresh();
                }
            }
        }

        /// <summary>
        /// Write-only. GenerateHicRootLevelItems reads it to fetch HIC level labels and error flags
        /// for that root level, and throws unless it lies between 0 and the root level count.
        /// </summary>
        public int SelectedRootLevelDuringValidation {
            set { selectedRootLevelDuringValidation = value; }
        }

        #region Events

        /// <summary>
        /// Raised when the root or HIC level selection changes, so the view can switch to the table
        /// that ValuesTable now returns.
        /// </summary>
        public event EventHandler ViewChanged;
        /// <summary>
        /// Raised after either range bound is set, once the grid has been regenerated.
        /// </summary>
        public event EventHandler ValuesChanged;
        /// <summary>
        /// Raised after a grid cell edit has been revalidated and, if same range is on, copied.
        /// </summary>
        public event EventHandler ValuesValidated;

        #endregion

        #region Functions
        /// <summary>
        /// Initialize the provider
        /// </summary>
        /// <param name="factor">Factor to use (null to delselect)</param>
        public void Init(Factor factor) {
            // Order matters: the placeholder must be resolved before the tables are built, because
            // GenerateValueTable reads its Levels. A null factor leaves an empty DataSet and an
            // empty range array. Tables from an earlier Init are replaced, not disposed here.
            currentFactor = factor;
            currentPlaceholder = factor == null ? null : Workspace.ExperimentalDesign.GetPlaceholder(factor.PlaceholderId);
            GenerateValueTables();
            GenerateMinMaxArray();
        }
        /// <summary>
        /// Clears the range values for all root level factors in minmaxarray
        /// </summary>
        public void ClearRangeValues() {
            // Resets only the range entry for the current selection to NaN, which IsRangeDefined
            // reads as undefined, and clears that table's range error. The grid values are left as
            // they are.
            if (designhasHICRootFactor && plateTypeIsScreening && !IsCurrentRootFactorIsHIC) {
                int indexOfRange = GetMinAndMaxArrayIndexForHicScreeningPlate(false, 0, 0);
                if (indexOfRange != -1) {
                    minMaxArray[indexOfRange].Min = Single.NaN;
                    minMaxArray[indexOfRange].Max = Single.NaN;
                }
            }
            else {
                minMaxArray[selectedRootLevel - 1].Min = Single.NaN;
                minMaxArray[selectedRootLevel - 1].Max = Single.NaN;
            }
            SetCellError(ValuesTable.TableName, -1, -1, false);
        }
        /// <summary>
        /// Save the data to the workspace (in values controls)
        /// PDCWorkspace.SetFieldValues(currentFactor, row index, values...)
        /// </summary>
        public override bool SaveToWorkspace() {
            // Chooses the save layout from the flag cached at construction, then marks the
            // provider and the global state machine dirty and raises a refresh. It returns true in
            // every case; failures surface only as exceptions.
            if (designhasHICRootFactor) {
                SaveToWorkSpaceDesignWithHicRootFactor();
            }
            else {
                SaveToWorkSpaceWithoutHicRootFactor();
            }
            IsDirty = true;
            StateMachine.Instance.WorkspaceIsDirty = true;
            StateMachine.UpdateAllStates(Workspace);
            PerformRefresh();
            return true;
        }

        /// <summary>
        /// Check if the given cell has error
        /// </summary>
        /// <param name="tableName">Table name</param>
        /// <param name="rowIndex">Row index</param>
        /// <param name="columnIndex">Column index</param>
        public bool IsValueError(string tableName, int rowIndex, int columnIndex) {
            // Builds the same key format as SetCellError, so IsValueError(name, -1, -1) reports a
            // range error for a table.
            var key = "t" + tableName + ":r" + rowIndex.ToString(CultureInfo.InvariantCulture) + "c" + columnIndex.ToString(CultureInfo.InvariantCulture);
            return cellErrors.Contains(key);
        }
        /// <summary>
        /// Check if the experimental design has screening plates as output
        /// </summary>
        /// <returns></returns>
        public bool WhetherPlateTypeIsScreening() {
            // Only the resin screening plate type is treated as a screening plate.
            if (Workspace.ExperimentalDesign.RequiredPlateType == PhysicalPlateTypes.ResinScreening)
                return true;
            // Every other required plate type makes the screening-specific layouts and copy rules
            // inactive.
            return false;
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Generate the values in the NewTable from the min and max range
        /// </summary>
        private void SetValuesFromRange() {
            // Fills the first column from the current range. If either bound is NaN it blanks
            // every row and flags it. If max ≤ min it writes 1, 2, 3, …. Otherwise the values are
            // evenly spaced: min 10, max 20 with 3 levels gives step 5 and values 10, 15, 20.
            float minValue;
            float step;
            if (float.IsNaN(RangeMax) || float.IsNaN(RangeMin)) {
                for (int i = 0; i < currentPlaceholder.Levels; i++) {
                    ValuesTable.Rows[i][0] = "";
                    SetCellError(ValuesTable.TableName, i, 0, true);
                }
            }
            else {
                if (RangeMax <= RangeMin) {
                    step = 1;
                    minValue = 1;
                }
                else {
                    // With a single level the divisor is zero and the float step becomes infinite,
                    // but only row 0 is written, and it gets RangeMin.
                    step = (RangeMax - RangeMin) / (currentPlaceholder.Levels - 1);
                    minValue = RangeMin;
                }
                for (int i = 0; i < currentPlaceholder.Levels; i++) {
                    // Rounding to three decimals hides the float error that builds up from
                    // repeated additions of step.
                    ValuesTable.Rows[i][0] = (float)Math.Round(minValue, 3);
                    minValue += step;
                    // This call runs after the ColumnChanged-triggered validation, so it overrides
                    // whatever that validation recorded for the cell just written.
                    SetCellError(ValuesTable.TableName, i, 0, false);
                }
            }
        }

        /// <summary>
        /// Null-checked raise: nothing happens when the view has not subscribed.
        /// </summary>
        private void PerformViewChanged() {
            if (ViewChanged != null)
                ViewChanged(this, EventArgs.Empty);
        }

        private void PerformValuesChanged() {
            if (ValuesChanged != null)
                ValuesChanged(this, EventArgs.Empty);
        }
        /// <summary>
        /// Generates an array which supports minmax range for a factor based on the returend root level array from GenerateRootLevelItems()
        /// </summary>
        private void GenerateMinMaxArray() {
            // Builds the ranges in the layout that the table layout and the index helper expect.
            // It makes one entry per root level for a plain root factor, defers to the HIC helpers
            // when a HIC root exists, and makes a single entry when there is no root factor. With
            // no current factor it produces an empty array.
            List<MinMaxValue> list = new List<MinMaxValue>();

            if (currentFactor != null) {
                using (FactorLevelService service = new FactorLevelService(Workspace.ExperimentalDesign)) {
                    if (service.HasRootFactor && !service.HasHICRootFactor) {
                        Factor rootFactor = service.RootFactor;
                        int rootFactorLevels = service.GetNumberOfLevels(rootFactor);
                        for (int rootLevel = 1; rootLevel <= rootFactorLevels; rootLevel++) {
                            var rangeMinvalue = service.GetRangeMinValue(currentFactor.PlaceholderId, rootLevel);
                            var rangeMaxvalue = service.GetRangeMaxValue(currentFactor.PlaceholderId, rootLevel);
                            list.Add(new MinMaxValue(rangeMinvalue, rangeMaxvalue));
                        }
                    }
                    else if (service.HasRootFactor && service.HasHICRootFactor) //Working with Hic Root factor
                    {
                        if (plateTypeIsScreening) //hic screening plate
                            GenerateMinMaxArrayForFactorInScreeningHicPlate(list, service);
                        else
                            GenerateMinMaxArrayForFactorInSingleMediumHicPlate(list, service);
                    }
                    else {
                        float rangeMinvalue = service.GetRangeMinValue(currentFactor.PlaceholderId);
                        float rangeMaxvalue = service.GetRangeMaxValue(currentFactor.PlaceholderId);
                        list.Add(new MinMaxValue(rangeMinvalue, rangeMaxvalue));
                    }
                }
            }
            minMaxArray = list.ToArray();
        }
        /// <summary>
        /// Generate Min Max values for a factor List in case of HicScreeningPlate
        /// </summary>
        /// <param name="list"></param>
        /// <param name="service"></param>
        private void GenerateMinMaxArrayForFactorInScreeningHicPlate(List<MinMaxValue> list, FactorLevelService service) {
            // The HIC root factor itself gets one range per root level. Every other factor gets
            // rootLevels×hicLevels entries in root-major order, so 2 root and 3 HIC levels give 6
            // entries and root 2/HIC 1 lands at index 3.
            // GetMinAndMaxArrayIndexForHicScreeningPlate relies on this order.
            Factor rootFactor = service.RootFactor;
            int rootFactorLevels = service.GetNumberOfLevels(rootFactor);
            for (int rootLevel = 1; rootLevel <= rootFactorLevels; rootLevel++) {
                // The comparison uses ==, and it is made inside the root-level loop, so the branch
                // is re-evaluated for each root level.
                if (currentFactor == service.RootFactorInHicDesign) {
                    var rangeMinvalue = service.GetRangeMinValue(currentFactor.PlaceholderId, rootLevel);
                    var rangeMaxvalue = service.GetRangeMaxValue(currentFactor.PlaceholderId, rootLevel);
                    list.Add(new MinMaxValue(rangeMinvalue, rangeMaxvalue));
                }
                else {
                    Factor rootFactorHIC = service.RootFactorInHicDesign;
                    int rootFactorHICLevels = service.GetNumberOfLevels(rootFactorHIC);
                    for (int rootLevelInHic = 1; rootLevelInHic <= rootFactorHICLevels; rootLevelInHic++) {
                        var rangeMinvalue = service.GetRangeMinValue(currentFactor.PlaceholderId, rootLevel, rootLevelInHic);
                        var rangeMaxvalue = service.GetRangeMaxValue(currentFactor.PlaceholderId, rootLevel, rootLevelInHic);
                        list.Add(new MinMaxValue(rangeMinvalue, rangeMaxvalue));
                    }
                }
            }
        }
        /// <summary>
        /// Generate Min Max values for factor list in case of HicSinglemedium plate
        /// </summary>
        /// <param name="list"></param>
        /// <param name="service"></param>
        private void GenerateMinMaxArrayForFactorInSingleMediumHicPlate(List<MinMaxValue> list, FactorLevelService service) {
            // On single-medium HIC plates the HIC root factor has one design-wide range, read with
            // the variants that skip the root-factor check. Other factors get one range per
            // ordinary root level.
            float rangeMinvalue;
            float rangeMaxvalue;

            //case for root factor hic
            if (currentFactor == service.RootFactorInHicDesign) {
                rangeMinvalue = service.GetRangeMinValueIgnoreHasRootFactorCheck(currentFactor.PlaceholderId);
                rangeMaxvalue = service.GetRangeMaxValueIgnoreHasRootFactorCheck(currentFactor.PlaceholderId);
                list.Add(new MinMaxValue(rangeMinvalue, rangeMaxvalue));
            }
            else {
                Factor rootFactorNormal = service.RootFactor;
                int rootFactorNormalLevels = service.GetNumberOfLevels(rootFactorNormal);
                for (int rootLevel = 1; rootLevel <= rootFactorNormalLevels; rootLevel++) {
                    rangeMinvalue = service.GetRangeMinValue(currentFactor.PlaceholderId, rootLevel);
                    rangeMaxvalue = service.GetRangeMaxValue(currentFactor.PlaceholderId, rootLevel);
                    list.Add(new MinMaxValue(rangeMinvalue, rangeMaxvalue));
                }
            }
        }

        /// <summary>
        /// Always starts with a fresh DataSet using the invariant culture. When no factor is set it
        /// returns before adding any table, so ValuesTable then finds nothing.
        /// </summary>
        private void GenerateValueTables() {
            valuesTables = new DataSet();
            valuesTables.Locale = CultureInfo.InvariantCulture;
            if (currentFactor == null) {
                return;
            }
            if (designhasHICRootFactor) {
                if (plateTypeIsScreening) //hic screening plate
                {
                    GenerateValueTablesHICScreeningPlates();
                }
                else {
                    GenerateValueTablesHICSingleMediumPlate();
                }
            }
            else {
                GenerateValueTableNonHicPlates();
            }
        }
        /// <summary>
        /// Generate Value Table
        /// </summary>
        /// <param name="rootLevel"></param>
        /// <param name="useRootLevel"></param>
        private DataTable GenerateValueTable(int rootLevel, bool useRootLevel) {
            // Create table
            DataTable table = new DataTable(rootLevel.ToString(CultureInfo.InvariantCulture));
            // Table names are the plain root level number, which is the key ValuesTable, the copy
            // methods and the save methods use to look them up.
            table.Locale = CultureInfo.InvariantCulture;
            // Add columns
            foreach (PropertyFieldType field in currentFactor.Type.Fields) {
                // One untyped column per field of the factor's type, named after the field.
                // ValidateValue checks only column 0 for emptiness, numbers and length.
                table.Columns.Add(field.Name);
            }
            // Add rows
            using (FactorLevelService service = new FactorLevelService(Workspace.ExperimentalDesign)) {
                List<object> columnValues = new List<object>();
                // Level numbers given to the service are one-based, so row i-1 holds level i.
                for (int i = 1; i < currentPlaceholder.Levels + 1; i++) {
                    columnValues.Clear();
                    foreach (PropertyFieldType field in currentFactor.Type.Fields) {
                        // The root-level lookup is used only when the design actually has a root
                        // factor and the caller asked for it. Otherwise the value is read per
                        // placeholder level alone.
                        if (service.HasRootFactor && useRootLevel)
                            columnValues.Add(service.GetValue(currentFactor, field.Index, rootLevel, i, ValueFormat.None));
                        else
                            columnValues.Add(service.GetValue(currentFactor, field.Index, i, ValueFormat.None));
                    }
                    // Rows are added in level order, which the ascending-value check in
                    // ValidateValue relies on.
                    table.Rows.Add(columnValues.ToArray());
                }
                // Validate the grid
                ValidateValueTable(table);
                // Join events
                table.ColumnChanged += OnDataValueChanged;

                // The table is validated before the ColumnChanged handler is attached, so initial
                // validation never triggers same-range copying.
                return table;
            }
        }

        /// <summary>
        /// Variant for the HIC screening layout: it is named by root level followed by HIC level
        /// and reads values for that pair through the service.
        /// </summary>
        private DataTable GenerateValueTable(int rootLevel, int rootLevelInHicPlate) {
            // Create table
            DataTable table = new DataTable(rootLevel.ToString(CultureInfo.InvariantCulture) + rootLevelInHicPlate.ToString(CultureInfo.InvariantCulture));
            table.Locale = CultureInfo.InvariantCulture;
            // Add columns
            foreach (PropertyFieldType field in currentFactor.Type.Fields) {
                table.Columns.Add(field.Name);
            }
            // Add rows
            using (FactorLevelService service = new FactorLevelService(Workspace.ExperimentalDesign)) {
                List<object> columnValues = new List<object>();
                for (int i = 1; i < currentPlaceholder.Levels + 1; i++) {
                    columnValues.Clear();
                    foreach (PropertyFieldType field in currentFactor.Type.Fields) {
                        // The HIC level goes in as the final argument, next to the usual root
                        // level and level number.
                        columnValues.Add(service.GetValue(currentFactor, field.Index, rootLevel, i, ValueFormat.None, rootLevelInHicPlate));
                    }
                    table.Rows.Add(columnValues.ToArray());
                }
                // Validate the grid
                ValidateValueTable(table);
                // Join events
                table.ColumnChanged += OnDataValueChanged;

                return table;
            }
        }

        /// <summary>
        /// Runs for each cell change in any grid. The whole table is revalidated because the
        /// duplicate and ordering checks depend on neighbouring rows, not just on the edited cell.
        /// </summary>
        private void OnDataValueChanged(object sender, DataColumnChangeEventArgs e) {
            DataTable table = sender as DataTable;
            if (table == null)
                return;
            // Validate the value
            ValidateValueTable(table);

            // The flag stops re-entry while CopyValueTables is itself rewriting other tables,
            // which carry this same handler.
            if (useSameRange && !supressTableChangeEvent) {
                CopyValueTables();
            }
            PerformValuesValidated();
        }

        /// <summary>
        /// Decides what to copy from the plate type and the factor's role. A visible non-root
        /// factor on a HIC screening plate copies across root levels within the current HIC level.
        /// Other factors on that plate, and visible non-root factors on single-medium HIC plates,
        /// copy across root levels. Without HIC, only non-root factors on screening plates copy.
        /// Any other case copies nothing.
        /// </summary>
        private void CopyValueTables() {
            supressTableChangeEvent = true;

            if (designhasHICRootFactor) //Design with HIC root factor
            {
                if (plateTypeIsScreening) //hic screening plate
                {
                    if (!currentFactor.IsRoot && !currentFactor.Hidden) {
                        CopyValueTablesTwoRootFactor();
                        CopyMinMaxDesignWithTwoRootFactor();
                    }
                    else {
                        CopyValueTablesOneRootFactor();
                    }
                }
                else //Single medium hic Plate
                {
                    if (!currentFactor.IsRoot && !currentFactor.Hidden) {
                        CopyValueTablesOneRootFactor();
                    }
                }
            }

            else //design with no root factor or one root factor
            {
                if (plateTypeIsScreening && !currentFactor.IsRoot) {
                    CopyValueTablesOneRootFactor();
                }
            }

            // Re-enables copying. The table copy methods catch every exception, so their failures
            // still reach this line.
            supressTableChangeEvent = false;
        }
        /// <summary>
        /// For Hic screening plate with root factor which is not hic
        /// </summary>
        private void CopyValueTablesTwoRootFactor() {
            // For each other root level, it replaces the table for the same HIC level with the
            // current table's columns and rows. The target keeps its identity and its
            // ColumnChanged subscription, and its columns are recreated untyped from the names.
            try {
                // RootLevels is rebuilt through the service on each loop test; only its Length,
                // the root level count, is used.
                for (int rootLevel = 1; rootLevel <= RootLevels.Length; rootLevel++) {
                    if (rootLevel != selectedRootLevel) {
                        DataTable oldTable = valuesTables.Tables[selectedRootLevel.ToString(CultureInfo.InvariantCulture) + selectedHicRootLevel.ToString(CultureInfo.InvariantCulture)];
                        DataTable newTable = valuesTables.Tables[rootLevel.ToString(CultureInfo.InvariantCulture) + selectedHicRootLevel.ToString(CultureInfo.InvariantCulture)];
                        newTable.Columns.Clear();
                        newTable.Rows.Clear();
                        foreach (DataColumn column in oldTable.Columns)
                            newTable.Columns.Add(column.ColumnName);
                        foreach (DataRow row in oldTable.Rows)
                            newTable.Rows.Add(row.ItemArray);
                        ValidateValueTable(newTable);
                    }
                }
            }
            catch (DataException dataEx) {
                Logger.LogException(dataEx);
            }
            catch (IndexOutOfRangeException rangeEx) {
                Logger.LogException(rangeEx);
            }
            catch (Exception ex) {
                Logger.LogException(ex);
            }
        }
        /// <summary>
        /// Copies Fportion of rangevalues from the modified root factor to other root factor in MinMax array
        /// </summary>
        private void CopyMinMaxDesignWithTwoRootFactor() {
            // Copies the current range to the same HIC level under every other root level. With 3
            // HIC levels, HIC level 2 and 2 root levels, a source at root 1 (index 1) is copied to
            // index 3·1+1 = 4. It does nothing when the array is not in the root×HIC layout.
            int indexOfRange = GetMinAndMaxArrayIndexForHicScreeningPlate(true, selectedRootLevel, selectedHicRootLevel);
            if (indexOfRange != -1) {
                using (FactorLevelService service = new FactorLevelService(Workspace.ExperimentalDesign)) {
                    int rootLevelCount = service.GetNumberOfLevels(service.RootFactor);
                    int hicRootLevelCount = service.GetNumberOfLevels(service.RootFactorInHicDesign);
                    int indexOfRangeToBeCopied = 0;
                    for (int i = 0; i < rootLevelCount; i++) {
                        indexOfRangeToBeCopied = (hicRootLevelCount * i) + (selectedHicRootLevel - 1);
                        // Target indexes outside the array are skipped, so a mismatch between
                        // service level counts and the array size cannot write past its end.
                        if (indexOfRangeToBeCopied >= 0 && indexOfRangeToBeCopied < minMaxArray.Length) {
                            if (i != selectedRootLevel - 1) {
                                minMaxArray[indexOfRangeToBeCopied].Min = minMaxArray[indexOfRange].Min;
                                minMaxArray[indexOfRangeToBeCopied].Max = minMaxArray[indexOfRange].Max;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// For Only root factor which is not hic
        /// </summary>
        private void CopyValueTablesOneRootFactor() {
            // Copies the current root level's table into every other root level's table, then
            // copies its range entry into every other range entry. Unlike the two-root copy, every
            // array entry is overwritten, not one per HIC level.
            try {
                for (int rootLevel = 1; rootLevel <= RootLevels.Length; rootLevel++) {
                    if (rootLevel != selectedRootLevel) {
                        DataTable oldTable = valuesTables.Tables[selectedRootLevel.ToString(CultureInfo.InvariantCulture)];
                        DataTable newTable = valuesTables.Tables[rootLevel.ToString(CultureInfo.InvariantCulture)];
                        newTable.Columns.Clear();
                        newTable.Rows.Clear();
                        foreach (DataColumn column in oldTable.Columns)
                            newTable.Columns.Add(column.ColumnName);
                        foreach (DataRow row in oldTable.Rows)
                            newTable.Rows.Add(row.ItemArray);
                        ValidateValueTable(newTable);
                    }
                }
                // This runs only if the table copy finished without throwing, because both steps
                // share one try block.
                for (int minMaxRangeIndex = 0; minMaxRangeIndex < minMaxArray.Length; minMaxRangeIndex++) {
                    int rootLevelIndex = selectedRootLevel - 1;
                    //To be only copies to other root factors
                    if (minMaxRangeIndex != rootLevelIndex && rootLevelIndex >= 0 && rootLevelIndex < minMaxArray.Length) {
                        minMaxArray[minMaxRangeIndex].Min = minMaxArray[selectedRootLevel - 1].Min;
                        minMaxArray[minMaxRangeIndex].Max = minMaxArray[selectedRootLevel - 1].Max;
                    }
                }
            }
            catch (DataException dataException) {
                Logger.LogException(dataException);
            }
            catch (IndexOutOfRangeException ex1) {
                Logger.LogException(ex1);
            }
            catch (Exception ex) {
                Logger.LogException(ex);
            }
        }

        private void PerformValuesValidated() {
            if (ValuesValidated != null)
                ValuesValidated(this, EventArgs.Empty);
        }

        /// <summary>
        /// Validates every row, so the error keys for the whole table are rebuilt from its current
        /// contents.
        /// </summary>
        private void ValidateValueTable(DataTable table) {
            for (int i = 0; i < table.Rows.Count; i++) {
                ValidateValue(table, i);
            }
        }
        /// <summary>
        /// Generates RootLevel Items for the combo box in the configuration tab
        /// </summary>
        /// <returns></returns>
        private RootLevelItems[] GenerateRootLevelItems() {
            // Builds the root level picker items. Each label joins the root factor's field values
            // from the last field to the first, adding a unit where the field has one. Fields with
            // values A then B give "B A". The error flag comes from the table with that root
            // level's name.
            using (FactorLevelService service = new FactorLevelService(Workspace.ExperimentalDesign)) {
                List<RootLevelItems> items = new List<RootLevelItems>();
                if (!service.HasRootFactor) {
                    return items.ToArray();
                }
                Factor rootFactor = service.RootFactor;

                int rootFactorLevels = service.GetNumberOfLevels(rootFactor);

                for (int i = 1; i <= rootFactorLevels; i++) {
                    StringBuilder stringBuilder = new StringBuilder();
                    for (int k = rootFactor.Type.Fields.Count - 1; k >= 0; k--) {
                        // Combine level name [0], level unit [1]
                        PropertyFieldType field = rootFactor.Type.Fields[k];
                        // The loop counter i is passed as both the root level and the level
                        // number, so each root level is labelled from its own level.
                        string strValue = service.GetValue(rootFactor, k, i, i, ValueFormat.None);
                        if (!string.IsNullOrEmpty(field.Unit))
                            strValue += " " + field.Unit;
                        stringBuilder.Append(" " + strValue);
                    }
                    // Removes the leading space added before the first part. A root factor type
                    // with no fields would leave an empty string here, and Remove would throw.
                    string rootLevelName = stringBuilder.ToString().Remove(0, 1);
                    RootLevelItems item = new RootLevelItems(rootLevelName, i, HaveInvalidValues(i));
                    items.Add(item);
                }
                return items.ToArray();
            }
        }
        /// <summary>
        /// Generates HIc Root Level Items for the combo box in the configuration tab
        /// </summary>
        /// <returns></returns>
        private RootLevelItems[] GenerateHicRootLevelItems() {
            // Same label building as GenerateRootLevelItems, but for the HIC root factor's levels
            // within the root level set through SelectedRootLevelDuringValidation. Error flags are
            // looked up in tables named root level followed by HIC level.
            using (FactorLevelService service = new FactorLevelService(Workspace.ExperimentalDesign)) {
                List<RootLevelItems> items = new List<RootLevelItems>();
                if (!service.HasRootFactor) {
                    return items.ToArray();
                }

                int rootFactorLevels = service.GetNumberOfLevels(service.RootFactor);
                // 0 is accepted even though root levels are one-based, and is passed on to the
                // service and the error lookup unchanged.
                if (selectedRootLevelDuringValidation < 0 || selectedRootLevelDuringValidation > rootFactorLevels) {
                    throw new ArgumentOutOfRangeException("Wrong selectedRootLevelDuringValidation");
                }

                Factor rootFactor = service.RootFactorInHicDesign;
                int rootFactorLevelsInHicPlate = service.GetNumberOfLevels(rootFactor);

                for (int i = 1; i <= rootFactorLevelsInHicPlate; i++) {
                    StringBuilder stringBuilder = new StringBuilder();
                    for (int k = rootFactor.Type.Fields.Count - 1; k >= 0; k--) {
                        // Combine level name [0], level unit [1]
                        PropertyFieldType field = rootFactor.Type.Fields[k];
                        string strValue = service.GetValue(rootFactor, k, selectedRootLevelDuringValidation, i, ValueFormat.None);
                        if (!string.IsNullOrEmpty(field.Unit))
                            strValue += " " + field.Unit;
                        stringBuilder.Append(" " + strValue);
                    }
                    string rootLevelName = stringBuilder.ToString().Remove(0, 1);
                    RootLevelItems item = new RootLevelItems(rootLevelName, i, HaveInvalidValues(selectedRootLevelDuringValidation, i));
                    items.Add(item);
                }
                return items.ToArray();
            }
        }

        /// <summary>
        /// Check if the root level with the corresponding rootlevel have invalid values
        /// This funcion returns true if have some invalid values
        /// </summary>
        /// <param name="rootLevel">Root level</param>
        private bool HaveInvalidValues(IConvertible rootLevel) {
            // Matches the "t{level}:" part of each key, so level 1 finds "t1:r0c0" and "t1:r-1c-1"
            // but not "t11:r0c0" or "t12:r0c0".
            foreach (var cellErrorKey in cellErrors) {
                if (cellErrorKey.Contains("t" + rootLevel.ToString(CultureInfo.InvariantCulture) + ":"))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The HIC variant matches the concatenated table name, for example root 2 and HIC 1 give
        /// "t21:".
        /// </summary>
        private bool HaveInvalidValues(IConvertible rootLevel, IConvertible rootLevelInHICPlate) {
            foreach (var cellErrorKey in cellErrors) {
                if (cellErrorKey.Contains("t" + rootLevel.ToString(CultureInfo.InvariantCulture) + rootLevelInHICPlate.ToString(CultureInfo.InvariantCulture) + ":"))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Generic Function to validate a given table
        /// </summary>
        /// <param name="table"></param>
        /// <param name="rowIndex"></param>
        private void ValidateValue(DataTable table, int rowIndex) {
            // Checks run in a fixed order and stop at the first failure, each setting the cell
            // error for column 0. The order is empty value, comma, number parse, duplicate row,
            // descending order, allowed range, then text length. The error is cleared only if
            // every check passes.
            string value = table.Rows[rowIndex].ItemArray[0].ToString();
            if (string.IsNullOrEmpty(value)) {
                SetCellError(table.TableName, rowIndex, 0, true);
                return;
            }
            // Validate empty level
            if (IsQuantitative) {

                // A comma is rejected outright. Invariant parsing with NumberStyles.Float allows
                // no thousands separators, so "1,5" must be entered as "1.5".
                if (value.IndexOf(',') >= 0) {
                    SetCellError(table.TableName, rowIndex, 0, true);
                    return;
                }

                float number;
                // Invariant culture makes "." the only decimal separator, whatever the user's
                // locale is.
                if (!Single.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) {
                    SetCellError(table.TableName, rowIndex, 0, true);
                    return;
                }
            }

            // Rebuilds the value as every column joined with trailing spaces, so a duplicate means
            // the whole row matches, not just the first column.
            value = "";
            // Get current value
            foreach (var s in table.Rows[rowIndex].ItemArray)
                value += (s != null ? s.ToString() : null) + " ";
            // Check other system(fixed) for duplicates (not empty)
            for (int i = 0; i < table.Rows.Count; i++) {
                if (i != rowIndex) {
                    var other = "";
                    foreach (var s in table.Rows[i].ItemArray)
                        other += (s != null ? s.ToString() : null) + " ";

                    // The comparison ignores case, so rows "abc " and "ABC " count as duplicates.
                    // Only the row being validated is flagged; the other row is flagged when its
                    // own turn comes.
                    if (other.Equals(value, StringComparison.OrdinalIgnoreCase)) {
                        SetCellError(table.TableName, rowIndex, 0, true);
                        return;
                    }
                }
            }

            // Switches back to the first column alone for the numeric and length checks below.
            value = table.Rows[rowIndex].ItemArray[0].ToString();
            // Check to see if previous value is not empty and higher than the current
            // If the previous value have errors: for exmple "dfsfsd", skip this check
            if (rowIndex > 0 && IsQuantitative && !cellErrors.Contains("r" + (rowIndex - 1) + "c" + 0)) {
                string tableValue = table.Rows[rowIndex - 1].ItemArray[0].ToString().Trim();
                if (!String.IsNullOrEmpty(tableValue)) {
                    float previousNumber;
                    // float.Parse cannot fail here, because the TryParse above already accepted
                    // this value for quantitative factors.
                    float currentNumber = float.Parse(value, CultureInfo.InvariantCulture);
                    if (Single.TryParse(tableValue, NumberStyles.Float, CultureInfo.InvariantCulture, out previousNumber)) {
                        // Values must not decrease from row to row: a previous 10 and a current 5
                        // mark the current row. Equal neighbours would already have failed the
                        // duplicate check.
                        if (previousNumber > currentNumber) {
                            SetCellError(table.TableName, rowIndex, 0, true);
                            return;
                        }
                    }
                }
            }
            //to check whether quantitative Values are in the prescribed range for the quantitative setup of factor levels while we create an experimental design
            if (rowIndex > 0 && IsQuantitative && !cellErrors.Contains("r" + (rowIndex - 1) + "c" + 0) && !String.IsNullOrEmpty(table.Rows[rowIndex].ItemArray[0].ToString().Trim())) {
                // parse the current value to float
                float currentNumber = float.Parse(value, CultureInfo.InvariantCulture);
                // The lower bound is exclusive and the upper inclusive. Row 0 is exempt because of
                // the rowIndex > 0 condition, so only later rows are checked against the allowed
                // range.
                if (currentNumber <= minAllowedGridConfigValue || currentNumber > maxAllowedGridConfigValue) {
                    SetCellError(table.TableName, rowIndex, 0, true);
                    return;
                }
            }

            if (!IsQuantitative) {
                //to check whether non quantitative values are having more than 20 characters
                if (value.Length > maxAllowedCharacterForQualititiveType) {
                    // Length counts only column 0, so a 21-character level name fails however
                    // short the other columns are.
                    SetCellError(table.TableName, rowIndex, 0, true);
                    return;
                }
            }
            //if code reaches here that means it has passed all the quantitaive and non quantitative tests
            SetCellError(table.TableName, rowIndex, 0, false);
        }

        /// <summary>
        /// Set if the cell have error or not
        /// </summary>
        /// <param name="tableName">Name of the table</param>
        /// <param name="rowIndex">Row index</param>
        /// <param name="columnIndex">Column index</param>
        /// <param name="isError">If there is an error</param>
        private void SetCellError(string tableName, IConvertible rowIndex, IConvertible columnIndex, bool isError) {
            // Table "23", row 4, column 0 gives "t23:r4c0". Adding checks for an existing key so
            // the list holds no duplicates, and removing a missing key is harmless.
            string key = "t" + tableName + ":r" + rowIndex.ToString(CultureInfo.InvariantCulture) + "c" + columnIndex.ToString(CultureInfo.InvariantCulture);
            if (isError) {
                if (!cellErrors.Contains(key))
                    cellErrors.Add(key);
            }
            else {
                cellErrors.Remove(key);
            }
        }
        /// <summary>
        /// For wellplate with Hichfactors of screening plates this function canculates the index value for range array minmax array.
        /// </summary>
        /// <param name="useinputParameters"></param>
        /// <param name="rootLevel"></param>
        /// <param name="rootLevelinHICDesign"></param>
        /// <returns></returns>
        private int GetMinAndMaxArrayIndexForHicScreeningPlate(bool useinputParameters, int rootLevel, int rootLevelinHICDesign) {
            // Computes the root-major range index used by the HIC screening layout. It returns -1
            // when the array length is not rootLevels×hicLevels, as happens for the HIC root
            // factor or in other layouts, or when the index falls outside. With 3 HIC levels, root
            // 2/HIC 3 gives 1·3+2 = 5.
            using (FactorLevelService service = new FactorLevelService(Workspace.ExperimentalDesign)) {
                int rootFactorLevels = service.GetNumberOfLevels(service.RootFactor);
                int rootFactorHicLevels = service.GetNumberOfLevels(service.RootFactorInHicDesign);
                int totalLevels = rootFactorLevels * rootFactorHicLevels;
                if (minMaxArray.Length == totalLevels) {
                    int mulitpliedByFactor;
                    int increamentalFactor;
                    if (!useinputParameters) {
                        // With useinputParameters false the current selections are used, so the
                        // callers that pass (false, 0, 0) always mean the visible grid.
                        mulitpliedByFactor = (selectedRootLevel - 1) * rootFactorHicLevels;
                        increamentalFactor = selectedHicRootLevel - 1;
                    }
                    else {
                        mulitpliedByFactor = (rootLevel - 1) * rootFactorHicLevels;
                        increamentalFactor = rootLevelinHICDesign - 1;
                    }
                    int finalIndex = mulitpliedByFactor + increamentalFactor;
                    if (finalIndex >= 0 && finalIndex < totalLevels) {
                        return finalIndex;
                    }
                }
                return -1;
            }
        }
        /// <summary>
        /// Generates the data in the value table (editable table) if non hic plate
        /// </summary>
        private void GenerateValueTableNonHicPlates() {
            // Without a HIC root it makes one table per root level when a root factor exists.
            // Otherwise it makes a single table.
            using (FactorLevelService service = new FactorLevelService(Workspace.ExperimentalDesign)) {
                if (service.HasRootFactor && !service.HasHICRootFactor) {
                    GenerateValueTableWithOneRootfactor();
                }
                else {
                    GenerateValueTableWithOutRootfactor();
                }
            }
        }
        /// <summary>
        /// Generate valuetable without a root factor or for a HIC root factor in non screening plate
        /// </summary>
        private void GenerateValueTableWithOutRootfactor() {
            // The single table is named after selectedRootLevel, which is 1 unless it has changed.
            // Passing true still reads values without a root level when the service reports no
            // root factor.
            valuesTables.Tables.Add(GenerateValueTable(selectedRootLevel, true));
        }
        /// <summary>
        /// Generates the data in the value table (editable table) with a root factor which is not hic
        /// </summary>
        private void GenerateValueTableWithOneRootfactor() {
            // Creates tables "1" through "n" for the n levels of the design's root factor.
            using (FactorLevelService service = new FactorLevelService(Workspace.ExperimentalDesign)) {
                Factor rootFactor = service.RootFactor;
                int rootFactorLevels = service.GetNumberOfLevels(rootFactor);
                for (int rootLevel = 1; rootLevel <= rootFactorLevels; rootLevel++) {
                    valuesTables.Tables.Add(GenerateValueTable(rootLevel, true));
                }
            }
        }
        /// <summary>
        /// Generates value tables with one root factor and with HIC factor
        /// </summary>
        private void GenerateValueTablesHICSingleMediumPlate() {
            // The visible HIC root factor gets one table read without a root level. Other factors
            // get one table per ordinary root level, matching
            // GenerateMinMaxArrayForFactorInSingleMediumHicPlate.
            using (FactorLevelService service = new FactorLevelService(Workspace.ExperimentalDesign)) {
                if (currentFactor.IsRoot && !currentFactor.Hidden) {
                    valuesTables.Tables.Add(GenerateValueTable(selectedRootLevel, false));
                }
                else {
                    GenerateValueTableWithOneRootfactor();
                }
            }
        }
        /// <summary>
        /// Generates value tables in HIC Screening plates 
        /// </summary>
        private void GenerateValueTablesHICScreeningPlates() {
            // A visible root factor gets one table per root level. Any non-root factor, hidden or
            // not, gets one table per root/HIC pair. A hidden root factor gets no tables at all.
            using (FactorLevelService service = new FactorLevelService(Workspace.ExperimentalDesign)) {
                if (currentFactor.IsRoot && !currentFactor.Hidden) {
                    GenerateValueTableWithOneRootfactor();
                }
                if (!currentFactor.IsRoot) {
                    int rootFactorLvels = service.GetNumberOfLevels(service.RootFactor);
                    int rootFactorHICLevels = service.GetNumberOfLevels(service.RootFactorInHicDesign);
                    for (int rootLevel = 1; rootLevel <= rootFactorLvels; rootLevel++) {
                        for (int hicrootLevel = 1; hicrootLevel <= rootFactorHICLevels; hicrootLevel++) {
                            valuesTables.Tables.Add(GenerateValueTable(rootLevel, hicrootLevel));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Save the data in Experimental design in case when index is simple index (ie HIC not used)
        /// </summary>
        private void SaveToWorkSpaceWithoutHicRootFactor() {
            // Mirrors GenerateValueTableNonHicPlates. With a root factor each level's table and
            // range are saved; otherwise the single grid is saved with the one design-wide range.
            using (FactorLevelService service = new FactorLevelService(Workspace.ExperimentalDesign)) {
                if (service.HasRootFactor && !service.HasHICRootFactor) {
                    SaveToWorkSpaceDesignWithOneRootFactor();
                }
                else {
                    SaveToWorkSpaceDesignWithOutRootFactor();
                    service.SetRangeMinValue(currentFactor.PlaceholderId, RangeMin);
                    service.SetRangeMaxValue(currentFactor.PlaceholderId, RangeMax);
                }
            }
        }
        /// <summary>
        /// Save the data from config tab to the workspace whn root factor is non expand
        /// </summary>
        private void SaveToWorkSpaceDesignWithOneRootFactor() {
            // Writes every cell as a string with the column position as the field index and row+1
            // as the level. It then stores that root level's range from minMaxArray[rootLevel-1],
            // NaN included.
            using (FactorLevelService service = new FactorLevelService(Workspace.ExperimentalDesign)) {
                Factor rootFactor = service.RootFactor;
                int rootFactorLevels = service.GetNumberOfLevels(rootFactor);
                for (int rootLevel = 1; rootLevel <= rootFactorLevels; rootLevel++) {
                    // Save data in the current design
                    DataTable valueTable = valuesTables.Tables[rootLevel.ToString(CultureInfo.InvariantCulture)];
                    for (int rowIndex = 0; rowIndex < valueTable.Rows.Count; rowIndex++) {
                        DataRow row = valueTable.Rows[rowIndex];
                        // ItemArray builds a new array on each access; here it is used only for
                        // its length.
                        for (int columnIndex = 0; columnIndex < row.ItemArray.Length; columnIndex++)
                            service.SetValue(currentFactor, columnIndex, rootLevel, rowIndex + 1, row[columnIndex].ToString());
                    }

                    float rangeMin = minMaxArray[rootLevel - 1].Min;
                    float rangeMax = minMaxArray[rootLevel - 1].Max;

                    service.SetRangeMinValue(currentFactor.PlaceholderId, rootLevel, rangeMin);
                    service.SetRangeMaxValue(currentFactor.PlaceholderId, rootLevel, rangeMax);
                }
            }
        }

        /// <summary>
        /// Save the data from config tab to the workspace when root factor is collapse
        /// </summary>
        private void SaveToWorkSpaceDesignWithOutRootFactor() {
            // Saves only the currently selected table through ValuesTable, which in these layouts
            // is the single table that exists.
            using (FactorLevelService service = new FactorLevelService(Workspace.ExperimentalDesign)) {
                for (int rowIndex = 0; rowIndex < ValuesTable.Rows.Count; rowIndex++) {
                    DataRow row = ValuesTable.Rows[rowIndex];
                    for (int columnIndex = 0; columnIndex < row.ItemArray.Length; columnIndex++) {
                        service.SetValue(currentFactor, columnIndex, rowIndex + 1, row[columnIndex].ToString());
                    }
                }
            }
        }
        /// <summary>
        /// Save data for wellplate with HIC factors
        /// </summary>
        private void SaveToWorkSpaceDesignWithHicRootFactor() {
            // The save layout follows the same plate-type split as GenerateValueTables, so each
            // table created there is found by name here.
            if (plateTypeIsScreening) //hic screening plate
                SaveToWorkSpaceForHicScreeningPlate();
            else
                SaveToWorkSpaceForHicSingleMediumPlate();
        }
        /// <summary>
        /// Saves HIC data of single medium wellplates
        /// </summary>
        private void SaveToWorkSpaceForHicSingleMediumPlate() {
            // The visible HIC root factor's single table and range go through the variants that
            // skip the root-factor check; other factors save per root level.
            using (FactorLevelService service = new FactorLevelService(Workspace.ExperimentalDesign)) {
                if (currentFactor.IsRoot && !currentFactor.Hidden) {
                    SaveToWorkSpaceDesignWithOutRootFactor();
                    service.SetRangeMinValueIgnoreHasRootFactorCheck(currentFactor.PlaceholderId, RangeMin);
                    service.SetRangeMaxValueIgnoreHasRootFactorCheck(currentFactor.PlaceholderId, RangeMax);
                }
                else {
                    SaveToWorkSpaceDesignWithOneRootFactor();
                }
            }
        }
        /// <summary>
        /// Saves HIC data for Hic Screening plates
        /// </summary>
        private void SaveToWorkSpaceForHicScreeningPlate() {

            // The two conditions are exclusive. A hidden factor matches neither, so nothing is
            // saved for it on HIC screening plates.
            if (!currentFactor.IsRoot && !currentFactor.Hidden) {
                SaveToWorkSpaceForHICScreeningPlateWithOutRootFactor();
            }
            if (currentFactor.IsRoot && !currentFactor.Hidden) {
                SaveToWorkSpaceForHICScreeningPlateWithRootFactor();
            }
        }

        /// <summary>
        /// Saves every root/HIC table together with its range. Ranges are written only for pairs
        /// whose index resolves, so a layout mismatch saves values but skips ranges.
        /// </summary>
        private void SaveToWorkSpaceForHICScreeningPlateWithOutRootFactor() {
            using (FactorLevelService service = new FactorLevelService(Workspace.ExperimentalDesign)) {
                Factor rootFactor = service.RootFactor;
                int rootFactorLevels = service.GetNumberOfLevels(rootFactor);
                Factor hicRootFactor = service.RootFactorInHicDesign;
                int rootFactorLevelsInHicPlate = service.GetNumberOfLevels(hicRootFactor);
                for (int rootLevel = 1; rootLevel <= rootFactorLevels; rootLevel++) {
                    for (int hicrootLevel = 1; hicrootLevel <= rootFactorLevelsInHicPlate; hicrootLevel++) {
                        // Save data in the current design
                        DataTable valueTable = valuesTables.Tables[rootLevel.ToString(CultureInfo.InvariantCulture) + hicrootLevel.ToString(CultureInfo.InvariantCulture)];
                        for (int rowIndex = 0; rowIndex < valueTable.Rows.Count; rowIndex++) {
                            DataRow row = valueTable.Rows[rowIndex];
                            for (int columnIndex = 0; columnIndex < row.ItemArray.Length; columnIndex++)
                                service.SetValue(currentFactor, columnIndex, rootLevel, rowIndex + 1, row[columnIndex].ToString(), hicrootLevel);
                        }

                        int indexOfRange = GetMinAndMaxArrayIndexForHicScreeningPlate(true, rootLevel, hicrootLevel);
                        if (indexOfRange != -1) {
                            float rangeMin = minMaxArray[indexOfRange].Min;
                            float rangeMax = minMaxArray[indexOfRange].Max;
                            service.SetRangeMinValue(currentFactor.PlaceholderId, rootLevel, rangeMin, hicrootLevel);
                            service.SetRangeMaxValue(currentFactor.PlaceholderId, rootLevel, rangeMax, hicrootLevel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A visible HIC root factor on a screening plate has per-root-level tables and ranges, so
        /// the plain one-root save fits it.
        /// </summary>
        private void SaveToWorkSpaceForHICScreeningPlateWithRootFactor() {
            SaveToWorkSpaceDesignWithOneRootFactor();
        }
        /// <summary>
        /// Being a struct stored in an array, minMaxArray[i].Min = x changes the array element in
        /// place. Both fields use NaN to mean not entered.
        /// </summary>
        struct MinMaxValue {
            public float Min;
            public float Max;

            public MinMaxValue(float min, float max) {
                Min = min;
                Max = max;
            }
        }

        /// <summary>
        /// A missing state, seen as an empty string, defaults to true. Any other stored text must
        /// parse as a bool, which is what SetViewState writes.
        /// </summary>
        private void GetViewState() {
            ViewStateService service = new ViewStateService(Workspace);
            string state = service.GetViewState(factorNumber.ToString() + "SameRange");
            if (state != "") {
                useSameRange = bool.Parse(state);
            }
            else {
                useSameRange = true;
            }
        }

        /// <summary>
        /// Stores the flag as "True" or "False" under the factor-specific key that GetViewState
        /// reads.
        /// </summary>
        private void SetViewState() {
            ViewStateService service = new ViewStateService(Workspace);
            service.SetViewState(factorNumber.ToString() + "SameRange", useSameRange.ToString());
        }

        #endregion

        /// <summary>
        /// The tables are copied into an array before being disposed, so clearing the collection
        /// cannot disturb the loop. Detaching OnDataValueChanged keeps a late column change from
        /// calling back into a disposed provider.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposed)
                return;

            if (disposing) {
                // Events in tables
                if (valuesTables != null) {
                    var tables = new DataTable[valuesTables.Tables.Count];
                    valuesTables.Tables.CopyTo(tables, 0);
                    foreach (var table in tables) {
                        table.ColumnChanged -= OnDataValueChanged;
                        table.Dispose();
                    }
                    valuesTables.Tables.Clear();
                    valuesTables.Dispose();
                    valuesTables = null;
                }

            }
            base.Dispose(disposing);
        }
    }
}
