/*
 * Backs one factor selector. It provides the list of factor names the study offers, plus any
 * custom factor, and for the selected factor the list of step combinations it may be varied in.
 * The constructor builds both lists from the workspace study. If the given factor's name is not in
 * that list, a custom type and study factor are created for it and the list is rebuilt. SetFactor
 * and SetStepCombination update selectedFactor and its VariedInStep, mark the provider dirty and
 * raise events. Picking the last entry instead raises EditCustomFactor. The name list always
 * starts with "<Not Used>" and ends with "<Custom...>", and SetFactor works on indices into it.
 */
using System;
using System.Collections.Generic;
using Mimera.Htpd.MLC;
using Mimera.Htpd.Gui.Component.ExperimentalDesignSetup;
using Mimera.Htpd.PDC;
using System.Diagnostics.CodeAnalysis;

namespace Mimera.Htpd.Gui.DataProviders
{
    public class FactorSelectionDataProvider : BaseDataProvider, IExperimentalFactorSelection, IDisposable
    {
        /// <summary>
        /// Given by the creator and only exposed, never used here.
        /// </summary>
        private readonly int providerIndex;
        private List<string> availableFactors;
        private List<ExpProtocolStepTypes> availableSteps;
        private Factor customFactor;
        /// <summary>
        /// Set by SetCustomFactor and cleared when another factor is chosen. While set, the list
        /// index follows the custom factor's name.
        /// </summary>
        private bool customFactorSelected;
        private Factor selectedFactor;
        private int selectedFactorIndex;
        private int selectedStepIndex;

        public event EventHandler FactorChanged;
        public event EventHandler CustomFactorSelected;
        public event EventHandler EditCustomFactor;
        public event EventHandler FactorValidated;
        public event EventHandler StepCombinationChanged;

        public FactorSelectionDataProvider(Workspace workspace, Factor factor, int index)
        {
            Workspace = workspace;
            selectedFactor = factor;
            providerIndex = index;

            GenerateListOfAvailableFactors();
            GenerateListOfAvailableStepCombinations();

            // selectedFactor itself is kept. The rebuild adds the custom name so that
            // selectedFactorIndex can find it.
            if (factor != null && availableFactors.IndexOf(selectedFactor.Name) < 0)
            {
                customFactor = CreateCustomFactor(selectedFactor.Name, selectedFactor.Unit, selectedFactor.PrincipalDataType == PropertyDataType.Numerical);
                GenerateListOfAvailableFactors();
            }
        }

        public int ProviderIndex
        {
            get { return providerIndex; }
        }
        public int SelectedFactorIndex
        {
            get { return selectedFactorIndex; }
        }
        public int SelectedStepCombinationIndex
        {
            get { return selectedStepIndex; }
        }
        public bool IsInUse
        {
            get { return selectedFactor != null; }
        }
        public bool IsQuantitative
        {
            // No factor counts as quantitative, and so does SampleLoading.
            // CustomFactorIsQuantitative, by contrast, checks Numerical only.
            get { return selectedFactor == null ? true : selectedFactor.PrincipalDataType == PropertyDataType.Numerical || selectedFactor.PrincipalDataType == PropertyDataType.SampleLoading; }
        }
        public string[] AvailableFactors
        {
            get { return availableFactors.ToArray(); }
        }
        public string[] AvailableStepCombinations
        {
            get
            {
                List<string> combinations = new List<string>();
                foreach (ExpProtocolStepTypes type in availableSteps)
                {
                    combinations.Add(Mimera.Htpd.MLC.ExpProtocolStepTypeNames.GetDisplayValue(type));
                }

                return combinations.ToArray();
            }
        }
        public Factor SelectedFactor
        {
            get { return selectedFactor; }
        }
        public string CustomFactorName
        {
            get { return customFactor == null ? "" : customFactor.Name; }
        }
        public string CustomFactorUnit
        {
            get { return customFactor == null ? "" : customFactor.Unit; }
        }
        public bool CustomFactorIsQuantitative
        {
            get { return customFactor == null ? false : customFactor.PrincipalDataType == PropertyDataType.Numerical; }
        }

        /// <summary>
        /// Example: study factors "Salt" and "pH" plus custom "Temp" sort to pH, Salt, Temp, then
        /// become ["&lt;Not Used&gt;", "pH", "Salt", "Temp", "&lt;Custom...&gt;"]. The index is
        /// looked up after the markers are added, so 0 means unused. A name not found gives -1.
        /// </summary>
        private void GenerateListOfAvailableFactors()
        {
            selectedFactorIndex = 0;
            availableFactors = new List<string>();

            foreach (PropertyType type in PropertyTypeRepository.GetPropertyTypes())
            {
                if (Workspace.Study.HasFactor(type.Name))
                {
                    availableFactors.Add(type.Name);
                }                   
            }

            if (customFactor != null)
            {
                availableFactors.Add(customFactor.Name);
            }

            availableFactors.Sort();
            availableFactors.Insert(0, "<Not Used>");
            availableFactors.Add("<Custom...>");

            if (customFactorSelected)
            {
                selectedFactorIndex = availableFactors.IndexOf(CustomFactorName);
            }
            else if (selectedFactor != null)
            {
                selectedFactorIndex = availableFactors.IndexOf(selectedFactor.Name);
            }
        }

        /// <summary>
        /// Adds every non-None step combination the study enables for the selected factor.
        /// selectedStepIndex points at the last enabled combination whose bits are all set in the
        /// factor's VariedInStep, once that is converted to combined form.
        /// </summary>
        private void GenerateListOfAvailableStepCombinations()
        {
            availableSteps = new List<ExpProtocolStepTypes>();

            if (selectedFactor != null)
            {
                ExpProtocolStepTypes selectedCombinationAsSingle =
                        ExpProtocolService.ConvertStepTypesToCombined(selectedFactor.VariedInStep);

                foreach (ExpProtocolStepTypes combination in Enum.GetValues(typeof(ExpProtocolStepTypes)))
                {
                    if (combination != ExpProtocolStepTypes.None)
                    {
                        StudyTypeFactor studyFactor = Workspace.Study.GetFactor(selectedFactor.Name);
                        if (studyFactor != null && studyFactor.IsEnabledInPhase(combination))
                        {
                            availableSteps.Add(combination);

                            // A combination matches only when all of its bits are present. The
                            // loop keeps going, so a later match overrides an earlier one.
                            if ((selectedCombinationAsSingle & combination) == combination)
                            {
                                selectedStepIndex = availableSteps.IndexOf(combination);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Also registers a study factor with the same name, enabled for
        /// AllStepTypesForFactorVariation, so that Study.GetFactor finds it in
        /// GenerateListOfAvailableStepCombinations and SetFactor.
        /// </summary>
        private Factor CreateCustomFactor(string name, string unit, bool isQuantitative)
        {
            PropertyType customType;

            if (isQuantitative)
            {
                customType = PropertyType.CreateNumericalCustomType(name, unit);
            }
            else
            {
                customType = PropertyType.CreateTextualCustomType(name);
            }

            // The new factor starts with no step to be varied in.
            Factor newFactor = new Factor(customType, ExpProtocolStepTypes.None, false);

            StudyTypeFactor studyFactor = new StudyTypeFactor(name, ExpProtocolService.AllStepTypesForFactorVariation);
            Workspace.Study.AddFactor(studyFactor);

            return newFactor;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            
            if (disposing)
            {
                FactorChanged = null;
                CustomFactorSelected = null;
                EditCustomFactor = null;
                FactorValidated = null;
                StepCombinationChanged = null;

                if (availableSteps != null)
                {
                    availableSteps.Clear();
                    availableSteps = null;
                }
            }

            base.Dispose(disposing);
        }
        private void PerformStepCombinationChanged()
        {
            if (StepCombinationChanged != null)
            {
                StepCombinationChanged(this, EventArgs.Empty);
            }
        }

        private void PerformCustomFactorSelected()
        {
            if (CustomFactorSelected != null)
            {
                CustomFactorSelected(this, EventArgs.Empty);
            }
        }

        private void PerformFactorValidated()
        {
            if (FactorValidated != null)
            {
                FactorValidated(this, EventArgs.Empty);
            }
        }

        private void PerformEditCustomFactor()
        {
            if (EditCustomFactor != null)
            {
                EditCustomFactor(this, EventArgs.Empty);
            }
        }

        private void PerformFactorChanged()
        {
            if (FactorChanged != null)
            {
                FactorChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns false when the name already belongs to a repository factor. If the current
        /// selection is custom, its values in the workspace design are reset first. The new custom
        /// factor replaces the previous one in the list. selectedFactor is not changed here; only
        /// the index moves to the new name.
        /// </summary>
        public bool SetCustomFactor(string name, string unit, bool isQuantitative)
        {
            // If factor already present then return
            if (PropertyTypeRepository.CreateFactor(name) != null)
            {
                return false;
            }

            if (SelectedFactor != null && SelectedFactor.IsCustom)
            {
                using (FactorLevelService service = new FactorLevelService(Workspace.ExperimentalDesign))
                {
                    service.ResetValues(SelectedFactor);
                }
            }

            customFactor = CreateCustomFactor(name, unit, isQuantitative);
            customFactorSelected = true;
            GenerateListOfAvailableFactors();
            PerformCustomFactorSelected();

            return true;
        }

        public void SetFactor(string name)
        {
            // An unknown name gives -1, which SetFactor ignores.
            int index = Array.IndexOf(AvailableFactors, name);
            SetFactor(index);
        }

        /// <summary>
        /// -1 is ignored. The last index ("&lt;Custom...&gt;") only raises EditCustomFactor. Index
        /// 0 clears the selection. Any other index rebuilds the selection when it differs from the
        /// current one or when a custom factor was just set. Re-selecting the current index only
        /// raises the three events again.
        /// </summary>
        public void SetFactor(int index)
        {
            if (index == -1)
            {
                return;
            }
            else if (index == availableFactors.Count - 1)
            {
                PerformEditCustomFactor();
                return;
            }
            else if (index == 0)
            {
                selectedFactor = null;
                selectedFactorIndex = 0;
                IsDirty = true;
            }
            else if (selectedFactorIndex != index || customFactorSelected)
            {
                customFactorSelected = false;
                selectedFactorIndex = index;
                selectedStepIndex = 0;
                string name = availableFactors[index];
                // Known names get a new repository factor. Any other name falls back to the custom
                // factor object.
                selectedFactor = PropertyTypeRepository.CreateFactor(name) ?? customFactor;
                // The name must be registered in the study, because studyFactor is used without a
                // null check below.
                StudyTypeFactor studyFactor = Workspace.Study.GetFactor(name);

                foreach (ExpProtocolStepTypes combination in Enum.GetValues(typeof(ExpProtocolStepTypes)))
                {
                    if (combination != ExpProtocolStepTypes.None)
                    {
                        // Chooses the first enabled combination when the study has no default.
                        // Otherwise it chooses the default, but only if that default is enabled.
                        if (studyFactor.IsEnabledInPhase(combination) && 
                            (studyFactor.DefaultInSteps == ExpProtocolStepTypes.None || combination == studyFactor.DefaultInSteps))
                        {
                            selectedFactor.VariedInStep = ExpProtocolService.ConvertStepTypeFromCombined(combination);
                            break;
                        }
                    }
                }

                IsDirty = true;
                GenerateListOfAvailableStepCombinations();
            }

            // These three events fire on every path that does not return early, including clearing
            // the selection.
            PerformFactorValidated();
            PerformFactorChanged();
            PerformStepCombinationChanged();
        }

        public void SetStepCombination(ExpProtocolStepTypes type)
        {
            SetStepCombination(availableSteps.IndexOf(type));
        }

        /// <summary>
        /// Does nothing when no factor is selected or the index is -1. Any other index must lie
        /// within availableSteps.
        /// </summary>
        public void SetStepCombination(int index)
        {
            if (selectedFactor == null)
            {
                return;
            }
            
            if (index == -1)
            {
                return;
            }

            selectedStepIndex = index;
            // The combined entry from the list is stored on the factor in single-step form.
            selectedFactor.VariedInStep = ExpProtocolService.ConvertStepTypeFromCombined(availableSteps[index]);
            IsDirty = true;
            PerformStepCombinationChanged();
        }
    }
}
