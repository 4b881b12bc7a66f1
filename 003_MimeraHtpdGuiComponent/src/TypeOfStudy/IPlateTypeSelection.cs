using System;

namespace Mimera.Htpd.Gui.Component.TypeOfStudy
{
    /// <summary>
    /// Plate type choice. SelectedPlateTypeIndex is a position in PlateTypes, and
    /// SelectedCategoryIndex is a position in Categories.
    /// </summary>
    public interface IPlateTypeSelection : IDisposable
    {
        /// <summary>
        /// Gets / Sets index of selected plate type.
        /// </summary>
        int SelectedPlateTypeIndex { get; set; }

        /// <summary>
        /// Gets / Sets The index of the currently selected category.
        /// </summary>
        int SelectedCategoryIndex { get; set; }

        /// <summary>
        /// Gets the plate type items.
        /// </summary>
        PlateTypeItem[] PlateTypes { get; }

        /// <summary>
        /// Gets the categories.
        /// </summary>
        string[] Categories { get; }

        /// <summary>
        /// Occurs when [application changed].
        /// </summary>
        event EventHandler ApplicationChanged;

        /// <summary>
        /// Occurs when [category changed].
        /// </summary>
        event EventHandler CategoryChanged;
    }
}
