/*
 * Combines three sub-providers built on the same workspace: factor selection, design selection and
 * factor levels. Events chain them: a factor change pushes the new factors into the
 * design-selection provider, and a change of selected design makes the factor-levels provider
 * update. The dirty flag reads only the first two sub-providers, not the factor-levels one.
 * Dispose unhooks both handlers before disposing each sub-provider.
 */
namespace Mimera.Htpd.Gui.DataProviders
{
	using System;
	using Mimera.Htpd.MLC;

	public class ExperimentalDesignDataProvider : BaseDataProvider
	{
		private FactorSelectionMasterDataProvider experimentalFactorControllerDataProvider;
		private ExperimentalDesignSelectionDataProvider experimentalDesignSelectionDataProvider;
		private FactorLevelsMasterDataProvider experimentalDesignFactorLevelControllerDataProvider;

		public ExperimentalDesignDataProvider(Workspace workspace)
		{
			Workspace = workspace;
			experimentalFactorControllerDataProvider = new FactorSelectionMasterDataProvider(workspace);
			experimentalFactorControllerDataProvider.FactorChanged += new System.EventHandler<FactorChangedEventArgs>(OnFactorChanged);
			experimentalDesignSelectionDataProvider = new ExperimentalDesignSelectionDataProvider(workspace);
			experimentalDesignSelectionDataProvider.SelectedDesignChanged += new EventHandler(OnSelectedDesignChanged);
			experimentalDesignFactorLevelControllerDataProvider = new FactorLevelsMasterDataProvider(workspace);
		}

		public override bool IsDirty
		{
			get
			{
				return 
					experimentalFactorControllerDataProvider.IsDirty || 
					experimentalDesignSelectionDataProvider.IsDirty;
			}

			// Pushes the value to both sub-providers, so clearing dirty here clears both; the
			// getter never reads the base flag.
			set
			{
				experimentalFactorControllerDataProvider.IsDirty = value;
				experimentalDesignSelectionDataProvider.IsDirty = value;
				base.IsDirty = true;
			}
		}

		public FactorSelectionMasterDataProvider FactorSelectionDataProvider
		{
			get { return experimentalFactorControllerDataProvider; }
		}

		public ExperimentalDesignSelectionDataProvider DesignSelectionDataProvider
		{
			get { return experimentalDesignSelectionDataProvider; }
		}

		public FactorLevelsMasterDataProvider FactorLevelsDataProvider
		{
			get { return experimentalDesignFactorLevelControllerDataProvider; }
		}
		
		/// <summary>
		/// Refresh data according to workspace
		/// </summary>
		public override void PerformRefresh()
		{
			// Only the factor-selection provider is refreshed directly; the design-selection and
			// factor-levels providers are not.
			experimentalFactorControllerDataProvider.PerformRefresh();
			base.PerformRefresh();
		}

		/// <summary>
		/// Reports success without writing anything to the workspace at this level.
		/// </summary>
		public override bool SaveToWorkspace()
		{
			return true;
		}

		/// <summary>
		/// After factors do change 
		/// then ExperimentalDesign and
		/// ExperimentalDesignFactorLevels need to be refreshed or adapted.
		/// </summary>
		private void OnFactorChanged(object sender, FactorChangedEventArgs e)
		{
			// Hands over the factor set carried by the event, so the design selection adapts to
			// the changed factors rather than re-reading them.
			experimentalDesignSelectionDataProvider.UpdateWithNewFactors(e.Factors);
		}

		/// <summary>
		/// NotifyReload to the expDesignFactorLevelmaster
		/// </summary>
		private void OnSelectedDesignChanged(object sender, EventArgs e)
		{
			experimentalDesignFactorLevelControllerDataProvider.Update();
		}

		protected override void Dispose(bool disposing)
		{
			// The disposed check makes a second Dispose call return without touching the already
			// nulled fields.
			if (disposed)
			{
				return;
			}

			if (disposing)
			{
				// Each handler is removed before its provider is disposed; a newly built delegate
				// with the same target and method compares equal, so removal succeeds.
				experimentalFactorControllerDataProvider.FactorChanged -= new System.EventHandler<FactorChangedEventArgs>(OnFactorChanged);
				experimentalFactorControllerDataProvider.Dispose();
				experimentalFactorControllerDataProvider = null;
				experimentalDesignSelectionDataProvider.SelectedDesignChanged -= new EventHandler(OnSelectedDesignChanged);
				experimentalDesignSelectionDataProvider.Dispose();
				experimentalDesignSelectionDataProvider = null;
				experimentalDesignFactorLevelControllerDataProvider.Dispose();
				experimentalDesignFactorLevelControllerDataProvider = null;
			}

			base.Dispose(disposing);
		}
	}
}
