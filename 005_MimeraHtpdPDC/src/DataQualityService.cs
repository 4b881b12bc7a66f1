/*
 * Builds a DataSet with a per-condition summary table and a per-well replicate table of calibrated
 * masses for the workspace. For every step in the experimental data and every data item in that
 * step, the calibration service turns the collection into a mass matrix. Then each condition of a
 * full condition map yields one condition row: its number, factor field values, step label and
 * data type. Each well of that condition adds a replicate row that copies those leading values,
 * and the non-excluded well masses give the mean, sample standard deviation and RSD appended to
 * the condition row. Column order set up in SetTableColumns must match the order in which
 * GetFactorValues and the row builders add values.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

using Mimera.Htpd.MLC;

#endregion

namespace Mimera.Htpd.PDC
{
	public class DataQualityService : IDisposable
	{
		#region Constants

		public const string CONDITION_TABLE = "Conditions";
		public const string REPLICATE_TABLE = "Replicates";
		public const string COLNAME_CONDITION = "Condition #";

		public const string COLNAME_STEP = "Step";
		public const string COLNAME_DATATYPE = "Data Type";
		public const string COLNAME_MEAN = "Mean (µg)";
		public const string COLNAME_STD = "Standard deviation (µg)";
		public const string COLNAME_RSD = "RSD (%)";
		public const string COLNAME_WELL = "Well";
		public const string COLNAME_MASS = "Mass (µg)";
		public const string COLNAME_EXCLUDED = "Excluded";

		#endregion

		#region Fields

		/// <summary>
		/// Source of the experimental design, protocol and data; it is held, not disposed by this
		/// class.
		/// </summary>
		private readonly Workspace workspace;
		/// <summary>
		/// Owned by this instance and disposed in Dispose; the exclude flag from the constructor is
		/// passed through to it.
		/// </summary>
		private readonly CalibrationService calibrationService;
		private readonly FactorLevelService factorLevelService;
		/// <summary>
		/// Rebuilt on each call to SetTableColumns, in the same order as the factor columns.
		/// </summary>
		private List<string> factorColumnNames;

		private bool disposed;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DataQualityService"/> class.
		/// </summary>
		public DataQualityService(Workspace workspace, bool exclude)
		{
			this.workspace = workspace;
			// Both services are created here and released together in Dispose(bool).
			calibrationService = new CalibrationService(workspace, exclude);
			factorLevelService = new FactorLevelService(workspace.ExperimentalDesign);
		}

		#endregion

		#region Methods

		public DataSet GenerateDataQualityDataSet()
		{
			DataSet outDataSet = new DataSet();
			//Locale should always be set to InvariantCulture instead of CurrentCulture, else exceptions may occur
			//(depending on culture and number format).
			outDataSet.Locale = CultureInfo.InvariantCulture;

			//Create condition table
			DataTable conditionTable = new DataTable(CONDITION_TABLE);
			conditionTable.Locale = CultureInfo.InvariantCulture;
			outDataSet.Tables.Add(conditionTable);

			//Create replicates table
			DataTable replicateTable = new DataTable(REPLICATE_TABLE);
			replicateTable.Locale = CultureInfo.InvariantCulture;
			outDataSet.Tables.Add(replicateTable);

			// The map lists every condition tag and its wells; it is disposed once all steps and
			// data items have been processed.
			using (ExpConditionMap map = ExpConditionMap.CreateFullMap(workspace.ExperimentalDesign))
			{
				SetTableColumns(conditionTable, replicateTable, map);

				//Get the collection data types
				foreach (ExpDataFromStep step in workspace.ExperimentalData)
				{
					foreach (ExpDataItem dataItem in step.DataItems)
					{
						CollectionDataType collectionDataType = workspace.ExperimentalProtocol.GetCollectionDataType(dataItem.DataType);
						// One mass matrix per data item, looked up below by the row and column
						// index of each well.
						DataMatrix transformedMatrix = calibrationService.CalculateMass(collectionDataType, step);

						for (int cond = 0; cond < map.ConditionTags.Length; cond++)
						{
							string[] wells = map.GetWellsByConditionTag(map.ConditionTags[cond]);

							List<object> mainTableRow = new List<object>();
							// Condition numbers are 1-based, so the tag at index 0 is reported as
							// condition 1.
							mainTableRow.Add(cond + 1);

							//Add factor values
							object[] factorValues = GetFactorValues(map, map.ConditionTags[cond]);
							// GetFactorValues returns one value per factor field in the same order
							// as SetTableColumns added the columns, so these land in the right
							// columns.
							for (int i = 0; i < factorValues.Length; i++)
							{
								mainTableRow.Add(factorValues[i]);
							}

							//Add the step name
							var s = ExpProtocolStepTypeNames.GetProtocolDisplayValue(step.StepType) + " " + step.Number;
							mainTableRow.Add(s);

							//Add the data type
							mainTableRow.Add(dataItem.DataType);

							//Create a list of all the well mass values, used to calculate the average, std deviation and RSD%
							List<float> wellMassList = new List<float>();
							foreach (string well in wells)
							{
								RowColumnItem item = FactorLevelService.ConvertToRowColumn(well);
								// The mass can be NaN; AddReplicateRow then stores null instead of
								// the number.
								var wellMass = transformedMatrix.GetDataPoint(item.RowIndex, item.ColumnIndex);

								//Check if the well should be excluded in the calculation
								bool isExcluded = dataItem.CollectionMatrix.IsExcluded(item.RowIndex, item.ColumnIndex);

								// The replicate row is built from mainTableRow before mean,
								// deviation and RSD are appended. It therefore carries only
								// condition, factor, step and data type values, which lines up
								// with the replicate table's column order.
								AddReplicateRow(well, wellMass, isExcluded, replicateTable, mainTableRow);

								if (!isExcluded)
								{
									wellMassList.Add(wellMass);
								}
							}

							// If every well is excluded or NaN the mean is NaN, so mean, deviation
							// and RSD are all left off and those trailing columns get no value
							// from this code.
							var average = CalculateAverage(wellMassList);
							if (!float.IsNaN(average))
							{
								mainTableRow.Add(average);
								//Calculate the standard deviation
								var standardDeviation = CalculateStandardDeviation(wellMassList, average);
								// With only one usable well the deviation is NaN, so the row keeps
								// the mean but gets no deviation or RSD.
								if (!float.IsNaN(standardDeviation))
								{
									mainTableRow.Add(standardDeviation);
									// RSD as a percentage of the mean: a mean of 2 and a deviation
									// of 0.5 give 25.
									mainTableRow.Add(100 * standardDeviation / average);
								}
							}

							conditionTable.Rows.Add(mainTableRow.ToArray());
						}
					}
				}
			}

			return outDataSet;
		}

		#region Private methods

		private void SetTableColumns(DataTable mainTable, DataTable replTable, ExpConditionMap map)
		{
			factorColumnNames = new List<string>();

			// Both tables start with the condition number, then the factor columns, so replicate
			// rows can copy condition values positionally.
			mainTable.Columns.Add(COLNAME_CONDITION, typeof(int));
			replTable.Columns.Add(COLNAME_CONDITION, typeof(int));

			foreach (var factor in map.Factors)
			{
				foreach (var field in factor.Type.Fields)
				{
					var fieldName = MassTableService.GetColumnName(factor, field);
					var fieldType = typeof(string);
					// Numerical and sample-loading fields get float columns; every other field
					// type is stored as text.
					if (field.DataType == PropertyDataType.Numerical || field.DataType == PropertyDataType.SampleLoading)
					{
						fieldType = typeof(float);
					}
					mainTable.Columns.Add(fieldName, fieldType);
					replTable.Columns.Add(fieldName, fieldType);

					factorColumnNames.Add(fieldName);
				}
			}

			//Main table (condition)
			mainTable.Columns.Add(COLNAME_STEP, typeof(string));
			mainTable.Columns.Add(COLNAME_DATATYPE, typeof(string));
			mainTable.Columns.Add(COLNAME_MEAN, typeof(float));
			mainTable.Columns.Add(COLNAME_STD, typeof(float));
			mainTable.Columns.Add(COLNAME_RSD, typeof(float));

			//Replicate table (well)
			replTable.Columns.Add(COLNAME_STEP, typeof(string));
			replTable.Columns.Add(COLNAME_DATATYPE, typeof(string));
			replTable.Columns.Add(COLNAME_WELL, typeof(string));
			replTable.Columns.Add(COLNAME_MASS, typeof(float));
			replTable.Columns.Add(COLNAME_EXCLUDED, typeof(string));
		}

		private object[] GetFactorValues(ExpConditionMap map, string conditionTag)
		{
			var values = new List<object>();

			// Root and HIC levels are resolved once per condition and reused for every factor
			// field below.
			int? rootFactorLevel = null;
			if (factorLevelService.HasRootFactor)
				rootFactorLevel = map.GetFactorLevelByCondition(factorLevelService.RootFactor, conditionTag);

			int? hicLevel = null;
			if (factorLevelService.HasHICRootFactor)
				hicLevel = map.GetFactorLevelByCondition(factorLevelService.RootFactorInHicDesign, conditionTag);

			foreach (var factor in map.Factors)
			{
				var level = map.GetFactorLevelByCondition(factor, conditionTag);

				for (int j = 0; j < factor.Type.Fields.Count; j++)
				{
					string displayValue = null;

					// Three cases. With a root factor and no HIC root, values depend on root level
					// and factor level. With both roots, resin-screening plates also pass the HIC
					// level. Without a root factor, only the factor level is used. Any missing
					// level leaves the value null.
					if (factorLevelService.HasRootFactor && !factorLevelService.HasHICRootFactor)
					{
						if (rootFactorLevel.HasValue && level.HasValue)
						{
							displayValue = factorLevelService.GetValue(factor, j, (int)rootFactorLevel, (int)level, ValueFormat.ForDisplay);
						}
					}
					else if (factorLevelService.HasRootFactor && factorLevelService.HasHICRootFactor)
					{
						if (workspace.ExperimentalDesign.RequiredPlateType == PhysicalPlateTypes.ResinScreening)
						{
							if (rootFactorLevel.HasValue && level.HasValue && hicLevel.HasValue)
							{
								displayValue = factorLevelService.GetValue(factor, j, (int)rootFactorLevel, (int)level, ValueFormat.ForDisplay, (int)hicLevel);
							}
						}
						else
						{
							if (rootFactorLevel.HasValue && level.HasValue)
							{
								displayValue = factorLevelService.GetValue(factor, j, (int)rootFactorLevel, (int)level, ValueFormat.ForDisplay);
							}
						}
					}
					else
					{
						if (level.HasValue)
						{
							displayValue = factorLevelService.GetValue(factor, j, (int)level, ValueFormat.ForDisplay);
						}
					}

					if (factor.Type.Fields[j].DataType == PropertyDataType.Numerical || factor.Type.Fields[j].DataType == PropertyDataType.SampleLoading)
					{
						if (!string.IsNullOrEmpty(displayValue))
						{
							// Parsed with the invariant culture to match the DataSet locale; empty
							// or missing values become DBNull so the float column stays valid.
							values.Add(float.Parse(displayValue, CultureInfo.InvariantCulture));
						}
						else
						{
							values.Add(DBNull.Value);
						}
					}
					else
					{
						values.Add(displayValue);
					}
				}
			}

			return values.ToArray();
		}

		/// <summary>
		/// Adds a row to the replication table
		/// </summary>
		private static void AddReplicateRow(string well, float mass, bool isExcluded, DataTable replicateTable, List<object> mainRowValues)
		{
			// Copies the condition row's leading values, so the caller's list is not changed by
			// the well-specific additions.
			List<object> rowValues = new List<object>(mainRowValues);
			rowValues.Add(well);
			if (!float.IsNaN(mass))
			{
				rowValues.Add(mass);
			}
			else
			{
				rowValues.Add(null);
			}
			// Excluded wells are marked with the text "excluded"; included wells get an empty
			// string.
			rowValues.Add(isExcluded ? "excluded" : "");
			replicateTable.Rows.Add(rowValues.ToArray());
		}

		/// <summary>
		/// Calculates the average of the values that are not NaN, or NaN if there are none.
		/// </summary>
		private static float CalculateAverage(List<float> values)
		{
			int count = 0;
			float sum = 0;
			foreach (var value in values)
			{
				if (!float.IsNaN(value))
				{
					count++;
					sum = sum + value;
				}
			}
			if (count > 0)
			{
				// Example: values 1, NaN and 3 give count 2 and sum 4, so the average is 2.
				return sum / count;
			}

			return float.NaN;
		}

		/// <summary>
		/// Calculates the sample standard deviation of the values that are not NaN, or NaN if there are fewer than two.
		/// </summary>
		private static float CalculateStandardDeviation(List<float> values, float average)
		{
			int count = 0;
			float sumOfSquares = 0;
			foreach (var value in values)
			{
				if (!float.IsNaN(value))
				{
					count++;
					sumOfSquares = sumOfSquares + (value - average) * (value - average);
				}
			}
			if (count > 1)
			{
				// Divides by count minus one (sample deviation). Example: values 1 and 3 with
				// average 2 give a sum of squares of 2, so the result is the square root of 2,
				// about 1.414.
				return (float)Math.Sqrt((sumOfSquares / (count - 1)));
			}

			return float.NaN;
		}

		#endregion
		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			// The guard makes repeated Dispose calls release the owned services only once.
			if (!disposed)
			{
				if (disposing)
				{
					this.calibrationService.Dispose();
					this.factorLevelService.Dispose();
				}
			}
			disposed = true;
		}

		#endregion
		#endregion
	}
}
