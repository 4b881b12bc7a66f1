/*
 * Serves the calibration screen with the sample names and absorbance data types that can be
 * calibrated, and reads, checks and replaces the workspace's calibrations, which are keyed by
 * sample and data type. The Workspace passed to the constructor is the one the members read, and
 * the plotter provider and factor level service are built from it, owned here and disposed with
 * this provider. Saving a calibration through UpdateCalibration also clears AI data, marks the
 * workspace dirty and recomputes the application states.
 */
using System;
using System.Collections.Generic;
using Mimera.Htpd.Gui.Controls;
using Mimera.Htpd.MLC;
using Mimera.Htpd.PDC;

namespace Mimera.Htpd.Gui.DataProviders
{
    public class CalibrationDataProvider : BaseDataProvider
    {
        private StandardCurvePlotterDataProvider plotterDataProvider;
        private FactorLevelService factorLevelService;

        public CalibrationDataProvider(Workspace workspace)
        {
            Workspace = workspace;
            plotterDataProvider = new StandardCurvePlotterDataProvider(workspace);
            factorLevelService = new FactorLevelService(workspace.ExperimentalDesign);
        }

        public StandardCurvePlotterDataProvider PlotterDataProvider
        {
            get { return plotterDataProvider; }
        }

        public string[] Samples
        {
            get
            {
                List<string> result = new List<string>();
                Factor factor = null;
                // Sample names come from the design's Sample factor when both the design and that
                // factor exist. Otherwise they come from the Sample properties of Loading steps,
                // matched without regard to case. Either way duplicates are dropped and the list
                // is sorted before it is returned.
                if (Workspace.ExperimentalDesign != null) factor = Workspace.ExperimentalDesign.GetFactor(FactorNames.Sample);
                if (factor != null)
                {
                    foreach (string value in factorLevelService.GetAllValues(factor.PlaceholderId, ValueFormat.None, false))
                        if (!result.Contains(value)) result.Add(value);
                }
                else
                {
                    // NOTE: Backward compability...
                    foreach (ExpProtocolStep step in Workspace.ExperimentalProtocol.GetSteps(ExpProtocolStepTypes.Loading))
                    {
                        foreach (Property property in step.Properties)
                        {
                            if (property.Name.Equals(FactorNames.Sample, StringComparison.OrdinalIgnoreCase))
                            {
                                string value = property.Value;
                                if (!result.Contains(value)) result.Add(value);
                            }
                        }
                    }
                }
                result.Sort();
                return result.ToArray();
            }
        }

        public string[] DataTypes
        {
            get
            {
                List<string> result = new List<string>();
                foreach (ExpProtocolStep step in Workspace.ExperimentalProtocol.Steps)
                {
                    // Only steps whose type allows data collection add data types, so other steps
                    // are skipped even if they list collected types.
                    if (ExpProtocolService.IsDataCollectionPossible(step.Type))
                    {
                        foreach (string dataType in step.CollectedDataTypes)
                        {
                            // Only absorbance data types are offered for calibration (the
                            // factor turns absorbance into mass), and a type collected in
                            // several steps is listed once.
                            if (Workspace.ExperimentalProtocol.GetCollectionDataType(dataType).Type == DataType.Absorbance)
                            {
                                if (!result.Contains(dataType)) result.Add(dataType);
                            }
                        }
                    }
                }
                result.Sort();
                return result.ToArray();
            }
        }

        public bool CalibrationExists(string sample, string dataType)
        {
            Calibration calibration = Workspace.Calibrations.Get(sample, dataType);
            return calibration != null;
        }

        public bool CalibrationIsValid(string sample, string dataType)
        {
            Calibration calibration = Workspace.Calibrations.Get(sample, dataType);
            // A missing calibration counts as invalid. A standard curve needs both an absorbance
            // signal and a concentration series. A specified factor needs a factor that is neither
            // 0 nor NaN. Any other calibration type throws InvalidOperationException.
            if (calibration == null) return false;
            switch (calibration.CalibrationType)
            {
                case CalibrationType.StandardCurve:
                    if (calibration.AbsorbanceSignal == null || calibration.ConcentrationSeries == null) return false;
                    break;
                case CalibrationType.SpecifiedFactor:
                    if (calibration.CalibrationFactor == 0 || Double.IsNaN(calibration.CalibrationFactor)) return false;
                    break;
                default: throw new InvalidOperationException();
            }
            return true;
        }

        public Calibration GetCalibration(string sample, string dataType)
        {
            // When nothing is stored for the pair, a new Calibration for it is returned but not
            // added; it reaches the workspace only through UpdateCalibration.
            return Workspace.Calibrations.Get(sample, dataType) ?? new Calibration(sample, dataType);
        }

        public void UpdateCalibration(Calibration calibration)
        {
            // The stored entry for the same sample and data type is removed first, so the new one
            // replaces it. A calibration whose factor is 0 or NaN is not added back, so passing
            // one with a factor of 0 clears the pair.
            Workspace.Calibrations.Remove(calibration.Sample, calibration.DataType);
            if (calibration.CalibrationFactor != 0 && !Double.IsNaN(calibration.CalibrationFactor))
            {
                Workspace.Calibrations.Add(calibration);
            }

            // After any change, AI data is cleared, the workspace is flagged dirty and all states
            // are recomputed from the updated workspace.
            Workspace.ClearAIData();
            StateMachine.Instance.WorkspaceIsDirty = true;
            StateMachine.UpdateAllStates(Workspace);
        }

        protected override void Dispose(bool disposing)
        {
            // Calls after disposal do nothing, and the owned helpers are released only when
            // disposing is true.
            if (disposed) return;
            if (disposing)
            {
                plotterDataProvider.Dispose();
                plotterDataProvider = null;
                factorLevelService.Dispose();
                factorLevelService = null;
            }
           
            base.Dispose(disposing);
        }
    }
}
