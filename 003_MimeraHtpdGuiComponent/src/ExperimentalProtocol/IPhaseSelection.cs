using System;

namespace Mimera.Htpd.Gui.Component.ExperimentalProtocol
{
    /// <summary>
    /// Provider for the step list of the protocol. InsertStep takes a step type name, while
    /// DeleteStep takes no argument. CanDeleteStep reports whether deleting is allowed.
    /// </summary>
    public interface IPhaseSelection : IDisposable
    {
        /// <summary>
        /// Gets the list of available control items with their repeat numbers.
        /// </summary>
        CompositionSetup ControlItems { get; }

        /// <summary>
        ///  Inserts the step.
        /// </summary>
        /// <param name="type">
        /// The step type.
        /// </param>
        void InsertStep(string type);

        /// <summary>
        /// Deletes the step.
        /// </summary>
        void DeleteStep();

        /// <summary>
        /// Gets the Phase selection menu items.
        /// </summary>
        PhaseSelectionMenuItem[] MenuItems { get; }

        /// <summary>
        /// Gets the can delete step.
        /// </summary>
        bool CanDeleteStep { get; }

        /// <summary>
        /// Gets / Sets the the current selected step.
        /// </summary>
        int SelectedStep { get; set; }

        /// <summary>
        /// Occurs when [refresh].
        /// </summary>
        event EventHandler Refresh;
    }
}
