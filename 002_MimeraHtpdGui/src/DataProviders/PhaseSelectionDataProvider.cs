/*
 * Tracks which protocol step is selected and edits the step list itself. It inserts typed steps,
 * deletes the selected one, and builds the step button strip and the insert menu. The index starts
 * at 0 when steps exist or -1 otherwise, and the step name remembered in the workspace view state
 * may then replace it. Changes through SelectedStep check the range, raise PhaseSelectionChanged
 * with the new index, refresh, and save the step name back to view state. Insert and delete go
 * through ExpProtocolService and the workspace, rename steps and mark the workspace dirty.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

using Mimera.Htpd;
using Mimera.Htpd.Gui.Component.ExperimentalProtocol;
using Mimera.Htpd.MLC;
using Mimera.Htpd.PDC;

namespace Mimera.Htpd.Gui.DataProviders
{
	public class PhaseSelectionDataProvider: BaseDataProvider, IPhaseSelection
	{
		private int selectedStepIndex;

		#region Constructors

		public PhaseSelectionDataProvider(Workspace workspace)
		{
			Workspace = workspace;

			selectedStepIndex = -1;

			// by default, select the first step when available
			if (workspace.ExperimentalProtocol.Steps.Length > 0)
			{
				selectedStepIndex = 0;
			}

			this.GetViewState();
		}

		#endregion

		#region IPhaseSelectionDataSource Members

		/// <summary>
		/// Read-only step types can never be deleted. Otherwise, a step that shares its type with
		/// another step is always deletable. A step that is the only one of its type is deletable
		/// only when no factor is varied in it and it is not a Loading step. An index of -1 throws
		/// on the array access.
		/// </summary>
		public bool CanDeleteStep
		{
			get
			{
				ExpProtocolStep step = Workspace.ExperimentalProtocol.Steps[selectedStepIndex];

				// screening steps cannot be deleted
				if (ExpProtocolService.IsStepTypeReadOnlyInProtocol(step.Type))
				{
					return false;
				}

				// the step cannot be deleted if experimental variables are varied in this step
				bool variablesAssignedToCurrentStep = false;
				foreach (Factor factor in Workspace.ExperimentalDesign.Factors)
				{
					if ((factor.VariedInStep & step.Type) == step.Type)
					{
						variablesAssignedToCurrentStep = true;
						break;
					}
				}

				// the last step of a type cannot be deleted because it would create a hole in the protocol
				bool sharesStepType = Workspace.ExperimentalProtocol.GetSteps(step.Type).Length > 1;

				bool isAnalysisStep = (step.Type == ExpProtocolStepTypes.Loading);

				if (sharesStepType)
				{
					return true;
				}

				return (!variablesAssignedToCurrentStep && !isAnalysisStep);
			}
		}

		public int SelectedStep
		{
			get { return this.selectedStepIndex; }
			set
			{
				if (selectedStepIndex == value)
				{
					return;
				}

				// -1 is accepted as no selection. With 3 steps, the valid values are -1, 0, 1 and
				// 2; anything else throws.
				if (value >= Workspace.ExperimentalProtocol.Steps.Length || value < (-1))
				{
					throw new ArgumentOutOfRangeException("value");
				}

				selectedStepIndex = value;

				// The event is raised before the refresh, so dependent providers take the new
				// index before the view redraws. The view state is saved last.
				PerformPhaseSelectionChanged();

				PerformRefresh();

				SetViewState();
			}
		}

		public CompositionSetup ControlItems
		{
			get
			{
				return CreateCompositionSetup();
			}
		}

		public PhaseSelectionMenuItem[] MenuItems
		{
			get
			{
				return new System.Collections.Generic.List<PhaseSelectionMenuItem>()
				{
					new PhaseSelectionMenuItem("Insert Equilibration Step", "Equilibration"),
					new PhaseSelectionMenuItem("Insert Loading Step", "Loading"),
					new PhaseSelectionMenuItem("Insert Wash Step", "Wash"),
					new PhaseSelectionMenuItem("Insert Elution Step", "Elution"),
					new PhaseSelectionMenuItem("Insert Strip Step", "Strip")
				}.ToArray();
			}
		}

		public event EventHandler<PhaseSelectionChangedEventArgs> PhaseSelectionChanged;

		public void PropertyChanged()
		{
			this.PerformRefresh();
		}

		/// <summary>
		/// The type name is parsed ignoring case, and an unknown name makes Enum.Parse throw.
		/// General is rejected with ArgumentOutOfRangeException.
		/// </summary>
		public void InsertStep(string type)
		{
			ExpProtocolStepTypes stepType = (ExpProtocolStepTypes)Enum.Parse(typeof(ExpProtocolStepTypes), type, true);

			if (stepType == ExpProtocolStepTypes.General)
			{
				throw new ArgumentOutOfRangeException("type");
			}

			int newSelectedStepNumber = ExpProtocolService.AddStepToProtocol(Workspace, stepType);
			ExpProtocolStep newStep = Workspace.ExperimentalProtocol.Steps[newSelectedStepNumber];

			// Drops from the new step any property whose name equals a design factor's name. Null
			// factor slots are skipped.
			for (int factorsCount = 0; factorsCount < Workspace.ExperimentalDesign.Factors.Length; factorsCount++)
			{
				Factor currentFactor = Workspace.ExperimentalDesign.Factors[factorsCount];

				if (currentFactor != null)
				{
					for (int propertyStepsCount = 0; propertyStepsCount < newStep.Properties.Count; propertyStepsCount++)
					{
						if (newStep.Properties[propertyStepsCount].Name == currentFactor.Name)
						{
							newStep.Properties.RemoveAt(propertyStepsCount);
						}
					}
				}
			}

			if (stepType == ExpProtocolStepTypes.Loading)
			{
				Workspace.ClearAIData();
			}

			ExpProtocolService.UpdateStepNames(Workspace);

			StateMachine.Instance.WorkspaceIsDirty = true;

			// the new step must be visualized
			this.SelectedStep = newSelectedStepNumber;
			PerformRefresh();
		}

		/// <summary>
		/// Removes the data plates for the selected step's whole repeat range, then the step
		/// itself. If the removed step was the last one, the selection moves back one through the
		/// setter, which raises the event; this gives -1 when the list becomes empty. Otherwise the
		/// index is unchanged but now points at the following step, so the event is raised
		/// directly.
		/// </summary>
		public void DeleteStep()
		{
			ExpProtocolStep stepToDelete = Workspace.ExperimentalProtocol.Steps[selectedStepIndex];

			if (ExpProtocolService.IsStepTypeReadOnlyInProtocol(stepToDelete.Type))
			{
				throw new DeleteStepException("Step cannot be deleted.");
			}

			// remove plates for steps containing data (like AI steps)
			Workspace.ExperimentalData.Delete(stepToDelete.Type, stepToDelete.StartNumber, stepToDelete.Repeat);

			Workspace.ExperimentalProtocol.RemoveStep(stepToDelete);

			ExpProtocolService.UpdateStepNames(Workspace);

			// after an item is deleted
			if (selectedStepIndex >= Workspace.ExperimentalProtocol.Steps.Length) // the last step is deleted
			{
				SelectedStep = SelectedStep - 1;
			}
			else // execute the PhaseSelectionChanged event
			{
				PerformPhaseSelectionChanged();
			}

			StateMachine.Instance.WorkspaceIsDirty = true;

			PerformRefresh();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposed)
			{
				return;
			}

			if (disposing)
			{
				// unsubscribe events
				this.PhaseSelectionChanged = null;
			}

			disposed = true;
		}
        #endregion

        #region private methods

        private void PerformPhaseSelectionChanged()
        {
            if (PhaseSelectionChanged != null)
            {
                PhaseSelectionChanged(this, new PhaseSelectionChangedEventArgs(selectedStepIndex));
            }
        }

        /// <summary>
        /// Builds one button per step, in order. Read-only steps get dark buttons with a separator,
        /// except at index 0. The last step gets no separator, and all others get one. Each button
        /// is flagged when its step fails validation.
        /// </summary>
        private CompositionSetup CreateCompositionSetup()
        {
            CompositionSetup data = new CompositionSetup();

            ValidationService validationService = new ValidationService(Workspace);

            for (int i = 0; i < Workspace.ExperimentalProtocol.Steps.Length; i++)
            {
                ExpProtocolStep step = Workspace.ExperimentalProtocol.Steps[i];

                if (ExpProtocolService.IsStepTypeReadOnlyInProtocol(step.Type))
                {
                    bool showStepSeparator = true;

                    if (i == 0)
                    {
                        showStepSeparator = false;
                    }

                    data.AddDarkButton(step.Name, showStepSeparator, !validationService.CheckIfProtocolStepIsValid(step));
                }
                else if (i == Workspace.ExperimentalProtocol.Steps.Length - 1)
                {
                    data.AddButton(step.Name, false, !validationService.CheckIfProtocolStepIsValid(step));
                }
                else
                {
                    data.AddButton(step.Name, true, !validationService.CheckIfProtocolStepIsValid(step));
                }
            }

            return data;
        }

        #region view state

        /// <summary>
        /// An empty stored name, or one that matches no step, keeps the default index. If several
        /// steps share the stored name, the first one wins. This runs in the constructor, so no
        /// event is raised.
        /// </summary>
        private void GetViewState()
        {
            ViewStateService service = new ViewStateService(Workspace);

            string value = service.GetViewState("experiment protocol selected step");

            if (value != string.Empty)
            {
                for (int i = 0; i < Workspace.ExperimentalProtocol.Steps.Length; i++)
                {
                    if (Workspace.ExperimentalProtocol.Steps[i].Name == value)
                    {
                        selectedStepIndex = i;
                        break;
                    }
                }
            }
        }

        private void SetViewState()
        {
            ViewStateService service = new ViewStateService(Workspace);

            // selectedStepIndex is -1 when the final step is deleted; nothing is selected then.
            string stepName = selectedStepIndex >= 0 ? Workspace.ExperimentalProtocol.Steps[selectedStepIndex].Name : string.Empty;
            service.SetViewState("experiment protocol selected step", stepName);
        }
		#endregion

		#endregion
	}

	/// <summary>
	/// Carries the selected index at the time the event is raised; it is -1 when no step is
	/// selected.
	/// </summary>
	public class PhaseSelectionChangedEventArgs : EventArgs
	{
		private readonly int selectedIndex;

		public PhaseSelectionChangedEventArgs(int index)
		{
			selectedIndex = index;
		}

		public int SelectedIndex
		{
			get { return selectedIndex; }
		}
	}
}
