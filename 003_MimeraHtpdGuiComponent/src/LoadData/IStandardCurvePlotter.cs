/*
 * Read-only, disposable view of a standard curve's fitted values, axis ranges and the X and Y
 * points behind them, plus a calculated flag.
 */
using System;

namespace Mimera.Htpd.Gui.Component.LoadData
{
    public interface IStandardCurvePlotter : IDisposable
    {
        double Intercept { get; }

        double CalibrationFactor { get; }

        double Slope { get; }

        double YRangeL { get; }

        double YRangeH { get; }

        double XRangeL { get; }

        double XRangeH { get; }

        /// <summary>
        /// Nothing shown here ties YValues and XValues to the same length.
        /// </summary>
        double[] YValues { get; }

        double[] XValues { get; }

        bool IsCalculated { get; }
    }
}
