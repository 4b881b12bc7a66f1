/*
 * Holds mass and percent tables for the mass balance view and turns the selected wells into chart
 * series. CreateMassTable builds both tables. SetSorting, SetSelectedWells and
 * SetSortOrderForTable act on whichever table ShowTableInPercentage picks. CalculateWellChartItems
 * reads the table picked by ShowPlotInPercentage. Wells are matched across sorts by their
 * Row+Column name, while index arrays are positions in the currently sorted view. Sort strings,
 * selection indexes and flags are saved by SetViewState and restored by GetViewState in the
 * constructor.
 */
namespace Mimera.Htpd.Gui.DataProviders
{
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using MLC;
using PDC;

/// <summary>
/// DataProvider for Mass balance view.
/// </summary>
    public class MassBalanceViewDataProvider :BaseDataProvider
    {
        #region Private fields
    private DataTable massTable;
    private DataTable PercentTable;
    private string massSortOrder;
    private string percentSortOrder;
    /// <summary>
    /// Wells chosen by the user, matched to table rows by the Row+Column name built in
    /// GetSelectedWellsAsString.
    /// </summary>
    private readonly List<WellItem> selectedWells;
    /// <summary>
    /// Well names in the same order as the YValues of the chart items from the last
    /// CalculateWellChartItems call.
    /// </summary>
    private readonly List<string> labels;
    /// <summary>
    /// Positions of the selected wells in the sorted DefaultView of the displayed table; an empty
    /// array stands for no explicit subset.
    /// </summary>
    private int[] selectedWellsIndexes;
    private bool showTableInPercentage;
    /// <summary>
    /// One column position used for both tables, so the mass and percent sorts stay on the same
    /// column.
    /// </summary>
    private int sortIndex;
    /// <summary>
    /// Static, so these counters are shared by every instance; CalculateWellChartItems resets them
    /// to 1 before it colors its series.
    /// </summary>
    private static int loadingIndex;
    private static int washIndex;
    private static int intWashIndex;
    private static int elutionIndex;
    #endregion

        #region Private Prperties
    /// <summary>
    /// One label per experimental step with a DefaultDataItem. CalculateWellChartItems uses each
    /// label as a column name, so it must match a column of the plotted table. A loading step gets
    /// the "Flow through; " prefix, which GetColor reads as type "Flow".
    /// </summary>
    private string[] Steps
    {
        get {
            List<string> steps = new List<string>();
            foreach (ExpDataFromStep data in Workspace.ExperimentalData) {
                if (data.DefaultDataItem != null) {
                    string stepTypeName = ExpProtocolStepTypeNames.GetProtocolDisplayValue(data.StepType);
                    if (data.StepType == ExpProtocolStepTypes.Loading) {
                        stepTypeName = "Flow through; " + stepTypeName;
                    }
                    if (ShowPlotInPercentage) {
                        steps.Add(stepTypeName + " " + data.Number + " (%)");
                    } else {
                        steps.Add(stepTypeName + " " + data.Number + " (µg)");
                    }
                }
            }
            return steps.ToArray();
        }
    }
    #endregion

        #region Public Prperties

    public int[] SelectedWellIndexes
    {
    get {
    return selectedWellsIndexes;
    }
    }

    public List<WellItem> SelectedWells
    {
    get {
    return selectedWells;
    }
    }

    public string[] SelectedWellNames
    {
    get {
    return labels.ToArray();
    }
    }

    /// <summary>
    /// Gets or sets if the percent is to be shown in table
    /// </summary>
    public bool ShowTableInPercentage
    {
    get {
    return showTableInPercentage;
    }
    set {
    showTableInPercentage = value;
    }
    }

    /// <summary>
    /// Chooses the percent or mass table for the plot, independently of ShowTableInPercentage, and
    /// sets the (%) or (µg) suffix in Steps.
    /// </summary>
    public bool ShowPlotInPercentage { get; set; } = true;

    /// <summary>
    /// SortOrder for table
    /// </summary>
    public string SortOrder {
    // Only the mass sort string is exposed; the percent sort string stays internal.
    get {
    return massSortOrder;
    }
    set {
    massSortOrder = value;
    }
    }
    #endregion

    /// <summary>
    /// Initializes a new instande of the MassBalanceViewDataProvider class.
    /// </summary>
    /// <param name="workspace">Workspace to be attached.</param>
    public MassBalanceViewDataProvider(MLC.Workspace workspace)
    {
    Workspace = workspace;

    CreateMassTable();

    selectedWells = new List<WellItem>();
    labels = new List<string>();
    // Set to empty before GetViewState so that a saved selection, if present, can replace it.
    selectedWellsIndexes = new int[0];

    GetViewState();
    }

    /// <summary>
    /// Creates Mass Tables of respective user selected protocol steps.
    /// </summary>
    public void CreateMassTable()
    {
    using (MassTableService service = new MassTableService(this.Workspace)) {
        if (massTable != null) {
        massTable.Dispose();
        }
        // Both calls differ only in the second argument; the results are kept as the mass table
        // and the percent table.
        massTable = service.CreateMassTable(true, false);
        PercentTable = service.CreateMassTable(true, true);
        }
    }

    private List<string> GetSelectedWellsAsString()
    {
    List<string> wellNames = new List<string>();
    foreach (WellItem wellItem in selectedWells) {
    // The name is the Row text followed by the column number, so "B" and 7 give "B7".
    wellNames.Add(wellItem.Row + wellItem.Column);
    }
    return wellNames;
    }

    private void PerformSelectedWellsChanged()
    {
    if (this.SelectedWellsChanged != null) {
    this.SelectedWellsChanged(this, EventArgs.Empty);
    }
    }

    private void PerformSortOrderChanged()
    {
    if (this.SortOrderChanged != null) {
    this.SortOrderChanged(this, EventArgs.Empty);
    }
    }

    /// <summary>
    /// Gets color accoridng to phase.
    /// </summary>
    /// <param name="phase">Phase for which color is needed.</param>
    /// <param name="phases">All available phases.</param>
    /// <returns>Color corresponding to given phase.</returns>
    private static System.Drawing.Color GetColor(string phase, IEnumerable<string> phases)
    {
    // The step type is the text before the first space. Every label from Steps contains a space
    // before its number, so IndexOf does not return -1 for them.
    string type = phase.Substring(0, phase.IndexOf(" ", StringComparison.Ordinal));
    int count = 0;
    foreach (string p in phases) {
    if (p.StartsWith(type, StringComparison.Ordinal)) {
    count++;
    }
    }
    System.Drawing.Color color = System.Drawing.Color.White;
    switch (type) {
    case "Flow":
    {
    // Shade grows with the counter, so later steps of one type get paler. With two Flow steps, the
    // first has counter 1, which is forced to 0 and gives (255,0,0); the second gives 220*2/2 =
    // 220 and so (255,220,220).
    int number = (int)(220 * ((float)loadingIndex / count));
        if (loadingIndex == 1 || number < 0) {
    number = 0;
        }
    color = System.Drawing.Color.FromArgb(255, number, number);
    loadingIndex++;
    break;
    }
    case "Wash":
    {
    int number = (int)(220 * ((float)washIndex / count));
        if (washIndex == 1 || number < 0) {
    number = 0;
        }
    color = System.Drawing.Color.FromArgb(number, 255, number);
    washIndex++;
    break;
    }
    case "Elution":
    {
    int number = (int)(220 * ((float)elutionIndex / count));
        if (elutionIndex == 1 || number < 0) {
    number = 0;
        }
    color = System.Drawing.Color.FromArgb(number, number, 255);
    elutionIndex++;
    break;
    }
    case "Intermediate":
    {
    // Intermediate steps use a darker scale capped at 150, so they stay distinct from Wash green.
    int number = (int)(150 * ((float)intWashIndex / count));
        if (intWashIndex == 1 || number < 0) {
    number = 0;
        }
    color = System.Drawing.Color.FromArgb(number, 150, number);
    intWashIndex++;
    break;
    }
    }
    // A type matching no case keeps White.
    return color;
    }

    #region Events

    /// <summary>
    /// Occurs when the list of selected wells changes
    /// </summary>
    public event EventHandler SelectedWellsChanged;

    /// <summary>
    /// Occurs when the sort order changes
    /// </summary>
    public event EventHandler SortOrderChanged;

    #endregion

    #region Implements BaseDataProvider

    /// <summary>
    /// Generates an unFilterable mass data table.
    /// </summary>
    public DataTable GenerateMassData()
    {
    return this.massTable;
    }
    /// <summary>
    /// Generates an unFilterable percent data table.
    /// </summary>
    public DataTable GeneratePercentData()
    {
    return this.PercentTable;
    }
    /// <summary>
    /// Export Data
    /// </summary>
    public void ExportTable(DataTable table, string filePath)
    {
    FileService.SaveToFile(table, true, filePath);
    }

    /// <summary>
    /// Updates sort index with new column selected
    /// </summary>
    /// <param name="sortColumn"></param>
    public void UpdateSortIndex(string sortColumn)
    {
    DataTable tab = null;
    if (this.showTableInPercentage) {
    tab = this.PercentTable;
    } else {
    tab = this.massTable;
    }
    // Stores the column position rather than the name so UpdateSortOrderFromIndex and SetSorting
    // can map it onto the other table.
    for (int counter = 0; counter < massTable.Columns.Count; counter++) {
    if (tab.Columns[counter].ToString() == sortColumn) {
    sortIndex = counter;
    return;
    }
    }
    }
    /// <summary>
    /// Updates sort order when new viewdata created
    /// </summary>
    public void UpdateSortOrderFromIndex()
    {
    // Keeps the saved direction and moves the sort to whatever columns now sit at sortIndex in the
    // rebuilt tables. For example, "X ASC" with sortIndex 3 becomes column 3's name plus " ASC";
    // any other ending gives DESC.
    if (this.massSortOrder != null && this.massSortOrder != "") {
    string sortType;
    if (this.massSortOrder.EndsWith("ASC", StringComparison.Ordinal)) {
    sortType = "ASC";
    } else {
    sortType = "DESC";
    }
    if (sortIndex < massTable.Columns.Count) {
    this.massSortOrder = this.massTable.Columns[sortIndex]?.ToString() + " " + sortType;
    }
    if (sortIndex < PercentTable.Columns.Count) {
    this.percentSortOrder = this.PercentTable.Columns[sortIndex]?.ToString() + " " + sortType;
    }
    }
    }

    private void GetViewState()
    {
    ViewStateService viewStateService = new ViewStateService(Workspace);
    string viewState = viewStateService.GetViewState("KeyMassBalanceTableSortOrder");
    // An empty string means no value was stored under the key, so the default is kept.
    if (viewState != "") {
    this.massSortOrder = viewState;
    }
    viewState = viewStateService.GetViewState("KeyMassBalanceTableSortOrderForPlot");
    if (viewState != "") {
    percentSortOrder = viewState;
    }
    // The selection is stored as a count key followed by one numbered key per index, as written by
    // SetViewState.
    viewState = viewStateService.GetViewState("KeyMassBalanceSelectedwellSize");
    if (viewState != "") {
    int count = Convert.ToInt32(viewState, CultureInfo.InvariantCulture);
    this.selectedWellsIndexes = new int[count];
    for (int counter = 0; counter < count; counter++) {
    viewState = viewStateService.GetViewState("KeyMassBalanceSelectedwellValue " + counter);
    if (viewState != "") {
    this.selectedWellsIndexes[counter] = Convert.ToInt32(viewState, CultureInfo.InvariantCulture);
    }
    }
    }
    viewState = viewStateService.GetViewState("KeyMassBalanceTableInPercent");
    if (viewState != "") {
    showTableInPercentage = Convert.ToBoolean(viewState, CultureInfo.InvariantCulture);
    }
    viewState = viewStateService.GetViewState("KeyShowPlotPercent");
    if (viewState != "") {
    ShowPlotInPercentage = Convert.ToBoolean(viewState, CultureInfo.InvariantCulture);
    }
    viewState = viewStateService.GetViewState("KeySortIndex");
    if (viewState != "") {
    sortIndex = Convert.ToInt32(viewState, CultureInfo.InvariantCulture);
    }
    }

    /// <summary>
    /// Writes the same keys that GetViewState reads; booleans are stored via ToString and read back
    /// with Convert.ToBoolean.
    /// </summary>
    public void SetViewState()
    {
    ViewStateService viewStateService = new ViewStateService(Workspace);
    viewStateService.SetViewState("KeyMassBalanceTableSortOrder", this.massSortOrder);
    viewStateService.SetViewState("KeyMassBalanceTableSortOrderForPlot", percentSortOrder);
    viewStateService.SetViewState("KeyMassBalanceSelectedwellSize", this.selectedWellsIndexes.Length.ToString(CultureInfo.InvariantCulture));
    for (int counter = 0; counter < this.selectedWellsIndexes.Length; counter++) {
    viewStateService.SetViewState("KeyMassBalanceSelectedwellValue " + counter, this.selectedWellsIndexes[counter].ToString(CultureInfo.InvariantCulture));
    }
    viewStateService.SetViewState("KeyMassBalanceTableInPercent", showTableInPercentage.ToString());
    viewStateService.SetViewState("KeySortIndex", sortIndex.ToString(CultureInfo.InvariantCulture));
    viewStateService.SetViewState("KeyShowPlotPercent", ShowPlotInPercentage.ToString());
    }

    /// <summary>
    /// Sets the sorting for the table.
    /// </summary>
    /// <param name="column">Column to be sorted.</param>
    /// <param name="order">Order of sort.</param>
    public void SetSorting(string column, SortOrder order)
    {
    DataTable tab = null;
    if (this.showTableInPercentage) {
    tab = this.PercentTable;
    } else {
    tab = this.massTable;
    }
    // Both sort strings are rebuilt from the same index so that switching between mass and percent
    // keeps the chosen column and direction.
    UpdateSortIndex(column);
    DataColumn percentSortColumn = this.PercentTable.Columns[this.sortIndex];
    if (percentSortColumn != null) {
    string percentColumn = this.PercentTable.Columns[this.sortIndex].ToString();
    this.percentSortOrder = percentColumn + " " + (order == System.Windows.Forms.SortOrder.Ascending ? "ASC" : "DESC");
    }
    DataColumn sortColumn = this.massTable.Columns[this.sortIndex];
    if (percentSortColumn != null) {
    string massColumn = this.massTable.Columns[this.sortIndex].ToString();
    this.massSortOrder = massColumn + " " + (order == System.Windows.Forms.SortOrder.Ascending ? "ASC" : "DESC");
    }
    List<int> wellsIndex = new List<int>();
    if (this.showTableInPercentage) {
    tab.DefaultView.Sort = percentSortOrder;
    } else {
    tab.DefaultView.Sort = massSortOrder;
    }
    // The sort moves rows, so the saved positions are rebuilt by finding each selected well's new
    // position in the sorted view.
    List<string> wellNames = GetSelectedWellsAsString();
    for (int counter = 0; counter < tab.DefaultView.Count; counter++) {
    string rowValue = tab.DefaultView[counter]["Row"].ToString();
    int columnValue = Convert.ToInt32(tab.DefaultView[counter]["Column"], CultureInfo.InvariantCulture);
    if (wellNames.Contains(rowValue + columnValue)) {
    wellsIndex.Add(counter);
    }
    }
    this.selectedWellsIndexes = wellsIndex.ToArray();
    // Exactly 96 matched rows are treated like no explicit subset and stored as an empty array,
    // the same state SetSelectedWells uses when every row is selected.
    if (this.selectedWellsIndexes.Length == 96) {
    this.selectedWellsIndexes = new int[0];
    }
    PerformSortOrderChanged();
    }

    /// <summary>
    /// Sets the specified items as selected.
    /// </summary>
    /// <param name="items">Indices of items to be set as selected.</param>
    public void SetSelectedWells(int[] items)
    {
    DataTable tab = null;
    if (this.showTableInPercentage) {
    tab = this.PercentTable;
    } else {
    tab = this.massTable;
    }
    selectedWells.Clear();
    selectedWellsIndexes = new int[0];
    if (items != null && items.Length != 0) {
        List<int> intItems = new List<int>(items);
        for (int counter = 0; counter < tab.DefaultView.Count; counter++) {
        if (intItems.Contains(counter)) {
            string rowValue = tab.DefaultView[counter]["Row"].ToString();
            int columnValue = Convert.ToInt32(tab.DefaultView[counter]["Column"], CultureInfo.InvariantCulture);
            selectedWells.Add(new WellItem(rowValue, columnValue));
        }
        }
        this.selectedWellsIndexes = intItems.ToArray();
    } else {
        for (int counter = 0; counter < tab.DefaultView.Count; counter++) {
        string rowValue = tab.DefaultView[counter]["Row"].ToString();
        int columnValue = Convert.ToInt32(tab.DefaultView[counter]["Column"], CultureInfo.InvariantCulture);
        selectedWells.Add(new WellItem(rowValue, columnValue));
        this.selectedWellsIndexes = new int[0];
        }
    }
    PerformSelectedWellsChanged();
    }

    /// <summary>
    /// Reapplies the stored sort to the displayed table's DefaultView; the mass side reads it
    /// through the SortOrder property.
    /// </summary>
    public void SetSortOrderForTable()
    {
    DataTable tab = null;
    if (this.showTableInPercentage) {
    tab = this.PercentTable;
    } else {
    tab = this.massTable;
    }
    if (this.showTableInPercentage) {
    tab.DefaultView.Sort = percentSortOrder;
    } else {
    tab.DefaultView.Sort = SortOrder;
    }
    }

    /// <summary>
    /// Calculates all the wells and steps for the mass plot.
    /// </summary>
    /// <returns>Chart items with set values.</returns>
    public ChartItem[] CalculateWellChartItems()
    {
    List<ChartItem> chartItems = new List<ChartItem>();
    labels.Clear();
    string[] steps = Steps;
    Hashtable valuesArray = new Hashtable();
    DataView massDataView = null;
    if (this.ShowPlotInPercentage) {
    // A separate DataView is used, so plot sorting does not touch the table's DefaultView. The
    // sort is applied only if the column named in it exists: "ASC"/"DESC" are stripped and the
    // rest is trimmed, so "Wash 1 (%) DESC" is looked up as "Wash 1 (%)".
    massDataView = new DataView(this.PercentTable);
    if (percentSortOrder != null) {
    string sortColumn = percentSortOrder.Replace("ASC", "");
    sortColumn = sortColumn.Replace("DESC", "");
    sortColumn = sortColumn.Trim();
    if (this.PercentTable.Columns.IndexOf(sortColumn) != -1) {
    massDataView.Sort = percentSortOrder;
    }
    }
    } else {
    massDataView = new DataView(this.massTable);
    if (this.SortOrder != null) {
    string sortColumn = this.SortOrder.Replace("ASC", "");
    sortColumn = sortColumn.Replace("DESC", "");
    sortColumn = sortColumn.Trim();
    if (this.massTable.Columns.IndexOf(sortColumn) != -1) {
    massDataView.Sort = this.SortOrder;
    }
    }
    }
    List<string> wellNames = GetSelectedWellsAsString();
    bool isValueExist = false;
    foreach (DataRowView rowView in massDataView)
    {
    string rowValue = rowView["Row"].ToString();
    int columnValue = Convert.ToInt32(rowView["Column"], CultureInfo.InvariantCulture);
    // Only selected wells contribute; labels and each step's value list grow together, keeping
    // them aligned by position.
    if (wellNames.Contains(rowValue + columnValue)) {
    isValueExist = true;
    foreach (string step in steps) {
    if (!valuesArray.ContainsKey(step)) {
    valuesArray[step] = new List<double>();
    }
    List<double> columnValuesObject = (List<double>)valuesArray[step];
    object val = rowView[step];
    // Missing and negative values are plotted as 0, and stored values are unboxed as float.
    if (val == DBNull.Value) {
    columnValuesObject.Add(0);
    } else {
    if ((float)val < 0) {
    columnValuesObject.Add(0);
    } else {
    columnValuesObject.Add((double)(float)val);
    }
    }
    }
    labels.Add(rowValue + columnValue);
    }
    }
    // The counters must be reset before the GetColor calls below, because GetColor increments them
    // per step type.
    loadingIndex = 1;
    washIndex = 1;
    intWashIndex = 1;
    elutionIndex = 1;
    // With no selected well found, no series are built and an empty array is returned.
    if (isValueExist) {
    foreach (string step in steps) {
    List<double> columnValuesObject = (List<double>)valuesArray[step];
    ChartItem massChartItem = new ChartItem();
    massChartItem.YValues = columnValuesObject.ToArray();
    massChartItem.Title = step;
    massChartItem.Color = GetColor(step, steps);
    chartItems.Add(massChartItem);
    }
    }
    // The current sort and selection are saved each time the chart is recalculated.
    SetViewState();
    return chartItems.ToArray();
    }

    #endregion

    #region Dispose Pattern

    /// <summary>
    /// Performs the tasks associated with freeing, releasing, or resetting unmanaged
    /// resources.
    /// </summary>
    /// <param name="disposing">True to release both managed and unmanaged resources; false to
    /// release only unmanaged resources.</param>
    protected override void Dispose(bool disposing)
    {
    if (disposed) {
    return;
    }
    if (disposing) {
    if (massTable != null) {
    massTable.Dispose();
    massTable = null;
    }
    selectedWells.Clear();
    labels.Clear();
    // Dropping event subscribers releases references to listeners once the provider is disposed.
    this.SelectedWellsChanged = null;
    this.SortOrderChanged = null;
    this.SelectedWellsChanged = null;
    }

    base.Dispose(disposing);
    }

    #endregion
    }
}
