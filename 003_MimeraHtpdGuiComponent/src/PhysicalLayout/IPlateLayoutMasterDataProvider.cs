using System;

namespace Mimera.Htpd.Gui.Component.PhysicalLayout
{
    /// <summary>
    /// Groups the provider that selects a plate layout with the provider that displays it.
    /// </summary>
    public interface IPlateLayoutMasterDataProvider : IDisposable
    {
        /// <summary>
        /// Gets the data provider to select the plate layout.
        /// </summary>
        ISelectPlateLayout PlateLayoutSelectionDataProvider { get; }

        /// <summary>
        /// Gets the data provider to show the plate layout.
        /// </summary>
        IDisplayPlateLayout PlateLayoutVisualizationDataProvider { get; }
    }
}
