/*
 * Keeps the workspace's experimental design in step with the user's choice among the design types
 * offered for the current number of factors. The constructor filters the workspace design's
 * factors and builds the design list, remembering the entry whose name matches the current
 * workspace design. If nothing matches and the list is not empty, it picks the first preferred
 * design and writes it back. Every later change follows the same order: rebuild the workspace
 * design from the selected type and fresh factor copies, copy level values over from the previous
 * design, bring the protocol and the shared StateMachine flags up to date, then raise events. The
 * factors and designs arrays and selectedDesignIndex are the state these steps share, and an index
 * of -1 clears the workspace design.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mimera.Htpd.MLC;
using Mimera.Htpd.Gui.Component.ExperimentalDesignSetup;
using Mimera.Htpd.PDC;

namespace Mimera.Htpd.Gui.DataProviders
{
    public class ExperimentalDesignSelectionDataProvider : BaseDataProvider, IExperimentalDesignSelection, IDisposable
    {
        /// <summary>
        /// Filtered factor list. Its length decides which design types SetupDesigns asks for, and
        /// ReplaceFactorsWithClones replaces it with copies each time a design is built.
        /// </summary>
        private Factor[] factors;
        private Design[] designs;
        /// <summary>
        /// Index into designs, or -1 when nothing is selected.
        /// </summary>
        private int selectedDesignIndex;

        public event EventHandler SelectedDesignChanged;
        public event EventHandler AvailableDesignsChanged;
        public event EventHandler AvailableFactorChanged;

        public ExperimentalDesignSelectionDataProvider(Workspace workspace)
        {
            Workspace = workspace;

            SetupFactors();
            SetupDesigns();
            
            // SetupDesigns leaves the index at -1 when the workspace has no design or when its
            // name matches none of the offered types. With an empty design list nothing is
            // selected and the workspace design is left as it is.
            if (selectedDesignIndex < 0 && designs.Length > 0)
            {
                SelectFirstPreferredDesign();
                UpdateWorkspaceExpDesign();
                UpdateStateAfterChange();
            }
        }

        /// <summary>
        /// Dropping the delegates releases every subscriber this provider still holds.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            factors = null;
            designs = null;

            AvailableDesignsChanged = null;
            SelectedDesignChanged = null;
            AvailableFactorChanged = null;

            base.Dispose(disposing);
        }

        public string[] FactorNames
        {
            get
            {
                List<string> factorNames = new List<string>();
                // Same filter as SetupFactors: HT and isotherm plates hide every hidden factor, other
                // plates only hidden root factors.
                foreach (Factor f in factors)
                {
                    if (HidesEveryHiddenFactor)
                    {
                        if (f.Hidden)
                        {
                            continue;
                        }
                    }
                    else 
                    {
                        if (f.Hidden && f.IsRoot)
                        {
                            continue;
                        }
                    }
                    // Each entry gets a suffix, so a factor named "pH" is listed as "pH, Levels".
                    factorNames.Add(f.Name + ", Levels");
                }

                return factorNames.ToArray();
            }
        }

        /// <summary>
        /// HT and isotherm plates hide every hidden factor from the design; other plates hide only
        /// hidden root factors.
        /// </summary>
        private bool HidesEveryHiddenFactor
        {
            get { return Workspace.PlateType.Type == PhysicalPlateTypes.ResinScreening || Workspace.PlateType.Type == PhysicalPlateTypes.AI; }
        }

        public int SelectedDesign
        {
            get { return selectedDesignIndex; }
            set
            {
                // Assigning the current index does nothing: no rebuild and no event. A negative
                // value makes UpdateWorkspaceExpDesign clear the workspace design.
                if (value != selectedDesignIndex)
                {
                    selectedDesignIndex = value;
                    UpdateWorkspaceExpDesign();
                    UpdateStateAfterChange();
                    OnSelectedDesignChanged();
                }
            }
        }

        public DesignSelectionItem[] Designs
        {
            get
            {
                List<DesignSelectionItem> items = new List<DesignSelectionItem>();
                foreach (Design design in designs)
                {
                    // The items keep the order of designs, so an index chosen from this array can
                    // be passed straight to SelectedDesign.
                    items.Add(design.SelectionItem);
                }

                return items.ToArray();
            }
        }

        public bool CanImportDesign
        {
            // Importing is offered only for generic plates.
            get { return Workspace.PlateType.Type == PhysicalPlateTypes.Generic; }
        }

        /// <summary>
        /// The custom design is saved first so that the repository refresh picks it up as a design
        /// type. SetupDesigns then finds the selected index again by the workspace design's name.
        /// The workspace design itself is not rebuilt here.
        /// </summary>
        public void SaveCustomDesign(ICustomDesign provider)
        {
            provider.SaveToWorkspace();
            ExpDesignTypeRepository.RefreshExpDesigns(Workspace);
            SetupDesigns();
            UpdateStateAfterChange();

            OnAvailableDesignsChanged();
        }

        public ICustomDesign GetCustomDesignDataProvider()
        {
            return new CustomDesignDataProvider();
        }

        /// <summary>
        /// When the factor count changes, the design types offered for that count change too, so
        /// the list is rebuilt and the preferred design is selected. With the same count the
        /// selection is kept and only AvailableFactorChanged is raised. For example, going from 2
        /// to 3 factors rebuilds the list, while swapping one factor for another keeps it. In both
        /// cases the workspace design is rebuilt from the new factors.
        /// </summary>
        public void UpdateWithNewFactors(Factor[] newFactors)
        {
            // No state change happens in case of StateMachine loading, 
            // since that loading file has an experiment file and the state has to be initialized with that file
            if (StateMachine.Instance.IsLoading)
            {
                return;
            }

            // newFactors must not be null. Only the count is compared, not the factors themselves.
            bool recreateDesignList = factors.Length != newFactors.Length;

            factors = newFactors;

            if (recreateDesignList)
            {
                SetupDesigns();
                // This overrides whatever index SetupDesigns found by name, so a new factor count
                // always starts on the preferred design.
                SelectFirstPreferredDesign();
                OnAvailableDesignsChanged();
            }
            else
            {
                OnAvailableFactorChanged();
            }

            UpdateWorkspaceExpDesign();
            UpdateStateAfterChange();
            OnSelectedDesignChanged();
        }

        /// <summary>
        /// Uses the same filter as FactorNames. With no workspace design the array is empty, and
        /// the repository is then asked for designs with zero factors.
        /// </summary>
        private void SetupFactors()
        {
            List<Factor> factorList = new List<Factor>();

            if (Workspace.ExperimentalDesign != null)
            {

                foreach (Factor factor in Workspace.ExperimentalDesign.Factors)
                {
                    if (HidesEveryHiddenFactor)
                    {
                        if (factor.Hidden)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (factor.Hidden && factor.IsRoot)
                        {
                            continue;
                        }
                    }
                    factorList.Add(factor);
                }
            }

            factors = factorList.ToArray();
        }

        private void SetupDesigns()
        {
            List<Design> designList = new List<Design>();
            // The index is reset before the scan so a stale value never survives a rebuild. If
            // several types share the workspace design's name, the last one wins.
            selectedDesignIndex = -1;

            foreach (ExpDesignType designType in ExpDesignTypeRepository.GetDesignTypes(Workspace, factors.Length))
            {
                // The last argument is true when the type has at least one layout.
                DesignSelectionItem item = new DesignSelectionItem(designType.Name, designType.Description, designType.Replicates, GetFactorLevels(designType), designType.Layouts.Length > 0);
                designList.Add(new Design(item, designType));

                if (Workspace.ExperimentalDesign != null && Workspace.ExperimentalDesign.Name == designType.Name)
                {
                    selectedDesignIndex = designList.Count - 1;
                }
            }

            designs = designList.ToArray();
        }

        private void SelectFirstPreferredDesign()
        {
            // Falls back to the first entry when no design is preferred. For example, [A, B
            // preferred, C preferred] selects index 1.
            selectedDesignIndex = designs.Length > 0 ? 0 : -1;
            for (int i = 0; i < designs.Length; i++)
            {
                if (designs[i].DesignType.PreferredDesign)
                {
                    selectedDesignIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns one level count per factor placeholder of the type, in placeholder order,
        /// leaving out the placeholder that matches the plate type's pattern. Only the first layout
        /// with a matching placeholder counts. With no pattern or no match, the id stays -1.
        /// Example: placeholders 1, 2 and 3 with 4, 3 and 2 levels, where the pattern matches
        /// placeholder 2, give [4, 2].
        /// </summary>
        private IConvertible[] GetFactorLevels(ExpDesignType designType)
        {
            int placeholderIdToBeRemoved = -1;
            if (!string.IsNullOrEmpty(Workspace.PlateType.Pattern))
            {
                foreach (PlateLayout layout in designType.Layouts)
                {
                    int? idx = layout.GetPlaceholderMatchingPattern(Workspace.PlateType.Pattern);
                    if (idx != null)
                    {
                        placeholderIdToBeRemoved = (int)idx;
                        break;
                    }
                }
            }

            List<IConvertible> factorLevels = new List<IConvertible>();
            foreach (MLC.FactorPlaceholder placeholder in designType.FactorPlaceholders)
            {
               if (placeholder.PlaceholderId != placeholderIdToBeRemoved)
                {
                    factorLevels.Add(placeholder.Levels);
                }
            }

            return factorLevels.ToArray();
        }

        private void UpdateWorkspaceExpDesign()
        {
            if (selectedDesignIndex >= 0)
            {
                // The old design is kept so its level values can be copied into the design that
                // replaces it.
                ExpDesign previousExperimentalDesign = Workspace.ExperimentalDesign;

                // The new design is built on new Factor objects rather than on those of the
                // previous design, which CopyFactorLevelValues reads right after.
                ReplaceFactorsWithClones();
                Workspace.ExperimentalDesign = ExpDesignService.CreateExpDesign(designs[selectedDesignIndex].DesignType, Workspace.PlateType, factors);

                if (previousExperimentalDesign != null)
                {
                    FactorLevelService.CopyFactorLevelValues(previousExperimentalDesign, Workspace.ExperimentalDesign);
                }
            }
            else
            {
                Workspace.ExperimentalDesign = null;
            }
        }

        /// <summary>
        /// Marks both the provider and the StateMachine workspace as dirty. The protocol is brought
        /// in line with the design in a fixed order: add missing steps, add mandatory properties,
        /// remove properties hidden by factors, then reset loading-condition properties. Finally
        /// the three state flags are pushed together.
        /// </summary>
        private void UpdateStateAfterChange()
        {
            IsDirty = true;

            // True when any current factor's name equals PDC.FactorNames.Sample, ignoring case.
            // The flag changes which properties are added and which are removed.
            bool experimentContainsHts = Array.Find(factors, factor => factor.Name.Equals(Mimera.Htpd.PDC.FactorNames.Sample, StringComparison.OrdinalIgnoreCase)) != null;

            ExpProtocolService.AddStepsExistingInExpDesignButNotInExpProtocol(Workspace);
            ExpProtocolService.AddMissingMandatoryProperties(Workspace, experimentContainsHts);
            ExpProtocolService.RemovePropertiesHiddenByFactors(Workspace, factors, experimentContainsHts);
            ExpProtocolService.ResetPropertiesSpecifiedByLoadingCondition(Workspace);

            using (ValidationService service = new ValidationService(Workspace))
            {
                List<State> states = new List<State>();
                states.Add(new State(StateProperty.DesignExists, Workspace.ExperimentalDesign != null));
                states.Add(new State(StateProperty.DesignIsValid, service.CheckIfDesignIsValid()));
                states.Add(new State(StateProperty.ProtocolIsValid, service.CheckIfProtocolIsValid()));

                // All three flags go to the StateMachine in one ChangeState call, before the
                // validation service is disposed.
                StateMachine.Instance.ChangeState(states.ToArray());
                StateMachine.Instance.WorkspaceIsDirty = true;
            }
        }

        /// <summary>
        /// Raised after the design list is rebuilt, so listeners should read Designs and
        /// SelectedDesign again.
        /// </summary>
        private void OnAvailableDesignsChanged()
        {
            if (AvailableDesignsChanged != null)
            {
                AvailableDesignsChanged(this, EventArgs.Empty);
            }
        }

        private void OnAvailableFactorChanged()
        {
            if (AvailableFactorChanged != null)
            {
                AvailableFactorChanged(this, EventArgs.Empty);
            }
        }

        private void OnSelectedDesignChanged()
        {
            if (SelectedDesignChanged != null)
            {
                SelectedDesignChanged(this, EventArgs.Empty);
            }
        }

        private void ReplaceFactorsWithClones()
        {
            // Each copy receives only Type, VariedInStep, Hidden and IsRoot from its original.
            Factor[] newFactors = new Factor[factors.Length];

            for (int i = 0; i < factors.Length; i++)
            {
                newFactors[i] = new Factor(
                    factors[i].Type,
                    factors[i].VariedInStep,
                    factors[i].Hidden,
                    factors[i].IsRoot);
            }

            factors = newFactors;
        }

        /// <summary>
        /// Pairs the display item with its design type, so one index into designs serves both the
        /// Designs list and UpdateWorkspaceExpDesign.
        /// </summary>
        private class Design
        {
            public DesignSelectionItem SelectionItem;
            public ExpDesignType DesignType;

            public Design(DesignSelectionItem selectionItem, ExpDesignType designType)
            {
                SelectionItem = selectionItem;
                DesignType = designType;
            }
        }
    }
}
