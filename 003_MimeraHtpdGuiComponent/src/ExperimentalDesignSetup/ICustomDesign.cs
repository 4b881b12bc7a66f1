using System;
using System.Data;
using System.Drawing;

namespace Mimera.Htpd.Gui.Component.ExperimentalDesignSetup
{
    /// <summary>
    /// Custom Design enum to identify the selected view in Service (Plate Visualizer or Overview)
    /// </summary>
    public enum CustomDesignDisplayType
    {
        /// <summary>
        /// WellPerFactorCombo is pinned to zero, so an unset CustomDesignDisplayType holds it.
        /// Conditions and Overview get 1 and 2 only from their order, so inserting a member here
        /// shifts their numeric values.
        /// </summary>
        WellPerFactorCombo = 0,
        Conditions,
        Overview,       // Factor Levels Overview
    };

    /// <summary>
    /// Define the interface for a provider for a Custom Design Plate.
    /// </summary>
    public interface ICustomDesignControl : IDisposable
    {
        /// <summary>
        /// Validation of this control's state, reported as one bool.
        /// ICustomDesign.DoSetupValidation instead returns the error descriptions as text. The
        /// control is IDisposable, so whoever holds it must dispose it.
        /// </summary>
        bool DoValidation();
    }

    /// <summary>
    /// Define the interface for a provider for a Custom Design Plate.
    /// </summary>
    public interface ICustomDesign : IDisposable
    {
        /// <summary>
        /// Gets or sets the source file path.
        /// </summary>
        /// <value>
        /// The source file path.
        /// </value>
        string SourceFilePath { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        string Description { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the factors.
        /// </summary>
        /// <value>
        /// The factors.
        /// </value>
        int Factors { get; set; }

        /// <summary>
        /// Gets or sets the replicates.
        /// </summary>
        /// <value>
        /// The replicates.
        /// </value>
        string Replicates { get; set; }

        /// <summary>
        /// Gets the views
        /// </summary>
        string[] Views { get; }

        /// <summary>
        /// Define the index of the selected view that should be displayed.
        /// </summary>
        int SelectedViewIndex { get; set; }

        /// <summary>
        /// Gets the validation data table for Custom design wizard
        /// </summary>
        /// <value>
        /// The validation data table.
        /// </value>
        DataTable ValidationDataTable { get; }

        /// <summary>
        /// Occurs when SelectedView has changed.
        /// </summary>
        event EventHandler SelectedViewChanged;

        /// <summary>
        /// Get the color of a cells number cell x+(y*16).
        /// </summary>
        /// <param name="colorIndex">Color-Index of Cell.</param>
        /// <returns>Color of a Cell.</returns>
        Color GetCellColor(int colorIndex);

        /// <summary>
        /// Does the setup validation for custom design wizard.
        /// </summary>
        /// <returns>The validation error descriptions</returns>
        string[] DoSetupValidation();

        /// <summary>
        /// Saves the custom design workspace.
        /// </summary>
        /// <returns></returns>
        bool SaveToWorkspace();

        /// <summary>
        /// Sets the save path.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        void SetSavePath(string filePath);

        /// <summary>
        /// Gets the selected view.
        /// </summary>
        /// <value>
        /// The selected view.
        /// </value>
        CustomDesignDisplayType SelectedView { get; }
    }
}
