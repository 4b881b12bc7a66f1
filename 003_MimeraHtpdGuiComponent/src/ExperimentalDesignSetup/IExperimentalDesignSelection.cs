using System;

namespace Mimera.Htpd.Gui.Component.ExperimentalDesignSetup
{
    /// <summary>
    /// Defines the interface of a View for changing the Experimental Design.
    /// </summary>
    public interface IExperimentalDesignSelection : IDisposable
    {
        /// <summary>
        /// Gets the available designs.
        /// </summary>
        DesignSelectionItem[] Designs { get; }

        /// <summary>
        /// Gets the factor names.
        /// </summary>
        string[] FactorNames { get; }

        /// <summary>
        /// Gets or sets the index of the selected design.
        /// </summary>
        int SelectedDesign { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance can import design.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can import design; otherwise, <c>false</c>.
        /// </value>
        bool CanImportDesign { get; }

        /// <summary>
        /// Occurs when the available designs changed.
        /// </summary>
        event EventHandler AvailableDesignsChanged;

        /// <summary>
        /// Occurs when the available factor changed.
        /// </summary>
        event EventHandler AvailableFactorChanged;

        /// <summary>
        /// Gets the ICustomDesign provider used by the custom design wizard. That provider is also
        /// IDisposable.
        /// </summary>
        ICustomDesign GetCustomDesignDataProvider();
        /// <summary>
        /// Takes an ICustomDesign provider of the kind returned by GetCustomDesignDataProvider.
        /// </summary>
        void SaveCustomDesign(ICustomDesign provider);
    }
}
