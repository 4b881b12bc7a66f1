/*
 * Gives the data loading screen the collected data of each protocol step and writes edits made in
 * a loading form back into the workspace. Steps are shown by labels of the form step type, space,
 * number, made by CreateExpDataFromStepItem, and GetExpDataFromStep turns such a label back into
 * the step's data. Each update clears AI data, marks the workspace dirty, sets the
 * SomeMassDataExists state from a new validation run and refreshes the view, in that order.
 */
using System;
using System.Collections.Generic;
using Mimera.Htpd.Gui.Component.LoadData;
using Mimera.Htpd.Gui.Controls;
using Mimera.Htpd.MLC;
using Mimera.Htpd.PDC;

namespace Mimera.Htpd.Gui.DataProviders
{
    public class DataLoadingDataProvider : BaseDataProvider
    {
        public DataLoadingDataProvider(Workspace workspace)
        {
            Workspace = workspace;
        }

        /// <summary>
        /// Returns one item per step in the workspace's experimental data, each with the validity
        /// of every collection data type.
        /// </summary>
        public ExpDataFromStepItem[] Steps
        {
            get
            {
                List< ExpDataFromStepItem > result = new List<ExpDataFromStepItem>();
                foreach (ExpDataFromStep stepData in Workspace.ExperimentalData)
                {
                    result.Add(CreateExpDataFromStepItem(stepData));
                }
                return result.ToArray();
            }
        }

        public string[] DataTypes
        {
            get
            {
                List<string> result = new List<string>();
                foreach (CollectionDataType item in Workspace.ExperimentalProtocol.CollectionDataTypes)
                {
                    result.Add(item.Name);
                }
                return result.ToArray();
            }
        }

        /// <summary>
        /// The collection points are replaced and all their exclusion marks cleared, so exclusions
        /// made on the old data do not carry over. The blank points are replaced as well. How the
        /// blank level is set depends on the blank definition type. A whole plate blank has no
        /// fixed level (NaN) and uses the selected region. An assigned blank fixes the level at the
        /// median of the selection. A predetermined blank fixes the given value and clears the
        /// region. Any other type throws ArgumentOutOfRangeException.
        /// </summary>
        public void UpdateExpDataItem(FormLoadingDataProvider provider)
        {
            ExpDataItem item = Workspace.ExperimentalData.Get(provider.Phase, provider.Step).GetDataItem(provider.DataType);
            item.CollectionMatrix.SetDataPoints(provider.CollectionData);
            item.CollectionMatrix.ClearExclusionStateForAllDataPoints();
            item.BlankMatrix.SetDataPoints(provider.BlankData);
            switch (provider.BlankDefinitionType)
            {
                case BlankDefinitionType.WholePlateBlank:
                    item.BlankMatrix.FixedBlankLevel = Single.NaN;
                    item.BlankMatrix.DataRegion = provider.SelectedRegion;
                    break;
                case BlankDefinitionType.AssignedBlank:
                    item.BlankMatrix.FixedBlankLevel = provider.SelectionMedian;
                    item.BlankMatrix.DataRegion = provider.SelectedRegion;
                    break;
                case BlankDefinitionType.PredeterminedBlank:
                    item.BlankMatrix.FixedBlankLevel = provider.PredeterminedBlankValue;
                    item.BlankMatrix.DataRegion = String.Empty;
                    break;
                default: throw new ArgumentOutOfRangeException("provider");
            }
            Workspace.ClearAIData();
            StateMachine.Instance.WorkspaceIsDirty = true;
            StateMachine.Instance.ChangeState(
                new State(StateProperty.SomeMassDataExists, ValidateExpDataFromStep()));
            PerformRefresh();
        }

        public void UpdateCollectionDataTypeForAnalysis(string step, string dataType)
        {
            ExpDataFromStep stepData = GetExpDataFromStep(step);
            stepData.DataTypeForAnalysis = dataType;
            Workspace.ClearAIData();
            StateMachine.Instance.WorkspaceIsDirty = true;
            StateMachine.Instance.ChangeState(
                new State(StateProperty.SomeMassDataExists, ValidateExpDataFromStep()));
            PerformRefresh();
        }

        /// <summary>
        /// Returns null when the step label or the data type name is not found. Otherwise it
        /// returns a form provider loaded with the current collection points, blank points, fixed
        /// blank level and blank region.
        /// </summary>
        public FormLoadingDataProvider GetFormDataProvider(string step, string dataType)
        {
            ExpDataFromStep stepData = GetExpDataFromStep(step);
            if (stepData == null) return null;
            CollectionDataType type = Workspace.ExperimentalProtocol.GetCollectionDataType(dataType);
            if (type == null) return null;
            FormLoadingDataProvider result = new FormLoadingDataProvider(Workspace, type);
            // Check if some factor is varied in this step
            // If not then this step is a "Partial blank plate" step
            bool isVaried = false;
            foreach (Factor factor in Workspace.ExperimentalDesign.Factors)
            {
                // A factor counts as varied only when its VariedInStep mask contains every bit of
                // this step's type. If no factor passes this test, the form treats the step as a
                // partial blank plate.
                if ((factor.VariedInStep & stepData.StepType) == stepData.StepType)
                {
                    isVaried = true;
                    break;
                }
            }
            result.IsPartialBlankPlate = !isVaried;
            // Remain attribute setup
            result.Phase = stepData.StepType;
            result.Step = stepData.Number;
            ExpDataItem dataItem = stepData.GetDataItem(dataType);
            result.Init(
                dataItem.CollectionMatrix.GetDataPoints(),
                dataItem.BlankMatrix.GetDataPoints(),
                dataItem.BlankMatrix.FixedBlankLevel,
                dataItem.BlankMatrix.DataRegion);
            return result;
        }

        private ExpDataFromStepItem CreateExpDataFromStepItem(ExpDataFromStep stepData)
        {
            // The label is the step type and number joined by a space, which GetExpDataFromStep
            // parses back.
            ExpDataFromStepItem result = new ExpDataFromStepItem(
                stepData.StepType + " " + stepData.Number);
            using (ValidationService validator = new ValidationService(Workspace))
            {
                foreach (CollectionDataType item in Workspace.ExperimentalProtocol.CollectionDataTypes)
                {
                    // A data type the step did not collect is shown as disabled. Other types are
                    // shown as valid or not valid according to ValidationService. Types of kind
                    // Empty are marked as collect-only.
                    DataTypeItemStatus status = DataTypeItemStatus.Disabled;
                    if (stepData.HasDataItem(item.Name))
                    {
                        ExpDataItem dataItem = stepData.GetDataItem(item.Name);
                        status = validator.IsValid(dataItem) ? DataTypeItemStatus.Valid : DataTypeItemStatus.NotValid;
                    }
                    DataTypeItem dataTypeItem = new DataTypeItem(item.Name, status);
                    dataTypeItem.OnlyCollectData = item.Type == DataType.Empty;
                    result.DataTypes.Add(dataTypeItem);
                }
            }
            result.SelectedDataType = stepData.DataTypeForAnalysis;
            return result;
        }

        private bool ValidateExpDataFromStep()
        {
            using (ValidationService validator = new ValidationService(Workspace))
            {
                return validator.CheckIfSomeMassDataExists();
            }
        }

        /// <summary>
        /// The last space-separated part is the step number, parsed as an invariant-culture
        /// integer. All parts before it are joined back with single spaces to form the type name.
        /// For example, "Chromatogram Loading 1" gives the name "Chromatogram Loading" and step 1.
        /// Enum.Parse is case sensitive and also accepts a comma-separated list of flag names.
        /// </summary>
        private ExpDataFromStep GetExpDataFromStep(string step)
        {
            string[] parts = step.Split(' ');
            string name = parts[0];
            //this is a fix to get a correct step value when name of step is like [Step Name] [Sub task #] 
            //and there is a space in between name and sub task, in this case there will be parts.length = 3;
            //example of step could be "Chromatogram Loading 1"
            if (parts.Length > 2)
            {
                for (int i = 1; i < parts.Length - 1; i++)
                {
                    name = name + " " + parts[i];
                }
            }
            int stepIndex = Convert.ToInt32(parts[parts.Length - 1], System.Globalization.CultureInfo.InvariantCulture);
            ExpProtocolStepTypes expType = (ExpProtocolStepTypes)Enum.Parse(typeof(ExpProtocolStepTypes), name.Trim());

            return Workspace.ExperimentalData.Get(expType, stepIndex);
        }
    }
}
