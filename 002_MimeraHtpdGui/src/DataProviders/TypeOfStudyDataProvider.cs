/*
 * Combines study selection and plate type selection into one save step. It owns a child provider
 * for each, forwards study changes to the plate selector, and on save decides whether the
 * workspace must be reset. A reset clears experimental, calibration, AI data and view state, then
 * rebuilds the default design and protocol. Before a reset on an existing study it raises
 * SavingConfirmStudyChanged, where a handler can set Cancel to abort. A changed study always
 * resets, while a changed plate type resets only when it is incompatible with the design or moves
 * into or out of an HIC category.
 */
using System;
using Mimera.Htpd.Gui.Component.TypeOfStudy;
using Mimera.Htpd.MLC;
using Mimera.Htpd.PDC;

namespace Mimera.Htpd.Gui.DataProviders
{

    public class TypeOfStudyDataProvider : BaseDataProvider
    {
        private PlateTypeSelectionDataProvider plateTypeSelection;
        private StudySelectionDataProvider studyTypeSelection;
        /// <summary>
        /// Passed to confirmation handlers as the message text.
        /// </summary>
        private const string STUDYCHANGED = "The type of study has changed. The workspace will be reset.";
        private const string PLATETYPECHANGED = "The plate type has changed. The workspace will be reset.";

        public TypeOfStudyDataProvider(Workspace workspace)
        {
            this.Workspace = workspace;
            plateTypeSelection = new PlateTypeSelectionDataProvider(workspace);
            studyTypeSelection = new StudySelectionDataProvider(workspace);
            studyTypeSelection.StudyChanged += OnStudyChanged;
        }

        /// <summary>
        /// Handlers read Message and set Cancel to stop the save; with no handler attached, Cancel
        /// stays false and the change goes ahead.
        /// </summary>
        internal event EventHandler<SavingConfirmStudyChangedEventArgs> SavingConfirmStudyChanged;
        public override bool SaveToWorkspace()
        {
            // Both checks must run before anything is saved: the workspace check needs the old
            // plate type, and the selection check also stores the selected category name on the
            // study provider, which its SaveToWorkspace then uses to pick a category study.
            bool isWorkspaceCategoryHIC = CheckWorkSpacePlateCategoryIsHIC();

            bool isSelectedCategoryHIC = CheckCurrentSelectionIsOfTypeHIC();

            // A workspace with no study yet has no data worth keeping, so it is saved and reset
            // without asking.
            if (Workspace.Study == null)
            {
                studyTypeSelection.SaveToWorkspace();
                plateTypeSelection.SaveToWorkspace();
                ResetWorkspace();
                StateMachine.Instance.WorkspaceIsDirty = true;
                return true;
            }

            // Comparing names prevents a reset when the user reselects the study the workspace
            // already has.
            if (studyTypeSelection.IsDirty
                && studyTypeSelection.Studies[studyTypeSelection.SelectedStudy] != Workspace.Study.Name)
            {
                if (ConfirmChange(STUDYCHANGED).Cancel)
                {
                    return false;
                }
                studyTypeSelection.SaveToWorkspace();
                plateTypeSelection.SaveToWorkspace();
                ResetWorkspace();
                StateMachine.Instance.WorkspaceIsDirty = true;
                return true;
            }

            if (plateTypeSelection.IsDirty)
            {
                bool isCompatible = false;
                // Without an experimental design, isCompatible stays false, so the plate type
                // change is confirmed and leads to a reset.
                if (Workspace.ExperimentalDesign != null)
                {
                    isCompatible = ExpDesignService.AreCompatible(Workspace.ExperimentalDesign.ExperimentalDesignType,
                                                                  plateTypeSelection.SelectedPlateType);
                    // Workspace.PlateType is still the old plate type here; when both plate types
                    // have a factor, their level counts must also match.
                    if (Workspace.PlateType.Factor != null && plateTypeSelection.SelectedPlateType.Factor != null)
                    {
                        isCompatible &= (Workspace.PlateType.Factor.Levels ==
                                         plateTypeSelection.SelectedPlateType.Factor.Levels);
                    }
                }
                // Because of short-circuiting, a compatible change is not asked about here, and an
                // incompatible one is asked at most once, since the next check needs isCompatible.
                if (!isCompatible && ConfirmChange(PLATETYPECHANGED).Cancel)
                {
                    return false;
                }
                bool isCategoryChanged = isSelectedCategoryHIC != isWorkspaceCategoryHIC;
                if (isCategoryChanged && isCompatible)
                {
                    if (ConfirmChange(PLATETYPECHANGED).Cancel)
                    {
                        return false;
                    }
                }
                // The study is saved again as well, because the new plate category may select a
                // different category study at the same index.
                studyTypeSelection.SaveToWorkspace();
                plateTypeSelection.SaveToWorkspace();
                if (!isCompatible || isCategoryChanged)
                {
                    ResetWorkspace();
                }
                else if (plateTypeSelection.SelectedPlateType.Factor != null)
                {
                    ExpDesignService.SetPlateFactorLevels(Workspace.ExperimentalDesign, Workspace.PlateType.Factor);
                }
                StateMachine.Instance.WorkspaceIsDirty = true;
            }
            return true;
        }
        public override bool IsDirty
        {
            // Dirty when either child is dirty; setting the value forwards it to both children.
            get { return plateTypeSelection.IsDirty || studyTypeSelection.IsDirty; }
            set
            {
                plateTypeSelection.IsDirty = value;
                studyTypeSelection.IsDirty = value;
            }
        }

        public PlateTypeSelectionDataProvider PlateTypeSelectionDataProvider
        {
            get { return plateTypeSelection; }
        }

        public StudySelectionDataProvider StudySelectionDataProvider
        {
            get { return studyTypeSelection; }
        }

        private void OnStudyChanged(object sender, SelectedStudyEventArgs e)
        {
            // Keeps the plate type choices in step with the newly selected study index.
            plateTypeSelection.StudyChanged(e.SelectedStudyIndex);
        }

        private SavingConfirmStudyChangedEventArgs ConfirmChange(string message)
        {
            // The args start with Cancel false and Save true, and Save is not read here.
            SavingConfirmStudyChangedEventArgs args = new SavingConfirmStudyChangedEventArgs(message);
            if (SavingConfirmStudyChanged != null)
            {
                SavingConfirmStudyChanged(this, args);
            }
            return args;
        }

        private void ResetWorkspace()
        {
            // Remove all data (experimental + calibration)
            Workspace.ExperimentalData.Clear();
            Workspace.Calibrations.Clear();
            Workspace.ClearAIData();
            Workspace.ViewState.Clear();
            // Recreate experimental design with new type of study specs
            Workspace.ExperimentalDesign = ExpDesignService.CreateDefaultExpDesign(Workspace);
            // Recreate experimental protocol with new type of study specs
            ExpProtocolService.CreateDefaultExpProtocol(Workspace);
            StateMachine.UpdateAllStates(Workspace);
        }

        #region BaseDataProvider member

        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // The handler is removed before the child is disposed, so the child's event list
                // no longer refers back to this provider.
                studyTypeSelection.StudyChanged -= OnStudyChanged;
                studyTypeSelection.Dispose();
                studyTypeSelection = null;
                plateTypeSelection.Dispose();
                plateTypeSelection = null;
                SavingConfirmStudyChanged = null;
            }

            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Only a plate type with exactly one category is tested; its name counts as HIC when any
        /// category in the repository's category list accepts it, and any exception is logged and
        /// treated as not HIC.
        /// </summary>
        private bool CheckCurrentSelectionIsOfTypeHIC()
        {
            try
            {
                bool isMatchingHIC = false;

                if (plateTypeSelection != null
                    && plateTypeSelection.SelectedPlateType != null
                    && plateTypeSelection.SelectedPlateType.PlateCategories.Length ==1)
                {
                    string selectionCategoryName =
                        plateTypeSelection.SelectedPlateType.PlateCategories[0].ToString();

                    foreach (PlateCategory item in
                        StudyTypeRepository.GetPlateCategoryStudyType().PlateCategories)
                    {
                        if (item.FindPlateCategory(selectionCategoryName))
                        {
                            isMatchingHIC = true;
                            break;
                        }
                    }
                    // The name is stored even when no category matched, and it is left unchanged
                    // when the plate type does not have exactly one category.
                    studyTypeSelection.PlateCategoryName = selectionCategoryName;
                }

                return isMatchingHIC;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Runs the same test on the workspace's current plate type, without storing a category
        /// name, and treats exceptions the same way.
        /// </summary>
        private bool CheckWorkSpacePlateCategoryIsHIC()
        {
            try
            {
                bool isMatchingHIC = false;

                if (Workspace.PlateType != null && Workspace.PlateType.PlateCategories.Length ==1)
                {
                    string wsPlateCategoryName = string.Empty;
                    wsPlateCategoryName = Workspace.PlateType.PlateCategories[0].ToString();

                    foreach (PlateCategory item in
                        StudyTypeRepository.GetPlateCategoryStudyType().PlateCategories)
                    {
                        if (item.FindPlateCategory(wsPlateCategoryName))
                        {
                            isMatchingHIC = true;
                            break;
                        }
                    }
                }

                return isMatchingHIC;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return false;
            }
        }
    }

    /// <summary>
    /// Carries the confirmation message to handlers and their answer back: Cancel defaults to false
    /// and Save to true.
    /// </summary>
    internal class SavingConfirmStudyChangedEventArgs : EventArgs
    {
        private readonly string message;
        private bool cancel;
        private bool save;

        public SavingConfirmStudyChangedEventArgs(string message)
        {
            this.message = message;
            save = true;
        }

        public string Message
        {
            get { return message; }
        }

        public bool Cancel
        {
            get { return cancel; }
            set { cancel = value; }
        }

        public bool Save
        {
            get
            {
                return save;
            }

            set
            {
                save = value;
            }
        }
    }
}
