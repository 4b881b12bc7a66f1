/*
 * Converts one step's plate data into per-well masses, returned as a DataMatrix laid out by the
 * plate's rows and columns. CalculateMass picks the path by data type. Mass and generic data come
 * back as collected. Concentrations are multiplied by per-well buffer volumes. Absorbances have a
 * per-well blank level subtracted and are divided by a per-well calibration factor. Volumes and
 * calibration factors come from the experimental design's factor levels when the relevant factor
 * exists, otherwise from the experimental protocol. Helpers turn well IDs such as "B7" into
 * zero-based row 1, column 6.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mimera.Htpd.MLC;

namespace Mimera.Htpd.PDC
{
	public class CalibrationService : IDisposable
	{
		/// <summary>
		/// Supplies plate size, experimental design, protocol and calibrations to every helper;
		/// Dispose sets it to null, so any calculation after Dispose finds no workspace.
		/// </summary>
		private Workspace workspace;
		/// <summary>
		/// When true, GetCollectionData reads the collection points with outliers removed instead
		/// of all points.
		/// </summary>
		private Boolean dontIncludeExcluded;

		/// <summary>
		/// Passing true for exclude stores it as dontIncludeExcluded, so outliers are dropped from
		/// every collection read.
		/// </summary>
		public CalibrationService(Workspace workspace, Boolean exclude)
		{
			this.workspace = workspace;
			dontIncludeExcluded = exclude;
		}

		/// <summary>
		/// Checks step before dataType, so with both null the exception names "step". An unlisted
		/// data type throws InvalidOperationException, and missing inputs yield an empty matrix
		/// rather than an exception.
		/// </summary>
		public DataMatrix CalculateMass(CollectionDataType dataType, ExpDataFromStep step)
		{
			if (step == null)
			{
				throw new ArgumentNullException("step");
			}

			if (dataType == null)
			{
				throw new ArgumentNullException("dataType");
			}

			switch (dataType.Type)
			{
				case DataType.Absorbance:
					return CalculateMassesFromAbsorbances(dataType, step);

				case DataType.Concentration:
					return CalculateMassesFromConcentrations(dataType, step);

				case DataType.Mass:
				case DataType.Generic:
					return GetCollectionData(dataType, step);

				default:
					throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Builds a new matrix filled through SetDataPoints from the collection matrix of the data
		/// item named by dataType; both calculation paths start from this result and overwrite it
		/// in place.
		/// </summary>
		private DataMatrix GetCollectionData(CollectionDataType dataType, ExpDataFromStep stepData)
		{
			DataMatrix dataMatrix = new DataMatrix();
			ExpDataItem dataItem = stepData.GetDataItem(dataType.Name);
			if (dontIncludeExcluded == true)
			{
				dataMatrix.SetDataPoints(dataItem.CollectionMatrix.GetDataPointsWithOutliersRemoved());
			}
			else
			{
				dataMatrix.SetDataPoints(dataItem.CollectionMatrix.GetDataPoints());
			}
			return dataMatrix;
		}

		/// <summary>
		/// Multiplies each collected value by the volume of the same well, e.g. concentration 2.5
		/// in a well with volume 200 gives 500. A well whose volume stayed NaN yields NaN. The loop
		/// runs over collectionData's size, so volumes must be at least that large.
		/// </summary>
		private DataMatrix CalculateMassesFromConcentrations(CollectionDataType dataType, ExpDataFromStep stepData)
		{
			DataMatrix collectionData = GetCollectionData(dataType, stepData);
			DataMatrix volumes = GetVolumes(stepData);

			// An empty result is returned rather than a partly computed matrix when either input
			// holds no data.
			if (collectionData.IsNullMatrix || volumes.IsNullMatrix)
			{
				// Return empty matrix.
				return new DataMatrix();
			}

			for (Int32 row = 0; row < collectionData.Rows; ++row)
			{
				for (Int32 column = 0; column < collectionData.Columns; ++column)
				{
					Single value = collectionData.GetDataPoint(row, column) * volumes.GetDataPoint(row, column);

					collectionData.SetDataPoint(row, column, value);
				}
			}

			return collectionData;
		}

		/// <summary>
		/// Per well, mass = (absorbance − blank) / factor, e.g. (1.2 − 0.2) / 0.5 = 2.0. A NaN
		/// blank or factor, such as a sample with no calibration, gives NaN for that well, and a
		/// zero factor follows float division rules.
		/// </summary>
		private DataMatrix CalculateMassesFromAbsorbances(CollectionDataType dataType, ExpDataFromStep stepData)
		{
			DataMatrix absorbances = GetCollectionData(dataType, stepData);
			DataMatrix blankLevels = GetBlankLevels(dataType, stepData);
			DataMatrix calibrationFactors = GetCalibrationFactors(dataType);

			// All three matrices must hold data. The blank and factor matrices are prefilled with
			// NaN at plate size, so this mainly catches an empty collection.
			if (absorbances.IsNullMatrix || blankLevels.IsNullMatrix || calibrationFactors.IsNullMatrix)
			{
				// Return empty matrix.
				return new DataMatrix();
			}

			for (Int32 row = 0; row < absorbances.Rows; ++row)
			{
				for (Int32 column = 0; column < absorbances.Columns; ++column)
				{
					// Calculate mass.
					Single value = (absorbances.GetDataPoint(row, column) - blankLevels.GetDataPoint(row, column)) / calibrationFactors.GetDataPoint(row, column);
					absorbances.SetDataPoint(row, column, value);
				}
			}

			return absorbances;
		}

		/// <summary>
		/// Starts from a plate-sized matrix of NaN, so wells reached by no condition keep NaN and
		/// later turn the derived mass into NaN.
		/// </summary>
		private DataMatrix GetVolumes(ExpDataFromStep stepData)
		{
			DataMatrix result = new DataMatrix(workspace.PlateType.Rows, workspace.PlateType.Columns, Single.NaN);

			// Get volumes data.
			String volumePropertyName = GetBufferVolumePropertyName(stepData.StepType);
			// If the design has a factor for this step's volume, volumes vary per condition.
			// Otherwise the protocol step's property supplies them.
			Factor volumeFactor = workspace.ExperimentalDesign.GetFactor(volumePropertyName);
			if (volumeFactor != null)
			{
				using (FactorLevelService flService = new FactorLevelService(workspace.ExperimentalDesign))
				{
					using (ExpConditionMap conditionMap = ExpConditionMap.CreateFullMap(workspace.ExperimentalDesign))
					{
						foreach (String conditionTag in conditionMap.ConditionTags)
						{
							Int32? volumeFactorLevelIndex = conditionMap.GetFactorLevelByCondition(volumeFactor, conditionTag);
							if (volumeFactorLevelIndex.HasValue)
							{
								String volumeStr;
								// With a root factor and no HIC root, the value is looked up by
								// the condition's root-factor level. With both on a ResinScreening
								// plate, the HIC column root level is also needed. With both on
								// other plates, only the first-block root level is used. A
								// condition lacking a needed level is skipped, leaving its wells
								// NaN.
								if (flService.HasRootFactor && !flService.HasHICRootFactor)
								{
									Int32? rowRootFactorLevelIndex = conditionMap.GetFactorLevelByCondition(flService.RootFactor, conditionTag);
									if (!rowRootFactorLevelIndex.HasValue)
									{
										continue;
									}

									volumeStr = flService.GetValue(volumeFactor, 0, rowRootFactorLevelIndex.Value, volumeFactorLevelIndex.Value, ValueFormat.None);
								}
								else if (flService.HasRootFactor && flService.HasHICRootFactor)
								{
									// HIC.
									if (workspace.ExperimentalDesign.RequiredPlateType == PhysicalPlateTypes.ResinScreening)
									{
										Int32? rowRootFactorLevelIndex = conditionMap.GetFactorLevelByCondition(flService.RootFactor, conditionTag);
										Int32? columnRootFactorLevelIndex = conditionMap.GetFactorLevelByCondition(flService.RootFactorInHicDesign, conditionTag);
										if (!rowRootFactorLevelIndex.HasValue || !columnRootFactorLevelIndex.HasValue)
										{
											continue;
										}

										volumeStr = flService.GetValue(volumeFactor, 0, rowRootFactorLevelIndex.Value, volumeFactorLevelIndex.Value, ValueFormat.None, columnRootFactorLevelIndex.Value);
									}
									else
									{
										Int32? firstBlockRootFactorLevelIndex = conditionMap.GetFactorLevelByCondition(flService.RootFactor, conditionTag);
										if (!firstBlockRootFactorLevelIndex.HasValue)
										{
											continue;
										}

										volumeStr = flService.GetValue(volumeFactor, 0, firstBlockRootFactorLevelIndex.Value, volumeFactorLevelIndex.Value, ValueFormat.None);
									}
								}
								else
								{
									volumeStr = flService.GetValue(volumeFactor, 0, volumeFactorLevelIndex.Value, ValueFormat.None);
								}

								// A missing value stops the whole calculation. A non-numeric
								// string would instead fail in Single.Parse below.
								if (volumeStr == null)
								{
									throw new PreconditionException("Sample volume must not be null.");
								}

								// Invariant culture makes "12.5" parse the same whatever the
								// current culture's decimal separator.
								Single volume = Single.Parse(volumeStr, CultureInfo.InvariantCulture);

								String[] condWells = conditionMap.GetWellsByConditionTag(conditionTag);
								foreach (String wellId in condWells)
								{
									// The first character is the row letter and the rest is the
									// one-based column, e.g. "C10" gives row 2, column 9.
									Int32 row = wellId[0] - 'A';
									Int32 column = Int32.Parse(wellId.Substring(1), CultureInfo.InvariantCulture) - 1;
									result.SetDataPoint(row, column, volume);
								}
							}
						}
					}
				}
			}
			else
			{
				// Get values from experimental protocol.
				ExpProtocolStep protocolStep = workspace.ExperimentalProtocol.GetStep(stepData.StepType, stepData.Number);
				// The step is found by the step data's type and number. A missing step or volume
				// property throws instead of leaving NaN volumes.
				if (protocolStep == null)
				{
					throw new InvalidOperationException("missing protocol step");
				}

				Property volumeProperty = protocolStep.Properties[volumePropertyName];
				if (volumeProperty == null)
				{
                    throw new InvalidOperationException("missing volume property");
				}

				String volumeStr = volumeProperty.Value;
				// A sample-loading value starting with the memento prefix packs volumes per
				// loading condition. Any other value is a single number applied to every well.
				if (volumeProperty.PrincipalDataType == PropertyDataType.SampleLoading && volumeProperty.Value.StartsWith(ExpConditionMap.MementoPrefix, StringComparison.Ordinal))
				{
					// Load conditions string.
					using (ExpConditionMap loadingConditions = ExpConditionMap.CreateLoadingConditionsMap(workspace.ExperimentalDesign))
					{
						// Maps each condition tag to its volume as a string, which is parsed and
						// written to that condition's wells.
						Dictionary<String, String> unpackedData = loadingConditions.UnpackValues(volumeStr);

						foreach (String conditionTag in unpackedData.Keys)
						{
							Single volume = Single.Parse(unpackedData[conditionTag], CultureInfo.InvariantCulture);

							String[] condWells = loadingConditions.GetWellsByConditionTag(conditionTag);
							foreach (String wellId in condWells)
							{
								Int32 row = wellId[0] - 'A';
								Int32 column = Int32.Parse(wellId.Substring(1), CultureInfo.InvariantCulture) - 1;
								result.SetDataPoint(row, column, volume);
							}
						}
					}
				}
				else
				{
					// The loops below give every well of the plate this one volume.
					Single volume = Single.Parse(volumeStr, CultureInfo.InvariantCulture);
					for (Int32 row = 0; row < result.Rows; ++row)
					{
						for (Int32 column = 0; column < result.Columns; ++column)
						{
							result.SetDataPoint(row, column, volume);
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Maps the step type to the volume factor or property name. Any other step type throws
		/// ArgumentException, so concentration data from such a step cannot be converted.
		/// </summary>
		private static String GetBufferVolumePropertyName(ExpProtocolStepTypes stepType)
		{
			switch (stepType)
			{
				case ExpProtocolStepTypes.Loading:
					return FactorNames.SampleVolume;
				case ExpProtocolStepTypes.Wash:
					return FactorNames.WashVolume;
				case ExpProtocolStepTypes.Elution:
					return FactorNames.ElutionVolume;
				case ExpProtocolStepTypes.Strip:
					return FactorNames.StripVolume;
				case ExpProtocolStepTypes.IntWash:
					return FactorNames.IntWashVolume;
				default:
					throw new ArgumentException("Invalid step type", "stepType");
			}
		}

		/// <summary>
		/// A fixed blank level, when not NaN, is used for every well. Otherwise each condition's
		/// wells all receive the median of the blank readings taken over that condition's wells.
		/// </summary>
		private DataMatrix GetBlankLevels(CollectionDataType dataType, ExpDataFromStep stepData)
		{
			DataMatrix result = new DataMatrix(workspace.PlateType.Rows, workspace.PlateType.Columns, Single.NaN);

			ExpDataItem dataItem = stepData.GetDataItem(dataType.Name);
			Single fixedLevel = dataItem.BlankMatrix.FixedBlankLevel;
			if (!Single.IsNaN(fixedLevel))
			{
				for (Int32 r = 0; r < result.Rows; ++r)
				{
					for (Int32 c = 0; c < result.Columns; ++c)
					{
						result.SetDataPoint(r, c, fixedLevel);
					}
				}
			}
			else
			{
				using (ExpConditionMap conditionMap = ExpConditionMap.CreateFullMap(workspace.ExperimentalDesign))
				{
					foreach (String conditionTag in conditionMap.ConditionTags)
					{
						String[] condWells = conditionMap.GetWellsByConditionTag(conditionTag);
						Single blank = CalculateMedianBlankValue(dataItem, condWells);

						foreach (String wellId in condWells)
						{
							Int32 row = wellId[0] - 'A';
							Int32 column = Int32.Parse(wellId.Substring(1), CultureInfo.InvariantCulture) - 1;
							result.SetDataPoint(row, column, blank);
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// NaN readings are ignored and no readings gives NaN. Example: {0.3, NaN, 0.1, 0.2} sorts
		/// to {0.1, 0.2, 0.3}, with median 0.2. {0.1, 0.2, 0.3, 0.4} gives (0.2 + 0.3) / 2 = 0.25.
		/// </summary>
		private static Single CalculateMedianBlankValue(ExpDataItem dataItem, String[] wells)
		{
			List<Single> points = new List<Single>();
			foreach (String wellId in wells)
			{
				Int32 row = wellId[0] - 'A';
				Int32 column = Int32.Parse(wellId.Substring(1), CultureInfo.InvariantCulture) - 1;
				Single dataPoint = dataItem.BlankMatrix.GetDataPoint(row, column);
				if (!Single.IsNaN(dataPoint))
				{
					points.Add(dataPoint);
				}
			}

			Single result = Single.NaN;
			if (points.Count > 0)
			{
				points.Sort();

				// A clear low bit means an even count, so the two middle values are averaged.
				if ((points.Count & 0x01) == 0)
				{
					Single lowerMiddle = points[points.Count / 2 - 1];
					Single upperMiddle = points[points.Count / 2];
					result = (lowerMiddle + upperMiddle) / 2;
				}
				else
				{
					result = points[points.Count / 2];
				}
			}

			return result;
		}

		/// <summary>
		/// Looks up a calibration by sample name and data type name. A sample with no calibration
		/// leaves its wells NaN rather than failing.
		/// </summary>
		private DataMatrix GetCalibrationFactors(CollectionDataType dataType)
		{
			DataMatrix result = new DataMatrix(workspace.PlateType.Rows, workspace.PlateType.Columns, Single.NaN);

			Factor sample = workspace.ExperimentalDesign.GetFactor(FactorNames.Sample);
			if (sample != null)
			{
				// Get values from experimental design.
				using (FactorLevelService flService = new FactorLevelService(workspace.ExperimentalDesign))
				{
					using (ExpConditionMap conditionMap = ExpConditionMap.CreateFullMap(workspace.ExperimentalDesign))
					{
						foreach (String conditionTag in conditionMap.ConditionTags)
						{
							Int32? factorLevelIndex = conditionMap.GetFactorLevelByCondition(sample, conditionTag);
							if (factorLevelIndex.HasValue)
							{
								String sampleName;
								// Resolves the sample name per condition with the same root-factor
								// and HIC branching as GetVolumes, skipping conditions that lack a
								// needed level.
								if (flService.HasRootFactor && !flService.HasHICRootFactor)
								{
									Int32? rowRootFactorLevelIndex = conditionMap.GetFactorLevelByCondition(flService.RootFactor, conditionTag);
									if (!rowRootFactorLevelIndex.HasValue)
									{
										continue;
									}
									sampleName = flService.GetValue(sample, 0, rowRootFactorLevelIndex.Value, factorLevelIndex.Value, ValueFormat.None);
								}
								else if (flService.HasRootFactor && flService.HasHICRootFactor)
								{
									// HIC.
									if (workspace.ExperimentalDesign.RequiredPlateType == PhysicalPlateTypes.ResinScreening)
									{
										Int32? rowRootFactorLevelIndex = conditionMap.GetFactorLevelByCondition(flService.RootFactor, conditionTag);
										Int32? columnRootFactorLevelIndex = conditionMap.GetFactorLevelByCondition(flService.RootFactorInHicDesign, conditionTag);
										if (!rowRootFactorLevelIndex.HasValue || !columnRootFactorLevelIndex.HasValue)
										{
											continue;
										}
										sampleName = flService.GetValue(sample, 0, rowRootFactorLevelIndex.Value, factorLevelIndex.Value, ValueFormat.None, columnRootFactorLevelIndex.Value);
									}
									else
									{
										Int32? firstBlockRootFactorLevelIndex = conditionMap.GetFactorLevelByCondition(flService.RootFactor, conditionTag);
										if (!firstBlockRootFactorLevelIndex.HasValue)
										{
											continue;
										}
										sampleName = flService.GetValue(sample, 0, firstBlockRootFactorLevelIndex.Value, factorLevelIndex.Value, ValueFormat.None);
									}
								}
								else
								{
									sampleName = flService.GetValue(sample, 0, factorLevelIndex.Value, ValueFormat.None);
								}

								// A condition whose sample name cannot be resolved stops the
								// calculation with PreconditionException.
								if (sampleName == null)
								{
									throw new PreconditionException("Sample must not be null.");
								}

								Calibration calibration = workspace.Calibrations.Get(sampleName, dataType.Name);
								if (calibration != null)
								{
									String[] condWells = conditionMap.GetWellsByConditionTag(conditionTag);
									foreach (String wellId in condWells)
									{
										Int32 row = wellId[0] - 'A';
										Int32 column = Int32.Parse(wellId.Substring(1), CultureInfo.InvariantCulture) - 1;
										result.SetDataPoint(row, column, (Single)calibration.CalibrationFactor);
									}
								}
							}
						}
					}
				}
			}
			else
			{
				// No sample factor - get values from experimental protocol.
				ExpProtocolStep loadStep = workspace.ExperimentalProtocol.GetStep(ExpProtocolStepTypes.Loading, 1);
				// Without a sample factor, the sample comes from the first loading step, so the
				// whole plate shares one calibration factor.
				if (loadStep == null)
				{
					throw new InvalidOperationException("missing loading step");
				}

				Property sampleProperty = loadStep.Properties[FactorNames.Sample];
				if (sampleProperty == null)
				{
					throw new InvalidOperationException("missing sample property");
				}

				String sampleName = sampleProperty.Value;
				Calibration calibration = workspace.Calibrations.Get(sampleName, dataType.Name);
				if (calibration != null)
				{
					for (Int32 r = 0; r < result.Rows; ++r)
					{
						for (Int32 c = 0; c < result.Columns; ++c)
						{
							result.SetDataPoint(r, c, (Single)calibration.CalibrationFactor);
						}
					}
				}
			}

			return result;
		}

		#region Implementation of IDisposable

		/// <summary>
		/// Standard dispose pattern: releases through Dispose(true), then suppresses finalization.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		/// <summary>
		/// Only drops the reference to the workspace and does not dispose it, leaving the workspace
		/// usable by whoever supplied it.
		/// </summary>
		protected virtual void Dispose(Boolean disposing)
		{
			this.workspace = null;
		}

	}
}
