/*
 * Builds a per-well DataTable of factor settings, loaded sample amounts, calibrated masses per
 * protocol step and derived totals, yields, recoveries and binding capacities for the experiment
 * held in a Workspace. CreateMassTable runs a fixed sequence. SetupColumns decides which columns
 * exist and records the name lists and maps. LoadMassData turns each step's data into mass
 * matrices through a CalibrationService, and CalculateMassTotals sums those matrices per step
 * type. The per-well loop then reads these shared fields by matrix row and column, and an optional
 * pass at the end converts masses to percent of the loaded amount. The instance owns its condition
 * maps and factor level service and releases them in Dispose.
 */
using Mimera.Htpd.MLC;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace Mimera.Htpd.PDC
{
    /// <summary>
    /// Builds the mass table for the wells of an experiment.
    /// </summary>
    public class MassTableService : IDisposable
    {
        #region Constants

        /// <summary>
        /// Name of response: Row.
        /// </summary>
        public const string COLNAME_ROW = "Row";

        /// <summary>
        /// Name of response: Column.
        /// </summary>
        public const string COLNAME_COLUMN = "Column";

        /// <summary>
        /// Name of response: Total loaded amount (µg).
        /// </summary>
        public const string COLNAME_LOADED_TOTAL = "Total loaded amount (µg)";

        /// <summary>
        /// Name of response: Resin volume (µL).
        /// </summary>
        public const string COLNAME_RESIN_VOLUME = "Resin volume (µL)";

        /// <summary>
        /// Name of response: Flow through total (µg).
        /// </summary>
        public const string COLNAME_FLOWTHROUGH_TOTAL = "Flow through total (µg)";

        /// <summary>
        /// Name of response: Flow through total (%).
        /// </summary>
        public const string COLNAME_FLOWTHROUGH_TOTAL_PERCENT = "Flow through total (%)";

        /// <summary>
        /// Name of response: Retained mass (µg).
        /// </summary>
        public const string COLNAME_RETAINED = "Retained mass (µg)";

        /// <summary>
        /// Name of response: Retained mass (%).
        /// </summary>
        public const string COLNAME_RETAINED_PERCENT = "Retained mass (%)";

        /// <summary>
        /// Name of response: Wash total (µg).
        /// </summary>
        public const string COLNAME_WASH_TOTAL = "Wash total (µg)";

        /// <summary>
        /// Name of response: Wash total (%).
        /// </summary>
        public const string COLNAME_WASH_TOTAL_PERCENT = "Wash total (%)";

        /// <summary>
        /// Name of response: Intermediate wash total (µg).
        /// </summary>
        public const string COLNAME_INTWASH_TOTAL = "Intermediate Wash total (µg)";

        /// <summary>
        /// Name of response: Intermediate wash total (%).
        /// </summary>
        public const string COLNAME_INTWASH_TOTAL_PERCENT = "Intermediate Wash total (%)";

        /// <summary>
        /// Name of response: Elution total (µg).
        /// </summary>
        public const string COLNAME_ELUTION_TOTAL = "Elution total (µg)";

        /// <summary>
        /// Name of response: Elution total (%).
        /// </summary>
        public const string COLNAME_ELUTION_TOTAL_PERCENT = "Elution total (%)";

        /// <summary>
        /// Name of response: Strip total (µg).
        /// </summary>
        public const string COLNAME_STRIP_TOTAL = "Strip total (µg)";

        /// <summary>
        /// Name of response: Strip total (%).
        /// </summary>
        public const string COLNAME_STRIP_TOTAL_PERCENT = "Strip total (%)";

        /// <summary>
        /// Name of response: Binding capacity (flow through; adjusted).
        /// </summary>
        public const string COLNAME_BC_FLOWTHROUGH_ADJUSTED = "Binding capacity [flow through; adjusted] (µg/µL)";

        /// <summary>
        /// Name of response: Binding capacity (flow through).
        /// </summary>
        public const string COLNAME_BC_FLOWTHROUGH = "Binding capacity [flow through] (µg/µL)";

        /// <summary>
        /// Name of response: Binding capacity (elution).
        /// </summary>
        public const string COLNAME_BC_ELUTION = "Binding capacity [elution] (µg/µL)";

        /// <summary>
        /// Name of response: Yield (elution).
        /// </summary>
        public const string COLNAME_YIELD_PERCENT = "Yield [elution] (%)";

        /// <summary>
        /// Name of response: Yield (Flow through).
        /// </summary>
        public const string COLNAME_YIELD_FLOW = "Yield [flow through] (%)";

        /// <summary>
        /// Name of response: Recovery (%).
        /// </summary>
        public const string COLNAME_RECOVERY_PERCENT = "Recovery (%)";

        /// <summary>
        /// Name of response: Recovered mass (µg).
        /// </summary>
        public const string COLNAME_RECOVERED_MASS = "Recovered mass (µg)";
        #endregion

        #region Fields
        /// <summary>
        /// Source of the design, protocol, experimental data and plate type; it is read on every
        /// table build and cleared in Dispose.
        /// </summary>
        private Workspace workspace;

        /// <summary>
        /// Binding conditions map.
        /// </summary>
        private ExpConditionMap conditionMap;

        /// <summary>
        /// Factor level service.
        /// </summary>
        private FactorLevelService factorLevelService;

        /// <summary>
        /// Column names for sample concentration, sample volume and loaded amount of each loading step.
        /// </summary>
        private List<string> loadingStepColumnNames;

        /// <summary>
        /// Factor column names in the exact order SetupColumns added them. The ordinal of the first
        /// one is where FillFactorValueColumns starts writing factor cells by position.
        /// </summary>
        private List<string> factorColumnNames;

        /// <summary>
        /// Map from protocol step to column name for mass.
        /// </summary>
        private Dictionary<Step, string> massColumnNameByStep;

        /// <summary>
        /// The five step types that get an entry in totalMassByStepType. CreateMassTable looks
        /// totals up by these keys, so each of them must stay in this list.
        /// </summary>
        private static readonly ExpProtocolStepTypes[] stepTypesWhereMassDataMayBeLoaded = { ExpProtocolStepTypes.Loading,
                                                                                           ExpProtocolStepTypes.Wash,
                                                                                           ExpProtocolStepTypes.IntWash,
                                                                                           ExpProtocolStepTypes.Elution,
                                                                                           ExpProtocolStepTypes.Strip
                                                                                         };

        /// <summary>
        /// Mass data from individual protocol steps.
        /// </summary>
        private Dictionary<Step, DataMatrix> massDataByStep;

        /// <summary>
        /// Mass data from summed stepwise dimensions.
        /// </summary>
        private Dictionary<ExpProtocolStepTypes, DataMatrix> totalMassByStepType;

        /// <summary>
        /// Generic response data.
        /// </summary>
        private Dictionary<string, CollectionDataMatrix> genericResponseValuesByColumnName;

        /// <summary>
        /// Condition map for per-well sample loading values. It is created on first use by
        /// GetLoadingConditionsMap, reused for later wells and disposed in Dispose.
        /// </summary>
        private ExpConditionMap cachedLoadingConditionsMap;
        #endregion

        #region Constructor & Destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="MassTableService" /> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public MassTableService(Workspace workspace)
        {
            this.workspace = workspace;
            // The full condition map supplies the well list, the condition tag per well and the
            // factor levels. It is owned by this instance and disposed in Dispose.
            this.conditionMap = ExpConditionMap.CreateFullMap(workspace.ExperimentalDesign);
            this.factorLevelService = new FactorLevelService(workspace.ExperimentalDesign);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);

            // Suppressing finalization keeps the runtime from calling a finalizer for an object
            // whose resources Dispose has already released.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged
        /// resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Each owned object is disposed only when disposing is true, but the reference is
            // nulled in either case. Because of the null checks, a second call finds nothing left
            // to dispose.
            this.workspace = null;

            if (this.conditionMap != null)
            {
                if (disposing)
                {
                    this.conditionMap.Dispose();
                }

                this.conditionMap = null;
            }

            if (this.factorLevelService != null)
            {
                if (disposing)
                {
                    this.factorLevelService.Dispose();
                }

                this.factorLevelService = null;
            }

            // These fields are rebuilt on every CreateMassTable call, so clearing them only drops
            // references.
            this.factorColumnNames = null;
            this.massColumnNameByStep = null;
            this.massDataByStep = null;
            this.totalMassByStepType = null;
            this.genericResponseValuesByColumnName = null;

            // The cached loading map may never have been created, because GetLoadingConditionsMap
            // builds it only when a sample-loading property value needs unpacking.
            if (this.cachedLoadingConditionsMap != null)
            {
                if (disposing)
                {
                    this.cachedLoadingConditionsMap.Dispose();
                }

                this.cachedLoadingConditionsMap = null;
            }
        }

        /// <summary>
        /// Gets the response columns.
        /// </summary>
        /// <value>
        /// The response columns.
        /// </value>
        public static String[] ResponseColumns
        {
            get
            {
                // A new array is built on each access, so callers can change it without affecting
                // later reads. It holds the six derived ratio column names, not the mass columns.
                return new List<string>
                    {
                        MassTableService.COLNAME_BC_FLOWTHROUGH_ADJUSTED,
                        MassTableService.COLNAME_BC_FLOWTHROUGH,
                        MassTableService.COLNAME_BC_ELUTION,
                        MassTableService.COLNAME_YIELD_PERCENT,
                        MassTableService.COLNAME_YIELD_FLOW,
                        MassTableService.COLNAME_RECOVERY_PERCENT
                    }.ToArray();
            }
        }

        /// <summary>
        /// Gets the generic response columns.
        /// </summary>
        /// <value>
        /// The generic response columns.
        /// </value>
        public string[] GenericResponseColumns
        {
            get
            {
                // Names come from GetColumnNameForGenericResponse, the same helper SetupColumns
                // uses, so this list matches the generic response columns of a table built from
                // the same workspace.
                List<string> genericResponseColumns = new List<string>();
                foreach (ExpDataFromStep stepData in workspace.ExperimentalData)
                {
                    foreach (ExpDataItem dataItem in stepData.DataItems)
                    {
                        CollectionDataType dataType = workspace.ExperimentalProtocol.GetCollectionDataType(dataItem.DataType);
                        if (dataType.Type == DataType.Generic)
                        {
                            genericResponseColumns.Add(GetColumnNameForGenericResponse(stepData, dataType));
                        }
                    }
                }
                return genericResponseColumns.ToArray();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates the mass table -- showing mass for each well.
        /// </summary>
        /// <param name="leaveOutExcluded">
        /// Whether wells which have been marked as out-of-the-ordinary should be
        /// left out.
        /// </param>
        /// <returns>The mass table.</returns>
        public DataTable CreateMassTable(bool leaveOutExcluded)
        {
            // Shows mass in µg; this is the overload below with percent display turned off.
            return this.CreateMassTable(leaveOutExcluded, false);
        }

        /// <summary>
        /// Creates the mass table -- showing (mg or %) for each well.
        /// </summary>
        /// <param name="leaveOutExcluded">
        /// Whether wells which have been marked as out-of-the-ordinary should be
        /// left out.
        /// </param>
        /// <param name="showMassInPercent">
        /// Whether or not mass is shown in percent of total loaded mass. If this is false then mass is shown in µg
        /// </param>
        /// <returns>The mass table.</returns>
        public DataTable CreateMassTable(bool leaveOutExcluded, bool showMassInPercent)
        {
            // The order matters. SetupColumns fills the name lists and maps the row loop uses,
            // LoadMassData fills massDataByStep, and CalculateMassTotals reads massDataByStep to
            // build totalMassByStepType.
            DataTable massTable = CreateEmptyTable();

            this.SetupColumns(massTable, showMassInPercent);
            this.LoadMassData(leaveOutExcluded);
            this.CalculateMassTotals();

            // Without a plate type, the table is returned with its columns but no rows.
            if (this.workspace.PlateType != null)
            {
                // define columns
                DataColumn rowColumn = massTable.Columns[MassTableService.COLNAME_ROW];
                DataColumn colColumn = massTable.Columns[MassTableService.COLNAME_COLUMN];
                DataColumn loadedTotalColumn = massTable.Columns[MassTableService.COLNAME_LOADED_TOTAL];
                DataColumn resinVolumeColumn = massTable.Columns[MassTableService.COLNAME_RESIN_VOLUME];

                DataColumn flowThroughTotalColumn = massTable.Columns[MassTableService.COLNAME_FLOWTHROUGH_TOTAL];
                DataColumn washTotalColumn = massTable.Columns[MassTableService.COLNAME_WASH_TOTAL];
                DataColumn intWashTotalColumn = massTable.Columns[MassTableService.COLNAME_INTWASH_TOTAL];
                DataColumn elutionTotalColumn = massTable.Columns[MassTableService.COLNAME_ELUTION_TOTAL];
                DataColumn stripTotalColumn = massTable.Columns[MassTableService.COLNAME_STRIP_TOTAL];
                DataColumn bindingTotalColumn = massTable.Columns[MassTableService.COLNAME_RETAINED];
                DataColumn recoveredMassColumn = massTable.Columns[MassTableService.COLNAME_RECOVERED_MASS];
                DataColumn yieldPercentColumn = massTable.Columns[MassTableService.COLNAME_YIELD_PERCENT];
                DataColumn yieldFlowColumn = massTable.Columns[MassTableService.COLNAME_YIELD_FLOW];
                DataColumn recoveryPercentColumn = massTable.Columns[MassTableService.COLNAME_RECOVERY_PERCENT];
                DataColumn bindingCapFlowThroughColumn = massTable.Columns[MassTableService.COLNAME_BC_FLOWTHROUGH];
                DataColumn bindingCapFlowThroughAdjustedColumn =
                    massTable.Columns[MassTableService.COLNAME_BC_FLOWTHROUGH_ADJUSTED];
                DataColumn bindingCapElutionColumn = massTable.Columns[MassTableService.COLNAME_BC_ELUTION];

                // In percent mode the total variables point at the "(%)" columns, but the loop
                // still writes µg into them. The percent pass after all rows are added converts
                // them. The ratio columns read the matrices directly and are unaffected.
                if (showMassInPercent)
                {
                    flowThroughTotalColumn = massTable.Columns[MassTableService.COLNAME_FLOWTHROUGH_TOTAL_PERCENT];
                    bindingTotalColumn = massTable.Columns[MassTableService.COLNAME_RETAINED_PERCENT];
                    washTotalColumn = massTable.Columns[MassTableService.COLNAME_WASH_TOTAL_PERCENT];
                    intWashTotalColumn = massTable.Columns[MassTableService.COLNAME_INTWASH_TOTAL_PERCENT];
                    elutionTotalColumn = massTable.Columns[MassTableService.COLNAME_ELUTION_TOTAL_PERCENT];
                    stripTotalColumn = massTable.Columns[MassTableService.COLNAME_STRIP_TOTAL_PERCENT];
                }

                // create rows, set key info process values
                foreach (string well in conditionMap.Wells)
                {
                    DataRow row = massTable.NewRow();
                    // For well "B12" the row cell gets "B" and the column cell gets 12. Parsing
                    // assumes a single-letter row followed by a decimal column number, and
                    // int.Parse throws on anything else.
                    row[rowColumn] = well.Substring(0, 1); // e.g. A1 -> A
                    row[colColumn] = int.Parse(well.Substring(1), CultureInfo.InvariantCulture); // e.g. A1 -> 1
                    // 'B' - 'A' gives 1. The matrix reads below use colIndex - 1, so well B12 maps
                    // to matrix row 1, column 11, which makes the matrices zero-based on both
                    // axes.
                    int rowIndex = ((string)row[rowColumn])[0] - 'A'; // convert row to int
                    int colIndex = (int)row[colColumn];

                    // Factor cells are written by position from the first factor column's ordinal,
                    // which requires at least one factor column to exist.
                    FillFactorValueColumns(conditionMap.GetConditionTagByWell(well), row, massTable.Columns[this.factorColumnNames[0]].Ordinal);

                    // Both arrays hold one entry per loading run, counting repeats, and
                    // FillLoadingStepColumns checks that their lengths match each other and the
                    // column list.
                    float[] sampleConcentrations = GetSampleConcentrations(well);
                    float[] sampleVolumes = GetSampleVolumes(well);

                    FillLoadingStepColumns(sampleConcentrations, sampleVolumes, row);

                    // try to get resin volume, but only write value if succesful
                    float resinVolume = GetResinVolume(well);

                    // NaN means no resin volume is known for this well, so the cell stays empty.
                    // The NaN is still used in the binding capacity formulas below, where it makes
                    // those results NaN and they are skipped.
                    if (!float.IsNaN(resinVolume))
                    {
                        row[resinVolumeColumn] = resinVolume;
                    }

                    // columns for mass by optimization step
                    foreach (Step stepType in massDataByStep.Keys)
                    {
                        float mass = massDataByStep[stepType].GetDataPoint(rowIndex, colIndex - 1);
                        if (!float.IsNaN(mass))
                        {
                            row[massColumnNameByStep[stepType]] = mass;
                        }
                    }

                    // generic response columns
                    foreach (string genericResponseColumnName in genericResponseValuesByColumnName.Keys)
                    {
                        float value = float.NaN;
                        // The exclusion flag is checked only when leaveOutExcluded is set; an
                        // excluded well keeps value at NaN and its cell stays empty.
                        if (!leaveOutExcluded || !genericResponseValuesByColumnName[genericResponseColumnName].IsExcluded(rowIndex, colIndex - 1))
                        {
                            value = ((DataMatrix)genericResponseValuesByColumnName[genericResponseColumnName]).GetDataPoint(rowIndex, colIndex - 1);
                        }

                        if (!float.IsNaN(value))
                        {
                            row[genericResponseColumnName] = value;
                        }
                    }

                    // The retained-mass column exists only for a single loading run, where
                    // sampleVolumes[0] is that run's volume.
                    if (bindingTotalColumn != null)
                    {
                        double lostMass = this.totalMassByStepType[ExpProtocolStepTypes.Loading].GetDataPoint(rowIndex, colIndex - 1);
                        double adjustedMass = AdjustedMass(lostMass, sampleVolumes[0], resinVolume);

                        if (!double.IsNaN(adjustedMass) && !double.IsNaN(lostMass))
                        {
                            // Retained mass is the adjusted flow-through minus the measured
                            // flow-through. For example, if AdjustedMass scales 200 µg up to 260
                            // µg, the cell gets 60.
                            row[bindingTotalColumn] = (float)(adjustedMass - lostMass);
                        }
                    }

                    // columns for total mass by protocol step type
                    if (flowThroughTotalColumn != null)
                    {
                        // Each total is written only when it is a number, and only when its column
                        // exists. A column exists only when SetupColumns found a step of that type
                        // with data.
                        if (!float.IsNaN(this.totalMassByStepType[ExpProtocolStepTypes.Loading].GetDataPoint(rowIndex, colIndex - 1)))
                        {
                            row[flowThroughTotalColumn] = this.totalMassByStepType[ExpProtocolStepTypes.Loading].GetDataPoint(rowIndex, colIndex - 1);
                        }
                    }

                    if (washTotalColumn != null)
                    {
                        if (!float.IsNaN(this.totalMassByStepType[ExpProtocolStepTypes.Wash].GetDataPoint(rowIndex, colIndex - 1)))
                        {
                            row[washTotalColumn] = this.totalMassByStepType[ExpProtocolStepTypes.Wash].GetDataPoint(rowIndex, colIndex - 1);
                        }
                    }

                    if (intWashTotalColumn != null)
                    {
                        if (!float.IsNaN(this.totalMassByStepType[ExpProtocolStepTypes.IntWash].GetDataPoint(rowIndex, colIndex - 1)))
                        {
                            row[intWashTotalColumn] = this.totalMassByStepType[ExpProtocolStepTypes.IntWash].GetDataPoint(rowIndex, colIndex - 1);
                        }
                    }

                    if (elutionTotalColumn != null)
                    {
                        if (!float.IsNaN(this.totalMassByStepType[ExpProtocolStepTypes.Elution].GetDataPoint(rowIndex, colIndex - 1)))
                        {
                            row[elutionTotalColumn] = this.totalMassByStepType[ExpProtocolStepTypes.Elution].GetDataPoint(rowIndex, colIndex - 1);
                        }
                    }

                    if (stripTotalColumn != null)
                    {
                        if (!float.IsNaN(this.totalMassByStepType[ExpProtocolStepTypes.Strip].GetDataPoint(rowIndex, colIndex - 1)))
                        {
                            row[stripTotalColumn] = this.totalMassByStepType[ExpProtocolStepTypes.Strip].GetDataPoint(rowIndex, colIndex - 1);
                        }
                    }

                    // The sum includes only step types whose total column exists. A single NaN
                    // among them makes the sum NaN, which leaves the cell empty. With no such
                    // columns the sum stays 0 and 0 is written.
                    double recoveredMass = 0;
                    if (flowThroughTotalColumn != null)
                    {
                        recoveredMass += this.totalMassByStepType[ExpProtocolStepTypes.Loading].GetDataPoint(rowIndex, colIndex - 1);
                    }

                    if (washTotalColumn != null)
                    {
                        recoveredMass += this.totalMassByStepType[ExpProtocolStepTypes.Wash].GetDataPoint(rowIndex, colIndex - 1);
                    }

                    if (intWashTotalColumn != null)
                    {
                        recoveredMass += this.totalMassByStepType[ExpProtocolStepTypes.IntWash].GetDataPoint(rowIndex, colIndex - 1);
                    }

                    if (elutionTotalColumn != null)
                    {
                        recoveredMass += this.totalMassByStepType[ExpProtocolStepTypes.Elution].GetDataPoint(rowIndex, colIndex - 1);
                    }

                    if (stripTotalColumn != null)
                    {
                        recoveredMass += this.totalMassByStepType[ExpProtocolStepTypes.Strip].GetDataPoint(rowIndex, colIndex - 1);
                    }

                    if (!double.IsNaN(recoveredMass))
                    {
                        row[recoveredMassColumn] = (float)recoveredMass;
                    }

                    // This reads back the loaded total that FillLoadingStepColumns wrote earlier
                    // in this iteration. An empty cell becomes NaN, which makes every ratio below
                    // NaN, so none of them are written.
                    float loadedMass = row.IsNull(loadedTotalColumn) ? float.NaN : (float)row[loadedTotalColumn];

                    // The yield columns exist only when an elution step was found, so the elution
                    // total is always read here when the column exists.
                    if (yieldPercentColumn != null && flowThroughTotalColumn != null)
                    {
                        double elutionMass = 0;
                        double flowLostMass = 0;
                        double washMass = 0;

                        if (elutionTotalColumn != null)
                        {
                            elutionMass = this.totalMassByStepType[ExpProtocolStepTypes.Elution].GetDataPoint(rowIndex, colIndex - 1);
                        }

                        if (flowThroughTotalColumn != null)
                        {
                            flowLostMass = this.totalMassByStepType[ExpProtocolStepTypes.Loading].GetDataPoint(rowIndex, colIndex - 1);
                        }

                        if (washTotalColumn != null)
                        {
                            washMass = this.totalMassByStepType[ExpProtocolStepTypes.Wash].GetDataPoint(rowIndex, colIndex - 1);
                            // A missing wash value counts as no wash loss, whereas a NaN
                            // flow-through or elution leaves the yield unwritten.
                            if (double.IsNaN(washMass))
                            {
                                washMass = 0;
                            }
                        }

                        // Example: loaded 1000, flow-through 200, wash 50 and elution 600 give 100
                        // × 600 / 750 = 80 %. A zero denominator gives infinity, which the check
                        // below skips.
                        double yieldPercent = 100 * (elutionMass / (loadedMass - flowLostMass - washMass));

                        if (!double.IsNaN(yieldPercent) && !double.IsInfinity(yieldPercent))
                        {
                            row[yieldPercentColumn] = (float)yieldPercent;
                        }
                    }

                    if (yieldFlowColumn != null && flowThroughTotalColumn != null && loadedTotalColumn != null)
                    {
                        double flowMass = 0;

                        flowMass = this.totalMassByStepType[ExpProtocolStepTypes.Loading].GetDataPoint(rowIndex, colIndex - 1);

                        if (!double.IsNaN(loadedMass))
                        {
                            // Example: 200 µg flow-through of 1000 µg loaded gives 20 %.
                            double yieldPercentFlow = 100 * flowMass / loadedMass;
                            if (!double.IsNaN(yieldPercentFlow) && !double.IsInfinity(yieldPercentFlow))
                            {
                                row[yieldFlowColumn] = (float)yieldPercentFlow;
                            }
                        }
                    }

                    if (recoveryPercentColumn != null)
                    {
                        // Example: 900 µg recovered of 1000 µg loaded gives 90 %. A loaded mass of
                        // 0 gives infinity or NaN, and the cell is skipped.
                        double recoveryPercent = 100 * recoveredMass / loadedMass;
                        if (!double.IsNaN(recoveryPercent) && !double.IsInfinity(recoveryPercent))
                        {
                            row[recoveryPercentColumn] = (float)recoveryPercent;
                        }
                    }

                    if (bindingCapFlowThroughColumn != null)
                    {
                        // This is mass taken up per µL of resin. Example: (1000 − 200) / 20 µL =
                        // 40 µg/µL.
                        double bindingCapFlow = (loadedMass - this.totalMassByStepType[ExpProtocolStepTypes.Loading].GetDataPoint(rowIndex, colIndex - 1)) /
                            resinVolume;
                        if (!double.IsNaN(bindingCapFlow) && !double.IsInfinity(bindingCapFlow))
                        {
                            row[bindingCapFlowThroughColumn] = (float)bindingCapFlow;
                        }
                    }

                    if (bindingCapFlowThroughAdjustedColumn != null)
                    {
                        double lostMass = this.totalMassByStepType[ExpProtocolStepTypes.Loading].GetDataPoint(rowIndex, colIndex - 1);
                        // Same adjustment as the retained-mass column, so this capacity equals
                        // retained mass subtracted from the bound amount, divided by resin volume.
                        double adjustedMass = AdjustedMass(lostMass, sampleVolumes[0], resinVolume);

                        double bindingCapFlowAdjusted = (loadedMass - adjustedMass) / resinVolume;
                        if (!double.IsNaN(bindingCapFlowAdjusted) && !double.IsInfinity(bindingCapFlowAdjusted))
                        {
                            row[bindingCapFlowThroughAdjustedColumn] = (float)bindingCapFlowAdjusted;
                        }
                    }

                    if (bindingCapElutionColumn != null)
                    {
                        // Eluted mass per µL of resin. Example: 600 µg / 20 µL = 30 µg/µL.
                        double bindingCapElution = this.totalMassByStepType[ExpProtocolStepTypes.Elution].GetDataPoint(rowIndex, colIndex - 1) / resinVolume;
                        if (!double.IsNaN(bindingCapElution) && !double.IsInfinity(bindingCapElution))
                        {
                            row[bindingCapElutionColumn] = (float)bindingCapElution;
                        }
                    }

                    // The row is added only after all cells are set. Percent conversion must wait
                    // until every row exists because it works over massTable.Rows.
                    massTable.Rows.Add(row);
                }

                // Each row is converted against its own loaded total. The loaded total, sample
                // columns and ratio columns stay as they are.
                if (showMassInPercent)
                {
                    for (int i = 0; i < massTable.Rows.Count; i++)
                    {
                        float loadedMass = massTable.Rows[i].IsNull(loadedTotalColumn) ? float.NaN : (float)(massTable.Rows[i][loadedTotalColumn]);
                        Percentize(massTable.Rows[i], flowThroughTotalColumn, loadedMass);
                        Percentize(massTable.Rows[i], bindingTotalColumn, loadedMass);
                        Percentize(massTable.Rows[i], washTotalColumn, loadedMass);
                        Percentize(massTable.Rows[i], intWashTotalColumn, loadedMass);
                        Percentize(massTable.Rows[i], elutionTotalColumn, loadedMass);
                        Percentize(massTable.Rows[i], stripTotalColumn, loadedMass);

                        // Per-step mass columns are converted too; in percent mode their names
                        // already end in "(%)".
                        foreach (string massColumnName in this.massColumnNameByStep.Values)
                        {
                            Percentize(massTable.Rows[i], massTable.Columns[massColumnName], loadedMass);
                        }
                    }
                }
            }

            return massTable;
        }

        /// <summary>
        /// Rescales one cell to percent of loadedMass and does nothing when the column does not
        /// exist in this table.
        /// </summary>
        private static void Percentize(DataRow row, DataColumn column, float loadedMass)
        {
            if (column != null)
            {
                // With no usable loaded mass (zero, negative, NaN or infinite), the cell is
                // cleared to DBNull whatever it held, rather than dividing.
                if (loadedMass <= 0 || float.IsNaN(loadedMass) || float.IsInfinity(loadedMass))
                {
                    row[column] = DBNull.Value;
                    return;
                }

                if (column != null && !row.IsNull(column))
                {
                    // Example: 150 µg with 600 µg loaded becomes 25. An empty cell stays empty.
                    row[column] = (100 * (float)row[column] / loadedMass);
                }
            }
        }

        /// <summary>
        /// Gets the name of the column.
        /// </summary>
        /// <param name="factor">The factor.</param>
        /// <param name="field">The field.</param>
        /// <returns>The column name.</returns>
        public static string GetColumnName(Factor factor, PropertyFieldType field)
        {
            // A factor with a single field is named after the factor, and one with several fields
            // is named after each field. Example: single-field factor "NaCl" with unit "mM",
            // varied in Wash, gives "NaCl (mM) - Wash".
            string columnName = factor.Type.Fields.Count == 1 ? factor.Name : field.Name;

            string unit = field.Unit;
            if (!string.IsNullOrEmpty(unit))
            {
                columnName += " (" + unit + ")";
            }

            switch (factor.VariedInStep)
            {
                case ExpProtocolStepTypes.Equilibration:
                case ExpProtocolStepTypes.Loading:
                case ExpProtocolStepTypes.Wash:
                case ExpProtocolStepTypes.Elution:
                case ExpProtocolStepTypes.Strip:
                    // The suffix is the enum member name for a single step type.
                    columnName += " - " + factor.VariedInStep;
                    break;
                case ExpProtocolStepTypes.IntWash:
                    columnName += " - Int. Wash";
                    break;
                // A combined flag value and its named member share a suffix.
                case ExpProtocolStepTypes.Equilibration | ExpProtocolStepTypes.Loading:
                case ExpProtocolStepTypes.EqLoad:
                    columnName += " - Eq./Loading";
                    break;
                case ExpProtocolStepTypes.Equilibration | ExpProtocolStepTypes.Loading | ExpProtocolStepTypes.Wash:
                case ExpProtocolStepTypes.EqLoadWash:
                    columnName += " - Eq./Loading/Wash";
                    break;
                case ExpProtocolStepTypes.Equilibration | ExpProtocolStepTypes.Loading | ExpProtocolStepTypes.Wash |
                     ExpProtocolStepTypes.Elution:
                case ExpProtocolStepTypes.EqLoadWashElution:
                    columnName += " - Eq./Loading/Wash/Elution";
                    break;
                case
                    ExpProtocolStepTypes
                        .Equilibration | ExpProtocolStepTypes.Loading | ExpProtocolStepTypes.Wash | ExpProtocolStepTypes.IntWash |
                    ExpProtocolStepTypes.Elution:
                case ExpProtocolStepTypes.EqLoadWashIntWashElution:
                    columnName += " - Eq./Loading/Wash/Int Wash/Elution";
                    break;
                // None and General add no suffix.
                case ExpProtocolStepTypes.None:
                case ExpProtocolStepTypes.General:
                    break;
                // Any VariedInStep value not matched above, including unlisted flag combinations,
                // throws. Adding a step type therefore needs a case here before tables can be
                // built.
                default:
                    throw new NotImplementedException();
            }

            // Commas become spaces, so "Salt, gradient" becomes "Salt  gradient";
            // GetColumnNameForGenericResponse does the same.
            return columnName.Replace(',', ' ');
        }

        /// <summary>
        /// Gets the extraction sample column names.
        /// </summary>
        /// <param name="stepType">Type of the step.</param>
        /// <param name="stepNumber">The step number.</param>
        /// <returns>The sample concentration column name.</returns>
        public static string GetColumnNameForSampleConcentration(ExpProtocolStepTypes stepType, int stepNumber)
        {
            // Example result: "Sample concentration (µg/µl); " followed by the step type's display
            // name, a space and the step number.
            return "Sample concentration (µg/µl); " + ExpProtocolStepTypeNames.GetProtocolDisplayValue(stepType) + " " +
                   stepNumber;
        }

        /// <summary>
        /// Gets the sample volume column names.
        /// </summary>
        /// <param name="stepType">Type of the step.</param>
        /// <param name="stepNumber">The step number.</param>
        /// <returns>The sample volume column name.</returns>
        public static string GetColumnNameForSampleVolume(ExpProtocolStepTypes stepType, int stepNumber)
        {
            return "Sample volume (µl); " + ExpProtocolStepTypeNames.GetProtocolDisplayValue(stepType) + " " +
                   stepNumber;
        }

        /// <summary>
        /// Gets the loaded sample amount column names.
        /// </summary>
        /// <param name="stepType">Type of the step.</param>
        /// <param name="stepNumber">The step number.</param>
        /// <returns>The column name for sample amount.</returns>
        public static string GetColumnNameForLoadedSampleAmount(ExpProtocolStepTypes stepType, int stepNumber)
        {
            return "Loaded sample amount (µg); " + ExpProtocolStepTypeNames.GetProtocolDisplayValue(stepType) + " " +
                   stepNumber;
        }

        /// <summary>
        /// Creates the table for mass data.
        /// </summary>
        /// <returns>The mass table.</returns>
        private static DataTable CreateEmptyTable()
        {
            // The invariant locale keeps the table's culture-dependent behaviour independent of
            // the machine's culture.
            return new DataTable("masstable") {Locale = CultureInfo.InvariantCulture};
        }

        /// <summary>
        /// Adds three columns for each Loading step (Column X: sample concentration, column X+1: sample volume, column X+2: loaded sample amount).
        /// </summary>
        /// <param name="massTable">The mass table.</param>
        /// <param name="showMassInPercent">
        /// Whether or not mass is shown in percent of total loaded mass. If this is false then mass is shown in µg
        /// </param>
        private void SetupColumns(DataTable massTable, bool showMassInPercent)
        {
            // Columns are added in a fixed order: Row and Column; factor fields; three columns per
            // loading data entry; loaded total and resin volume; per-step masses, retained mass
            // and generic responses; step-type totals; then derived ratios.
            // DataColumnCollection.Add throws DuplicateNameException if two names collide.
            massTable.Columns.Add(COLNAME_ROW, typeof(string));
            massTable.Columns.Add(COLNAME_COLUMN, typeof(int));

            this.factorColumnNames = new List<string>();

            // One column per field per factor. FillFactorValueColumns walks the same nested order
            // and writes by position.
            foreach (Factor factor in this.conditionMap.Factors) // factor values, e.g. Resin, pressure, etc.
            {
                foreach (PropertyFieldType field in factor.Type.Fields)
                {
                    string columnName = GetColumnName(factor, field);
                    Type columnType = typeof(string);
                    // Numerical and SampleLoading fields get float columns and the rest get
                    // strings; FillFactorValueColumns applies the same test when choosing whether
                    // to parse.
                    if (field.DataType == PropertyDataType.Numerical || field.DataType == PropertyDataType.SampleLoading)
                    {
                        columnType = typeof(float);
                    }

                    massTable.Columns.Add(columnName, columnType);
                    this.factorColumnNames.Add(columnName);
                }
            }

            // loading step info: concentration, sample volume, total loaded, etc.
            this.loadingStepColumnNames = new List<string>();
            // Loading entries come from the experimental data here, while the sample arrays come
            // from protocol steps times repeats. FillLoadingStepColumns throws unless 3 × repeats
            // equals this column count.
            foreach (ExpDataFromStep loadingStep in this.workspace.ExperimentalData.Get(ExpProtocolStepTypes.Loading))
            {
                string columnNameConcentration = GetColumnNameForSampleConcentration(
                    loadingStep.StepType,
                    loadingStep.Number);
                string columnNameVolume = GetColumnNameForSampleVolume(loadingStep.StepType, loadingStep.Number);
                string columnNameLoadedAmount = GetColumnNameForLoadedSampleAmount(
                    loadingStep.StepType,
                    loadingStep.Number);
                massTable.Columns.Add(columnNameConcentration, typeof(float));
                massTable.Columns.Add(columnNameVolume, typeof(float));
                massTable.Columns.Add(columnNameLoadedAmount, typeof(float));

                this.loadingStepColumnNames.Add(columnNameConcentration);
                this.loadingStepColumnNames.Add(columnNameVolume);
                this.loadingStepColumnNames.Add(columnNameLoadedAmount);
            }

            // Loaded total and resin volume columns always exist, even with no loading step.
            massTable.Columns.Add(COLNAME_LOADED_TOTAL, typeof(float));
            massTable.Columns.Add(COLNAME_RESIN_VOLUME, typeof(float));

            // chromatography steps: collect mass table column info
            this.massColumnNameByStep = new Dictionary<Step, string>();
            // Collects the step-type flags of steps that have a DefaultDataItem. These flags
            // decide which total and derived columns are added below.
            ExpProtocolStepTypes foundStepBits = ExpProtocolStepTypes.None;
            this.genericResponseValuesByColumnName = new Dictionary<string, CollectionDataMatrix>();

            foreach (ExpDataFromStep stepData in this.workspace.ExperimentalData)
            {
                string stepName = GetStepName(stepData);
                // LoadMassData uses the same condition, so massColumnNameByStep and massDataByStep
                // end up with the same keys.
                if (stepData.DefaultDataItem != null)
                {
                    String stepColumnName;
                    if (showMassInPercent)
                    {
                        stepColumnName = stepName + " (%)";
                    }
                    else
                    {
                        stepColumnName = stepName + " (µg)";
                    }
                    massTable.Columns.Add(stepColumnName, typeof(float)); // individual step amount
                    // Keyed by step type and number through Step's equality. The indexer
                    // overwrites an existing key, but a repeated column name would already have
                    // thrown in Columns.Add.
                    this.massColumnNameByStep[new Step(stepData.StepType, stepData.Number)] = stepColumnName;
                    foundStepBits |= stepData.StepType;
                }

                // The retained-mass column requires a loading step with data, the current entry
                // being a loading step, and exactly one loading run in the protocol. For example,
                // one loading step with Repeat 2 counts as 2 and gets no column.
                if ((foundStepBits & ExpProtocolStepTypes.Loading) != 0 &&
                    this.GetLoadingStepCountIncludingRepeats() == 1 &&
                    stepData.StepType == ExpProtocolStepTypes.Loading)
                {
                    if (showMassInPercent)
                    {
                        massTable.Columns.Add(COLNAME_RETAINED_PERCENT, typeof(float)); // adjusted bound mass
                    }
                    else
                    {
                        massTable.Columns.Add(COLNAME_RETAINED, typeof(float)); // adjusted bound mass
                    }
                }

                // generic responses
                foreach (ExpDataItem dataItem in stepData.DataItems)
                {
                    CollectionDataType dataType = this.workspace.ExperimentalProtocol.GetCollectionDataType(
                        dataItem.DataType);
                    if (dataType.Type == DataType.Generic)
                    {
                        // Dictionary.Add throws ArgumentException if two generic responses produce
                        // the same name, as would the column add before it.
                        string genericResponseColumnName = GetColumnNameForGenericResponse(stepData, dataType);
                        massTable.Columns.Add(genericResponseColumnName, typeof(float));
                        this.genericResponseValuesByColumnName.Add(genericResponseColumnName, dataItem.CollectionMatrix);
                    }
                }
            }

            // add total mass columns depending on mass information in protocol
            if (showMassInPercent)
            {
                // Only one of each µg/percent pair is added. CreateMassTable looks up both and
                // gets null for the absent one.
                if ((foundStepBits & ExpProtocolStepTypes.Loading) != 0)
                {
                    massTable.Columns.Add(COLNAME_FLOWTHROUGH_TOTAL_PERCENT, typeof(float));
                } // total flow through/mass loaded

                if ((foundStepBits & ExpProtocolStepTypes.Wash) != 0)
                {
                    massTable.Columns.Add(COLNAME_WASH_TOTAL_PERCENT, typeof(float));
                } // total wash mass

                if ((foundStepBits & ExpProtocolStepTypes.IntWash) != 0)
                {
                    massTable.Columns.Add(COLNAME_INTWASH_TOTAL_PERCENT, typeof(float));
                } // total int. wash mass

                if ((foundStepBits & ExpProtocolStepTypes.Elution) != 0)
                {
                    massTable.Columns.Add(COLNAME_ELUTION_TOTAL_PERCENT, typeof(float));
                } // total elution mass

                if ((foundStepBits & ExpProtocolStepTypes.Strip) != 0)
                {
                    massTable.Columns.Add(COLNAME_STRIP_TOTAL_PERCENT, typeof(float));
                } // total strip mass
            }
            else
            {
                if ((foundStepBits & ExpProtocolStepTypes.Loading) != 0)
                {
                    massTable.Columns.Add(COLNAME_FLOWTHROUGH_TOTAL, typeof(float));
                } // total flow through/mass loaded

                if ((foundStepBits & ExpProtocolStepTypes.Wash) != 0)
                {
                    massTable.Columns.Add(COLNAME_WASH_TOTAL, typeof(float));
                } // total wash mass

                if ((foundStepBits & ExpProtocolStepTypes.IntWash) != 0)
                {
                    massTable.Columns.Add(COLNAME_INTWASH_TOTAL, typeof(float));
                } // total int. wash mass

                if ((foundStepBits & ExpProtocolStepTypes.Elution) != 0)
                {
                    massTable.Columns.Add(COLNAME_ELUTION_TOTAL, typeof(float));
                } // total elution mass

                if ((foundStepBits & ExpProtocolStepTypes.Strip) != 0)
                {
                    massTable.Columns.Add(COLNAME_STRIP_TOTAL, typeof(float));
                } // total strip mass
            }

            // Elution data makes elution yield, flow-through yield and elution binding capacity
            // computable.
            bool hasYieldInfo = (foundStepBits & ExpProtocolStepTypes.Elution) != 0;
            bool hasLoadingWithoutRepeat = (foundStepBits & ExpProtocolStepTypes.Loading) != 0 &&
                                           this.GetLoadingStepCountIncludingRepeats() == 1;

            // Recovered mass and recovery columns are added whatever steps were found.
            massTable.Columns.Add(COLNAME_RECOVERED_MASS, typeof(float)); // recovered amount of protein

            if (hasYieldInfo)
            {
                massTable.Columns.Add(COLNAME_YIELD_PERCENT, typeof(float));
                massTable.Columns.Add(COLNAME_YIELD_FLOW, typeof(float));
            }

            massTable.Columns.Add(COLNAME_RECOVERY_PERCENT, typeof(float));

            if ((foundStepBits & ExpProtocolStepTypes.Loading) != 0)
            {
                massTable.Columns.Add(COLNAME_BC_FLOWTHROUGH, typeof(float));
            }

            // The adjusted capacity uses the single run's sample volume, so it shares the
            // retained-mass condition.
            if (hasLoadingWithoutRepeat)
            {
                massTable.Columns.Add(COLNAME_BC_FLOWTHROUGH_ADJUSTED, typeof(float));
            }

            if (hasYieldInfo)
            {
                massTable.Columns.Add(COLNAME_BC_ELUTION, typeof(float));
            }
        }

        /// <summary>
        /// Loads the mass data for optimized variables.
        /// </summary>
        /// <param name="exclude">if set, do not include wells marked as 'exclude' in the mass data.</param>
        private void LoadMassData(bool exclude)
        {
            // The map is rebuilt on each call. The exclude flag is passed to the
            // CalibrationService, which handles excluded wells when computing mass.
            this.massDataByStep = new Dictionary<Step, DataMatrix>();
            using (CalibrationService calibrationService = new CalibrationService(this.workspace, exclude))
            {
                foreach (ExpDataFromStep stepData in this.workspace.ExperimentalData)
                {
                    if (stepData.DefaultDataItem != null)
                    {
                        CollectionDataType dataType = this.workspace.ExperimentalProtocol.GetCollectionDataType(
                            stepData.DataTypeForAnalysis);
                        // The data type comes from DataTypeForAnalysis rather than from each item.
                        DataMatrix massData = calibrationService.CalculateMass(dataType, stepData);
                        for (int row = 0; row < massData.Rows; row++)
                        {
                            for (int col = 0; col < massData.Columns; col++)
                            {
                                // Negative masses are clamped to 0. NaN fails the comparison, so
                                // missing points stay NaN and keep their cells empty later.
                                if (massData.GetDataPoint(row, col) < 0)
                                {
                                    massData.SetDataPoint(row, col, 0);
                                }
                            }
                        }

                        // Same key as in SetupColumns, so CreateMassTable finds the column for
                        // each matrix.
                        this.massDataByStep[new Step(stepData.StepType, stepData.Number)] = massData;
                    }
                }
            }
        }

        /// <summary>
        /// Calculates the mass totals across optimized variables.
        /// </summary>
        private void CalculateMassTotals()
        {
            // For each of the five step types, sums the mass matrices of all steps of that type
            // point by point.
            this.totalMassByStepType = new Dictionary<ExpProtocolStepTypes, DataMatrix>();
            foreach (ExpProtocolStepTypes stepType in stepTypesWhereMassDataMayBeLoaded)
            {
                DataMatrix total = new DataMatrix();
                foreach (Step key in this.massDataByStep.Keys)
                {
                    if (key.StepType == stepType)
                    {
                        DataMatrix stepData = this.massDataByStep[key];
                        // The first matrix of a type is copied in. Later ones are added over the
                        // total's own dimensions, so all steps of one type are expected to share
                        // its size. Example: Wash 1 = 30 and Wash 2 = 20 at a well give 50, and a
                        // NaN in either gives NaN.
                        if (total.IsNullMatrix)
                        {
                            total.SetDataPoints(stepData.GetDataPoints());
                        }
                        else
                        {
                            for (int row = 0; row < total.Rows; row++)
                            {
                                for (int col = 0; col < total.Columns; col++)
                                {
                                    total.SetDataPoint(
                                        row,
                                        col,
                                        total.GetDataPoint(row, col) + stepData.GetDataPoint(row, col));
                                }
                            }
                        }
                    }
                }

                // Every one of the five types gets an entry, even with no matching steps (then an
                // unfilled DataMatrix). This keeps the dictionary lookups in CreateMassTable from
                // failing on a missing key.
                this.totalMassByStepType.Add(stepType, total);
            }
        }

        /// <summary>
        /// Fills the factor value columns.
        /// </summary>
        /// <param name="conditionTag">The condition tag.</param>
        /// <param name="currentRow">The mass table row to be filled.</param>
        /// <param name="colIndex">Column index to start storing factor level values.</param>
        private void FillFactorValueColumns(string conditionTag, DataRow currentRow, int colIndex)
        {
            // Writes the well's factor levels as cells starting at colIndex. Root-factor levels
            // are resolved first because FactorLevelService needs them to look up values of
            // dependent factors.
            int? rootFactorLevelIndex = null;
            int? rootFactorLevelIndexInHicDesign = null;
            if (this.factorLevelService.HasRootFactor)
            {
                rootFactorLevelIndex = this.conditionMap.GetFactorLevelByCondition(this.factorLevelService.RootFactor, conditionTag);
                if (!rootFactorLevelIndex.HasValue)
                {
                    // When a root level is missing, the method returns before any factor cell is
                    // written, so the row has no factor values.
                    return;
                }
            }

            if (this.factorLevelService.HasHICRootFactor)
            {
                rootFactorLevelIndexInHicDesign = this.conditionMap.GetFactorLevelByCondition(this.factorLevelService.RootFactorInHicDesign, conditionTag);
                if (!rootFactorLevelIndexInHicDesign.HasValue)
                {
                    return;
                }
            }

            foreach (Factor factor in this.conditionMap.Factors)
            {
                int? factorLevelByCondition = this.conditionMap.GetFactorLevelByCondition(factor, conditionTag);
                for (int i = 0; i < factor.Type.Fields.Count; i++)
                {
                    if (factorLevelByCondition.HasValue)
                    {
                        string value;
                        // There are three cases: one root factor, root plus HIC root factor, or
                        // neither. A HIC root factor without a root factor falls through to the
                        // no-root call.
                        if (this.factorLevelService.HasRootFactor && !this.factorLevelService.HasHICRootFactor)
                        {
                            // this is a design with one root factor
                            value = this.factorLevelService.GetValue(factor, i, rootFactorLevelIndex.Value, factorLevelByCondition.Value, ValueFormat.None);
                        }
                        else if (this.factorLevelService.HasRootFactor && this.factorLevelService.HasHICRootFactor)
                        {
                            // this is a design with two root factors (hic design)
                            if (this.workspace.ExperimentalDesign.RequiredPlateType == PhysicalPlateTypes.ResinScreening)
                            {
                                // In PreDictor plates they use the root factor in the hic design (ie the HIC root factor)
                                value = this.factorLevelService.GetValue(factor, i, rootFactorLevelIndex.Value, factorLevelByCondition.Value, ValueFormat.None, rootFactorLevelIndexInHicDesign.Value);
                            }
                            else
                            {
                                // For the HisTrap 96-well plates they use the root factor in the sample design
                                value = this.factorLevelService.GetValue(factor, i, rootFactorLevelIndex.Value, factorLevelByCondition.Value, ValueFormat.None);
                            }
                        }
                        else
                        {
                            // no rootfactor case
                            value = this.factorLevelService.GetValue(factor, i, factorLevelByCondition.Value, ValueFormat.None);
                        }

                        // Numeric fields are parsed with the invariant culture and
                        // NumberStyles.Float, and a non-numeric string throws FormatException. An
                        // empty value leaves the cell empty.
                        if (factor.Type.Fields[i].DataType == PropertyDataType.Numerical || factor.Type.Fields[i].DataType == PropertyDataType.SampleLoading)
                        {
                            // try to populate row with number
                            if (!string.IsNullOrEmpty(value))
                            {
                                currentRow[colIndex] = float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
                            }
                        }
                        else
                        {
                            // just write data as a string
                            currentRow[colIndex] = value;
                        }
                    }

                    // The index advances for every field even when the level is missing, keeping
                    // later factors aligned with their columns.
                    colIndex++;
                }
            }
        }

        /// <summary>
        /// Writes concentration, volume and loaded amount for each loading run, plus their sum as
        /// the loaded total.
        /// </summary>
        private void FillLoadingStepColumns(
            float[] sampleConc,
            float[] sampleVolumes,
            DataRow currentRow)
        {
            if (sampleVolumes.Length != sampleConc.Length)
            {
                // Both arrays are built per loading run, so equal lengths are expected.
                throw new PreconditionException();
            }

            // Each run owns three consecutive names in loadingStepColumnNames: concentration at
            // 3i, volume at 3i+1 and amount at 3i+2.
            if (3 * sampleVolumes.Length != this.loadingStepColumnNames.Count)
            {
                throw new PreconditionException();
            }

            float loadedTotal = 0;
            for (int i = 0; i < sampleVolumes.Length; i++)
            {
                string columnNameConcentration =
                    this.loadingStepColumnNames[3 * i];
                string columnNameVolume = this.loadingStepColumnNames[3 * i + 1];
                string columnNameLoadedAmount = this.loadingStepColumnNames[3 * i + 2];

                if (!float.IsNaN(sampleConc[i]))
                {
                    currentRow[columnNameConcentration] = sampleConc[i];
                }

                if (!float.IsNaN(sampleVolumes[i]))
                {
                    currentRow[columnNameVolume] = sampleVolumes[i];
                }

                // Example: 2 µg/µL × 100 µL = 200 µg. An unknown concentration or volume gives
                // NaN, and the amount cell stays empty.
                float loaded = sampleConc[i] * sampleVolumes[i];
                if (!float.IsNaN(loaded))
                {
                    currentRow[columnNameLoadedAmount] = loaded;
                }

                // A NaN amount makes the total NaN. For example, runs of 200 and 150 give 350, but
                // 200 and NaN leave the total empty.
                loadedTotal += loaded;
            }

            // With no loading runs the total stays 0 and is written as 0.
            if (!float.IsNaN(loadedTotal))
            {
                currentRow[COLNAME_LOADED_TOTAL] = loadedTotal;
            }
        }

        /// <summary>
        /// Counts loading runs with repeats, so two loading steps with Repeat 1 and 2 give 3.
        /// </summary>
        private int GetLoadingStepCountIncludingRepeats()
        {
            int loadingStepCount = 0;
            foreach (ExpProtocolStep step in this.workspace.ExperimentalProtocol.GetSteps(ExpProtocolStepTypes.Loading))
            {
                loadingStepCount += step.Repeat;
            }

            return loadingStepCount;
        }

        /// <summary>
        /// One volume per loading run, from a design factor or from each step's property.
        /// </summary>
        private float[] GetSampleVolumes(string well)
        {
            return this.GetFactorOrPropertyValuesByLoadingStep(FactorNames.SampleVolume, well);
        }

        private float[] GetSampleConcentrations(string well)
        {
            return this.GetFactorOrPropertyValuesByLoadingStep(FactorNames.SampleConcentration, well);
        }

        /// <summary>
        /// Uses the Resin factor's first field for this well if the design has that factor.
        /// Otherwise it uses the plate type's Resin property. NaN means no volume applies to the
        /// well.
        /// </summary>
        private float GetResinVolume(string well)
        {
            Factor resinFactor = this.workspace.ExperimentalDesign.GetFactor(FactorNames.Resin);
            if (resinFactor != null)
            {
                int? factorLevelByWell = this.conditionMap.GetFactorLevelByWell(resinFactor, well);
                if (factorLevelByWell.HasValue)
                {
                    // A resin level without a value throws, whereas a well with no resin level
                    // just gives NaN.
                    string volume = this.factorLevelService.GetValue(resinFactor, 0, factorLevelByWell.Value, ValueFormat.None);
                    if (string.IsNullOrEmpty(volume))
                    {
                        throw new PreconditionException("Resin volume cannot be null or empty");
                    }
                    return float.Parse(volume, CultureInfo.InvariantCulture);
                }

                return float.NaN;
            }

            // The plate type is not null here, because CreateMassTable calls this only inside its
            // plate-type check.
            Property resinProperty = this.workspace.PlateType.GetProperty(FactorNames.Resin);
            if (resinProperty != null)
            {
                return float.Parse(resinProperty.Value, CultureInfo.InvariantCulture);
            }

            return float.NaN;
        }

        /// <summary>
        /// Returns one value per loading run, counting repeats, so the result lines up with
        /// FillLoadingStepColumns' column triples. Factor values apply to every run, while property
        /// values can differ per step.
        /// </summary>
        private float[] GetFactorOrPropertyValuesByLoadingStep(string name, string well)
        {
            List<float> res = new List<float>();

            ExpProtocolStep[] loadingSteps =
                this.workspace.ExperimentalProtocol.GetSteps(ExpProtocolStepTypes.Loading);

            int? rootFactorLevelIndex = null;
            int? rootFactorLevelIndexInHicDesign = null;
            if (this.factorLevelService.HasRootFactor)
            {
                rootFactorLevelIndex = this.conditionMap.GetFactorLevelByWell(
                    this.factorLevelService.RootFactor,
                    well);
            }

            // The HIC root level is looked up only when the HIC root factor is among the design's
            // factors, as judged by Array.IndexOf's equality test.
            if (this.factorLevelService.HasHICRootFactor && Array.IndexOf(this.workspace.ExperimentalDesign.Factors, this.factorLevelService.RootFactorInHicDesign) != -1)
            {
                rootFactorLevelIndexInHicDesign = this.conditionMap.GetFactorLevelByWell(
                    this.factorLevelService.RootFactorInHicDesign,
                    well);
            }

            Factor factor = this.workspace.ExperimentalDesign.GetFactor(name);
            if (factor != null)
            {
                // factor
                if (factor.VariedInStep != ExpProtocolStepTypes.Loading)
                {
                    // Throws unless VariedInStep is exactly Loading, so combined flags such as
                    // Eq./Loading are rejected as well.
                    throw new PreconditionException(
                        "factor should be varied in the loading step(s) -- and only there");
                }

                int? factorLevelByWell = this.conditionMap.GetFactorLevelByWell(factor, well);
                // Stays NaN when a needed level is missing for the well; float.Parse throws on a
                // non-numeric value.
                float value = float.NaN;

                if (this.factorLevelService.HasRootFactor && !this.factorLevelService.HasHICRootFactor)
                {
                    // this is a design with one root factor
                    if (rootFactorLevelIndex.HasValue && factorLevelByWell.HasValue)
                    {
                        value = float.Parse(this.factorLevelService.GetValue(factor, 0, rootFactorLevelIndex.Value, factorLevelByWell.Value, ValueFormat.None), CultureInfo.InvariantCulture);
                    }
                }
                else if (this.factorLevelService.HasRootFactor && this.factorLevelService.HasHICRootFactor)
                {
                    // this is a design with two root factors (hic design)
                    if (this.workspace.ExperimentalDesign.RequiredPlateType == PhysicalPlateTypes.ResinScreening)
                    {
                        // In PreDictor plates they use the root factor in the hic design (ie the HIC root factor)
                        if (rootFactorLevelIndex.HasValue && factorLevelByWell.HasValue && rootFactorLevelIndexInHicDesign.HasValue)
                        {
                            value = float.Parse(this.factorLevelService.GetValue(factor, 0, rootFactorLevelIndex.Value, factorLevelByWell.Value, ValueFormat.None, rootFactorLevelIndexInHicDesign.Value), CultureInfo.InvariantCulture);
                        }
                    }
                    else
                    {
                        // For the HisTrap 96-well plates they use the root factor in the sample design
                        if (rootFactorLevelIndex.HasValue && factorLevelByWell.HasValue)
                        {
                            value = float.Parse(this.factorLevelService.GetValue(factor, 0, rootFactorLevelIndex.Value, factorLevelByWell.Value, ValueFormat.None), CultureInfo.InvariantCulture);
                        }
                    }
                }
                else
                {
                    // no rootfactor case
                    if (factorLevelByWell.HasValue)
                    {
                        value = float.Parse(this.factorLevelService.GetValue(factor, 0, factorLevelByWell.Value, ValueFormat.None), CultureInfo.InvariantCulture);
                    }
                }

                // The single factor value is repeated once per run. For example, steps with Repeat
                // 2 and 1 give three equal entries.
                foreach (ExpProtocolStep loadingStep in loadingSteps)
                {
                    for (int repeat = 0; repeat < loadingStep.Repeat; repeat++)
                    {
                        res.Add(value);
                    }
                }
            }
            else
            {
                // property
                foreach (ExpProtocolStep loadingStep in loadingSteps)
                {
                    // A missing property or an empty value gives NaN for all repeats of that step.
                    float value = this.GetNumericalPropertyValue(loadingStep.GetProperty(name), well);
                    for (int repeat = 0; repeat < loadingStep.Repeat; repeat++)
                    {
                        res.Add(value);
                    }
                }
            }

            return res.ToArray();
        }

        /// <summary>
        /// Parses a property value as a float for this well. A SampleLoading value starting with
        /// the memento prefix is first unpacked to this well's value through the loading conditions
        /// map.
        /// </summary>
        private float GetNumericalPropertyValue(Property property, string well)
        {
            if (property == null || string.IsNullOrEmpty(property.Value))
            {
                return float.NaN;
            }

            string value = property.Value;

            if (property.PrincipalDataType == PropertyDataType.SampleLoading &&
                property.Value.StartsWith(ExpConditionMap.MementoPrefix, StringComparison.Ordinal))
            {
                string conditionTag = this.GetLoadingConditionsMap().GetConditionTagByWell(well);
                // The packed value is resolved with the well's condition tag from the loading map,
                // not from the full map used elsewhere.
                value = this.GetLoadingConditionsMap().UnpackValue(property.Value, conditionTag);
            }

            // Parsing uses the invariant culture and throws FormatException if the value is not a
            // number.
            return float.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Creates the loading conditions map on first call and returns the same instance
        /// afterwards; Dispose releases it.
        /// </summary>
        private ExpConditionMap GetLoadingConditionsMap()
        {
            if (this.cachedLoadingConditionsMap == null)
            {
                this.cachedLoadingConditionsMap =
                    ExpConditionMap.CreateLoadingConditionsMap(this.workspace.ExperimentalDesign);
            }

            return this.cachedLoadingConditionsMap;
        }

        /// <summary>
        /// Scales a measured mass by the ratio of all accessible liquid to the sample volume. The
        /// accessible liquid is the sample volume, the filter's accessible liquid volume, and the
        /// accessible gel fraction of the resin volume, taken from the plate constants. A NaN gel
        /// volume gives NaN.
        /// </summary>
        private static double AdjustedMass(double mass, double liquidVolume, double gelVolume)
        {
            if (liquidVolume == 0)
            {
                // A zero sample volume returns 0 instead of dividing by zero.
                return 0;
            }

            return (liquidVolume + PreDictorPlate.AccessibleFilterLiquidVolume +
                    PreDictorPlate.AccessibleGelVolumeFraction * gelVolume) / liquidVolume * mass;
        }

        /// <summary>
        /// Gives the step's display name with its number; loading steps get a "Flow through; "
        /// prefix. SetupColumns appends the unit to form the per-step column name.
        /// </summary>
        private static string GetStepName(ExpDataFromStep stepData)
        {
            string stepName = ExpProtocolStepTypeNames.GetProtocolDisplayValue(stepData.StepType);
            if (stepData.StepType == ExpProtocolStepTypes.Loading)
            {
                stepName = "Flow through; " + stepName;
            }

            return stepName + " " + stepData.Number;
        }

        /// <summary>
        /// Example shape: the data type name, "; ", the step display name, a space and the step
        /// number, with commas replaced by spaces.
        /// </summary>
        private static string GetColumnNameForGenericResponse(ExpDataFromStep stepData, CollectionDataType dataType)
        {
            return (dataType.Name + "; " + ExpProtocolStepTypeNames.GetProtocolDisplayValue(stepData.StepType) + " " + stepData.Number).Replace(',', ' ');
        }

        #region step
        /// <summary>
        /// Dictionary key that identifies a protocol step by type and number, so two instances for
        /// the same step match.
        /// </summary>
        private class Step
        {
            private ExpProtocolStepTypes stepType;
            private int stepNumber;

            /// <summary>
            /// Initializes a new instance of the <see cref="Step" /> class.
            /// </summary>
            /// <param name="stepType">Type of the step.</param>
            /// <param name="stepNumber">The step number.</param>
            public Step(ExpProtocolStepTypes stepType, int stepNumber)
            {
                this.stepType = stepType;
                this.stepNumber = stepNumber;
            }

            /// <summary>
            /// Gets the type of the step.
            /// </summary>
            /// <value>The type of the step.</value>
            public ExpProtocolStepTypes StepType
            {
                get
                {
                    return this.stepType;
                }
            }

            /// <summary>
            /// Checks equality between objects.
            /// </summary>
            /// <param name="obj">
            /// The object.
            /// </param>
            /// <returns>
            /// <c>true</c> if equals.
            /// </returns>
            public override bool Equals(object obj)
            {
                // Equality compares type and number only.
                Step otherStep = (Step)obj;
                return this.stepType == otherStep.stepType && this.stepNumber == otherStep.stepNumber;
            }

            /// <summary>
            /// Gets the hash code.
            /// </summary>
            /// <returns>
            /// The hash code.
            /// </returns>
            public override int GetHashCode()
            {
                // Equal steps give equal hashes, as dictionary keys require; unequal steps may
                // collide, which only costs lookup speed.
                return this.stepType.GetHashCode() ^ this.stepNumber.GetHashCode();
            }
        }
        #endregion

        #endregion

    }
}
