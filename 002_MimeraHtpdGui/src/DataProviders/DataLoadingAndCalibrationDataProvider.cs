namespace Mimera.Htpd.Gui.DataProviders
{
using System;
using Mimera.Htpd.MLC;

/// <summary>
/// DataProvider for loading and calibration.
/// </summary>
    public class DataLoadingAndCalibrationDataProvider : BaseDataProvider
    {
    /// <summary>
    /// Private field for DataLoadingDataProvider.
    /// </summary>
    private DataLoadingDataProvider collectionPlate;

    /// <summary>
    /// Private field for CalibrationDataProvider.
    /// </summary>
    private CalibrationDataProvider calibrationCurve;

    /// <summary>
    /// Initializes a new instance of the class DataLoadingAndCalibrationDataProvider.
    /// </summary>
    /// <param name="workspace">Workspace to apply.</param>
    public DataLoadingAndCalibrationDataProvider(Workspace workspace)
    {
    // A protocol is required before either inner provider is created.
    if (workspace == null) {
    throw new ArgumentNullException("workspace");
    }
    if (workspace.ExperimentalProtocol == null) {
    throw new ArgumentException("Experimental protocol missing.", "workspace");
    }
    Workspace = workspace;
    collectionPlate = new DataLoadingDataProvider(workspace);
    calibrationCurve = new CalibrationDataProvider(workspace);
    // A refresh of the calibration curve also refreshes the collection plates, so the plate status
    // follows a changed calibration.
    calibrationCurve.Refresh += OnCalibrationRefresh;
    }

    /// <summary>
    /// Gets a value indicating whether provider is dirty.
    /// </summary>
    public override bool IsDirty
    {
    get {
    // The provider counts as dirty if either part is dirty. Setting the value sets both parts to
    // the same state.
    return collectionPlate.IsDirty || calibrationCurve.IsDirty;
    }
    set {
    collectionPlate.IsDirty = value;
    calibrationCurve.IsDirty = value;
    }
    }

    /// <summary>
    /// Gets the DataLoadingDataProvider.
    /// </summary>
    public DataLoadingDataProvider DataLoadingDataProvider
    {
    get {
    return collectionPlate;
    }
    }
    /// <summary>
    /// Gets the CalibrationDataProvider.
    /// </summary>
    public CalibrationDataProvider CalibrationDataProvider
    {
    get {
    return calibrationCurve;
    }
    }

    /// <summary>
    /// Called when calibration refreshes.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Instance containing the event data.</param>
    private void OnCalibrationRefresh(object sender, EventArgs e)
    {
    collectionPlate.PerformRefresh();
    }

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
    // Both inner providers are owned by this instance and are released here. The fields are then
    // set to null, and any use after disposal fails.
    collectionPlate.Dispose();
    collectionPlate = null;
    calibrationCurve.Dispose();
    calibrationCurve = null;
    }
    base.Dispose(disposing);
    }
    }
}
