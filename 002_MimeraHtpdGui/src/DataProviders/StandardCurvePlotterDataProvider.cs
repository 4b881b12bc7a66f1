/*
 * Exposes a standard-curve fit to the plotting view by forwarding to one owned PlotterService.
 * Setting either the absorbance signal or the concentration series stores it on the service and
 * reruns its calculations. The fit results, axis ranges and flattened point arrays are then read
 * back from the service. Plate dimensions come from the workspace's plate type, and a liquid
 * volume held locally turns the fitted slope into a calibration factor.
 */
using Mimera.Htpd.Gui.Component.LoadData;
using Mimera.Htpd.MLC;
using Mimera.Htpd.PDC;

namespace Mimera.Htpd.Gui.DataProviders
{

    public class StandardCurvePlotterDataProvider : BaseDataProvider, IStandardCurvePlotter
    {
        /// <summary>
        /// Owned by this provider: Reset replaces it and Dispose disposes it and sets it to null,
        /// after which every forwarding property throws NullReferenceException.
        /// </summary>
        private PlotterService plotterService;
        private float liquidVolume;

        public StandardCurvePlotterDataProvider(Workspace workspace)
        {
            plotterService = new PlotterService();
            this.Workspace = workspace;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                plotterService.Dispose();
                plotterService = null;
            }

            base.Dispose(disposing);
        }

        public int PlateRows
        {
            get
            {
                // With no plate type chosen yet, the row count falls back to 8, paired with 12
                // columns below.
                if (Workspace.PlateType == null)
                {
                    return 8;
                }
                return Workspace.PlateType.Rows;
            }
        }

        public int PlateColumns
        {
            get
            {
                if (Workspace.PlateType == null)
                {
                    return 12;
                }
                return Workspace.PlateType.Columns;
            }
        }

        public double MaxError
        {
            get { return plotterService.MaxError; }
        }

        public double R2
        {
            get { return plotterService.R2; }
        }

        public float[][] AbsorbanceSignal
        {
            get { return plotterService.AbsorbanceSignal; }
            set
            {
                plotterService.AbsorbanceSignal = value;
                // Each setter reruns the whole calculation, so assigning both inputs calculates
                // twice, and the first run sees whatever the other input held before.
                plotterService.PerformCalculations();
            }
        }

        public float[][] ConcentrationSeries
        {
            get { return plotterService.ConcentrationSeries; }
            set
            {
                plotterService.ConcentrationSeries = value;
                plotterService.PerformCalculations();
            }
        }

        public float LiquidVolume
        {
            get { return liquidVolume; }
            set { liquidVolume = value; }
        }

        public double Intercept
        {
            get { return plotterService.Intercept; }
        }

        public double Slope
        {
            get { return plotterService.Slope; }
        }

        public double CalibrationFactor
        {
            // Slope is divided by the locally stored volume, e.g. slope 0.5 and volume 2 give
            // 0.25; while LiquidVolume is still 0 this double division yields infinity or NaN
            // rather than throwing.
            get { return plotterService.Slope / liquidVolume; }
        }

        public double RMS
        {
            get { return plotterService.RMS; }
        }

        public double YRangeL
        {
            get { return plotterService.YRangeL; }
        }

        public double YRangeH
        {
            get { return plotterService.YRangeH; }
        }

        public double XRangeL
        {
            get { return plotterService.XRangeL; }
        }

        public double XRangeH
        {
            get { return plotterService.XRangeH; }
        }

        public double[] YValues
        {
            get { return plotterService.FlatDataPoints; }
        }

        public double[] XValues
        {
            get { return plotterService.FlatConcentrationSeries; }
        }

        public bool IsCalculated
        {
            // True once both inputs are non-null; it does not check what PerformCalculations
            // produced.
            get { return plotterService.AbsorbanceSignal != null && plotterService.ConcentrationSeries != null; }
        }

        public void Reset()
        {
            // Only the service is replaced; LiquidVolume keeps its value across a reset.
            plotterService = new PlotterService();
        }
    }
}
