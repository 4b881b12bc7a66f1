using System;

namespace Mimera.Htpd.Gui.Component.ExperimentalDesignSetup
{
    /// <summary>
    /// Defines the interface for a factor data provider.
    /// </summary>
    public interface IExperimentalFactorSelection : IDisposable
    {
        /// <summary>
        /// Occurs when [custom factor selected].
        /// </summary>
        event EventHandler CustomFactorSelected;

        /// <summary>
        /// Occurs when [step combination changed].
        /// </summary>
        event EventHandler StepCombinationChanged;

        /// <summary>
        /// Occurs when [factor validated].
        /// </summary>
        event EventHandler FactorValidated;

        /// <summary>
        /// Occurs when [edit custom factor].
        /// </summary>
        event EventHandler EditCustomFactor;

        /// <summary>
        /// Gets a value indicating whether this instance is used.
        /// </summary>
        bool IsInUse { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is quantitative.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is quantitative; otherwise, <c>false</c>.
        /// </value>
        bool IsQuantitative { get; }

        /// <summary>
        /// Gets the selected factor index.
        /// </summary>
        /// <value>
        /// The selected factor index.
        /// </value>
        int SelectedFactorIndex { get; }

        /// <summary>
        /// Gets the selected step combination index.
        /// </summary>
        /// <value>
        /// The selected step combination index.
        /// </value>
        int SelectedStepCombinationIndex { get; }

        /// <summary>
        /// Gets the name of the custom factor.
        /// </summary>
        /// <value>
        /// The name of the custom factor.
        /// </value>
        string CustomFactorName { get; }

        /// <summary>
        /// Gets the custom factor unit.
        /// </summary>
        string CustomFactorUnit { get; }

        /// <summary>
        /// Gets a value indicating whether [custom factor is quantitative].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [custom factor is quantitative]; otherwise, <c>false</c>.
        /// </value>
        bool CustomFactorIsQuantitative { get; }

        /// <summary>
        /// Gets the factors.
        /// </summary>
        /// <value>
        /// The factors.
        /// </value>
        string[] AvailableFactors { get; }

        /// <summary>
        /// Gets the step combinations.
        /// </summary>
        string[] AvailableStepCombinations { get; }

        /// <summary>
        /// Sets the factor.
        /// </summary>
        /// <param name="index">The index in the available factors array.</param>
        void SetFactor(int index);

        /// <summary>
        /// The index is a position in AvailableStepCombinations, the same way SetFactor takes a
        /// position in AvailableFactors. The current choice is read back through
        /// SelectedStepCombinationIndex. Unlike SetCustomFactor, this returns nothing, so the
        /// caller gets no success flag.
        /// </summary>
        void SetStepCombination(int index);

        /// <summary>
        /// Sets the custom factor.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="unit">The unit.</param>
        /// <param name="isQuantitative">if set to <c>true</c> [is quantitative].</param>
        bool SetCustomFactor(string name, string unit, bool isQuantitative);
    }
}
