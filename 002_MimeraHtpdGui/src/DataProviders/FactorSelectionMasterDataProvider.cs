/*
 * Keeps four factor selectors for the experimental design and relays their changes. The
 * constructor gives each selector the next non-hidden design factor, or null when none is left.
 * When a selector's factor changes, OnFactorChanged gathers the chosen factors and raises
 * FactorChanged with a count that also includes the plate type's factor. When a selector's step
 * combination changes, OnPhaseChanged maps the selector back to its design factor and copies
 * VariedInStep onto it. It then updates the protocol's steps and properties and clears sample
 * concentration or volume values whose row count no longer fits the loading conditions map. Dirty
 * flags are set only while the state machine is not loading.
 */
using System;
using System.Collections.Generic;
using Mimera.Htpd.MLC;
using Mimera.Htpd.PDC;

namespace Mimera.Htpd.Gui.DataProviders
{
    public class FactorSelectionMasterDataProvider : BaseDataProvider
    {
        #region Fields (2) 

        /// <summary>
        /// Holds four providers from construction until Dispose clears it. Each provider's
        /// ProviderIndex equals its position in the list.
        /// </summary>
        private readonly List<FactorSelectionDataProvider> factorSelectionDPs;
        /// <summary>
        /// Assigned only in OnFactorChanged, as a snapshot of the selected factors.
        /// </summary>
        private Factor[] selectedFactors;

        #endregion Fields 

        public FactorSelectionMasterDataProvider(Workspace workspace)
        {
            Workspace = workspace;
            factorSelectionDPs = new List<FactorSelectionDataProvider>();

            // The index carries over between selectors, so each visible factor is handed out once.
            // For example, Factors [A, hidden B, C] gives selectors A, C, null, null.
            int index = 0; // Index in factors array.
            while (factorSelectionDPs.Count < 4)
            {
                Factor factor = null;
                if (Workspace.ExperimentalDesign != null)
                {
                    if (index < Workspace.ExperimentalDesign.Factors.Length)
                    {
                        // Stops at the first non-hidden factor. The for-increment has already
                        // moved index past that factor, so the next selector starts after it.
                        for (; factor == null && index < Workspace.ExperimentalDesign.Factors.Length; index++)
                        {
                            factor = workspace.ExperimentalDesign.Factors[index];
                            // Even if the factor exists in the experimental design it may be hidden. In that case the 
                            // factor must be treated as it would not exist
                            if (factor.Hidden)
                            {
                                factor = null;
                            }
                        }
                    }
                }
                // The current list count is this selector's position, from 0 to 3.
                var provider = new FactorSelectionDataProvider(Workspace, factor, factorSelectionDPs.Count);
                provider.FactorChanged += OnFactorChanged;
                provider.StepCombinationChanged += OnPhaseChanged;
                factorSelectionDPs.Add(provider);
            }
        }

        #region Properties (3) 

        public event EventHandler<FactorChangedEventArgs> FactorChanged;

        public int ProviderCount => factorSelectionDPs.Count;

        /// <summary>
        /// The getter is true if any selector or the base is dirty. The setter pushes the value to
        /// every selector and then to the base.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                foreach (FactorSelectionDataProvider provider in factorSelectionDPs)
                {
                    if (provider.IsDirty)
                    {
                        return provider.IsDirty;
                    }
                }
                return base.IsDirty;
            }
            set
            {
                foreach (FactorSelectionDataProvider provider in factorSelectionDPs)
                {
                    provider.IsDirty = value;
                }
                base.IsDirty = value;
            }
        }

        #endregion Properties 

        public FactorSelectionDataProvider GetProvider(int index)
        {
            return factorSelectionDPs[index];
        }

        #region Event Handling (2) 

        private void OnPhaseChanged(object sender, EventArgs e)
        {
            var provider = (FactorSelectionDataProvider)sender;

            if (provider.SelectedFactor == null)
            {
                return;
            }

            if (Workspace.ExperimentalDesign != null)
            {
                // Counts the visible factors that come before this selector's design factor.
                int visibleCount = 0;   // Selectors before this one that hold a factor.

                // Counts the selectors before this one that hold a factor; e.g. selectors 0 and 2
                // filled while handling selector 3 gives a count of 2. Hidden factors in Factors
                // are skipped below when locating the matching design factor.
                for (int providerIndex = 0; providerIndex < provider.ProviderIndex; providerIndex++)
                {
                    if (factorSelectionDPs[providerIndex].SelectedFactor != null)
                    {
                        visibleCount++;
                    }
                }

                int factorIndex = 0;   // Index in ExpDesign.Factors.
                // Skips hidden factors without using up the count, and skips visibleCount visible
                // ones. For Factors [A, hidden B, C] with visibleCount 1: A decrements the count
                // to 0, B is skipped because it is hidden, and C stops the loop, so factorIndex is
                // 2.
                while (Workspace.ExperimentalDesign.Factors[factorIndex].Hidden || visibleCount-- > 0)
                {
                    factorIndex++;
                }

                Factor realFactor = Workspace.ExperimentalDesign.Factors[factorIndex];
                // A name mismatch means the selectors and the design are out of step, so a
                // PreconditionException is thrown instead of copying VariedInStep onto the wrong
                // factor.
                if (!provider.SelectedFactor.Name.Equals(realFactor.Name))
                {
                    throw new PreconditionException("incorrect factor mapping");
                }

                // To avoid problems with duplicated factors, synchronize the selected factor with the exp design factor.
                realFactor.VariedInStep = provider.SelectedFactor.VariedInStep;
            }

            // Change step combination.
            var activeFactors = new List<Factor>();
            bool hasSampleFactor = false;
            foreach (FactorSelectionDataProvider dp in factorSelectionDPs)
            {
                if (dp.SelectedFactor != null)
                {
                    activeFactors.Add(dp.SelectedFactor);
                    // The sample factor is matched by name, ignoring case.
                    if (dp.SelectedFactor.Name.Equals(FactorNames.Sample, StringComparison.OrdinalIgnoreCase))
                    {
                        hasSampleFactor = true;
                    }
                }
            }
            // Missing steps are added first, then mandatory properties, then properties hidden by
            // the active factors are removed. The sample condition check runs last, on the updated
            // protocol.
            ExpProtocolService.AddStepsExistingInExpDesignButNotInExpProtocol(Workspace);
            ExpProtocolService.AddMissingMandatoryProperties(Workspace, hasSampleFactor);
            ExpProtocolService.RemovePropertiesHiddenByFactors(Workspace, activeFactors.ToArray(), hasSampleFactor);
            CheckSampleExpConditions(Workspace);

            if (!StateMachine.Instance.IsLoading)
            {
                IsDirty = true;
                StateMachine.Instance.WorkspaceIsDirty = true;
            }
        }

        private void OnFactorChanged(object sender, EventArgs e)
        {
            var factors = new List<Factor>();

            // Counts the selected factors plus one if the plate type has a factor. For example,
            // two filled selectors and a plate factor give an array of 2 and a number of 3.
            int number = 0;
            foreach (FactorSelectionDataProvider provider in factorSelectionDPs)
            {
                if (provider.SelectedFactor != null)
                {
                    factors.Add(provider.SelectedFactor);
                    number++;
                }
            }
            if (Workspace.PlateType.Factor != null)
            {
                number++;
            }

            selectedFactors = factors.ToArray();
            if (!StateMachine.Instance.IsLoading)
            {
                IsDirty = true;
                StateMachine.Instance.WorkspaceIsDirty = true;
            }

            if (FactorChanged != null)
            {
                FactorChanged(this, new FactorChangedEventArgs(selectedFactors, number));
            }
        }

        #endregion Event Handling 

        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            // Handlers are detached before each provider is disposed, so later events from them
            // reach nothing here.
            if (disposing)
            {
                FactorChanged = null;
                foreach (FactorSelectionDataProvider provider in factorSelectionDPs)
                {
                    provider.FactorChanged -= OnFactorChanged;
                    provider.StepCombinationChanged -= OnPhaseChanged;
                    provider.Dispose();
                }
                factorSelectionDPs.Clear();
            }

            base.Dispose(disposing);
        }

        private void CheckSampleExpConditions(Workspace workspace)
        {
            if (workspace != null
                && workspace.ExperimentalProtocol != null
                && workspace.ExperimentalDesign != null
                && workspace.ExperimentalProtocol.Steps != null)
            {
                int numberofRowsInNewConTable = 0;
                // The map is disposed once its row count is read. A null map ends the check
                // without touching any step.
                using (var expConMap = ExpConditionMap.CreateLoadingConditionsMap(workspace.ExperimentalDesign))
                {
                    if (expConMap == null)
                    {
                        return;
                    }

                    numberofRowsInNewConTable = expConMap.ConditionTags.Length;
                }

                // Both sample concentration and sample volume are checked on every loading step.
                foreach (var step in workspace.ExperimentalProtocol.GetSteps(ExpProtocolStepTypes.Loading))
                {
                    CompareWithPreviousExperimentalMap(numberofRowsInNewConTable, step, FactorNames.SampleConcentration);
                    CompareWithPreviousExperimentalMap(numberofRowsInNewConTable, step, FactorNames.SampleVolume);
                }
            }
        }

        private void CompareWithPreviousExperimentalMap(int numberofRowsInConTable, ExpProtocolStep loadingStep, string factorName)
        {
            Property sampleConProp = loadingStep.GetProperty(factorName);
            if (sampleConProp != null)
            {
                int prevNumberofRows = 0;
                string sampleCondition = sampleConProp.Value;
                // Only values containing a pipe are checked. The row count is the piece count
                // minus 2, so "|a|b|" splits into 4 pieces and counts 2 rows.
                if (sampleCondition != null && sampleCondition.Length > 0 && sampleCondition != string.Empty && sampleCondition.Contains("|"))
                {
                    // As the given sampleCondition value can have atleast two "||" (pipe)
                    //  operators when empty cell are there, remove them before splitting
                    //  the strings.
                    prevNumberofRows = sampleCondition.Split('|').Length - 2;
                    if (numberofRowsInConTable != prevNumberofRows)
                    {
                        // A stored value whose row count differs from the new map is cleared, and
                        // states are updated after each such clear.
                        sampleConProp.Value = string.Empty;
                        StateMachine.UpdateAllStates(Workspace);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Carries the factors chosen in the selectors and a count that may be one higher, because the
    /// plate type's factor is counted too.
    /// </summary>
    public class FactorChangedEventArgs : EventArgs
    {
        #region Fields (2) 

        private readonly Factor[] factors;
        private readonly int number = 0;

        #endregion Fields 

        #region Constructors (1) 

        public FactorChangedEventArgs(Factor[] factors, int numberOfFactors)
        {
            this.factors = factors;
            number = numberOfFactors;
        }

        #endregion Constructors 

        #region Properties (3) 

        public int NumberOfFactors => number;

        public Factor[] Factors => factors;

        /// <summary>
        /// Builds a new instance on each read, with null factors and a count of zero.
        /// </summary>
        public static FactorChangedEventArgs Empty => new FactorChangedEventArgs(null, 0);

        #endregion Properties 
    }
}
