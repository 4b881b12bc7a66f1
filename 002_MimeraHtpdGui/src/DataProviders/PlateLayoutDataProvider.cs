/*
 * Coordinates plate-layout selection and visualization for one workspace, building both
 * sub-providers from its plate type and experimental design. When the selected layout changes, the
 * visualization is notified first. Then loading steps whose sample concentration or volume tables
 * no longer match the new count of loading conditions are cleared. Finally this provider and the
 * global state machine are marked dirty and PlateLayoutExists is updated.
 */
namespace Mimera.Htpd.Gui.DataProviders
{
	using System;
	using System.Collections.Generic;
	using Mimera.Htpd.MLC;
	using Mimera.Htpd.Gui.Component.PhysicalLayout;

	/// <summary>
	/// The plate layout master consists of selection plate layout, visualization plate layout and gradient creation. 
	/// </summary>
	public class PlateLayoutDataProvider : BaseDataProvider, IPlateLayoutMasterDataProvider
	{
		private PlateLayoutSelectionDataProvider selectionDP;
		private PlateLayoutVisualizationDataProvider visualizationDP;

		public PlateLayoutDataProvider(Workspace workspace)
		{
			Workspace = workspace;
			// The workspace is dereferenced here, so a null workspace fails at construction.
			selectionDP = new PlateLayoutSelectionDataProvider(workspace.PlateType, workspace.ExperimentalDesign);
			visualizationDP = new PlateLayoutVisualizationDataProvider(workspace.PlateType, workspace.ExperimentalDesign);
			// Only the selection provider's event is handled; the visualization provider is driven
			// from that handler.
			selectionDP.SelectedLayoutChanged += new System.EventHandler(selectionDP_SelectedLayoutChanged);
		}

		/// <summary>
		/// Dispose the unmanaged and managed parts of the instance
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (this.disposed)
			{
				return;
			}

			if (disposing)
			{
				if (this.selectionDP != null)
				{
					this.selectionDP.SelectedLayoutChanged -= new System.EventHandler(this.selectionDP_SelectedLayoutChanged);
					this.selectionDP.Dispose();
					this.selectionDP = null;
				}

				if (this.visualizationDP != null)
				{
					this.visualizationDP.Dispose();
					this.visualizationDP = null;
				}
			}

			// Marks disposed here, so a later call returns at the check above.
			this.disposed = true;
		}

		#region IPlateLayoutMasterDataProvider Members

		/// <summary>
		/// Gets the selection aspect data provider
		/// </summary>
		public ISelectPlateLayout PlateLayoutSelectionDataProvider
		{
			get
			{
				return this.selectionDP;
			}
		}

		/// <summary>
		/// Gets the visualization aspect data provider
		/// </summary>
		public IDisplayPlateLayout PlateLayoutVisualizationDataProvider
		{
			get
			{
				return this.visualizationDP;
			}
		}

		private void selectionDP_SelectedLayoutChanged(object sender, EventArgs e)
		{
			// The visualization is notified before the protocol check and state changes run.
			this.visualizationDP.NotifySelectedLayoutChanged();
			
			CheckSampleExpConditions(Workspace);
			this.IsDirty = true;

			StateMachine.Instance.WorkspaceIsDirty = true;
			// A SelectedLayout of 0 or above marks a layout as present; a negative value marks it
			// absent.
			StateMachine.Instance.ChangeState(new State(StateProperty.PlateLayoutExists, this.selectionDP.SelectedLayout >= 0));
		}

		//Check if the sample conditions in experimental protocol being changing with new plate layout
		private void CheckSampleExpConditions(Workspace workspace)
		{
			// If any of these is null the whole check is skipped and protocol values stay as they
			// are.
			if (workspace != null && 
				workspace.ExperimentalProtocol != null && 
				workspace.ExperimentalDesign != null &&
				workspace.ExperimentalProtocol.Steps != null)
			{
				int newExpCondsNo = 0;
				// The map is built only to count its condition tags; the using block disposes it
				// once the count is read, and a null map returns before any step is touched.
				using ( Mimera.Htpd.PDC.ExpConditionMap newExpConMap = Mimera.Htpd.PDC.ExpConditionMap.CreateLoadingConditionsMap(workspace.ExperimentalDesign) )
				{
					if (newExpConMap == null)
						return;
				
					newExpCondsNo = newExpConMap.ConditionTags.Length;
				}

				// Only Loading steps are checked, iterating a list built from them.
				List<ExpProtocolStep> steps = new List<ExpProtocolStep>(workspace.ExperimentalProtocol.GetSteps(ExpProtocolStepTypes.Loading));
				foreach (ExpProtocolStep step in steps)
				{
					// The two factors are compared independently, so one value may be cleared
					// while the other is kept.
					CompareWithPreviousExperimentalMap(newExpCondsNo, step, Mimera.Htpd.PDC.FactorNames.SampleConcentration);
					CompareWithPreviousExperimentalMap(newExpCondsNo, step, Mimera.Htpd.PDC.FactorNames.SampleVolume);
				}
			}
		}

		private void CompareWithPreviousExperimentalMap(int numberofRowsInConTable, ExpProtocolStep loadingStep, string factorName)
		{
			Property factorProperty = loadingStep.GetProperty(factorName);
			if (factorProperty != null)
			{
				int oldNumberofRows = 0;
				string factorValue = factorProperty.Value;
				// Values without a bar separator are left unchanged.
				if (factorValue != null && factorValue.Length > 0 && factorValue != string.Empty && factorValue.Contains("|"))
				{
					// For "|a|b|" the split yields four pieces, counted as two rows; if the
					// condition count is three, the value is cleared.
					oldNumberofRows = factorValue.Split('|').Length - 2; // emtpy string to right and above value

					//clear concentration factor value if number of expCons is different
					if (numberofRowsInConTable != oldNumberofRows)
					{
						factorProperty.Value = string.Empty;
						// State updates run after each cleared value, so one call can happen per
						// cleared factor.
						StateMachine.UpdateAllStates(Workspace);
					}
				}
			}
		}

		#endregion
	}
}
