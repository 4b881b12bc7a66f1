using System;
using System.Data;

namespace Mimera.Htpd.Gui.Component.ExperimentalDesignSetup
{
    /// <summary>
    /// Provider to set up physical plate factor levels.
    /// </summary>
    public interface IExperimentalFactorConfig : IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether this instance is not configured.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is not configured; otherwise, <c>false</c>.
        /// </value>
        bool IsNotConfigured { get; }

        /// <summary>
        /// Gets the factor unit.
        /// </summary>
        string FactorUnit { get; }

        /// <summary>
        /// Gets the factor name and phase.
        /// </summary>
        string FactorNameAndPhase { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is range defined.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is range defined; otherwise, <c>false</c>.
        /// </value>
        bool IsRangeDefined { get; }

        /// <summary>
        /// Gets or sets the range_ minimum.
        /// </summary>
        float RangeMin { get; set; }

        /// <summary>
        /// Gets or sets the range_ maximum.
        /// </summary>
        float RangeMax { get; set; }

        /// <summary>
        /// Gets the values table.
        /// </summary>
        DataTable ValuesTable { get; }

        /// <summary>
        /// Gets the root level index. This property takes into account the fact that
        /// master root levels (index 0 to n) are no longer consecutive numbers, because
        /// direct injection levels have been added to the total list in N+1,10,11,12...
        /// </summary>
        int SelectedRootLevel { get; }

        /// <summary>
        /// Gets / Sets index of slection for root level completed.
        /// </summary>
        int SelectedRootLevelIndex { get; set; }

        /// <summary>
        /// Gets / Sets selected value from Root Level drop down list in HIC design.
        /// </summary>
        int SelectedRootHicLevelIndex { get; set; }

        /// <summary>
        /// Sets level for which we are doing validation.
        /// Used currently only during HIC design.
        /// First select the level and then call DoValidation, to update internal fields.
        /// </summary>
        int SelectedRootLevelDuringValidation { set; }

        /// <summary>
        /// Gets a value indicating whether [same range equals yes].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [same range equals yes]; otherwise, <c>false</c>.
        /// </value>
        bool UseSameRange { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is quantitative.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is quantitative; otherwise, <c>false</c>.
        /// </value>
        bool IsQuantitative { get; }

        /// <summary>
        /// Gets a value indicating whether [have cell value errors].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [have cell value errors]; otherwise, <c>false</c>.
        /// </value>
        bool HaveCellValueErrors { get; }

        /// <summary>
        /// Master root level descriptions, will not include direct injection levels.
        /// </summary>
        RootLevelItems[] RootLevels { get; }

        /// <summary>
        /// All root levels including HIC for Physical Layout > Factor level page.
        /// </summary>
        RootLevelItems[] RootLevelsInHICDesign { get; }

        /// <summary>
        /// Checks whether a given cell has a value error.
        /// </summary>
        /// <param name="tableName">Table Name - values: FactorGrid, MetaDataGrid</param>
        /// <param name="rowIndex">row index.</param>
        /// <param name="columnIndex">column index.</param>
        /// <returns>Boolean error value</returns>
        bool IsValueError(string tableName, int rowIndex, int columnIndex);

        /// <summary>
        /// Clears the range values.
        /// </summary>
        void ClearRangeValues();

        /// <summary>
        /// Occurs when [view changed].
        /// </summary>
        event EventHandler ViewChanged;

        /// <summary>
        /// Occurs when [values changed].
        /// </summary>
        event EventHandler ValuesChanged;

        /// <summary>
        /// Occurs when [values validated].
        /// </summary>
        event EventHandler ValuesValidated;

        /// <summary>
        /// Checks whether the design has a HIC root factor.
        /// </summary>
        /// <returns>true, if design is HIC; false,otherwise.</returns>
        bool WhetherDesignHasHICRootFactor();

        /// <summary>
        /// Whether HTPF application type is screening plate type.
        /// </summary>
        /// <returns>true, if screening plate type; false, otherwise.</returns>
        bool WhetherPlateTypeIsScreening();

        /// <summary>
        /// Gets a value indicating whether the current root factor is HIC.
        /// </summary>
        bool IsCurrentRootFactorIsHIC { get; }
    }
}
