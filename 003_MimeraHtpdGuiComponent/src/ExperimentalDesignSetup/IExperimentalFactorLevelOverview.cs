using System;

namespace Mimera.Htpd.Gui.Component.ExperimentalDesignSetup
{
    /// <summary>
    /// Provider to display setup physical plate factor levels.
    /// </summary>
    public interface IExperimentalFactorLevelOverview : IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether this instance has root factor.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has root factor; otherwise, <c>false</c>.
        /// </value>
        bool HasRootFactor { get; }

        /// <summary>
        /// Gets the name of the factor.
        /// </summary>
        string FactorName { get; }

        /// <summary>
        /// Gets the factor value string.
        /// </summary>
        string FactorValueString { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is not configured.
        /// </summary>
        bool IsNotConfigured { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is in use.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is in use; otherwise, <c>false</c>.
        /// </value>
        bool IsInUse { get; }

        /// <summary>
        /// Update View Values.
        /// </summary>
        /// <param name="dataProvider">Data provider for factor setting</param>
        void UpdateFactorLevelValues(IExperimentalFactorConfig dataProvider);

        /// <summary>
        /// Gets the data provider of the currently selected factor.
        /// </summary>
        IExperimentalFactorConfig ConfigDataProvider { get; }

        /// <summary>
        /// Occurs when a refresh of the view is required.
        /// </summary>
        event EventHandler Refresh;
    }
}
