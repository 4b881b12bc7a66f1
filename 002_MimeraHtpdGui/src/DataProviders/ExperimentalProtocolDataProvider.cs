/*
 * Composes three per-step providers for the experimental protocol editor over one shared workspace
 * and keeps their selected step in sync. The selection provider owns the current step index. The
 * constructor copies that index into the properties and data-collection providers, and every later
 * selection change is pushed to both and followed by their refresh. Property edits flow the other
 * way: a change in the properties provider makes the selection provider refresh its step buttons.
 */
using System;
using Mimera.Htpd.MLC;

namespace Mimera.Htpd.Gui.DataProviders
{
	public class ExperimentalProtocolDataProvider: BaseDataProvider
	{
		#region private members and constructor

		private PhaseSelectionDataProvider stepSelection;
		private PhasePropertiesDataProvider stepProperties;
		private DataCollectionSettingsDataProvider dataCollectionSettings;

		public ExperimentalProtocolDataProvider(Workspace workspace)
		{
			this.Workspace = workspace;

			stepSelection = new PhaseSelectionDataProvider(workspace);
			stepSelection.PhaseSelectionChanged += stepSelection_PhaseSelectionChanged;

			stepProperties = new PhasePropertiesDataProvider(workspace);
			stepProperties.PropertyChanged += stepProperties_PropertyChanged;

			dataCollectionSettings = new DataCollectionSettingsDataProvider(workspace);

			// Seeds both dependents before any selection event has fired. The selection provider
			// may already have restored a non-zero step from view state in its constructor.
			stepProperties.SelectedStepIndex = stepSelection.SelectedStep;
			dataCollectionSettings.SelectedStepIndex = stepSelection.SelectedStep;
		}

		#endregion

		#region IExperimentalProtocolDataSource Members

		/// <summary>
		/// Setting pushes the flag to the selection and properties providers only. Reading reports
		/// dirty if either of the two is dirty. The data-collection provider takes part in neither
		/// direction.
		/// </summary>
		public override bool IsDirty
		{
			set
			{
				this.stepSelection.IsDirty = value;
				this.stepProperties.IsDirty = value;
			}
			get
			{
				return (stepSelection.IsDirty || stepProperties.IsDirty);
			}
		}

		public PhaseSelectionDataProvider PhaseSelectionCompositionDataProvider
		{
			get { return stepSelection; }
		}

		public PhasePropertiesDataProvider PhasePropertiesCompositionDataProvider
		{
			get { return stepProperties; }
		}

		public DataCollectionSettingsDataProvider DataCollectionSettingsDataProvider
		{
			get { return dataCollectionSettings; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposed)
			{
				return;
			}

			if (disposing)
			{
				// Handlers are detached before the children are disposed and the fields nulled, so
				// no event reaches this object with null fields.
				stepSelection.PhaseSelectionChanged -= new EventHandler<PhaseSelectionChangedEventArgs>(stepSelection_PhaseSelectionChanged);
				stepSelection.Dispose();
				stepSelection = null;

				stepProperties.PropertyChanged -= new EventHandler(stepProperties_PropertyChanged);
				stepProperties.Dispose();
				stepProperties = null;

				dataCollectionSettings.Dispose();
				dataCollectionSettings = null;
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

		#endregion

		#region event handling

		/// <summary>
		/// The index is set on both dependents before either refreshes, so each refresh reads the
		/// newly selected step.
		/// </summary>
		void stepSelection_PhaseSelectionChanged(object sender, PhaseSelectionChangedEventArgs e)
		{
			stepProperties.SelectedStepIndex = e.SelectedIndex;
			dataCollectionSettings.SelectedStepIndex = e.SelectedIndex;

			stepProperties.PerformRefresh();
			dataCollectionSettings.PerformRefresh();
		}

		private void stepProperties_PropertyChanged(object sender, EventArgs e)
		{
			stepSelection.PropertyChanged();
		}
		#endregion
	}
}
