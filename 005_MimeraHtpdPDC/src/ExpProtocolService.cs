using System;
using System.Collections.Generic;
using System.Globalization;
using Mimera.Htpd.DMC;
using Mimera.Htpd.MLC;

namespace Mimera.Htpd.PDC
{
	public static class ExpProtocolService
	{

		/// <summary>
		/// The protocol step types that can be disabled from data collection
		/// </summary>
		private const ExpProtocolStepTypes DataCollectionDisabledForStepType = ExpProtocolStepTypes.General | ExpProtocolStepTypes.Equilibration | ExpProtocolStepTypes.EqLoadWash;

		/// <summary>
		/// All protocol step types
		/// </summary>
		private const ExpProtocolStepTypes AllStepTypes = (ExpProtocolStepTypes)2047;

		/// <summary>
		/// The protocol step types that cannot be removed by the operator in an experimental protocol
		/// </summary>
		private const ExpProtocolStepTypes ReadonlyStepTypes = ExpProtocolStepTypes.General;

		/// <summary>
		/// The combined protocol step types to use for factor variation
		/// </summary>
		private const ExpProtocolStepTypes EqLoadWash = ExpProtocolStepTypes.Equilibration | ExpProtocolStepTypes.Loading | ExpProtocolStepTypes.Wash;

		/// <summary>
		/// The combined protocol step types to use for factor variation
		/// </summary>
		private const ExpProtocolStepTypes EqLoad = ExpProtocolStepTypes.Equilibration | ExpProtocolStepTypes.Loading;

		/// <summary>
		/// The combined protocol step types to use for factor variation
		/// </summary>
		private const ExpProtocolStepTypes EqLoadWashElution = ExpProtocolStepTypes.Equilibration | ExpProtocolStepTypes.Loading | ExpProtocolStepTypes.Wash | ExpProtocolStepTypes.Elution;

		/// <summary>
		/// The combined protocol step types to use for factor variation
		/// </summary>
		private const ExpProtocolStepTypes EqLoadWashIntWashElution = ExpProtocolStepTypes.Equilibration | ExpProtocolStepTypes.Loading | ExpProtocolStepTypes.Wash | ExpProtocolStepTypes.IntWash | ExpProtocolStepTypes.Elution;

		/// <summary>
		/// The protocol step properties
		/// </summary>
		private static StepPropertyMap[] stepProperties;

		/// <summary>
		/// Creates the default experimental protocol
		/// </summary>
		public static ExpProtocol CreateDefaultExpProtocol()
		{
			// Relies on the config string having one comma-separated entry per enum value, in the
			// same order as Enum.GetValues, so text[i] lines up with array[i].
			Array array = Enum.GetValues(typeof(ExpProtocolStepTypes));
			string[] text = DefaultPhaseStepSetup().Split(',');
			ExpProtocol expProtocol = new ExpProtocol();
			// Every default protocol starts with a single product concentration data type, and
			// each added step collects it.
			var collectionDataType = new CollectionDataType(DataType.Concentration, "Product conc");
			expProtocol.AddCollectionDataType(collectionDataType);
			for (int i = 0; i < array.Length; i++)
			{
				// A default repeat of "0" means the step type is left out of the default protocol;
				// any other value becomes the step's repeat count.
				if (!(text[i] == "0"))
				{
					ExpProtocolStep expProtocolStep = CreateProtocolStep((ExpProtocolStepTypes)array.GetValue(i));
					expProtocolStep.Repeat = Convert.ToInt32(text[i], CultureInfo.InvariantCulture);
					expProtocolStep.EnableDataCollection(collectionDataType.Name);
					expProtocol.AddStep(expProtocolStep);
				}
			}
			return expProtocol;
		}


		/// <summary>
		/// Creates the default experimental protocol
		/// </summary>
		public static void CreateDefaultExpProtocol(Workspace workspace)
		{
			// Existing calibrations and experimental data are cleared first, because the data
			// entries rebuilt below must match the new protocol's steps and repeats.
			workspace.Calibrations.Clear();
			workspace.ExperimentalData.Clear();
			var expProtocol = CreateDefaultExpProtocol();
			foreach (ExpProtocolStep expProtocolStep in expProtocol.Steps)
			{
				if (IsDataCollectionPossible(expProtocolStep.Type))
				{
					// Data entries are numbered from 1 to Repeat, so a step repeated 3 times gets
					// entries 1, 2 and 3.
					for (int i = 1; i < expProtocolStep.Repeat + 1; i++)
					{
						ExpDataFromStep expDataFromStep = new ExpDataFromStep(expProtocolStep.Type, i);
						workspace.ExperimentalData.Add(expDataFromStep);
						foreach (CollectionDataType collectionDataType in expProtocol.CollectionDataTypes)
						{
							expDataFromStep.AddDataItem(collectionDataType.Name);
							// The first data type that is not Volume becomes the data type for
							// analysis; Volume is never picked by default.
							if (string.IsNullOrEmpty(expDataFromStep.DataTypeForAnalysis) && collectionDataType.Type != DataType.Empty)
							{
								expDataFromStep.DataTypeForAnalysis = collectionDataType.Name;
							}
						}
					}
				}
			}
			workspace.ExperimentalProtocol = expProtocol;
			// Names are only set after the protocol is assigned, because UpdateStepNames reads the
			// steps from the workspace.
			UpdateStepNames(workspace);
		}

		/// <summary>
		/// Creates a protocol step of the indicated type with properties.
		/// </summary>
		/// <returns>The resulting protocol step created.</returns>
		public static ExpProtocolStep CreateProtocolStep(ExpProtocolStepTypes phase)
		{
			var expProtocolStep = new ExpProtocolStep(phase);

			// Only properties mapped as mandatory for this step type are created; optional ones
			// are left for the operator to add.
			foreach (StepPropertyMap stepPropertyMap in StepPropertyMaps(phase))
			{
				if (stepPropertyMap.BindingType == PropertyPhaseBindingType.Default)
				{
					var property = PropertyTypeRepository.CreateProperty(stepPropertyMap.Name);
					expProtocolStep.Properties.Add(property);
				}
			}
			return expProtocolStep;
		}

		/// <summary>
		/// Determines if data collection is possible for the given protocol step type
		/// </summary>
		/// <returns>True if data collection is possible</returns>
		public static bool IsDataCollectionPossible(ExpProtocolStepTypes stepType)
		{
			// True unless every flag in stepType is in the disabled set, so a combined value with
			// at least one enabled flag still counts as collectable.
			return (DataCollectionDisabledForStepType & stepType) != stepType;
		}
		/// <summary>
		/// Gets all the step types for factor variation
		/// </summary>
		public static ExpProtocolStepTypes AllStepTypesForFactorVariation
		{
			get
			{
				return AllStepTypes;
			}
		}

		/// <summary>
		/// Determines if the step type is read only
		/// </summary>
		/// <returns>bool</returns>
		public static bool IsStepTypeReadOnlyInProtocol(ExpProtocolStepTypes stepType)
		{
			// True only when every flag in stepType is read only; for the value zero this is also
			// true.
			return (ReadonlyStepTypes & stepType) == stepType;
		}

		/// <summary>
		/// Converts the step type from combined enum values
		/// </summary>
		/// <returns>Converted step type</returns>
		public static ExpProtocolStepTypes ConvertStepTypeFromCombined(ExpProtocolStepTypes stepType)
		{
			ExpProtocolStepTypes result = stepType;
			// Turns a combined enum member into the bitwise OR of its parts so it can be matched
			// against flags; other values come back unchanged.
			switch (stepType)
			{
				case ExpProtocolStepTypes.EqLoadWash:
					result = ExpProtocolStepTypes.Loading;
					result |= ExpProtocolStepTypes.Wash;
					result |= ExpProtocolStepTypes.Equilibration;
					break;
				case ExpProtocolStepTypes.EqLoad:
					result = ExpProtocolStepTypes.Loading;
					result |= ExpProtocolStepTypes.Equilibration;
					break;
				case ExpProtocolStepTypes.EqLoadWashElution:
					result = ExpProtocolStepTypes.Loading;
					result |= ExpProtocolStepTypes.Wash;
					result |= ExpProtocolStepTypes.Equilibration;
					result |= ExpProtocolStepTypes.Elution;
					break;
				case ExpProtocolStepTypes.EqLoadWashIntWashElution:
					result = ExpProtocolStepTypes.Loading;
					result |= ExpProtocolStepTypes.Wash;
					result |= ExpProtocolStepTypes.IntWash;
					result |= ExpProtocolStepTypes.Equilibration;
					result |= ExpProtocolStepTypes.Elution;
					break;
			}
			return result;
		}

		/// <summary>
		/// Converts the given step type to a combined step type when needed
		/// </summary>
		/// <returns>Step types</returns>
		public static ExpProtocolStepTypes ConvertStepTypesToCombined(ExpProtocolStepTypes stepTypes)
		{
			// The inverse of ConvertStepTypeFromCombined: an exact OR of parts maps back to the
			// single combined member, and any other mix is returned as it is.
			switch (stepTypes)
			{
				case EqLoadWash:
					return ExpProtocolStepTypes.EqLoadWash;
				case EqLoad:
					return ExpProtocolStepTypes.EqLoad;
				case EqLoadWashElution:
					return ExpProtocolStepTypes.EqLoadWashElution;
				case EqLoadWashIntWashElution:
					return ExpProtocolStepTypes.EqLoadWashIntWashElution;
				default:
					return stepTypes;
			}
		}

		/// <summary>
		/// Splits the step type to individual step types for combined steps
		/// </summary>
		/// <returns>The values for combined steps</returns>
		public static ExpProtocolStepTypes[] SplitStepType(ExpProtocolStepTypes stepType)
		{
			// A combined type expands to its parts in a fixed order, Loading first; a plain
			// type gives a one-element array.
			List<ExpProtocolStepTypes> splittedStepTypes = new List<ExpProtocolStepTypes>();
			switch (stepType)
			{
				case ExpProtocolStepTypes.EqLoadWash:
					splittedStepTypes.Add(ExpProtocolStepTypes.Loading);
					splittedStepTypes.Add(ExpProtocolStepTypes.Wash);
					splittedStepTypes.Add(ExpProtocolStepTypes.Equilibration);
					break;
				case ExpProtocolStepTypes.EqLoad:
					splittedStepTypes.Add(ExpProtocolStepTypes.Loading);
					splittedStepTypes.Add(ExpProtocolStepTypes.Equilibration);
					break;
				case ExpProtocolStepTypes.EqLoadWashElution:
					splittedStepTypes.Add(ExpProtocolStepTypes.Loading);
					splittedStepTypes.Add(ExpProtocolStepTypes.Wash);
					splittedStepTypes.Add(ExpProtocolStepTypes.Equilibration);
					splittedStepTypes.Add(ExpProtocolStepTypes.Elution);
					break;
				case ExpProtocolStepTypes.EqLoadWashIntWashElution:
					splittedStepTypes.Add(ExpProtocolStepTypes.Loading);
					splittedStepTypes.Add(ExpProtocolStepTypes.Wash);
					splittedStepTypes.Add(ExpProtocolStepTypes.IntWash);
					splittedStepTypes.Add(ExpProtocolStepTypes.Equilibration);
					splittedStepTypes.Add(ExpProtocolStepTypes.Elution);
					break;
				default:
					splittedStepTypes.Add(stepType);
					break;
			}
			return splittedStepTypes.ToArray();
		}
		/// <summary>
		/// Converts a step type name to its step type.
		/// </summary>
		public static ExpProtocolStepTypes ConvertFrom(string stepType)
		{
			//To handle name change from intermediate wash --> IN buffer for PC 7.
			if (stepType.Equals("intermediate wash", StringComparison.OrdinalIgnoreCase))
			{
				return ExpProtocolStepTypes.IntWash;
			}

			return (ExpProtocolStepTypes)Enum.Parse(typeof(ExpProtocolStepTypes), stepType);
		}

		/// <summary>
		/// Gets all the property names for a certain type of step.
		/// </summary>
		/// <param name="type">The type of step.</param>
		/// <returns>A string array containing all property names for the given type of step.</returns>
		public static string[] GetAllPropertiesForStep(ExpProtocolStepTypes type)
		{
			List<string> properties = new List<string>();
			foreach (StepPropertyMap stepPropertyMap in StepPropertyMaps(type))
			{
				properties.Add(stepPropertyMap.Name);
			}
			properties.Sort();
			return properties.ToArray();
		}
		/// <summary>
		/// Prerequisite: Protocol steps sorted on type
		/// </summary>
		public static void UpdateStepNames(Workspace workspace)
		{
			// Numbering depends on steps of the same type being next to each other; otherwise
			// StartNumber restarts at 1 for each separate run.
			ExpProtocolStep[] protocolSteps = workspace.ExperimentalProtocol.Steps;
			ExpProtocolStep prevStep = null;
			foreach (ExpProtocolStep step in protocolSteps)
			{
				step.Name = ExpProtocolStepTypeNames.GetProtocolDisplayValue(step.Type);
				if (step.Type == ExpProtocolStepTypes.General)
				{
					step.Name = ExpProtocolStepTypeNames.GetProtocolDisplayValue(step.Type) + " information";
				}
				//If the step is a new step and not repeated
				if (prevStep == null || prevStep.Type != step.Type)
				{
					step.StartNumber = 1;
					//If the step is repeated
					if (step.Repeat > 1)
					{
						step.Name += " " + step.StartNumber + "-" + step.Repeat.ToString(CultureInfo.InvariantCulture);
					}
					if (HasMore(protocolSteps, step.Type) && step.Repeat == 1)
					{
						step.Name += " " + step.StartNumber;
					}
				}
				// If the step is repeated 
				else
				{																
					// A following step of the same type continues the count: if the previous step
					// started at 1 with repeat 3, this one starts at 4 and with repeat 2 is named
					// "4-5".
					step.StartNumber = prevStep.StartNumber + prevStep.Repeat;
					if (step.Repeat > 1)
					{
						step.Name += " " + step.StartNumber + "-" + (step.StartNumber + step.Repeat - 1).ToString(CultureInfo.InvariantCulture);
					}
					else
					{
						step.Name += " " + step.StartNumber;
					}
				}
				prevStep = step;
			}
		}
		/// <summary>
		/// Prerequisity: Experimental Protocol created, Exp design reference set
		/// </summary>
		public static void AddStepsExistingInExpDesignButNotInExpProtocol(Workspace workspace)
		{
			// If the method is called when starting a new empty study
			if (workspace.ExperimentalDesign == null)
			{ 
				return;
			}
			var addedStepTypes = new List<ExpProtocolStepTypes>();
			//Get all the used steps in design
			foreach (Factor factor in workspace.ExperimentalDesign.Factors)
			{
				// The factor's step is normalised to a combined type and then split, so a factor
				// varied over several steps requires each part step in the protocol.
				foreach (ExpProtocolStepTypes currentStepType in ExpProtocolService.SplitStepType(ExpProtocolService.ConvertStepTypesToCombined(factor.VariedInStep)))
				{
					bool stepTypeNotFoundInProtocol = true;
					//Compare with the already created protocol
					foreach (ExpProtocolStep protocolStep in workspace.ExperimentalProtocol.Steps)
					{
						if (protocolStep.Type == currentStepType)
						{
							stepTypeNotFoundInProtocol = false;
							break;
						}
					}
					//If a not existing step (or more than one) is found in design
					if (stepTypeNotFoundInProtocol && !addedStepTypes.Contains(currentStepType))
					{
						addedStepTypes.Add(currentStepType);
					}
				}
			}
			// Add the missing steps to protocol. If the missing step is a combined step, add all the steps included
			foreach (ExpProtocolStepTypes stepType in addedStepTypes)
			{
					//Add new step and get the step and number of steps.
					int index = ExpProtocolService.AddStepToProtocol(workspace, stepType);
					ExpProtocolStep expProtocolStep =  workspace.ExperimentalProtocol.Steps[index];
					// Collection is enabled only for the protocol's first data type.
					// AddStepToProtocol has already added every data type when collection is
					// possible, so this repeats that for the first one.
					if (workspace.ExperimentalProtocol.CollectionDataTypes != null && workspace.ExperimentalProtocol.CollectionDataTypes.Length > 0 && ExpProtocolService.IsDataCollectionPossible(stepType))
					{
						CollectionDataType firstCollectionDataType = workspace.ExperimentalProtocol.CollectionDataTypes[0];
						expProtocolStep.EnableDataCollection(firstCollectionDataType.Name);
						ExpProtocolService.AddDataTypeToProtocolStep(workspace, expProtocolStep, firstCollectionDataType);
					}
			}
		}		

		/// <summary>
		/// Adds a step to the protocol and its associated data entry
		/// </summary>
		/// <param name="workspace">The Workspace this protocol exists within</param>
		/// <param name="stepType">Step type to add</param>
		/// <returns>The index of the newly added step</returns>
		public static int AddStepToProtocol(Workspace workspace, ExpProtocolStepTypes stepType)
		{
			ExpProtocolStep newStep = null;
			int index = 0;
			// Run through steps
			for (int index1 = workspace.ExperimentalProtocol.Steps.Length - 1; index1 >= 0; index1--)
			{
				if (workspace.ExperimentalProtocol.Steps[index1].Type == stepType)
				{
					newStep = CreateProtocolStep(stepType);
					// The numbering continues from the last step of this type, e.g. start 1 with
					// repeat 3 gives 4.
					newStep.StartNumber = workspace.ExperimentalProtocol.Steps[index1].StartNumber + workspace.ExperimentalProtocol.Steps[index1].Repeat;
					if (index1 == workspace.ExperimentalProtocol.Steps.Length - 1)
					{
						index = workspace.ExperimentalProtocol.AddStep(newStep);
						break;
					}
					else
					{
						workspace.ExperimentalProtocol.InsertStep(index1 + 1, newStep);
						index = index1 + 1;
						break;
					}
				}
			}
			if (newStep == null)
			{// Step type was not found in protocol
				// If no step has this type, the new step is placed after the last step of a lower
				// type, so the protocol stays sorted on type. With -1, it is inserted at the
				// front.
				int indexOfLastStepOfLowerType = -1;
				for (int index1 = workspace.ExperimentalProtocol.Steps.Length - 1; index1 >= 0; index1--)
				{
					if (workspace.ExperimentalProtocol.Steps[index1].Type < stepType)
					{
						indexOfLastStepOfLowerType = index1;
						break;
					}
				}
				newStep = CreateProtocolStep(stepType);
				// If the lower-typed step is the last step, the new step is appended; this also
				// covers an empty protocol, where both values are -1.
				if (indexOfLastStepOfLowerType == workspace.ExperimentalProtocol.Steps.Length - 1)
				{// No steps of type smaller than stepType
					index = workspace.ExperimentalProtocol.AddStep(newStep);
				}
				else
				{
					workspace.ExperimentalProtocol.InsertStep(indexOfLastStepOfLowerType + 1, newStep);
					index = indexOfLastStepOfLowerType + 1;
				}
			}				
			// Step is created, update ExperimentalData entry
			if (IsDataCollectionPossible(newStep.Type))
			{
				// One data entry is added for each repeat, numbered from StartNumber, so the
				// entries match what ExperimentalData.Get looks up later.
				for (int ii = newStep.StartNumber; ii < newStep.StartNumber + newStep.Repeat; ii++)
				{
					workspace.ExperimentalData.Add(new ExpDataFromStep(newStep.Type, ii));
				}
				foreach (CollectionDataType dataType in workspace.ExperimentalProtocol.CollectionDataTypes)
				{
					AddDataTypeToProtocolStep(workspace, newStep, dataType);
				}
			}
			return index;
		}



		/// <summary>
		/// Deletes a collection data type from workspace
		/// Prerequisite: Protocol must be set in workspace
		/// </summary>
		public static void DeleteDataTypeFromProtocol(Workspace workspace, CollectionDataType dataType)
		{
			// Data is removed from the steps before the data type is removed from the protocol.
			foreach (ExpProtocolStep step in workspace.ExperimentalProtocol.Steps)
			{
				if (ExpProtocolService.IsDataCollectionPossible(step.Type))
				{
					RemoveDataTypeFromProtocolStep(workspace, step, dataType);
				}
			}
			workspace.ExperimentalProtocol.RemoveCollectionDataType(dataType.Name);
		}

		/// <summary>
		/// Removes the indicated data type from the protocol step.
		/// </summary>
		/// <param name="workspace">The workspace.</param>
		/// <param name="step">The step.</param>
		/// <param name="dataType">Type of the data.</param>
		/// <remarks>
		/// If the indicated data type is designated as the default data type for analysis and there
		/// are other data types defined for the step, the first remaining data type is designated as the
		/// default data type for analysis. If there are no other remaining data types other than Volume, the
		/// default data type is instead cleared.
		/// </remarks>
		public static void RemoveDataTypeFromProtocolStep(Workspace workspace, ExpProtocolStep step, CollectionDataType dataType)
		{
			step.DisableDataCollection(dataType.Name);
			// Data entries are looked up by type and number from StartNumber to StartNumber +
			// Repeat - 1; missing entries are skipped.
			for (int i = 0; i < step.Repeat; i++)
			{
				ExpDataFromStep expDataFromStep = workspace.ExperimentalData.Get(step.Type, step.StartNumber + i);
				if (expDataFromStep != null)
				{
					expDataFromStep.RemoveDataItem(dataType.Name);

					// see if the data type for analysis should be updated.
					if (expDataFromStep.DataTypeForAnalysis.Equals(dataType.Name))
					{
						bool found = false;
						foreach (ExpDataItem dataItem in expDataFromStep.DataItems)
						{
							// When the removed type was the one used for analysis, the first
							// remaining item that is not Volume takes its place. This requires
							// every remaining item to still exist in the protocol's collection
							// data types.
							if (workspace.ExperimentalProtocol.GetCollectionDataType(dataItem.DataType).Type != DataType.Empty)
							{
								expDataFromStep.DataTypeForAnalysis = dataItem.DataType;
								found = true;
								break;
							}
						}
						if (!found)
						{
							expDataFromStep.DataTypeForAnalysis = "";
						}
					}
				}
			}
		}
		/// <summary>
		/// Adds the indicated data type to all the protocol steps.
		/// </summary>
		/// <param name="workspace">The workspace.</param>
		/// <param name="dataType">Type of the data.</param>
		/// <remarks>
		/// If (a) the indicated data type is not Volume and (b) if there is not a
		/// default data type for analysis designated in the step, then the indicated data
		/// type will be designated as the default data type for analysis.
		/// </remarks>
		public static void AddDataTypeToAllProtocolSteps(Workspace workspace, CollectionDataType dataType)
		{
			foreach (ExpProtocolStep step in workspace.ExperimentalProtocol.Steps)
			{
				if (ExpProtocolService.IsDataCollectionPossible(step.Type))
				{
					AddDataTypeToProtocolStep(workspace, step, dataType);
				}
			}
		}

		/// <summary>
		/// Adds the indicated data type to the protocol step.
		/// </summary>
		/// <param name="workspace">The workspace.</param>
		/// <param name="step">The step.</param>
		/// <param name="dataType">Type of the data.</param>
		public static void AddDataTypeToProtocolStep(Workspace workspace, ExpProtocolStep step, CollectionDataType dataType)
		{
			step.EnableDataCollection(dataType.Name);
			for (int i = 0; i < step.Repeat; i++)
			{
				ExpDataFromStep expDataFromStep = workspace.ExperimentalData.Get(step.Type, step.StartNumber + i);
				if (expDataFromStep != null)
				{
					expDataFromStep.AddDataItem(dataType.Name);
					// If the current default data type for analysis does not exist, set it to this data type
					if (string.IsNullOrEmpty(expDataFromStep.DataTypeForAnalysis) && dataType.Type != DataType.Empty)
					{
						expDataFromStep.DataTypeForAnalysis = dataType.Name;
					}
				}
			}
		}

		/// <summary>
		/// Adds mandatory properties to steps included in the workspaces experimental design.
		/// </summary>
		/// <param name="workspace">The workspace.</param>
		/// <param name="haveSampleFactor">if set to <c>true</c>, Sample is part of the experimental design.</param>
		public static void AddMissingMandatoryProperties(Workspace workspace, bool haveSampleFactor)
		{
			// Built as a reference for which mandatory properties each step type should have; it
			// reads the step configuration even when the method returns early below.
			ExpProtocol generatedExpProtocol = ExpProtocolService.CreateDefaultExpProtocol();
			//No setup made independent on opening an existing workspace or creating new
			if (workspace.ExperimentalDesign == null)
			{
				return;
			}
			foreach (Factor factor in workspace.ExperimentalDesign.Factors)
			{
				ExpProtocolStepTypes stepType = ExpProtocolService.ConvertStepTypeFromCombined(factor.VariedInStep);
				ExpProtocolStep[] steps = generatedExpProtocol.GetSteps(stepType);
				foreach (ExpProtocolStep withAllPropertiesStep in steps)
				{
					for (int index = 0; index < withAllPropertiesStep.Properties.Count; index++)
					{
						// Matched by type and start number, so only protocol steps that line up
						// with a default step get the property.
						var prepProcessStep = workspace.ExperimentalProtocol.GetStep(withAllPropertiesStep.Type, withAllPropertiesStep.StartNumber);
						if (prepProcessStep != null && prepProcessStep.Properties[withAllPropertiesStep.Properties[index].Name] == null)
						{
							// Adding a Sample property when the design has no sample factor clears
							// the calibrations, which are assumed to depend on the sample.
							if (factor.Name.Equals(FactorNames.Sample, StringComparison.OrdinalIgnoreCase) && !haveSampleFactor)
							{
								workspace.Calibrations.Clear();
							}
							prepProcessStep.Properties.Add(withAllPropertiesStep.Properties[index].Clone());
							// At most one missing property is added per default step on each call.
							break;
						}
					}
				}
			}
		}

        /// <summary>
        /// Removes properties made obsolote when half a combined step gets a factor.
        /// </summary>
        public static void RemovePropertiesHiddenByFactors(Workspace workspace, Factor[] factors, bool haveSampleFactor)
        {
            foreach (Factor factor in factors)
            {
                foreach (ExpProtocolStep prepProcessStep in workspace.ExperimentalProtocol.GetSteps(factor.VariedInStep))
                {
                    // Only the first property matching the factor's name is removed. The break
                    // also avoids shifting indices after RemoveAt.
                    for (int index = 0; index < prepProcessStep.Properties.Count; index++)
                    {

                        if (prepProcessStep.Properties[index].Name.Equals(factor.Name, StringComparison.OrdinalIgnoreCase))
                        {
                            if (prepProcessStep.Properties[index].Name.Equals(FactorNames.Sample, StringComparison.OrdinalIgnoreCase) && !haveSampleFactor)
                            {
                                workspace.Calibrations.Clear();
                            }
                            prepProcessStep.Properties.RemoveAt(index);
                            break;

                        }
                    }
                }
            }
        }

		/// <summary>
		/// Clears loading-condition fields whose value holds a memento reference (MementoPrefix);
		/// other values are kept.
		/// </summary>
		public static void ResetPropertiesSpecifiedByLoadingCondition(Workspace workspace)
		{
			foreach (ExpProtocolStep step in workspace.ExperimentalProtocol.Steps)
			{
				foreach (Property property in step.Properties)
				{
					foreach (PropertyFieldType fieldType in property.Type.Fields)
					{
						if (fieldType.DataType == PropertyDataType.SampleLoading)
						{
							string value = property.GetValue(fieldType.Name);
							if (!string.IsNullOrEmpty(value) && value.StartsWith(ExpConditionMap.MementoPrefix, StringComparison.Ordinal))
							{
								property.SetValue(fieldType.Name, string.Empty);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets the protocol step type mappings for a given phase type.
		/// </summary>
		/// <param name="stepType">
		/// Type of the phase.
		/// </param>
		/// <returns>
		/// All the protocol step phase maps for a specific protocol phase type.
		/// </returns>
		internal static StepPropertyMap[] StepPropertyMaps(ExpProtocolStepTypes stepType)
		{
			var list = new List<StepPropertyMap>();
			foreach (StepPropertyMap stepPropertyMap in StepPropertyMaps())
			{
				if (stepPropertyMap.Phase == stepType)
				{
					list.Add(stepPropertyMap);
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Gets the mappings between protocol phases and step properties.
		/// </summary>
		/// <returns>All step type maps</returns>
		private static StepPropertyMap[] StepPropertyMaps()
		{
			// Loaded lazily from steptypes.dat on first use and cached for the life of the
			// process, so changes to the file need a restart.
			if (stepProperties == null)
			{
				stepProperties = DataConfigBroker.GetStepPropertyMappings(ConfigDataLocation.BasePath + "\\steptypes.dat");
			}
			return stepProperties;
		}


		/// <summary>
		/// Reads the phase step setup configuration file.
		/// </summary>
		/// <returns>
		/// The configuration.
		/// </returns>
		private static string DefaultPhaseStepSetup()
		{
			string text = "";
			foreach (ExpProtocolStepTypes stepTypes in Enum.GetValues(typeof(ExpProtocolStepTypes)))
			{
				// Builds one entry per enum value in enum order; the trailing comma is removed
				// below. CreateDefaultExpProtocol relies on this order.
				text = text + DataConfigBroker.GetDefaultRepeatForStepType(ConfigDataLocation.BasePath + "\\steptypes.dat", stepTypes.ToString()) + ",";
			}
			return text.Remove(text.Length - 1);
		}
		/// <summary>
		/// Prerequisite: Steps sorted on type
		/// </summary>
		private static bool HasMore(IEnumerable<ExpProtocolStep> steps, ExpProtocolStepTypes type)
		{
			int count = 0;
			foreach (ExpProtocolStep step in steps)
			{
				if (step.Type == type)
				{
					count++;
				}
			}
			// True only when two or more steps share the type.
			return count > 1;
		}
	}
}
