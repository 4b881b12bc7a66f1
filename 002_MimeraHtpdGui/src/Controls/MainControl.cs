/*
 * Hosts a left toolbar of navigation buttons and a work panel that shows one workflow step view at
 * a time. Every step handler follows the same sequence: it asks the main data provider to save the
 * current step and stops if the save is refused, then checks that step's state flag. If both pass,
 * it disposes the old view, makes the step's sub-provider current, moves the selection highlight
 * and builds a new view bound to that sub-provider. Init must be called once with a provider.
 * Until then only the Start handler copes with the null dataProvider field. The provider's
 * StateChanged event keeps the buttons' Enabled flags in step, and the welcome page's new/open
 * requests are re-raised as NewClicked and OpenClicked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Mimera.Htpd.Gui.DataProviders;
using Mimera.Htpd.Gui.Component;


namespace Mimera.Htpd.Gui.Controls
{
    /// <summary>
    /// Presents the HTPD workflow as a toolbar on the left and the active workflow step in the work area.
    /// </summary>
    public class MainControl : UserControl
    {
        #region Member Variables
        /// <summary>
        /// Database connection and currently active data provider.
        /// </summary>
        private MainControlDataProvider dataProvider;

        /// <summary>
        /// Container disposed in Dispose only when non-null; InitializeComponent here does not
        /// assign it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Toolbar holding the navigation buttons, arrows and group labels in top-down order. Each
        /// handler reads its SelectedControl to clear the previous selection and calls
        /// DrawHighlighter to mark the new one.
        /// </summary>
        private Mimera.Htpd.Gui.Component.DoubleBufferedFlowPanel fpToolbar;
        /// <summary>
        /// Work area. Every handler clears it before adding its view, so after a successful
        /// navigation it holds exactly the one active view.
        /// </summary>
        private System.Windows.Forms.Panel pMain;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        /// <summary>
        /// The only navigation button not created disabled, and the only one UpdateState never
        /// touches, so Start stays reachable in every state.
        /// </summary>
        private NavigationControl navStart;
        private NavigationControl navTypeOfStudy;
        private NavigationControl navExperimentalDesign;
        private NavigationControl navPlateLayout;
        private NavigationControl navExperimentalProtocol;
        private NavigationControl navPlateDataLoading;
        private NavigationControl navReplicates;
        private NavigationControl navMassBalance;
        private NavigationControl navAI;
        private NavigationControl navResponseCurve;
        private NavigationControl navResponseSurface;
        /// <summary>
        /// Small markers placed between toolbar groups; no handler is attached to them.
        /// </summary>
        private Mimera.Htpd.Gui.Component.ExperimentalProtocol.ArrowControl arrowControl1;
        private Mimera.Htpd.Gui.Component.ExperimentalProtocol.ArrowControl arrowControl4;
        private Mimera.Htpd.Gui.Component.ExperimentalProtocol.ArrowControl arrowControl6;
        private NavigationControl navLabInstructions;


        #endregion


        #region Event Declarations
        /// <summary>
        /// Fires when the user has requested that a new workspace to be created.  <see cref="System.EventHandler <WorkspaceActionEventArgs>"/>
        /// </summary>
        public event EventHandler<WorkspaceActionEventArgs> NewClicked;


        /// <summary>
        /// Fires when the user has requested that an existing workspace to be opened.  <see cref="System.EventHandler <WorkspaceActionEventArgs>"/>
        /// </summary>
        public event EventHandler<WorkspaceActionEventArgs> OpenClicked;


        #endregion


        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="MainControl"/> class.
        /// </summary>
        public MainControl()
        {
            // Must run first: OnStartClicked on the next line uses fpToolbar, pMain and navStart,
            // which only exist after this call.
            InitializeComponent();
            // At this point dataProvider is still null, so OnStartClicked skips both the save and
            // the CurrentDataProvider reset and just shows the welcome page with Start selected.
            OnStartClicked(navStart, EventArgs.Empty);
        }


        #endregion


        #region Public Methods
        /// <summary>
        /// Initializes the data provider i.e. database connection. <see cref="Mimera.Htpd.Gui.DataProviders.MainControlDataProvider" />
        /// </summary>
        /// <param name="provider">The data provider.</param>
        public void Init(MainControlDataProvider provider)
        {
            if (provider == null)
                throw new ArgumentNullException("provider");

            // Init is one-shot: a second call throws DataProviderExistsException, and this control
            // offers no way to swap or reset the provider.
            if (this.dataProvider != null)
                throw new DataProviderExistsException();

            this.dataProvider = provider;
            // Subscribed before UpdateState so no state change is missed. Dispose removes this
            // handler before disposing the provider.
            this.dataProvider.StateChanged += this.OnStateChanged;
            // Buttons start disabled, so this first sync is what enables the steps the provider
            // reports as available.
            UpdateState();
            // Navigates straight to Type of Study. This call bypasses the button, so the handler's
            // own StateTypeOfStudy check decides. If that flag is false, the user gets the "not
            // available" message and the welcome page stays.
            OnTypeOfStudyClicked(this.navTypeOfStudy, EventArgs.Empty);
        }



        /// <summary>
        /// Writes the open step into the workspace, as leaving it does; false when the step refuses.
        /// </summary>
        public bool SaveCurrentStep()
        {
            // With no provider yet there is nothing to save, so this reports success and callers
            // can proceed.
            return this.dataProvider == null || this.dataProvider.SaveCurrentDataProvider();
        }


        #endregion


        #region Private Methods
        /// <summary>
        /// Clears the active content.
        /// </summary>
        private void ClearActiveContent()
        {
            // Copies the children first because disposing a control removes it from its parent's
            // Controls collection, which would change the collection while it is being enumerated.
            Control[] allControls = new Control[this.pMain.Controls.Count];
            this.pMain.Controls.CopyTo(allControls, 0);


            foreach (Control control in allControls)
            {
                control.Dispose();
            }


            // Empties whatever is left, so the caller's Add leaves a single view in the panel.
            this.pMain.Controls.Clear();
        }


        /// <summary>
        /// Updates the state / buttons indicating visited and available views in the GUI. 
        /// </summary>
        private void UpdateState()
        {
            // Maps each provider flag to its button; note that navAI follows
            // StateAdsorptionIsotherms and navPlateDataLoading follows StateDataLoading. Needs a
            // non-null dataProvider, which holds because this runs only from Init and from
            // StateChanged.
            this.navLabInstructions.Enabled           = this.dataProvider.StateLabInstructions;
            this.navTypeOfStudy.Enabled               = this.dataProvider.StateTypeOfStudy;
            this.navExperimentalDesign.Enabled        = this.dataProvider.StateExperimentalDesign;
            this.navPlateLayout.Enabled               = this.dataProvider.StatePlateLayout;
            this.navExperimentalProtocol.Enabled      = this.dataProvider.StateExperimentalProtocol;
            this.navPlateDataLoading.Enabled          = this.dataProvider.StateDataLoading;
            this.navReplicates.Enabled                = this.dataProvider.StateReplicateView;
            this.navAI.Enabled                        = this.dataProvider.StateAdsorptionIsotherms;
            this.navMassBalance.Enabled               = this.dataProvider.StateMassBalanceView;
            this.navResponseCurve.Enabled             = this.dataProvider.StateResponseCurveView;
            this.navResponseSurface.Enabled           = this.dataProvider.StateResponseSurfaceView;
        }


        /// <summary>
        /// Shows the disabled button message.
        /// </summary>
        private void ShowDisabledButtonMessage()
        {
            // Clears the provider's IsDirty flag before the modal message. Every caller reaches
            // here only after SaveCurrentDataProvider has returned true.
            this.dataProvider.IsDirty = false;
            MessageBox.Show("The view you are trying to display is currently not available. Prerequisite data for that step is missing.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }


        /// <summary>
        /// Deselects the button.
        /// </summary>
        /// <param name="ctrl">The CTRL.</param>
        private static void DeselectButton(Control ctrl)
        {
            // A null selection or a selected control that is not a NavigationControl is silently
            // ignored. Nothing is selected before the first navigation, for example.
            NavigationControl nav = ctrl as NavigationControl;
            if (nav == null)
                return;

            nav.Button.Selected = false;
        }


        /// <summary>
        /// Called when the on Type of Study button clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnTypeOfStudyClicked(object sender, EventArgs e)
        {
            // A refused save (false) aborts the navigation: the old view, current provider and
            // selection all stay as they were. The state check below runs only after the save.
            if (!this.dataProvider.SaveCurrentDataProvider())
            {
                return;
            }


            // The button's Enabled flag mirrors this state, but Init calls this handler directly
            // without going through the button, so the flag is checked here as well.
            if (!this.dataProvider.StateTypeOfStudy)
            {
                ShowDisabledButtonMessage();
                return;
            }


            // The old view is disposed before the current provider changes, so it never sees the
            // new sub-provider.
            ClearActiveContent();
            TypeOfStudyDataProvider toSProvider = this.dataProvider.TypeOfStudyDataProvider;
            // From now on SaveCurrentDataProvider acts on this step, which is what lets the next
            // navigation save it.
            this.dataProvider.CurrentDataProvider = toSProvider;
            // Clears the old selection first. The cast on the next line assumes sender is the
            // NavigationControl itself, as Init passes; any other sender would throw
            // InvalidCastException.
            DeselectButton(this.fpToolbar.SelectedControl);
            ((NavigationControl)sender).Button.Selected = true;  // Set new button as selected.
            this.fpToolbar.DrawHighlighter((Control)sender);  // Draws selected-highlighter around the clicked button.
            // In this handler the view is initialised before it is added to pMain.
            TypeOfStudyViewControl view = new TypeOfStudyViewControl();
            view.Dock = DockStyle.Fill;
            view.Init(toSProvider);
            this.pMain.Controls.Add(view);
        }


        /// <summary>
        /// Called when the on Experimental Design button clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnExperimentalDesignClicked(object sender, EventArgs e)
        {
            // Same save, check, swap and show sequence as Type of Study, gated by
            // StateExperimentalDesign.
            if (!this.dataProvider.SaveCurrentDataProvider())
            {
                return;
            }


            if (!this.dataProvider.StateExperimentalDesign)
            {
                ShowDisabledButtonMessage();
                return;
            }


            ClearActiveContent();
            ExperimentalDesignDataProvider expdesDataProvider = this.dataProvider.ExperimentalDesignDataProvider;
            this.dataProvider.CurrentDataProvider = expdesDataProvider;
            DeselectButton(this.fpToolbar.SelectedControl);
            ((NavigationControl)sender).Button.Selected = true;  // Set new button as selected.
            this.fpToolbar.DrawHighlighter((Control)sender);  // Draws selected-highlighter around the clicked button.
            ExperimentalDesignViewControl view = new ExperimentalDesignViewControl();
            view.Dock = DockStyle.Fill;
            view.Init(expdesDataProvider);
            this.pMain.Controls.Add(view);
        }


        /// <summary>
        /// Called when the on Physical Layout button clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnPhysicalLayoutClicked(object sender, EventArgs e)
        {
            // Wired to navPlateLayout's ButtonClick and gated by StatePlateLayout; it shows
            // PlateLayoutViewControl.
            if (!this.dataProvider.SaveCurrentDataProvider())
            {
                return;
            }


            if (!this.dataProvider.StatePlateLayout)
            {
                ShowDisabledButtonMessage();
                return;
            }


            ClearActiveContent();
            PlateLayoutDataProvider physicLayoutDataProvider = this.dataProvider.PlateLayoutDataProvider;
            this.dataProvider.CurrentDataProvider = physicLayoutDataProvider;
            DeselectButton(this.fpToolbar.SelectedControl);
            ((NavigationControl)sender).Button.Selected = true;  // Set new button as selected.
            this.fpToolbar.DrawHighlighter((Control)sender);   // Draws selected-highlighter around the clicked button.
            PlateLayoutViewControl view = new PlateLayoutViewControl();
            view.Dock = DockStyle.Fill;
            view.Init(physicLayoutDataProvider);
            this.pMain.Controls.Add(view);
        }


        /// <summary>
        /// Called when the on Load Plate Data button clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnLoadPlateDataClicked(object sender, EventArgs e)
        {
            // Wired to navPlateDataLoading; gated by StateDataLoading and backed by the
            // DataLoadingAndCalibrationDataProvider sub-provider.
            if (!this.dataProvider.SaveCurrentDataProvider())
            {
                return;
            }


            if (!this.dataProvider.StateDataLoading)
            {
                ShowDisabledButtonMessage();
                return;
            }


            ClearActiveContent();
            DataLoadingAndCalibrationDataProvider dlcProvider = this.dataProvider.DataLoadingAndCalibrationDataProvider;
            this.dataProvider.CurrentDataProvider = dlcProvider;
            DeselectButton(this.fpToolbar.SelectedControl);
            ((NavigationControl)sender).Button.Selected = true;  // Set new button as selected.
            this.fpToolbar.DrawHighlighter((Control)sender);  // Draws selected-highlighter around the clicked button.
            PlateDataViewControl view = new PlateDataViewControl();
            view.Dock = DockStyle.Fill;
            view.Init(dlcProvider);
            this.pMain.Controls.Add(view);
        }


        /// <summary>
        /// Called when the on Experimental Protocol button clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnExperimentalProtocolClicked(object sender, EventArgs e)
        {
            // Same sequence for the Experimental Protocol step, with Init called before the view
            // is parented.
            if (!this.dataProvider.SaveCurrentDataProvider())
            {
                return;
            }


            if (!this.dataProvider.StateExperimentalProtocol)
            {
                ShowDisabledButtonMessage();
                return;
            }


            ClearActiveContent();
            ExperimentalProtocolDataProvider experimentalProtocolDataProvider = this.dataProvider.ExperimentalProtocolDataProvider;
            this.dataProvider.CurrentDataProvider = experimentalProtocolDataProvider;
            DeselectButton(this.fpToolbar.SelectedControl);
            ((NavigationControl)sender).Button.Selected = true;  // Set new button as selected.
            this.fpToolbar.DrawHighlighter((Control)sender);  // Draws selected-highlighter around the clicked button.
            ExperimentalProtocolViewControl view = new ExperimentalProtocolViewControl();
            view.Dock = DockStyle.Fill;
            view.Init(experimentalProtocolDataProvider);
            this.pMain.Controls.Add(view);
        }

        /// <summary>
        /// Handles navLabInstructions.ButtonClick with the same save, check, swap and show sequence
        /// as the other step handlers.
        /// </summary>
        private void OnLabInstructionsClicked(object sender, EventArgs e)
        {
            if (!this.dataProvider.SaveCurrentDataProvider())
            {
                return;
            }

            // Opening Lab Instructions depends on the StateLabInstructions flag. The button's
            // Enabled state also comes from StateLabInstructions in UpdateState.
            if (!this.dataProvider.StateLabInstructions)
            {
                ShowDisabledButtonMessage();
                return;
            }

            ClearActiveContent();
            LabInstructionsDataProvider labInstructionsDataProvider = this.dataProvider.LabInstructionsDataProvider;
            this.dataProvider.CurrentDataProvider = labInstructionsDataProvider;
            DeselectButton(this.fpToolbar.SelectedControl);
            ((NavigationControl)sender).Button.Selected = true;  // Set new button as selected.
            this.fpToolbar.DrawHighlighter((Control)sender);  // Draws selected-highlighter around the clicked button.
            LabInstructionsViewControl view = new LabInstructionsViewControl();
            view.Dock = DockStyle.Fill;
            view.Init(labInstructionsDataProvider);
            this.pMain.Controls.Add(view);
        }


        /// <summary>
        /// Called when the on Replicate View button clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnReplicateViewClicked(object sender, EventArgs e)
        {
            if (!this.dataProvider.SaveCurrentDataProvider())
            {
                return;
            }


            if (!this.dataProvider.StateReplicateView)
            {
                ShowDisabledButtonMessage();
                return;
            }


            // The replicate view is added to pMain before Init is called, as are the other analysis
            // views: under Mono a grid bound before it is parented gets its columns (hidden, formatted) late.
            ClearActiveContent();
            ReplicateViewDataProvider replicateViewDataProvider = this.dataProvider.ReplicateViewDataProvider;
            this.dataProvider.CurrentDataProvider = replicateViewDataProvider;
            DeselectButton(this.fpToolbar.SelectedControl);
            ((NavigationControl)sender).Button.Selected = true;  // Set new button as selected.
            this.fpToolbar.DrawHighlighter((Control)sender);  // Draws selected-highlighter around the clicked button.
            // Dock is set in the initializer so the view already fills pMain when it is added
            // below.
            var view = new ReplicateViewControl
                           {
                               Dock = DockStyle.Fill
                           };


            this.pMain.Controls.Add(view);
            view.Init(replicateViewDataProvider);
        }


        /// <summary>
        /// Called when the on Mass Balance View button clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnMassBalanceViewClicked(object sender, EventArgs e)
        {
            // Mass Balance follows the shared sequence. In this handler Init runs before the view
            // is added to pMain.
            if (!this.dataProvider.SaveCurrentDataProvider())
            {
                return;
            }


            if (!this.dataProvider.StateMassBalanceView)
            {
                ShowDisabledButtonMessage();
                return;
            }


            ClearActiveContent();
            MassBalanceViewDataProvider massBalanceDataProvider = this.dataProvider.MassBalanceViewDataProvider;
            this.dataProvider.CurrentDataProvider = massBalanceDataProvider;
            DeselectButton(this.fpToolbar.SelectedControl);
            ((NavigationControl)sender).Button.Selected = true;  // Set new button as selected.
            this.fpToolbar.DrawHighlighter((Control)sender);  // Draws selected-highlighter around the clicked button.
            MassBalanceViewControl view = new MassBalanceViewControl();
            view.Dock = DockStyle.Fill;
            view.Init(massBalanceDataProvider);
            this.pMain.Controls.Add(view);
        }


        /// <summary>
        /// Called when the on Response Curve View button clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnResponseCurveViewClicked(object sender, EventArgs e)
        {
            // Response Curve adds the view to pMain first and calls Init afterwards.
            if (!this.dataProvider.SaveCurrentDataProvider())
            {
                return;
            }


            if (!this.dataProvider.StateResponseCurveView)
            {
                ShowDisabledButtonMessage();
                return;
            }


            ClearActiveContent();
            ResponseCurveViewDataProvider responseCurveDataProvider = this.dataProvider.ResponseCurveViewDataProvider;
            this.dataProvider.CurrentDataProvider = responseCurveDataProvider;
            DeselectButton(this.fpToolbar.SelectedControl);
            ((NavigationControl)sender).Button.Selected = true;  // Set new button as selected.
            this.fpToolbar.DrawHighlighter((Control)sender);  // Draws selected-highlighter around the clicked button.
            ResponseCurveViewControl view = new ResponseCurveViewControl();
            view.Dock = DockStyle.Fill;
            this.pMain.Controls.Add(view);
            view.Init(responseCurveDataProvider);
        }


        /// <summary>
        /// Called when the on Response Surface View button clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnResponseSurfaceViewClicked(object sender, EventArgs e)
        {
            // Response Surface, like Response Curve, adds the view to pMain before calling Init.
            if (!this.dataProvider.SaveCurrentDataProvider())
            {
                return;
            }


            if (!this.dataProvider.StateResponseSurfaceView)
            {
                ShowDisabledButtonMessage();
                return;
            }


            ClearActiveContent();
            ResponseSurfaceViewDataProvider responseSurfaceDataProvider = this.dataProvider.ResponseSurfaceViewDataProvider;
            this.dataProvider.CurrentDataProvider = responseSurfaceDataProvider;
            DeselectButton(this.fpToolbar.SelectedControl);
            ((NavigationControl)sender).Button.Selected = true;  // Set new button as selected.
            this.fpToolbar.DrawHighlighter((Control)sender);  // Draws selected-highlighter around the clicked button.
            ResponseSurfaceViewControl view = new ResponseSurfaceViewControl();
            view.Dock = DockStyle.Fill;
            this.pMain.Controls.Add(view);
            view.Init(responseSurfaceDataProvider);
        }


        /// <summary>
        /// Called when the on AI button clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnAIClicked(object sender, EventArgs e)
        {
            // Wired to navAI and gated by StateAdsorptionIsotherms; it shows
            // AdsorptionIsothermViewControl.
            if (!this.dataProvider.SaveCurrentDataProvider())
            {
                return;
            }


            if (!this.dataProvider.StateAdsorptionIsotherms)
            {
                ShowDisabledButtonMessage();
                return;
            }


            ClearActiveContent();
            AIDataProvider aiDataProvider = this.dataProvider.AIDataProvider;
            this.dataProvider.CurrentDataProvider = aiDataProvider;
            DeselectButton(this.fpToolbar.SelectedControl);
            ((NavigationControl)sender).Button.Selected = true;  // Set new button as selected.
            this.fpToolbar.DrawHighlighter((Control)sender);  // Draws selected-highlighter around the clicked button.
            AdsorptionIsothermViewControl view = new AdsorptionIsothermViewControl();
            view.Dock = DockStyle.Fill;
            this.pMain.Controls.Add(view);
            view.Init(aiDataProvider);
        }


        /// <summary>
        /// Called when the on Start button clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnStartClicked(object sender, EventArgs e)
        {
            // The null guard exists because the constructor calls this handler before Init. Start
            // has no state flag, so there is no availability check.
            if (this.dataProvider != null && !this.dataProvider.SaveCurrentDataProvider())
            {
                return;
            }


            ClearActiveContent();
            if (this.dataProvider != null)
            {
                // Leaves no step as current while the welcome page is shown.
                this.dataProvider.CurrentDataProvider = null;
            }

            DeselectButton(this.fpToolbar.SelectedControl);
            ((NavigationControl)sender).Button.Selected = true; // Set new button as selected.
            this.fpToolbar.DrawHighlighter((Control)sender); // Draws selected-highlighter around the clicked button.
            WelcomePageViewControl view = new WelcomePageViewControl();
            view.Dock = DockStyle.Fill;
            // The welcome page's requests are relayed through OnNewWorkspace and OnOpenWorkspace
            // to this control's own events.
            view.NewWorkspace += this.OnNewWorkspace;
            view.OpenWorkspace += this.OnOpenWorkspace;
            this.pMain.Controls.Add(view);
        }


        private void OnOpenWorkspace(object sender, WorkspaceActionEventArgs e)
        {
            // Forwards the welcome view's sender and arguments unchanged; nothing happens when no
            // one subscribes.
            if (OpenClicked != null) OpenClicked(sender, e);
        }


        private void OnNewWorkspace(object sender, WorkspaceActionEventArgs e)
        {
            if (NewClicked != null) NewClicked(sender, e);
        }


        /// <summary>
        /// Called when the user control is load.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnLoad(object sender, EventArgs e)
        {
            // Makes the control fill whatever container it is placed in once it loads.
            Dock = DockStyle.Fill;
        }


        /// <summary>
        /// Called when the on state changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnStateChanged(object sender, EventArgs e)
        {
            // Refreshes only the buttons' Enabled flags; the current view and the selection are
            // left as they are.
            UpdateState();
        }


        #endregion


        #region Overrides
        /// <summary>
        /// Once Init has run, this control owns the provider: disposing the control also disposes
        /// the provider. base.Dispose then disposes the child controls, including pMain and its
        /// active view.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }


            if (disposing)
            {
                // Dropping the subscriber lists means no NewClicked or OpenClicked call can reach
                // outside handlers after disposal.
                this.NewClicked = null;
                this.OpenClicked = null;
                if (this.fpToolbar != null)
                {
                    this.fpToolbar.Dispose();
                    this.fpToolbar = null;
                }
                if (this.dataProvider != null)
                {
                    // Detached before the provider is disposed, so nothing the provider raises
                    // from here on reaches UpdateState on this disposed control.
                    this.dataProvider.StateChanged -= this.OnStateChanged;
                    this.dataProvider.Dispose();
                    this.dataProvider = null;
                }
            }

            base.Dispose(disposing);
        }


        #endregion


        #region Component Designer generated code
        /// <summary>
        /// The order of Controls.Add sets the top-down flow: Start, an arrow, "Experimental Setup"
        /// with five steps, an arrow, "Data Management" with two steps, an arrow, then "Data
        /// Analysis" with four steps. Every step button starts with Enabled false until UpdateState
        /// runs. pMain starts at x 186, just right of the 180-wide toolbar, and is anchored on all
        /// sides so it resizes with the control.
        /// </summary>
        private void InitializeComponent()
        {
            this.fpToolbar = new Mimera.Htpd.Gui.Component.DoubleBufferedFlowPanel();
            this.navStart = new NavigationControl();
            this.arrowControl1 = new Mimera.Htpd.Gui.Component.ExperimentalProtocol.ArrowControl();
            this.label3 = new System.Windows.Forms.Label();
            this.navTypeOfStudy = new NavigationControl();
            this.navExperimentalDesign = new NavigationControl();
            this.navPlateLayout = new NavigationControl();
            this.navExperimentalProtocol = new NavigationControl();
            this.navLabInstructions = new NavigationControl();
            this.arrowControl4 = new Mimera.Htpd.Gui.Component.ExperimentalProtocol.ArrowControl();
            this.label4 = new System.Windows.Forms.Label();
            this.navPlateDataLoading = new NavigationControl();
            this.navReplicates = new NavigationControl();
            this.arrowControl6 = new Mimera.Htpd.Gui.Component.ExperimentalProtocol.ArrowControl();
            this.label2 = new System.Windows.Forms.Label();
            this.navMassBalance = new NavigationControl();
            this.navAI = new NavigationControl();
            this.navResponseCurve = new NavigationControl();
            this.navResponseSurface = new NavigationControl();
            this.pMain = new System.Windows.Forms.Panel();
            this.fpToolbar.SuspendLayout();
            this.SuspendLayout();
            // 
            // fpToolbar
            // 
            this.fpToolbar.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.fpToolbar.Controls.Add(this.navStart);
            this.fpToolbar.Controls.Add(this.arrowControl1);
            this.fpToolbar.Controls.Add(this.label3);
            this.fpToolbar.Controls.Add(this.navTypeOfStudy);
            this.fpToolbar.Controls.Add(this.navExperimentalDesign);
            this.fpToolbar.Controls.Add(this.navPlateLayout);
            this.fpToolbar.Controls.Add(this.navExperimentalProtocol);
            this.fpToolbar.Controls.Add(this.navLabInstructions);
            this.fpToolbar.Controls.Add(this.arrowControl4);
            this.fpToolbar.Controls.Add(this.label4);
            this.fpToolbar.Controls.Add(this.navPlateDataLoading);
            this.fpToolbar.Controls.Add(this.navReplicates);
            this.fpToolbar.Controls.Add(this.arrowControl6);
            this.fpToolbar.Controls.Add(this.label2);
            this.fpToolbar.Controls.Add(this.navMassBalance);
            this.fpToolbar.Controls.Add(this.navAI);
            this.fpToolbar.Controls.Add(this.navResponseCurve);
            this.fpToolbar.Controls.Add(this.navResponseSurface);
            this.fpToolbar.Dock = System.Windows.Forms.DockStyle.Left;
            this.fpToolbar.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.fpToolbar.Location = new System.Drawing.Point(0, 0);
            this.fpToolbar.Name = "fpToolbar";
            this.fpToolbar.Padding = new System.Windows.Forms.Padding(15, 5, 0, 0);
            this.fpToolbar.Size = new System.Drawing.Size(180, 654);
            this.fpToolbar.TabIndex = 1;
            this.fpToolbar.WrapContents = false;
            // 
            // navStart
            // 
            this.navStart.ControlText = "Start";
            this.navStart.Location = new System.Drawing.Point(18, 12);
            this.navStart.Margin = new System.Windows.Forms.Padding(3, 7, 3, 7);
            this.navStart.Name = "navStart";
            this.navStart.Size = new System.Drawing.Size(145, 30);
            this.navStart.TabIndex = 0;
            this.navStart.ButtonClick += new System.EventHandler(this.OnStartClicked);
            // 
            // arrowControl1
            // 
            this.arrowControl1.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.arrowControl1.Location = new System.Drawing.Point(85, 54);
            this.arrowControl1.Margin = new System.Windows.Forms.Padding(70, 5, 0, 5);
            this.arrowControl1.Name = "arrowControl1";
            this.arrowControl1.Size = new System.Drawing.Size(10, 10);
            this.arrowControl1.TabIndex = 1;
            this.arrowControl1.TabStop = false;
            // 
            // label3
            // 
            this.label3.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label3.Location = new System.Drawing.Point(18, 69);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(145, 20);
            this.label3.TabIndex = 2;
            this.label3.Text = "Experimental Setup";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // navTypeOfStudy
            // 
            this.navTypeOfStudy.ControlText = "Type of Study";
            this.navTypeOfStudy.Enabled = false;
            this.navTypeOfStudy.Location = new System.Drawing.Point(18, 96);
            this.navTypeOfStudy.Margin = new System.Windows.Forms.Padding(3, 7, 3, 7);
            this.navTypeOfStudy.Name = "navTypeOfStudy";
            this.navTypeOfStudy.Size = new System.Drawing.Size(145, 30);
            this.navTypeOfStudy.TabIndex = 3;
            this.navTypeOfStudy.ButtonClick += new System.EventHandler(this.OnTypeOfStudyClicked);
            // 
            // navExperimentalDesign
            // 
            this.navExperimentalDesign.ControlText = "Experimental Design";
            this.navExperimentalDesign.Enabled = false;
            this.navExperimentalDesign.Location = new System.Drawing.Point(18, 140);
            this.navExperimentalDesign.Margin = new System.Windows.Forms.Padding(3, 7, 3, 7);
            this.navExperimentalDesign.Name = "navExperimentalDesign";
            this.navExperimentalDesign.Size = new System.Drawing.Size(145, 30);
            this.navExperimentalDesign.TabIndex = 4;
            this.navExperimentalDesign.ButtonClick += new System.EventHandler(this.OnExperimentalDesignClicked);
            // 
            // navPlateLayout
            // 
            this.navPlateLayout.ControlText = "Plate Layout";
            this.navPlateLayout.Enabled = false;
            this.navPlateLayout.Location = new System.Drawing.Point(18, 184);
            this.navPlateLayout.Margin = new System.Windows.Forms.Padding(3, 7, 3, 7);
            this.navPlateLayout.Name = "navPlateLayout";
            this.navPlateLayout.Size = new System.Drawing.Size(145, 30);
            this.navPlateLayout.TabIndex = 5;
            this.navPlateLayout.ButtonClick += new System.EventHandler(this.OnPhysicalLayoutClicked);
            // 
            // navExperimentalProtocol
            // 
            this.navExperimentalProtocol.ControlText = "Experimental Protocol";
            this.navExperimentalProtocol.Enabled = false;
            this.navExperimentalProtocol.Location = new System.Drawing.Point(18, 228);
            this.navExperimentalProtocol.Margin = new System.Windows.Forms.Padding(3, 7, 3, 7);
            this.navExperimentalProtocol.Name = "navExperimentalProtocol";
            this.navExperimentalProtocol.Size = new System.Drawing.Size(145, 30);
            this.navExperimentalProtocol.TabIndex = 6;
            this.navExperimentalProtocol.ButtonClick += new System.EventHandler(this.OnExperimentalProtocolClicked);
            // 
            // navLabInstructions
            // 
            this.navLabInstructions.ControlText = "Lab Instructions";
            this.navLabInstructions.Enabled = false;
            this.navLabInstructions.Location = new System.Drawing.Point(18, 272);
            this.navLabInstructions.Margin = new System.Windows.Forms.Padding(3, 7, 3, 7);
            this.navLabInstructions.Name = "navLabInstructions";
            this.navLabInstructions.Size = new System.Drawing.Size(145, 30);
            this.navLabInstructions.TabIndex = 7;
            this.navLabInstructions.ButtonClick += new System.EventHandler(this.OnLabInstructionsClicked);
            // 
            // arrowControl4
            // 
            this.arrowControl4.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.arrowControl4.Location = new System.Drawing.Point(85, 314);
            this.arrowControl4.Margin = new System.Windows.Forms.Padding(70, 5, 0, 5);
            this.arrowControl4.Name = "arrowControl4";
            this.arrowControl4.Size = new System.Drawing.Size(10, 10);
            this.arrowControl4.TabIndex = 8;
            this.arrowControl4.TabStop = false;
            // 
            // label4
            // 
            this.label4.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label4.Location = new System.Drawing.Point(18, 329);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(145, 20);
            this.label4.TabIndex = 9;
            this.label4.Text = "Data Management";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // navPlateDataLoading
            // 
            this.navPlateDataLoading.ControlText = "Plate Data";
            this.navPlateDataLoading.Enabled = false;
            this.navPlateDataLoading.Location = new System.Drawing.Point(18, 356);
            this.navPlateDataLoading.Margin = new System.Windows.Forms.Padding(3, 7, 3, 7);
            this.navPlateDataLoading.Name = "navPlateDataLoading";
            this.navPlateDataLoading.Size = new System.Drawing.Size(145, 30);
            this.navPlateDataLoading.TabIndex = 10;
            this.navPlateDataLoading.ButtonClick += new System.EventHandler(this.OnLoadPlateDataClicked);
            // 
            // navReplicates
            // 
            this.navReplicates.ControlText = "Replicate Plot";
            this.navReplicates.Enabled = false;
            this.navReplicates.Location = new System.Drawing.Point(18, 400);
            this.navReplicates.Margin = new System.Windows.Forms.Padding(3, 7, 3, 7);
            this.navReplicates.Name = "navReplicates";
            this.navReplicates.Size = new System.Drawing.Size(145, 30);
            this.navReplicates.TabIndex = 11;
            this.navReplicates.ButtonClick += new System.EventHandler(this.OnReplicateViewClicked);
            // 
            // arrowControl6
            // 
            this.arrowControl6.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.arrowControl6.Location = new System.Drawing.Point(85, 442);
            this.arrowControl6.Margin = new System.Windows.Forms.Padding(70, 5, 0, 5);
            this.arrowControl6.Name = "arrowControl6";
            this.arrowControl6.Size = new System.Drawing.Size(10, 10);
            this.arrowControl6.TabIndex = 12;
            this.arrowControl6.TabStop = false;
            // 
            // label2
            // 
            this.label2.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label2.Location = new System.Drawing.Point(18, 457);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(145, 20);
            this.label2.TabIndex = 13;
            this.label2.Text = "Data Analysis";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // navMassBalance
            // 
            this.navMassBalance.ControlText = "Mass Balance";
            this.navMassBalance.Enabled = false;
            this.navMassBalance.Location = new System.Drawing.Point(18, 484);
            this.navMassBalance.Margin = new System.Windows.Forms.Padding(3, 7, 3, 7);
            this.navMassBalance.Name = "navMassBalance";
            this.navMassBalance.Size = new System.Drawing.Size(145, 30);
            this.navMassBalance.TabIndex = 14;
            this.navMassBalance.ButtonClick += new System.EventHandler(this.OnMassBalanceViewClicked);
            // 
            // navAI
            // 
            this.navAI.ControlText = "Adsorption Isotherm";
            this.navAI.Enabled = false;
            this.navAI.Location = new System.Drawing.Point(18, 528);
            this.navAI.Margin = new System.Windows.Forms.Padding(3, 7, 3, 7);
            this.navAI.Name = "navAI";
            this.navAI.Size = new System.Drawing.Size(145, 30);
            this.navAI.TabIndex = 15;
            this.navAI.ButtonClick += new System.EventHandler(this.OnAIClicked);
            // 
            // navResponseCurve
            // 
            this.navResponseCurve.ControlText = "Response Curve";
            this.navResponseCurve.Enabled = false;
            this.navResponseCurve.Location = new System.Drawing.Point(18, 572);
            this.navResponseCurve.Margin = new System.Windows.Forms.Padding(3, 7, 3, 7);
            this.navResponseCurve.Name = "navResponseCurve";
            this.navResponseCurve.Size = new System.Drawing.Size(145, 30);
            this.navResponseCurve.TabIndex = 17;
            this.navResponseCurve.ButtonClick += new System.EventHandler(this.OnResponseCurveViewClicked);
            // 
            // navResponseSurface
            // 
            this.navResponseSurface.ControlText = "Response Surface";
            this.navResponseSurface.Enabled = false;
            this.navResponseSurface.Location = new System.Drawing.Point(18, 616);
            this.navResponseSurface.Margin = new System.Windows.Forms.Padding(3, 7, 3, 7);
            this.navResponseSurface.Name = "navResponseSurface";
            this.navResponseSurface.Size = new System.Drawing.Size(145, 30);
            this.navResponseSurface.TabIndex = 16;
            this.navResponseSurface.ButtonClick += new System.EventHandler(this.OnResponseSurfaceViewClicked);
            // 
            // pMain
            // 
            this.pMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pMain.Location = new System.Drawing.Point(186, 0);
            this.pMain.Name = "pMain";
            this.pMain.Size = new System.Drawing.Size(730, 654);
            this.pMain.TabIndex = 0;
            // 
            // MainControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pMain);
            this.Controls.Add(this.fpToolbar);
            this.Name = "MainControl";
            this.Size = new System.Drawing.Size(916, 654);
            this.Load += new System.EventHandler(this.OnLoad);
            this.fpToolbar.ResumeLayout(false);
            this.ResumeLayout(false);
        }


        #endregion
    }
}
