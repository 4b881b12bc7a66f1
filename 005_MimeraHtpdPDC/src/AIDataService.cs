/*
 * Builds adsorption-isotherm style datasets once, in the constructor, and serves them afterwards
 * from a hashtable keyed by dataset type. The constructor makes a condition map and a mass table,
 * then builds one array for Flowthrough and one for Eluate, each holding one AIDataSet per
 * condition tag that has matching wells. Each set takes its sample volume and total loaded mass
 * from the first matching row, then gets one measurement per row with a resin volume. Dispose only
 * drops the references it holds.
 */
using System;
using System.Collections.Generic;
using System.Data;

using HtpdMLC = Mimera.Htpd.MLC;

namespace Mimera.Htpd.PDC
{
	public class AIDataService
		: IDisposable
	{
		/// <summary>
		/// Kept after construction because GenerateDataSet reads the experimental protocol through
		/// it.
		/// </summary>
		private HtpdMLC.Workspace workspace;
        /// <summary>
        /// Maps each AIDataSet.Type to an AIDataSet array; only the Flowthrough and Eluate keys are
        /// ever filled.
        /// </summary>
        private System.Collections.Hashtable aiDatasets;

        private bool disposed = false;

        public AIDataService(HtpdMLC.Workspace workspace)
		{
            this.workspace = workspace;
            aiDatasets = new System.Collections.Hashtable();
            // The map, service and table are needed only while building the sets and are disposed
            // when these blocks end, so both datasets must be generated inside them.
            using (var conditionMap = ExpConditionMap.CreateVisibleFactorsMap(workspace.ExperimentalDesign))
            {
                using (var massTableService = new MassTableService(workspace))
                {
                    using (var massTable = massTableService.CreateMassTable(true))
                    {
                        aiDatasets[HtpdMLC.AIDataSet.Type.Flowthrough]
                            = GenerateDataSet(HtpdMLC.AIDataSet.Type.Flowthrough, massTable, conditionMap);
                        aiDatasets[HtpdMLC.AIDataSet.Type.Eluate]
                            = GenerateDataSet(HtpdMLC.AIDataSet.Type.Eluate, massTable, conditionMap);
                    }
                }
            }

		}

        /// <summary>
        /// Safe to call repeatedly, since the flag makes later calls return at once; it only clears
        /// references and frees nothing itself.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed == true)
            {
                return;
            }

            if (disposing == true)
            {
                // Free the state.
                this.workspace = null;
                aiDatasets = null;
            }

            // Record that the AIDataService has been disposed.
            disposed = true;
        }

        public HtpdMLC.AIDataSet[] GetAIDataSets(HtpdMLC.AIDataSet.Type type)
        {
            // A Hashtable returns null for a missing key, so any type other than the two stored
            // ones, which casts cleanly, yields null.
            return (HtpdMLC.AIDataSet[])aiDatasets[type];
        }

        private HtpdMLC.AIDataSet[] GenerateDataSet(HtpdMLC.AIDataSet.Type type,
            DataTable massTable, ExpConditionMap conditionMap)
        {
            var result = new List<HtpdMLC.AIDataSet>();
            var loadingSteps = workspace.ExperimentalProtocol.GetSteps(HtpdMLC.ExpProtocolStepTypes.Loading);
            // Throws unless there is exactly one loading step and its Repeat is at most 1, which
            // is why the volume column below is always the one for step 1.
            if (loadingSteps.Length != 1 || loadingSteps[0].Repeat > 1)
            {
                throw new HtpdMLC.PreconditionException("a single, unrepeated loading step is required for an AI study");
            }
            var loadingSampleVolumeColumn = MassTableService.GetColumnNameForSampleVolume(
                HtpdMLC.ExpProtocolStepTypes.Loading, 1);

            foreach (var condition in conditionMap.ConditionTags)
            {
                var wells = conditionMap.GetWellsByConditionTag(condition);
                var wellRows = SelectRows(massTable, wells);
                // Conditions whose wells match no table rows are skipped, so the result can hold
                // fewer sets than there are condition tags.
                if (wellRows.Length > 0)
                {
                    // Only the first matching row is checked for sample volume and total loaded
                    // amount; other rows of the condition are not read for these values.
                    if (wellRows[0].IsNull(loadingSampleVolumeColumn))
                    {
                        throw new HtpdMLC.PreconditionException("The sample volume must be specified in an AI study.");
                    }
                    // Unboxing with a float cast throws InvalidCastException unless the column
                    // holds exactly System.Single.
                    var sampleVol = (float)wellRows[0][loadingSampleVolumeColumn];

                    if (wellRows[0].IsNull("Total loaded amount (µg)"))
                    {
                        throw new HtpdMLC.PreconditionException(
                            "The total loaded mass must be specified in an AI study (sample conc & sample volume).");
                    }

                    var totalLoaded = (float)wellRows[0]["Total loaded amount (µg)"];

                    var aiSet = new HtpdMLC.AIDataSet(condition, type, sampleVol, totalLoaded);
                    AddMeasurements(aiSet, massTable, wellRows);
                    result.Add(aiSet);
                }
            }
            return result.ToArray();
        }

        private static void AddMeasurements(HtpdMLC.AIDataSet aiSet, DataTable massTable, DataRow[] conditionRows)
        {
            foreach (var row in conditionRows)
            {
                // Rows without a resin volume add no measurement for either type.
                if (!row.IsNull("Resin volume (µL)"))
                {
                    var resinVol = (float)row["Resin volume (µL)"];

                    switch (aiSet.DataType)
                    {
                        case HtpdMLC.AIDataSet.Type.Flowthrough:
                            // Columns.Contains is tested before IsNull because IsNull on a missing
                            // column throws.
                            if (massTable.Columns.Contains("Retained mass (µg)") &&
                                !row.IsNull("Retained mass (µg)") &&
                                massTable.Columns.Contains("Flow through total (µg)") &&
                                !row.IsNull("Flow through total (µg)"))
                            {
                                //note: use non-normalized flow-through, not default
                                var flowThrough = (float)row["Flow through total (µg)"];
                                // Retained mass is added to the flow-through, e.g. 120 µg
                                // flow-through plus 30 µg retained gives 150 µg.
                                flowThrough += (float)row["Retained mass (µg)"];
                                aiSet.AddMeasurement(resinVol, flowThrough);
                            }
                            break;

                        case HtpdMLC.AIDataSet.Type.Eluate:
                            if (massTable.Columns.Contains("Elution total (µg)") &&
                                !row.IsNull("Elution total (µg)"))
                            {
                                var eluted = (float)row["Elution total (µg)"];
                                aiSet.AddMeasurement(resinVol, eluted);
                            }
                            break;

                        default:
                            // Reached only if the set was built with a type other than Flowthrough
                            // or Eluate.
                            throw new System.ArgumentException("invalid dataset type", "aiSet");
                    }
                }
            }
        }

        private static DataRow[] SelectRows(DataTable massTable, string[] wells)
        {
            var rows = new List<DataRow>();
            foreach (DataRow row in massTable.Rows)
            {
                // Joins the row letter and column number, so Row "B" and Column 7 give "B7", which
                // must equal a well string exactly.
                var wellName = (string)row["Row"] + ((int)row["Column"]).ToString();
                if (Array.IndexOf(wells, wellName) >= 0)
                {
                    rows.Add(row);
                }
            }
            return rows.ToArray();
        }


        #region IDisposable Members

        /// <summary>
        /// The class declares no finalizer, so Dispose(true) is the only path that clears state.
        /// </summary>
        public void Dispose()
        {
            // Dispose of the managed and unmanaged resources.
            Dispose(true);

            // Tell the GC that the Finalize process no longer needs
            // to be run for this object.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
