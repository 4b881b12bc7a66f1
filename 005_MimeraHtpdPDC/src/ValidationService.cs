using System;
using System.Collections.Generic;
using System.Globalization;
using Mimera.Htpd.DMC;
using Mimera.Htpd.MLC;

namespace Mimera.Htpd.PDC
{
	/// <summary>
	/// Checks whether the parts of a workspace are complete enough for the next job.
	/// </summary>
	public class ValidationService : IDisposable
	{
		private Workspace workspace;

		public ValidationService(Workspace workspace)
		{
			this.workspace = workspace;
		}

		public bool CheckIfTypeOfStudyExists()
		{
			return workspace.Study != null;
		}

		public bool CheckIfPlateTypeExists()
		{
			return workspace.PlateType != null;
		}

		public bool CheckIfDesignExists()
		{
			return workspace.ExperimentalDesign != null;
		}

		public bool CheckIfPlateLayoutExists()
		{
			return CheckIfDesignExists() && workspace.ExperimentalDesign.SelectedPlateLayout != null;
		}

		/// <summary>
		/// True when every field of every level of the factor, under every root level, is filled;
		/// numerical fields must hold an invariant-culture number.
		/// </summary>
		public bool CheckIfAllFactorLevelsAreValid(Factor factor)
		{
			foreach (FactorLevel level in GetFactorLevels(workspace.ExperimentalDesign.Values, factor))
			{
				for (int i = 0; i < factor.Type.Fields.Count; i++)
				{
					if (!IsFilled(level.FieldValues[i], factor.Type.Fields[i].DataType))
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Hidden factors are filled from the plate file, so only the others are checked.
		/// </summary>
		public bool CheckIfDesignIsValid()
		{
			if (!CheckIfDesignExists())
			{
				return false;
			}
			foreach (Factor factor in workspace.ExperimentalDesign.Factors)
			{
				if (!factor.Hidden && !CheckIfAllFactorLevelsAreValid(factor))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// True when every required property of the step has a value; a per-condition value must
		/// hold one value for each loading condition.
		/// </summary>
		public bool CheckIfProtocolStepIsValid(ExpProtocolStep step)
		{
			foreach (Property property in step.Properties)
			{
				if (!RequiredProtocolStepProperty(step, property.Name))
				{
					continue;
				}
				foreach (PropertyFieldType field in property.Type.Fields)
				{
					string value = property.GetValue(field.Name);
					if (value != null && value.StartsWith(ExpConditionMap.MementoPrefix, StringComparison.Ordinal))
					{
						if (!IsMementoFilled(value, field.DataType))
						{
							return false;
						}
					}
					else if (!IsFilled(value, field.DataType))
					{
						return false;
					}
				}
			}
			return true;
		}

		public bool CheckIfProtocolIsValid()
		{
			if (workspace.ExperimentalProtocol == null)
			{
				return false;
			}
			foreach (ExpProtocolStep step in workspace.ExperimentalProtocol.Steps)
			{
				if (!CheckIfProtocolStepIsValid(step))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// True when steptypes.dat binds the property to the step's type as mandatory.
		/// </summary>
		public static bool RequiredProtocolStepProperty(ExpProtocolStep step, string name)
		{
			foreach (StepPropertyMap map in ExpProtocolService.StepPropertyMaps(step.Type))
			{
				if (map.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					return map.BindingType == PropertyPhaseBindingType.Default;
				}
			}
			return false;
		}

		public bool CheckIfSomeMassDataCollectionIsEnabled()
		{
			foreach (ExpProtocolStep step in workspace.ExperimentalProtocol.Steps)
			{
				if (ExpProtocolService.IsDataCollectionPossible(step.Type) && step.CollectedDataTypes.Length > 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when the item holds data; absorbance also needs a blank and a calibration of every
		/// sample, from which the masses are calculated.
		/// </summary>
		public bool IsValid(ExpDataItem dataItem)
		{
			if (dataItem == null || dataItem.CollectionMatrix == null || dataItem.CollectionMatrix.IsNullMatrix)
			{
				return false;
			}
			CollectionDataType dataType = workspace.ExperimentalProtocol.GetCollectionDataType(dataItem.DataType);
			if (dataType == null || dataType.Type != DataType.Absorbance)
			{
				return true;
			}
			if (float.IsNaN(dataItem.BlankMatrix.FixedBlankLevel) && dataItem.BlankMatrix.IsNullMatrix)
			{
				return false;
			}
			List<string> samples = new List<string>();
			Factor sample = workspace.ExperimentalDesign == null ? null : workspace.ExperimentalDesign.GetFactor(FactorNames.Sample);
			if (sample != null)
			{
				foreach (FactorLevel level in GetFactorLevels(workspace.ExperimentalDesign.Values, sample))
				{
					samples.Add(level.FieldValues[0]);
				}
			}
			else
			{
				ExpProtocolStep loadStep = workspace.ExperimentalProtocol.GetStep(ExpProtocolStepTypes.Loading, 1);
				Property sampleProperty = loadStep == null ? null : loadStep.Properties[FactorNames.Sample];
				samples.Add(sampleProperty == null ? null : sampleProperty.Value);
			}
			foreach (string name in samples)
			{
				if (name == null || workspace.Calibrations.Get(name, dataItem.DataType) == null)
				{
					return false;
				}
			}
			return true;
		}

		public bool CheckIfSomeMassDataExists()
		{
			foreach (ExpDataFromStep stepData in workspace.ExperimentalData)
			{
				foreach (ExpDataItem dataItem in stepData.DataItems)
				{
					if (IsValid(dataItem))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The response surface needs two factors the user varies (not hidden, not root).
		/// </summary>
		public bool CheckIfAtLeastTwoUserSelectedFactorsExist()
		{
			if (!CheckIfDesignExists())
			{
				return false;
			}
			int count = 0;
			foreach (Factor factor in workspace.ExperimentalDesign.Factors)
			{
				if (!factor.Hidden && !factor.IsRoot)
				{
					count++;
				}
			}
			return count >= 2;
		}

		/// <summary>
		/// An AI plate, and what the AI fit needs: one unrepeated loading step, no visible root
		/// factor and a resin volume.
		/// </summary>
		public bool CheckIfAIEnabled()
		{
			if (!CheckIfPlateTypeExists() || workspace.PlateType.Type != PhysicalPlateTypes.AI || !CheckIfDesignExists())
			{
				return false;
			}
			ExpProtocolStep[] loadingSteps = workspace.ExperimentalProtocol.GetSteps(ExpProtocolStepTypes.Loading);
			if (loadingSteps.Length != 1 || loadingSteps[0].Repeat != 1)
			{
				return false;
			}
			foreach (Factor factor in workspace.ExperimentalDesign.Factors)
			{
				if (factor.IsRoot && !factor.Hidden)
				{
					return false;
				}
			}
			return workspace.ExperimentalDesign.GetFactor(FactorNames.Resin) != null || workspace.PlateType.GetProperty(FactorNames.Resin) != null;
		}

		public void Dispose()
		{
			workspace = null;
		}

		/// <summary>
		/// Gets the levels of the factor in every setup, nested setups included.
		/// </summary>
		private static List<FactorLevel> GetFactorLevels(FactorLevelSetup[] setups, Factor factor)
		{
			List<FactorLevel> levels = new List<FactorLevel>();
			foreach (FactorLevelSetup setup in setups)
			{
				foreach (FactorLevel level in setup.FactorValues)
				{
					if (setup.PlaceholderId == factor.PlaceholderId)
					{
						levels.Add(level);
					}
					levels.AddRange(GetFactorLevels(level.DependentFactors, factor));
				}
			}
			return levels;
		}

		private bool IsMementoFilled(string memento, PropertyDataType dataType)
		{
			if (workspace.ExperimentalDesign == null)
			{
				return false;
			}
			using (ExpConditionMap map = ExpConditionMap.CreateLoadingConditionsMap(workspace.ExperimentalDesign))
			{
				Dictionary<string, string> values;
				try
				{
					values = map.UnpackValues(memento);
				}
				catch (ArgumentException)
				{
					return false;
				}
				foreach (string conditionTag in map.ConditionTags)
				{
					if (!values.ContainsKey(conditionTag) || !IsFilled(values[conditionTag], dataType))
					{
						return false;
					}
				}
			}
			return true;
		}

		private static bool IsFilled(string value, PropertyDataType dataType)
		{
			if (string.IsNullOrEmpty(value))
			{
				return false;
			}
			float number;
			return (dataType != PropertyDataType.Numerical && dataType != PropertyDataType.SampleLoading)
				|| float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
		}
	}
}
