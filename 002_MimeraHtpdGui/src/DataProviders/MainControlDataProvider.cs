namespace Mimera.Htpd.Gui.DataProviders
{
	using System;
	using Mimera.Htpd.MLC;
	using Mimera.Htpd.PDC;

	/// <summary>
	/// The MainControlDataProvider provides access to the data of all the other dataproviders which are not the subdataprovider of another dataprovider.
	/// A subdataprovider of another dataprovider is e.g. the data provider for the 
	/// design table (applies not to the experimental design data provider which handles the right top).
	/// </summary>
	public class MainControlDataProvider : BaseDataProvider
	{
		private BaseDataProvider currentDataProvider;
		private bool expDesign;
		private bool plateLayout;
		private bool expProtocol;
		private bool dataLoad;
		private bool replView;
		private bool aiView;
		private bool massBalanceView;
		private bool respCurveView;
		private bool respSurfaceView;
		private bool labInstructions;

		/// <summary>
		/// Initializes a new instance of the MainControlDataProvider class.
		/// </summary>
		/// <param name="workspace">Workspace object for which this dataprovider provides access to the data elements.</param>
		public MainControlDataProvider(Workspace workspace)
		{
			Workspace = workspace;
			UpdateState();
			// This subscribes to a singleton. Dispose must unsubscribe, or the singleton keeps
			// this instance alive and keeps calling it.
			StateMachine.Instance.StateChanged += this.OnStateChanged;
		}

		/// <summary>
		/// The dataprovider for the <see cref="LabInstructions"/> component.
		/// </summary>
		public LabInstructionsDataProvider LabInstructionsDataProvider
		{
			get
			{
				// Every property get returns a new provider instance. Callers own it, typically by
				// assigning it to CurrentDataProvider, which disposes the previous one.
				return new LabInstructionsDataProvider(this.Workspace);
			}
		}

		/// <summary>
		/// The dataprovider for the <see cref="AbSorptionIsothermsView"/> component.
		/// </summary>
		public AIDataProvider AIDataProvider
		{
			get
			{
				return new AIDataProvider(this.Workspace);
			}
		}
		
		/// <summary>
		/// The dataprovider for the <see cref="ResponseCurveView"/> component.
		/// </summary>		
		public ResponseCurveViewDataProvider ResponseCurveViewDataProvider
		{
			get
			{
				return new ResponseCurveViewDataProvider(this.Workspace);
			}
		}

		/// <summary>
		/// The dataprovider for the <see cref="ResponseSurfaceView"/> component.
		/// </summary>
		public ResponseSurfaceViewDataProvider ResponseSurfaceViewDataProvider
		{
			get
			{
				return new ResponseSurfaceViewDataProvider(this.Workspace);
			}
		}

		/// <summary>
		/// Gets an instance of the MassBalanceViewDataProvider
		/// </summary>
		public MassBalanceViewDataProvider MassBalanceViewDataProvider
		{
			get { return new MassBalanceViewDataProvider(this.Workspace); }
		}

		/// <summary>
		/// The dataprovider for the <see cref="ReplicateView"/> component.
		/// </summary>
		public ReplicateViewDataProvider ReplicateViewDataProvider
		{
			get
			{
				return new ReplicateViewDataProvider(this.Workspace);
			}
		}

		/// <summary>
		/// The dataprovider for the <see cref="PlateLayout"/> component.
		/// </summary>
		public PlateLayoutDataProvider PlateLayoutDataProvider
		{
			get
			{
				return new PlateLayoutDataProvider(this.Workspace);
			}
		}

		/// <summary>
		/// The dataprovider for the <see cref="DataLoadingAndCalibration"/> component.
		/// </summary>
		public DataLoadingAndCalibrationDataProvider DataLoadingAndCalibrationDataProvider
		{
			get
			{
				return new DataLoadingAndCalibrationDataProvider(this.Workspace);
			}
		}

		/// <summary>
		/// The dataprovider for the <see cref="TypeOfStudy"/> component.
		/// </summary>
		public TypeOfStudyDataProvider TypeOfStudyDataProvider
		{
			get
			{
				return new TypeOfStudyDataProvider(this.Workspace);
			}
		}

		/// <summary>
		/// The dataprovider for the <see cref="ExperimentalDesign"/> component.
		/// </summary>
		public ExperimentalDesignDataProvider ExperimentalDesignDataProvider
		{
			get
			{
				return new ExperimentalDesignDataProvider(this.Workspace);
			}
		}

		/// <summary>
		/// The dataprovider for the <see cref="ExperimentalProtocol"/> component.
		/// </summary>
		public ExperimentalProtocolDataProvider ExperimentalProtocolDataProvider
		{
			get
			{
				return new ExperimentalProtocolDataProvider(this.Workspace);
			}
		}

		/// <summary>
		/// Gets whether the "Type of study" step is enabled.
		/// </summary>
		public bool StateTypeOfStudy
		{
			get { return true; }
		}

		/// <summary>
		/// Gets whether the "Experimental design" step is enabled.
		/// </summary>
		public bool StateExperimentalDesign
		{
			get { return this.expDesign; }
		}

		/// <summary>
		/// Gets whether the "Plate layout" step is enabled.
		/// </summary>
		public bool StatePlateLayout
		{
			get { return this.plateLayout; }
		}

		/// <summary>
		/// Gets whether the "Experimental protocol" step is enabled.
		/// </summary>
		public bool StateExperimentalProtocol
		{
			get { return this.expProtocol; }
		}

		/// <summary>
		/// Gets whether the "Data loading and calibration" step is enabled.
		/// </summary>
		public bool StateDataLoading
		{
			get { return this.dataLoad; }
		}

		/// <summary>
		/// Gets whether the "Replicate view" step is enabled.
		/// </summary>
		public bool StateReplicateView
		{
			get { return this.replView; }
		}

		/// <summary>
		/// Gets whether the "Adsorption Isotherms view" step is enabled.
		/// </summary>
		public bool StateAdsorptionIsotherms
		{
			get { return this.aiView; }
		}

		/// <summary>
		/// Gets whether the "Mass Balance view" step is enabled.
		/// </summary>
		public bool StateMassBalanceView
		{
			get { return this.massBalanceView; }
		}

		/// <summary>
		/// Gets whether the "Response curve view" step is enabled.
		/// </summary>
		public bool StateResponseCurveView
		{
			get { return this.respCurveView; }
		}

		/// <summary>
		/// Gets whether the "Response surface view" step is enabled.
		/// </summary>
		public bool StateResponseSurfaceView
		{
			get { return this.respSurfaceView; }
		}

		/// <summary>
		/// Gets whether the "Lab Instructions" step is enabled.
		/// </summary>
		public bool StateLabInstructions
		{
			get { return this.labInstructions; }
		}

		/// <summary>
		/// Gets or sets the current data provider.
		/// </summary>
		public BaseDataProvider CurrentDataProvider
		{
			get
			{
				return currentDataProvider;
			}
			set
			{
				if(currentDataProvider != null && !object.ReferenceEquals(currentDataProvider, value))
				{
					// The previous provider is disposed when it is replaced by a different
					// instance.
					currentDataProvider.Dispose();
				}
				currentDataProvider = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the current data provider is dirty.
		/// </summary>
		public override bool IsDirty
		{
            get
            {
                // This throws if no current provider has been assigned.
                return currentDataProvider.IsDirty;
            }

            set
            {
                currentDataProvider.IsDirty = value;
            }
		}

		/// <summary>
		/// Perform saving the current data provider to the workspace.
		/// </summary>
		public bool SaveCurrentDataProvider()
		{
			if(currentDataProvider != null)
			{
                bool saved = currentDataProvider.SaveToWorkspace();
                // States are updated even when the save reports false, because a failed or no-op
                // save can still have changed the workspace.
                StateMachine.UpdateAllStates(Workspace);
                if (!saved)
                {
                    return false;
                }
			}
            return true;
		}

		/// <summary>
		/// The control needs to update its state.
		/// </summary>
		public event EventHandler StateChanged;

		/// <summary>
		/// Dispose the instance
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposed)
			{
				return;
			}

			if (disposing)
			{
				// Subscribers are dropped before unsubscribing from the state machine, so a late
				// notification reaches no one.
				StateChanged = null;
				StateMachine.Instance.StateChanged -= this.OnStateChanged;

				if (currentDataProvider != null)
				{
					currentDataProvider.Dispose();
					currentDataProvider = null;
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Each step depends on the one before it: lab instructions need a layout, a valid protocol
		/// and the protocol step. Data load needs lab instructions, and the views need data load.
		/// </summary>
		private void UpdateState()
		{
			expDesign = VerifyState(StateProperty.PlateTypeExists, StateProperty.TypeOfStudyExists);
			plateLayout = VerifyState(StateProperty.PlateLayoutExists);
			expProtocol = VerifyState(StateProperty.DesignIsValid);
			labInstructions = plateLayout && VerifyState(StateProperty.ProtocolIsValid) && expProtocol;
			dataLoad = labInstructions && VerifyState(StateProperty.SomeMassDataCollectionIsEnabled);
			replView = dataLoad && VerifyState(StateProperty.SomeMassDataExists, StateProperty.PlateLayoutExists);
			aiView = replView && VerifyState(StateProperty.AIEnabled);
			massBalanceView = replView;
			respCurveView = replView;
			respSurfaceView = replView && VerifyState(StateProperty.AtLeastTwoUserSelectedFactorsExist);
			this.PerformStateChanged();
		}

		/// <summary>
		/// A property counts as satisfied unless a state with that property is false. Properties
		/// that have no state entry at all pass.
		/// </summary>
		private static bool VerifyState(params StateProperty[] properties)
		{
			State[] states = StateMachine.Instance.States;

			foreach (StateProperty sp in properties)
			{
				foreach (State st in states)
				{
					if (st.Property == sp && !st.Value)
					{
						return false;
					}
				}
			}

			return true;
		}

		private void PerformStateChanged()
		{
			if (this.StateChanged != null)
			{
				this.StateChanged(this, EventArgs.Empty);
			}
		}

		private void OnStateChanged(object sender, EventArgs e)
		{
			this.UpdateState();
		}
	}
}
