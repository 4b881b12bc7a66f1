/*
 * Exposes the properties of the currently selected protocol step to the editor and writes edits
 * back into the workspace. The step is identified only by an index set from outside, and members
 * read it through CurrentStep, so the index must be valid for the workspace's step array before
 * they are used. Edit paths end in PerformPropertyChanged, which revalidates the whole protocol,
 * updates the shared state machine, marks the workspace dirty and raises PropertyChanged. Sample
 * loading values can be shown as a per-condition table built from the experimental design, and are
 * packed back into a single memento string when saved.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using Mimera.Htpd.Gui.Component.ExperimentalProtocol;
using Mimera.Htpd.MLC;
using Mimera.Htpd.PDC;

namespace Mimera.Htpd.Gui.DataProviders
{
	public class PhasePropertiesDataProvider: BaseDataProvider, IPhaseProperties
	{
		/// <summary>
		/// These name the first two columns of the loading table. GetMementoFromDataTable finds the
		/// tag column by this name, so both methods depend on the same constant.
		/// </summary>
		public const string COLNAME_CONDITION_TAG = "CT";
		public const string COLNAME_CONDITION_NUMBER = "Condition #";

		#region members and constructors

		private int selectedStepIndex;

		public PhasePropertiesDataProvider(Workspace workspace)
		{
			Workspace = workspace;
		}

		#endregion

		#region IPhasePropertiesDataSource Members

		/// <summary>
		/// Setting the index neither refreshes nor validates; the owning composite calls
		/// PerformRefresh afterwards.
		/// </summary>
		public int SelectedStepIndex
		{
			get { return selectedStepIndex; }
			set { selectedStepIndex = value; }
		}

		public ExpProtocolStep CurrentStep
		{
			// Indexes the step array directly, so an index of -1 or one past the end throws here
			// and in every member that reads the current step.
			get { return Workspace.ExperimentalProtocol.Steps[selectedStepIndex]; }
		}

		public int Repeat
		{
			get { return CurrentStep.Repeat; }
			set
			{
				// A no-op assignment returns before touching plates, step names, the dirty flag or
				// the change event.
				if (Repeat == value)
				{
					return;
				}

				// This must run before CurrentStep.Repeat is assigned, because the helper reads
				// Repeat as the old count to decide whether to add or delete plates.
				UpdateCollectionPlateCollection(value);

				CurrentStep.Repeat = value;

				// delete all analysis if an AI step changes
				if (CurrentStep.Type == ExpProtocolStepTypes.Loading)
				{
					Workspace.ClearAIData();
				}

				// Step names are refreshed after the count change and before the change event, so
				// listeners see the updated names.
				ExpProtocolService.UpdateStepNames(Workspace);

				StateMachine.Instance.WorkspaceIsDirty = true;

				PerformPropertyChanged();
			}
		}

		public bool CanRepeat
		{
			get { return !(ExpProtocolService.IsStepTypeReadOnlyInProtocol(CurrentStep.Type)); }
		}

		public string[] PropertyList
		{
			get { return ExpProtocolService.GetAllPropertiesForStep(CurrentStep.Type); }
		}

		/// <summary>
		/// Builds the list in a fixed order. First come design factors varied in this step, as
		/// read-only placeholders. Then come the step's own editable properties. Last, only for the
		/// General step and when a plate type is set, come the plate type's properties as read-only
		/// items.
		/// </summary>
		public PropertyItem[] AssignedPropertyList
		{
			get
			{
				List<PropertyItem> items = new List<PropertyItem>();

				// add the experimental factor properties
				foreach (Factor factor in Workspace.ExperimentalDesign.Factors)
				{
					// VariedInStep is treated as bit flags: a factor matches when every bit of the
					// step type is set in it. For example, a factor flagged Loading|Wash matches a
					// Loading step.
					if ((factor.VariedInStep & CurrentStep.Type) == CurrentStep.Type)
					{
						PropertyItem factorItem = CreatePropertyItem(factor);

						items.Add(factorItem);
					}
				}

				// add the experiment fixed step specific properties
				foreach (Property property in CurrentStep.Properties)
				{
					items.Add(CreatePropertyItem(property, false));
				}

				if (Workspace.PlateType != null && CurrentStep.Type == ExpProtocolStepTypes.General)
				{
					foreach (Property plateTypeProperty in Workspace.PlateType.Properties)
					{
						PropertyItem plateTypeItem = CreatePropertyItem(plateTypeProperty, true);

						items.Add(plateTypeItem);
					}
				}

				return items.ToArray();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposed)
			{
				return;
			}

			if (disposing)
			{
				// Clearing the event drops every subscriber, including the composite's handler,
				// before base disposal.
				this.PropertyChanged = null;
			}

			#region CA1806 Review

			/*
			 * CA1806 is disabled for this block because the method is overridden.
			 */
			#pragma warning disable 1806

			base.Dispose(disposing);

			#pragma warning restore 1806

			#endregion
		}

		public event EventHandler PropertyChanged;

		public void DeleteProperty(string name)
		{
			CurrentStep.Properties.Remove(CurrentStep.Properties[name]);
			PerformPropertyChanged();
			PerformRefresh();
		}

		/// <summary>
		/// Writes a PropertyItem back into the step property with the same title. An item whose
		/// fields are not all valid clears the stored value to an empty string rather than keeping
		/// the old one. Multi-field items are written field by field by name, and a table-mode
		/// loading item is packed into a memento string.
		/// </summary>
		public void UpdateValue(PropertyItem item)
		{
			Property property = CurrentStep.Properties[item.Title];

			// Titles not found among the step's own properties raise ArgumentException. Factor and
			// plate type items are not looked up anywhere else.
			if (property == null)
			{
				throw new ArgumentException("Property not found.", "item");
			}

			if (item.AllFieldsValid)
			{
				switch (item.ControlType)
				{
					case PropertyControlType.Numerical:
					case PropertyControlType.Text:
					case PropertyControlType.DropDownList:
						property.Value = item.Value;
						break;

					case PropertyControlType.NumberAndText:
						for (int i = 0; i < item.FieldCount; i++)
						{
							property.SetValue(item.GetFieldName(i), item.GetValue(i));
						}
						break;

					case PropertyControlType.NumberOrTable:
						if (item.UseTable)
						{
							property.Value = this.GetMementoFromDataTable(item.Table);
						}
						else
						{
							property.Value = item.Value;
						}
						break;

					default:
						throw new NotImplementedException();
				}
			}
			else
			{
				property.Value = string.Empty;
			}

			PerformPropertyChanged();
		}

		/// <summary>
		/// Unknown names and multi-field properties are ignored silently; only single-field values
		/// are written. Unlike UpdateValue, this never throws for an unknown name.
		/// </summary>
		public void SetValue(string propertyName, string value)
		{
			Property prop = CurrentStep.Properties[propertyName];
			if (prop == null) return;
			if (prop.Type.Fields.Count > 1) return;
			prop.Value = value;
			PerformPropertyChanged();
		}

		/// <summary>
		/// Resolution order: an existing step property with the name is reused unchanged. Otherwise
		/// the repository creates a known property with its field defaults. Only if that yields
		/// null is a custom type made: numerical when a unit is given, textual when unit is empty.
		/// The custom path therefore needs a non-null unit. Every path ends by raising the change
		/// event and refreshing.
		/// </summary>
		public void InsertProperty(string name, string unit)
		{
			// check inside the predefined types
			Property property = CurrentStep.Properties[name];

			// if not found, use the PropertyFactory to create a new property for this step
			if (property == null)
			{
				property = PropertyTypeRepository.CreateProperty(name);

				if (property != null)
				{
					CurrentStep.Properties.Add(property);

					// set the default values
					if (property.Type.Fields.Count > 1)
					{
						foreach (PropertyFieldType propertyField in property.Type.Fields)
						{
							property.SetValue(propertyField.Name, propertyField.DefaultValue);
						}
					}
					else
					{
						property.Value = property.Type.Fields[0].DefaultValue;
					}
				}
			}

			// if still not found, add a custom user-defined property
			if (property == null)
			{
				PropertyType customType;

				if (unit.Length > 0)
				{
					customType = PropertyType.CreateNumericalCustomType(name, unit);
				}
				else
				{
					customType = PropertyType.CreateTextualCustomType(name);
				}

				property = new Property(customType);
				CurrentStep.Properties.Add(property);
			}

			PerformPropertyChanged();
			PerformRefresh();
		}

		public bool IsPropertyRequired(string name)
		{
			return ValidationService.RequiredProtocolStepProperty(CurrentStep, name);
		}

		public bool WhetherPlateTypeIsScreening()
		{
			if (Workspace.ExperimentalDesign.RequiredPlateType == PhysicalPlateTypes.ResinScreening)
			{
				return true;
			}
			return false;
		}
		#endregion

		#region private methods

		/// <summary>
		/// Keeps one ExpDataFromStep per repetition, numbered upward from the step's StartNumber.
		/// Step types that cannot collect data are left alone. With StartNumber 5, growing from 2
		/// to 4 adds numbers 7 and 8. Shrinking from 4 to 2 deletes 8 and then 7, walking down from
		/// the last number.
		/// </summary>
		private void UpdateCollectionPlateCollection(int newRepeatValue)
		{
			if (!ExpProtocolService.IsDataCollectionPossible(CurrentStep.Type))
			{
				return;
			}

			// remove or add plates at the end of the plate collection
			if (newRepeatValue > Repeat)
			{
				for (int newStepNumber = CurrentStep.StartNumber + Repeat; newStepNumber < CurrentStep.StartNumber + newRepeatValue; newStepNumber++)
				{
					ExpDataFromStep experimentalDataFromStep = new ExpDataFromStep(CurrentStep.Type, newStepNumber);

					// set the analysis data type to the first non-binary datatype
					if (CurrentStep.CollectedDataTypes.Length > 0)
					{
						foreach (string dataTypeName in CurrentStep.CollectedDataTypes)
						{
							CollectionDataType dataType = Workspace.ExperimentalProtocol.GetCollectionDataType(dataTypeName);

							// Takes the first collected type whose DataType is not Empty. If all
							// are Empty, DataTypeForAnalysis stays as constructed.
							if (dataType.Type != DataType.Empty)
							{
								experimentalDataFromStep.DataTypeForAnalysis = dataType.Name;
								break;
							}
						}
					}

					// copy reference to the collection data types
					foreach (string dataType in CurrentStep.CollectedDataTypes)
					{
						experimentalDataFromStep.AddDataItem(dataType);
					}

					Workspace.ExperimentalData.Add(experimentalDataFromStep);
				}
			}
			else if (newRepeatValue < Repeat)
			{
				for (int newStepNumber = CurrentStep.StartNumber + (Repeat - 1); newStepNumber > CurrentStep.StartNumber + (newRepeatValue - 1); newStepNumber--)
				{
					Workspace.ExperimentalData.Delete(CurrentStep.Type, newStepNumber);
				}
			}
		}

		/// <summary>
		/// Validation runs against the whole workspace on every call. A state change is sent only
		/// when validity flips, so repeated edits that keep the protocol valid cause no state
		/// transition. The dirty flag and PropertyChanged are still raised every time.
		/// </summary>
		private void PerformPropertyChanged()
		{
			// validate protocol outside state machine
			ValidationService validationService = new ValidationService(Workspace);

			// check validity with current data
			bool currentState = StateMachine.Instance.GetState(StateProperty.ProtocolIsValid);
			bool newState = validationService.CheckIfProtocolIsValid();

			// only change state if protocol validity has changed
			if (currentState != newState)
			{
				StateMachine.Instance.ChangeState(new State(StateProperty.ProtocolIsValid, newState));
			}

			StateMachine.Instance.WorkspaceIsDirty = true;

			// execute event
			if (PropertyChanged != null)
			{
				PropertyChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Maps a property to an editor item by its shape. Single-field properties map by their
		/// principal data type. Two-field properties map only when field 0 is numerical and field 1
		/// textual. Any other shape throws NotImplementedException, and an unhandled single-field
		/// type throws PreconditionException.
		/// </summary>
		private PropertyItem CreatePropertyItem(Property property, bool isReadonly)
		{
			if (property.Type.Fields.Count == 1)
			{
				switch (property.PrincipalDataType)
				{
					case PropertyDataType.Numerical:
						return Htpd.Gui.Component.ExperimentalProtocol.PropertyItem.CreateNumerical(property.Name, property.Description, ValidationService.RequiredProtocolStepProperty(CurrentStep, property.Name), isReadonly, property.Unit, property.Value);

					case PropertyDataType.Textual:
						return Htpd.Gui.Component.ExperimentalProtocol.PropertyItem.CreateText(property.Name, property.Description, ValidationService.RequiredProtocolStepProperty(CurrentStep, property.Name), isReadonly, property.Unit, property.Value);

					case PropertyDataType.Selection:
						return Htpd.Gui.Component.ExperimentalProtocol.PropertyItem.CreateDropDownList(property.Name, property.Description, ValidationService.RequiredProtocolStepProperty(CurrentStep, property.Name), isReadonly, property.Unit, property.Type.Fields[0].Choices, property.Value);

					case PropertyDataType.SampleLoading:
						// A value beginning with the memento prefix holds per-condition loadings,
						// so the item opens in table mode with an empty scalar value. Otherwise
						// the scalar value is shown. The table is built in both cases.
						if (!string.IsNullOrEmpty(property.Value) && property.Value.StartsWith(ExpConditionMap.MementoPrefix, StringComparison.Ordinal))
						{
							return Htpd.Gui.Component.ExperimentalProtocol.PropertyItem.CreateNumberOrTable(property.Name, property.Description, ValidationService.RequiredProtocolStepProperty(CurrentStep, property.Name), isReadonly, property.Unit, string.Empty, true, GetDataTable(property));
						}
						else
						{
							return Htpd.Gui.Component.ExperimentalProtocol.PropertyItem.CreateNumberOrTable(property.Name, property.Description, ValidationService.RequiredProtocolStepProperty(CurrentStep, property.Name), isReadonly, property.Unit, property.Value, false, GetDataTable(property));
						}

					default:
						throw new PreconditionException();
				}
			}
			else if (property.Type.Fields.Count == 2 && property.Type.Fields[0].DataType == PropertyDataType.Numerical && property.Type.Fields[1].DataType == PropertyDataType.Textual)
			{
				return Htpd.Gui.Component.ExperimentalProtocol.PropertyItem.CreateNumberAndText(property.Name, property.Description, ValidationService.RequiredProtocolStepProperty(CurrentStep, property.Name), isReadonly, new string[] { property.Type.Fields[0].Name, property.Type.Fields[1].Name }, new string[] { property.Type.Fields[0].Unit, property.Type.Fields[1].Unit }, new string[] { property.GetValue(property.Type.Fields[0].Name), property.GetValue(property.Type.Fields[1].Name) });
			}

			throw new NotImplementedException();
		}

		/// <summary>
		/// Builds one row per loading condition with these columns: tag, a 1-based condition
		/// number, one column per factor field, and a final string column named after the property,
		/// holding any stored per-condition value. A single-field factor names its column after the
		/// factor; a multi-field factor names one column after each field. Numerical and sample
		/// loading fields become float columns, and all others become string columns.
		/// </summary>
		private DataTable GetDataTable(Property property)
		{
			DataTable table = new DataTable();
			table.Locale = CultureInfo.InvariantCulture;
			table.Columns.Add(COLNAME_CONDITION_TAG, typeof(string));
			table.Columns.Add(COLNAME_CONDITION_NUMBER, typeof(int));

			using (FactorLevelService service = new FactorLevelService(Workspace.ExperimentalDesign))
			{
				using (ExpConditionMap conditionMap = ExpConditionMap.CreateLoadingConditionsMap(Workspace.ExperimentalDesign))
				{
					// create the needed columns
					foreach (Factor factor in conditionMap.Factors)
					{
						foreach (PropertyFieldType propertyField in factor.Type.Fields)
						{
							string columnName = factor.Type.Fields.Count == 1 ? factor.Name : propertyField.Name;

							Type columnType = typeof(string);
							if (propertyField.DataType == PropertyDataType.Numerical || propertyField.DataType == PropertyDataType.SampleLoading)
							{
								columnType = typeof(float);
							}

							table.Columns.Add(columnName, columnType);
						}
					}
					table.Columns.Add(property.Name, typeof(string));

					// get the existing values and add them to a row
					Dictionary<string, string> loadingDictionary = new Dictionary<string, string>();
					// Only a memento-prefixed value is unpacked. A plain scalar leaves the
					// dictionary empty, so the last column stays null in every row.
					if (property.Value != null && !string.IsNullOrEmpty(property.Value) && property.Value.StartsWith(ExpConditionMap.MementoPrefix, StringComparison.Ordinal))
					{
						loadingDictionary = conditionMap.UnpackValues(property.Value);
					}

					foreach (string conditionTag in conditionMap.ConditionTags)
					{
						DataRow row = table.NewRow();

						int columnCount = 0;

						row[columnCount++] = conditionTag;
						// Rows.Count is read before this row is added, so the first condition gets
						// number 1.
						row[columnCount++] = table.Rows.Count + 1;

						// check if there is an assigned order number
						Nullable<int> identifier;
						identifier = null;

						Nullable<int> hicIdentifier;
						hicIdentifier = null;

						// root factor id range
						if (service.HasRootFactor && Array.IndexOf(conditionMap.Factors, service.RootFactor) != -1)
						{
							identifier = conditionMap.GetFactorLevelByCondition(service.RootFactor, conditionTag);
						}

						if (service.HasHICRootFactor && Array.IndexOf(conditionMap.Factors, service.RootFactorInHicDesign) != -1)
						{
							hicIdentifier = conditionMap.GetFactorLevelByCondition(service.RootFactorInHicDesign, conditionTag);
						}

						foreach (Factor factor in conditionMap.Factors)
						{
							// factor id for this condition
							Nullable<int> factorLevel = conditionMap.GetFactorLevelByCondition(factor, conditionTag);

							// list all values in the factor
							for (int propertyFieldNumberInType = 0; propertyFieldNumberInType < factor.Type.Fields.Count; propertyFieldNumberInType++)
							{
								string valueString = null;
								// root factor id range
								if (service.HasRootFactor && !service.HasHICRootFactor)
								{
									if (identifier.HasValue && factorLevel.HasValue)
									{
										valueString = service.GetValue(factor, propertyFieldNumberInType, identifier.Value, factorLevel.Value, ValueFormat.None);
									}
								}
								else if (service.HasRootFactor && service.HasHICRootFactor)
								{
									//HIC Range Intervals ON
									if (WhetherPlateTypeIsScreening())
									{
										if (identifier.HasValue && factorLevel.HasValue && hicIdentifier.HasValue)
										{
											valueString = service.GetValue(factor, propertyFieldNumberInType, identifier.Value, factorLevel.Value, ValueFormat.None, hicIdentifier.Value);
										}
										else if (identifier.HasValue && factorLevel.HasValue)
										{
											valueString = service.GetValue(factor, propertyFieldNumberInType, identifier.Value, factorLevel.Value, ValueFormat.None);
										}
									}
									else if (identifier.HasValue && factorLevel.HasValue)
									{
										valueString = service.GetValue(factor, propertyFieldNumberInType, identifier.Value, factorLevel.Value, ValueFormat.None);
									}
								}
								else
								{
									if (factorLevel.HasValue)
									{
										valueString = service.GetValue(factor, propertyFieldNumberInType, factorLevel.Value, ValueFormat.None);
									}
								}

								// try to convert the value for numerical types
								if (factor.Type.Fields[propertyFieldNumberInType].DataType == PropertyDataType.Numerical || factor.Type.Fields[propertyFieldNumberInType].DataType == PropertyDataType.SampleLoading)
								{
									// An empty or missing value leaves the float cell null. A
									// non-empty value must parse in invariant culture, or
									// float.Parse throws. columnCount advances either way, which
									// keeps cells aligned with the columns.
									if (!string.IsNullOrEmpty(valueString))
									{
										row[columnCount] = float.Parse(valueString, CultureInfo.InvariantCulture);
									}
								}
								else
								{
									row[columnCount] = valueString;
								}

								columnCount++;
							}
						}

						// The result cell is written only for conditions with a stored value. At
						// this point columnCount already points at the final property column.
						if (loadingDictionary.ContainsKey(conditionTag))
						{
							row[columnCount++] = loadingDictionary[conditionTag];
						}

						table.Rows.Add(row);
					}
				}
			}

			// AcceptChanges marks the loaded rows as unchanged, so later grid edits show up as
			// modifications.
			table.AcceptChanges();

			return table;
		}

		/// <summary>
		/// Reverses GetDataTable. It reads the tag column by name and the result from the last
		/// column, which GetDataTable adds last. Rows with a null result are left out, so only
		/// conditions that have a value are packed. Result cells must hold strings, and a repeated
		/// tag would make Dictionary.Add throw.
		/// </summary>
		private string GetMementoFromDataTable(DataTable table)
		{
			DataColumn tagColumn = table.Columns[COLNAME_CONDITION_TAG];
			DataColumn resultColumn = table.Columns[table.Columns.Count - 1];

			Dictionary<string, string> result = new Dictionary<string, string>();
			foreach (DataRow dataRow in table.Rows)
			{
				if (!dataRow.IsNull(resultColumn))
				{
					result.Add((string)dataRow[tagColumn], (string)dataRow[resultColumn]);
				}
			}

			using (ExpConditionMap conditionMap = ExpConditionMap.CreateLoadingConditionsMap(Workspace.ExperimentalDesign))
			{
				return conditionMap.PackValues(result);
			}
		}

		/// <summary>
		/// Factor items are read-only and never required, and they show a fixed placeholder text
		/// instead of a value.
		/// </summary>
		private static PropertyItem CreatePropertyItem(Factor factor)
		{
			return Htpd.Gui.Component.ExperimentalProtocol.PropertyItem.CreateText(factor.Name, factor.Description, false, true, factor.Unit, "<Experimental factor>");
		}
		#endregion
	}
}
