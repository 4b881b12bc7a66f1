using System;
using System.Drawing;

namespace Mimera.Htpd.Gui.Component.PhysicalLayout
{
    /// <summary>
    /// Provider for drawing a plate layout. SelectedView and GetViewName take a view index, and
    /// ViewCount gives how many views exist. GetConditionNumbers returns a condition number for
    /// each cell of the selected view, and GetConditionColor maps such a number to its color. Check
    /// CanUseGradientColor before asking for gradient colors through UseGradientColor.
    /// </summary>
    public interface IDisplayPlateLayout : IDisposable
    {
        /// <summary>
        /// Gets the number of available view presets.
        /// </summary>
        int ViewCount { get; }

        /// <summary>
        /// Gets / Sets the index of the selected view.
        /// </summary>
        int SelectedView { get; set; }

        /// <summary>
        /// Gets whether or not the selected view is valid.
        /// </summary>
        bool IsSelectedViewValid { get; }

        /// <summary>
        /// Gets wherher it is valid to ask for gradient colors.
        /// </summary>
        bool CanUseGradientColor { get; }

        /// <summary>
        /// Gets or sets whether or not gradient colors should be used.
        /// </summary>
        bool UseGradientColor { get; set; }

        /// <summary>
        /// Gets the number of individual conditions in the plate.
        /// </summary>
        int ConditionCount { get; }

        /// <summary>
        /// Occurs when the number or names of available views change.
        /// </summary>
        event EventHandler AvailableViewsChanged;

        /// <summary>
        /// Occurs when the selectedview changes.
        /// </summary>
        event EventHandler SelectedViewChanged;

        /// <summary>
        /// Occurs when the display settings changed.
        /// </summary>
        event EventHandler DisplaySettingsChanged;

        /// <summary>
        /// Gets the name of a certain view.
        /// </summary>
        /// <param name="viewIndex">
        /// The index of the view that should be shown.
        /// </param>
        /// <returns>
        /// The name of the selected view.
        /// </returns>
        string GetViewName(int viewIndex);

        /// <summary>
        /// Gets the description for the available views.
        /// </summary>
        /// <returns></returns>
        string[][] GetDescriptions();

        /// <summary>
        /// Gets the condition numbers for the cells in the selected view.
        /// </summary>
        /// <returns>
        /// Condition numbers of the cells.
        /// </returns>
        int[][] GetConditionNumbers();

        /// <summary>
        /// Gets the color for a condition.
        /// </summary>
        /// <param name="colorNumber">
        /// The number of the condition to get the color for.
        /// </param>
        /// <returns>
        /// The Color of the condition.
        /// </returns>
        Color GetConditionColor(int colorNumber);
    }
}
