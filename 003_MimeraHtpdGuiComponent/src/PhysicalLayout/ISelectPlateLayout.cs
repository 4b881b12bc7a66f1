using System;

namespace Mimera.Htpd.Gui.Component.PhysicalLayout
{
    /// <summary>
    /// Provider for choosing one of LayoutCount layouts. GetName and GetDescription take a layout
    /// index, the same kind of index SelectedLayout holds. SelectedLayoutChanged reports a new
    /// selection.
    /// </summary>
    public interface ISelectPlateLayout : IDisposable
    {
        /// <summary>
        /// Gets the number of availabe layouts.
        /// </summary>
        int LayoutCount { get; }

        /// <summary>
        /// Gets / Sets the index of the selected element.
        /// </summary>
        int SelectedLayout { get; set; }

        /// <summary>
        /// Occurs when the selection in the layout changes.
        /// </summary>
        event EventHandler SelectedLayoutChanged;

        /// <summary>
        /// Gets a simple name for the specified index element.
        /// </summary>
        /// <param name="layoutIndex">
        /// The index of this element.
        /// </param>
        /// <returns>
        /// The name of the element.
        /// </returns>
        string GetName(int layoutIndex);

        /// <summary>
        /// Gets a description for the specified index element.
        /// </summary>
        /// <param name="layoutIndex">
        /// The index of this element.
        /// </param>
        /// <returns>
        /// The description of the element.
        /// </returns>
        string GetDescription(int layoutIndex);
    }
}
