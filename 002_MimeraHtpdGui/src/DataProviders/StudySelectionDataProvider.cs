/*
 * Tracks which study type is selected, as an index into StudyTypeRepository.StudyTypes(), and
 * writes that study into the workspace on save. The constructor starts from the workspace's
 * current study, matched by name, or from the repository's default study when the workspace has
 * none, and in that case marks itself dirty. Setting SelectedStudy updates the state machine and
 * raises StudyChanged. When PlateCategoryName is set, SaveToWorkspace can substitute the study at
 * the same index from a plate category's own study list.
 */
using System;
using System.Collections.Generic;
using Mimera.Htpd.Gui.Component.TypeOfStudy;
using Mimera.Htpd.PDC;
using Mimera.Htpd.MLC;

namespace Mimera.Htpd.Gui.DataProviders
{

    public class StudySelectionDataProvider : BaseDataProvider, IStudySelection
    {
        /// <summary>
        /// Index into the repository's study list; SaveToWorkspace uses the same index in a plate
        /// category's study list, so both lists must be in the same order.
        /// </summary>
        private int selectedStudyIndex;
        private string plateCategoryName;

        public StudySelectionDataProvider(Workspace workspace)
        {
            this.Workspace = workspace;
            // If no study is marked default, or the workspace study's name is not found, the index
            // stays at 0.
            bool ifStudyIsNull = false;
            if (Workspace.Study == null)
            {
                ifStudyIsNull = true;
                IsDirty = true;
            }

            selectedStudyIndex = 0;
            StudyType[] studies = StudyTypeRepository.StudyTypes();
            for (int i = 0; i < studies.Length; i++)
            {
                if (ifStudyIsNull)
                {
                    if (studies[i].IsDefault)
                    {
                        selectedStudyIndex = i;
                        // Returning here ends the constructor at the first default study; nothing
                        // follows the loop, so it has the same effect as the break below.
                        return;
                    }
                }
                else
                {
                    if (studies[i].Name == Workspace.Study.Name)
                    {
                        selectedStudyIndex = i;
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// The event that is trigerred when the study is changed either by the toolbar or interactively
        /// through the type of study control.
        /// </summary>
        public event EventHandler<SelectedStudyEventArgs> StudyChanged;

        /// <summary>
        /// The index is not range-checked, so an out-of-range value throws
        /// IndexOutOfRangeException.
        /// </summary>
        public string StudyDescription(int index)
        {
            return StudyTypeRepository.StudyTypes()[index].Description;
        }

        public static bool SupportsApplicationType(int index, PhysicalPlateTypes type)
        {
            StudyType studyType = StudyTypeRepository.StudyTypes()[index];

            // The plate types are tested as bit flags: any shared bit counts, e.g. supported A|B
            // tested with B is non-zero and gives true.
            return ((studyType.SupportedPlateTypes & type) != 0);
        }

        public override bool SaveToWorkspace()
        {
            StudyType[] studies = StudyTypeRepository.StudyTypes();
            StudyType studyType = studies[selectedStudyIndex];

            bool isStudyValueSet = false;
            if (!string.IsNullOrEmpty(plateCategoryName))
            {
                // The first category whose FindPlateCategory accepts the stored name decides the
                // study; later categories are not checked.
                foreach (PlateCategory item in
                    StudyTypeRepository.GetPlateCategoryStudyType().PlateCategories)
                {
                    if (item.FindPlateCategory(plateCategoryName))
                    {
                        if (item.PlateStudyTypes.Count == studies.Length)
                        {
                            isStudyValueSet = true;
                            // The category's study at the selected index replaces the repository
                            // study.
                            studyType = item.PlateStudyTypes[selectedStudyIndex];
                            Workspace.Study = studyType;
                            break;
                        }
                        else
                        {
                            // A category list of a different length would make the shared index
                            // point to an unrelated study, so saving stops with an exception.
                            throw new PreconditionException("The number of study in the application overrides " +
                                "does not match the number of study in the default application configuration file.");
                        }
                    }
                }
            }
            if (!isStudyValueSet)
            {
                Workspace.Study = studyType;
            }

            if (Workspace.Study != null && Workspace.Study.Name == studyType.Name)
            {
                return false;
            }
            Workspace.Study = studyType;

            return true;
        }

        public string[] Studies
        {
            get
            {
                // Names are added in repository order, so each position matches the index that
                // SelectedStudy uses.
                List<string> studies = new List<string>();
                foreach (StudyType item in StudyTypeRepository.StudyTypes())
                {
                    studies.Add(item.Name);
                }

                return studies.ToArray();
            }
        }

        public int SelectedStudy
        {
            get
            {
                return selectedStudyIndex;
            }
            set
            {
                // Only a real change marks the provider dirty, but the state update and the event
                // below run on every assignment, even of the same index.
                if (selectedStudyIndex != value)
                {
                    selectedStudyIndex = value;
                    IsDirty = true;
                }

                StateMachine.Instance.ChangeState(new State(StateProperty.TypeOfStudyExists, true));
                if (StudyChanged != null)
                {
                    // Subscribers receive the assigned index; TypeOfStudyDataProvider uses it to
                    // update the plate type choices.
                    StudyChanged(this, new SelectedStudyEventArgs(value));
                }
            }
        }

        public string SelectedStudyName
        {
            get
            {
                // Reads the repository list only, so a category override chosen on save is not
                // reflected here.
                return StudyTypeRepository.StudyTypes()[selectedStudyIndex].Name;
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
                // Dropping every subscriber keeps the delegate list from holding references to
                // them after disposal.
                StudyChanged = null;
            }

            base.Dispose(disposing);
        }
        public string PlateCategoryName
        {
            get { return plateCategoryName; }
            set { plateCategoryName = value; }
        }
    }

    public class SelectedStudyEventArgs : EventArgs
    {

        public SelectedStudyEventArgs(int index)
        {
            selectedIndex = index;
        }
        private readonly int selectedIndex;

        public int SelectedStudyIndex
        {
            get
            {
                return selectedIndex;
            }
        }
        /// <summary>
        /// Builds a new instance each time, with -1 as the marker for no selection.
        /// </summary>
        public static SelectedStudyEventArgs Empty
        {
            get
            {
                return new SelectedStudyEventArgs(-1);
            }
        }
    }
}
