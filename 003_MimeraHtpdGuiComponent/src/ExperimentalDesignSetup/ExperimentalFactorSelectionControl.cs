/*
 * A user control that lets the user pick an experimental factor and a step combination from two
 * drop-down lists, backed by a data provider passed to Init. Init subscribes to four provider
 * events and fills the factor list; from then on, picks in either list are written back to the
 * provider. Provider events rebuild the lists or enable the phase list. The two flags are turned
 * off while the control sets a selection itself, so that change is not sent back to the provider.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;


namespace Mimera.Htpd.Gui.Component.ExperimentalDesignSetup
{
	public class ExperimentalFactorSelectionControl : UserControl
	{
		/// <summary>
		/// Set once by Init; after Dispose it is null again.
		/// </summary>
		IExperimentalFactorSelection dataProvider;
		/// <summary>
		/// When false, OnFactorChanged returns early so that a selection set in code does not call
		/// SetFactor.
		/// </summary>
		private bool factorChangedEventEnabled = true;
		/// <summary>
		/// Same as the factor flag, but for OnPhaseChanged and SetStepCombination.
		/// </summary>
		private bool phaseChangedEventEnabled = true;

		#region Constructor

		public ExperimentalFactorSelectionControl()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			InitializeComponent();
			// Runs after InitializeComponent so that it replaces the label's "Factor #" text.
			lblName.Text = this.Text;
		}

		#endregion

		#region Properties

		[Category("Appearance")]
		[Description("Select the color of the box of the control.")]
		[DefaultValue(typeof(Color), "CornflowerBlue")]
		public Color BoxColor
		{
			get
			{ return blueBox.BackColor; }
			set
			{ blueBox.BackColor = value; }
		}

		[Category("Appearance")]
		public string BoxName
		{
			get
			{ return lblName.Text; }
			set
			{
				lblName.Text = value;
				// Repaints at once so the new name shows without waiting for another change.
				Refresh();
			}
		}

		#endregion

		#region Initialization

		/// <summary>
		/// Call this once before the user picks anything, since the selection handlers use
		/// dataProvider without a null check; a second call throws DataProviderExistsException.
		/// </summary>
		public void Init(IExperimentalFactorSelection provider)
		{
			if (dataProvider != null)
				throw new DataProviderExistsException();

			dataProvider = provider;
			dataProvider.CustomFactorSelected += new EventHandler(OnCustomFactorSelected);
			dataProvider.FactorValidated += new EventHandler(OnFactorValidatedDataProvider);
			dataProvider.StepCombinationChanged += new EventHandler(OnPhaseChangedDataProvider);
			dataProvider.EditCustomFactor += new EventHandler(OnEditCustomFactor);
			foreach (string factor in dataProvider.AvailableFactors)
				cboFactor.Items.Add(factor);
			// The flag is still on here, so this selection raises OnFactorChanged and is passed
			// back through SetFactor.
			cboFactor.SelectedIndex = dataProvider.SelectedFactorIndex;
		}

		#endregion

		#region EventHandler

		private void OnEditCustomFactor(object sender, EventArgs e)
		{
			using (EditCustomFactorForm editFactorForm = new EditCustomFactorForm())
			{
				editFactorForm.Init(dataProvider);
				// If the dialog is closed with anything but OK, the factor list returns to the
				// provider's current index. The flag is turned off meanwhile, so that reset is not
				// sent back as a new choice.
				if (editFactorForm.ShowDialog() != DialogResult.OK)
				{
					factorChangedEventEnabled = false;
					cboFactor.SelectedIndex = dataProvider.SelectedFactorIndex;
					factorChangedEventEnabled = true;
				}
			}
		}

		private void OnCustomFactorSelected(object sender, EventArgs e)
		{
			cboFactor.Items.Clear();
			foreach (string factor in dataProvider.AvailableFactors)
				cboFactor.Items.Add(factor);
			// Unlike the phase handler, this does not turn off the flag, so the new index also
			// reaches SetFactor.
			cboFactor.SelectedIndex = dataProvider.SelectedFactorIndex;
		}

		private void OnFactorValidatedDataProvider(object sender, EventArgs e)
		{
			bool isFactorInUse = dataProvider.IsInUse;
			// The phase list can only be used while the provider reports the factor as in use.
			cboPhase.Enabled = isFactorInUse;
		}

		private void OnPhaseChangedDataProvider(object sender, EventArgs e)
		{
			cboPhase.Items.Clear();
			foreach (string phase in dataProvider.AvailableStepCombinations)
				cboPhase.Items.Add(phase);
			// Skips the selection when the list is empty, because an empty ComboBox only accepts
			// index -1.
			if (cboPhase.Items.Count > 0)
			{
				phaseChangedEventEnabled = false;
				cboPhase.SelectedIndex = dataProvider.SelectedStepCombinationIndex;
				phaseChangedEventEnabled = true;
			}
		}

		private void OnFactorChanged(object sender, EventArgs e)
		{
			//Avoid that the event is triggered twice when the user
			//uses the mouse, {first SelectedIndexChanged in combo, then click event in datagrid}
			//has no effect when the change of factor is made by other reasons
			if (!factorChangedEventEnabled)
				return;
			dataProvider.SetFactor(cboFactor.SelectedIndex);
			// The "Factor is qualitative" note is shown only for factors the provider marks as not
			// quantitative.
			lblQualitative.Visible = !dataProvider.IsQuantitative;
		}

		private void OnPhaseChanged(object sender, EventArgs e)
		{
			//Avoid that the event is triggered twice when the user
			//uses the mouse, {first SelectedIndexChanged in combo, then click event in datagrid}
			//has no effect when the change of step is made by other reasons
			if (!phaseChangedEventEnabled)
				return;
			dataProvider.SetStepCombination(cboPhase.SelectedIndex);
		}

		#endregion

		#region Methods

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();

			if (disposing)
			{
				blueBox.Dispose();
				blueBox = null;
				if (dataProvider != null)
				{
					// Removing a new delegate still detaches the handler, because delegates with
					// the same target and method are equal.
					dataProvider.CustomFactorSelected -= new EventHandler(OnCustomFactorSelected);
					dataProvider.FactorValidated -= new EventHandler(OnFactorValidatedDataProvider);
					dataProvider.StepCombinationChanged -= new EventHandler(OnPhaseChangedDataProvider);
					dataProvider.EditCustomFactor -= new EventHandler(OnEditCustomFactor);
					// The control disposes the provider as well, so the provider must not be used
					// after this control is disposed.
					dataProvider.Dispose();
					dataProvider = null;
				}
			}
			
			base.Dispose(disposing);			
		}
		#region Windows Form Designer generated code

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		#region Controls

		private Mimera.Htpd.Gui.Component.ExperimentalDesignSetup.BlueBoxControl blueBox;
		private System.Windows.Forms.ComboBox cboPhase;
		private System.Windows.Forms.ComboBox cboFactor;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblQualitative;

		#endregion

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.blueBox = new BlueBoxControl();
			this.lblQualitative = new System.Windows.Forms.Label();
			this.lblName = new System.Windows.Forms.Label();
			this.cboPhase = new System.Windows.Forms.ComboBox();
			this.cboFactor = new System.Windows.Forms.ComboBox();
			this.blueBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// blueBox
			// 
			this.blueBox.Controls.Add(this.lblQualitative);
			this.blueBox.Controls.Add(this.lblName);
			this.blueBox.Controls.Add(this.cboPhase);
			this.blueBox.Controls.Add(this.cboFactor);
			this.blueBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.blueBox.Location = new System.Drawing.Point(0, 0);
			this.blueBox.Name = "blueBox";
			this.blueBox.Size = new System.Drawing.Size(182, 120);
			this.blueBox.TabIndex = 0;

			// 
			// lblQualitative
			// 
			this.lblQualitative.AutoSize = true;
			this.lblQualitative.Location = new System.Drawing.Point(43, 91);
			this.lblQualitative.Name = "lblQualitative";
			this.lblQualitative.Size = new System.Drawing.Size(145, 20);
			this.lblQualitative.TabIndex = 9;
			this.lblQualitative.Text = "Factor is qualitative";
			this.lblQualitative.Visible = false;
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(16, 17);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(152, 20);
			this.lblName.TabIndex = 8;
			this.lblName.Text = "Factor #";
			this.lblName.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// cboPhase
			// 
			this.cboPhase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboPhase.Enabled = false;
			this.cboPhase.FormattingEnabled = true;
			this.cboPhase.Location = new System.Drawing.Point(15, 67);
			this.cboPhase.Name = "cboPhase";
			this.cboPhase.Size = new System.Drawing.Size(152, 28);
			this.cboPhase.TabIndex = 1;
			this.cboPhase.SelectedIndexChanged += new System.EventHandler(this.OnPhaseChanged);
			// 
			// cboFactor
			// 
			this.cboFactor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboFactor.FormattingEnabled = true;
			this.cboFactor.Location = new System.Drawing.Point(15, 40);
			this.cboFactor.Name = "cboFactor";
			this.cboFactor.Size = new System.Drawing.Size(152, 28);
			this.cboFactor.TabIndex = 0;
			this.cboFactor.SelectedIndexChanged += new System.EventHandler(this.OnFactorChanged);
			// 
			// ExperimentalFactorSelectionControl
			// 
			this.Controls.Add(this.blueBox);
			this.Name = "ExperimentalFactorSelectionControl";
			this.Size = new System.Drawing.Size(182, 120);
			this.blueBox.ResumeLayout(false);
			this.blueBox.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		#endregion
	}

}
