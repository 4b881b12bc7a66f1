using System;

namespace Mimera.Htpd.Gui.Component.LoadData
{
    /// <summary>
    /// Defines the type of blank used
    /// </summary> 
    public enum BlankDefinitionType
    {
        /// <summary>
        /// Use Replicate Group Median for blank value
        /// </summary>
        ReplicateGroupMedian, 

        /// <summary>
        /// Use Predetermined value for blank value
        /// </summary> 
        Predetermined, 
        
        /// <summary>
        /// Use Selected Region median for blank value
        /// </summary> 
        SelectedRegion,

        None = ReplicateGroupMedian,
        BlankData = Predetermined,
        AverageOfSelectedCells = SelectedRegion,
        WholePlateBlank = ReplicateGroupMedian,
        PredeterminedBlank = Predetermined,
        AssignedBlank = SelectedRegion
    };

    /// <summary>
    /// Determines the mode of plate grid display
    /// </summary>
    public enum PlateGridMode
    {
        /// <summary>
        /// Show the full plate.
        /// </summary>
        Full,

        /// <summary>
        /// Show the empty plate.
        /// </summary>
        Empty,
    };

    /// <summary>
    /// Provider for loading a collection plate and a blank plate, each held as a jagged float
    /// array. Either plate can come from a file or from clipboard text, and ResetCollection and
    /// ResetBlank clear them. BlankDefinitionType picks where the blank value comes from. With
    /// Predetermined, PredeterminedBlankValue is the blank. With SelectedRegion, the median of
    /// SelectedRegion is used, reported as SelectionMedian. SelectionMaxError and
    /// SelectionAverageError describe that same selection.
    /// </summary>
    public interface IDataLoad : IDisposable
    {
        /// <summary>
        /// Occurs when [calculation changed].
        /// </summary>
        event EventHandler CalculationChanged;

        /// <summary>
        /// Occurs when [region changed].
        /// </summary>
        event EventHandler RegionChanged;

        /// <summary>
        /// Occurs when [grid selection changed].
        /// </summary>
        event EventHandler GridSelectionChanged;

        /// <summary>
        /// Occurs when [collection data changed].
        /// </summary>
        event EventHandler CollectionDataChanged;

        /// <summary>
        /// Occurs when [blank data changed].
        /// </summary>
        event EventHandler BlankDataChanged;

        /// <summary>
        /// Gets collection plate detection unit.
        /// </summary>
        string CollectionPlateUnit { get; }

        bool IsPartialBlankPlate { get; }

        /// <summary>
        /// Gets or sets the collection data.
        /// </summary>
        /// <value>
        /// The collection data.
        /// </value>
        float[][] CollectionData { get; set; }

        /// <summary>
        /// Gets or sets the blank data.
        /// </summary>
        /// <value>
        /// The blank data.
        /// </value>
        float[][] BlankData { get; set; }

        /// <summary>
        /// Gets the type of the data.
        /// </summary>
        /// <value>
        /// The type of the data.
        /// </value>
        string DataType { get; }

        /// <summary>
        /// Gets the selected region.
        /// </summary>
        /// <value>
        /// The selected region.
        /// </value>
        string SelectedRegion { get; }

        /// <summary>
        /// Gets the selected blank cells.
        /// </summary>
        CellItem[] SelectedBlankCells { get; }

        /// <summary>
        /// Gets the selection median.
        /// </summary>
        /// <value>
        /// The selection median.
        /// </value>
        float SelectionMedian { get; }

        /// <summary>
        /// Gets the selection max error.
        /// </summary>
        /// <value>
        /// The selection max error.
        /// </value>
        float SelectionMaxError { get; }

        /// <summary>
        /// Gets the selection avearge error.
        /// </summary>
        /// <value>
        /// The selection avearge error.
        /// </value>
        float SelectionAverageError { get; }

        /// <summary>
        /// Gets or sets the type of the blank definition.
        /// </summary>
        /// <value>
        /// The type of the blank definition.
        /// </value>
        BlankDefinitionType BlankDefinitionType { get; set; }

        /// <summary>
        /// Gets or sets the predetermined blank value.
        /// </summary>
        /// <value>
        /// The predetermined blank value.
        /// </value>
        float PredeterminedBlankValue { get; set; }

        /// <summary>
        /// Sets the region from grid.
        /// </summary>
        /// <param name="region">The region.</param>
        void SetRegionFromGrid(string region);

        /// <summary>
        /// Takes the region as typed text. This is the same string form that SetRegionFromGrid
        /// takes and SelectedRegion returns, so a region typed by hand and one picked on the grid
        /// share one representation.
        /// </summary>
        void SetRegionFromTextBox(string region);

        /// <summary>
        /// Loads the collection plate from the named file. UpdateCollectionFromClipboard does the
        /// same from clipboard text, and UpdateBlankFromFile does it for the blank plate.
        /// </summary>
        void UpdateCollectionFromFile(string fileName);

        /// <summary>
        /// Updates the Collection plate from clipboard.
        /// </summary>
        /// <param name="clipboardText">Plate string</param>
        void UpdateCollectionFromClipboard(String clipboardText);

        /// <summary>
        /// Updates the blank from file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        void UpdateBlankFromFile(string fileName);

        /// <summary>
        /// Updates the blank plate from clipboard.
        /// </summary>
        /// <param name="clipboardText">Plate string</param>
        void UpdateBlankFromClipboard(String clipboardText);

        /// <summary>
        /// Resets the blank.
        /// </summary>
        void ResetBlank();

        /// <summary>
        /// Resets the collection.
        /// </summary>
        void ResetCollection();

        /// <summary>
        /// To retain original Plate selection during collection
        /// </summary>
        void RevertToLastCollection();

        /// <summary>
        /// Indicate whether the well is enabled in the layout
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        bool IsWellEnabledInLayout(string row, int column);
    }
}
