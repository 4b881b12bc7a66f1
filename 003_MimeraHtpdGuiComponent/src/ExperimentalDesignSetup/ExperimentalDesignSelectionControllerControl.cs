/*
 * Shows a list of experimental designs from an IExperimentalDesignSelection provider, under a
 * header row with one column per factor name between the design column and the replicates label.
 * Init attaches the provider once and subscribes to its change events. A design-list change or a
 * resize rebuilds both the header columns and one ExperimentalDesignSelectionControl per design,
 * while a factor change only renames the existing header labels. Picking a child clears the others
 * and writes its index back to the provider, and Import runs a dialog whose result is saved
 * through the provider.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;

namespace Mimera.Htpd.Gui.Component.ExperimentalDesignSetup
{
	public class ExperimentalDesignSelectionControllerControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Header labels and lines created at run time, kept so each rebuild and Dispose can remove
		/// them; labels appear in factor order, which ChangeColumnHeading relies on.
		/// </summary>
		List<System.Windows.Forms.Control> addedControls;
		IExperimentalDesignSelection dataProvider;
		string[] factorNames;

		#region Constructor
		public ExperimentalDesignSelectionControllerControl()
		{
#pragma warning disable CS0618 // Type or member is obsolete
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
#pragma warning restore CS0618 // Type or member is obsolete
			InitializeComponent();
			addedControls = new List<Control>();
			// Default headings, used until a provider supplies its own names.
			factorNames = new string[] { "Factor 1, Levels", "Factor 2, Levels", "Factor 3, Levels", "Factor 4, Levels" };
			SetupColumnHeadingsAndItems();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Provider can only be set once else an exception will be thrown
		/// </summary>
		/// <param name="provider">a dataprovider</param>
		public void Init(IExperimentalDesignSelection provider)
		{
			// The provider can be attached only once; a second call throws before any event is
			// subscribed.
			if (dataProvider != null)
			{
				throw new DataProviderExistsException();
			}
			dataProvider = provider;
			dataProvider.AvailableDesignsChanged += OnDesignsUpdated;
			dataProvider.AvailableFactorChanged += OnFactorChanged;
			btnImport.Enabled = dataProvider.CanImportDesign;
			SetupColumnHeadingsAndItems();
		}

		void OnDesignsUpdated(object sender, EventArgs e)
		{
			SetupColumnHeadingsAndItems();
		}

		void OnFactorChanged(object sender, EventArgs e)
		{
			ChangeColumnHeading();
		}

		void OnSelectedChanged(object sender, EventArgs e)
		{
			// Events from any other sender type are ignored.
			ExperimentalDesignSelectionControl c = sender as ExperimentalDesignSelectionControl;

			if (c == null)
			{
				return;
			}
			// Unselect other controls
			foreach (ExperimentalDesignSelectionControl edsc in fpControls.Controls)
			{
				if (edsc != c)
				{
					edsc.Selected = false;
				}
			}
			//Update selected item
			int index = fpControls.Controls.IndexOf(c);
			dataProvider.SelectedDesign = index;
			lblDescription.Text = c.Item.Description;
		}

		/// <summary>
		/// Window resize
		/// </summary>
		/// <param name="sender">who sent the event</param>
		/// <param name="e">event data</param>
		void OnResize(object sender, EventArgs e)
		{
			SetupColumnHeadingsAndItems();
			//assign the width of the panel to each item
			foreach (Control c in fpControls.Controls)
			{
				// Every design row is stretched to the control's current width after the rebuild.
				c.Width = Width;
			}
		}

		/// <summary>
		/// Destory the controls and create the again. Easier like this
		/// </summary>
		void SetupColumnHeadingsAndItems()
		{
			//Destroy old controls
			foreach (Control c in addedControls)
			{
				Controls.Remove(c);
				c.Dispose();
			}
			addedControls.Clear();
			lblDescription.Text = "";

			// The replicates label sits 72 pixels from the right edge, and the factor columns
			// share the space between lineDesign and it.
			lblReplicates.Location = new Point(Width - 72, 5);
			//Get factorNames from dataprovider
			if (dataProvider != null)
			{
				factorNames = dataProvider.FactorNames;
			}
			// With no factor names, only the fixed header is shown.
			if (factorNames.Length != 0)
			{
				//Adjust the line at the right of the designs
				lineDesign.Location = new Point(242, 3);
				//Calculate the possible width of a column
				int columnWidth = (lblReplicates.Location.X - lineDesign.Location.X - 8);
				//Set the starting coordinate of the header columns
				int lastWidth = lineDesign.Location.X + 6;

				//Create the header labels and lines
				foreach (string s in factorNames)
				{
					// Example: Width 663 puts lblReplicates at 591, so columnWidth is 591 - 242 -
					// 8 = 341. With four factors, labelWidth is 341 / 4 - 8 = 77. The first label
					// starts at 248, its line at 327, and the next label at 335.
					int labelWidth = columnWidth / factorNames.Length - 8;
					Label l = new Label();
					l.Text = s;
					l.Location = new Point(lastWidth, 5);
					l.AutoSize = false;
					l.Size = new Size(labelWidth, 16);
					Controls.Add(l);
					addedControls.Add(l);
					lastWidth += labelWidth + 2;

					Line line = new Line();
					line.Direction = LineDirection.Vertical;
					line.LineType = LineType.Sunken;
					line.Size = new Size(2, 21);
					line.Location = new Point(lastWidth, 3);
					Controls.Add(line);
					addedControls.Add(line);
					lastWidth += 8;
				}
			}

			//bring the header bottom line to the front
			lineBottom.BringToFront();
			//make sure everything is drawn
			Refresh();
			// Without a provider, only the header is drawn and no design rows are built.
			if (dataProvider == null)
			{
				return;
			}
			//Update the design controls
			Control[] controls = new Control[fpControls.Controls.Count];
			// The children are copied to an array first because disposing a control removes it
			// from its parent, which would change the collection while it is being enumerated.
			fpControls.Controls.CopyTo(controls, 0);
			foreach (Control c in controls)
			{
				ExperimentalDesignSelectionControl edsc = (ExperimentalDesignSelectionControl)c;
				// The handler is unhooked before each old row is disposed.
				edsc.SelectedChanged -= OnSelectedChanged;
				edsc.Dispose();
			}
			fpControls.Controls.Clear();
			foreach (DesignSelectionItem dsi in dataProvider.Designs)
			{
				ExperimentalDesignSelectionControl edsc = new ExperimentalDesignSelectionControl(dsi);
				edsc.SelectedChanged += OnSelectedChanged;
				fpControls.Controls.Add(edsc);
			}
			// The provider's SelectedDesign is restored only when it is a valid index; otherwise
			// the first row is selected.
			if (fpControls.Controls.Count > 0 && fpControls.Controls.Count > dataProvider.SelectedDesign && dataProvider.SelectedDesign >= 0)
			{
				ExperimentalDesignSelectionControl edsc = (ExperimentalDesignSelectionControl)fpControls.Controls[dataProvider.SelectedDesign];
				edsc.Selected = true;
				fpControls.ScrollControlIntoView(edsc);
			}
			else if (fpControls.Controls.Count > 0)
			{
				ExperimentalDesignSelectionControl edsc = (ExperimentalDesignSelectionControl)fpControls.Controls[0];
				edsc.Selected = true;
			}
		}

		/// <summary>
		/// Change the headings with the name of the factors
		/// </summary>
		void ChangeColumnHeading()
		{
			// Only existing label texts change here; columns are neither added nor removed.
			if (dataProvider != null && dataProvider.FactorNames != null && addedControls != null)
			{
				string[] factornames = dataProvider.FactorNames;
				if (factornames.Length != 0)
				{
					List<Label> labels = new List<Label>();
					foreach (Control c in addedControls)
					{
						Label l = c as Label;
						if (l != null)
						{
							labels.Add(l);
						}
					}
					// A mismatch between label count and factor count leaves the headings
					// unchanged until the next full rebuild.
					if (labels.Count == factornames.Length)
					{
						int i = 0;
						foreach (string s in factornames)
						{
							labels[i].Text = s;
							++i;
						}
					}
				}
			}
		}

		void OnImportClicked(object sender, EventArgs e)
		{
			using (FormCustomDesign fcd = new FormCustomDesign())
			{
				// The custom-design provider is disposed when the dialog closes, whether or not it
				// was confirmed; it is saved only on OK.
				using (ICustomDesign cd = dataProvider.GetCustomDesignDataProvider())
				{
					fcd.Init(cd);
					DialogResult dr = fcd.ShowDialog();
					if (dr == DialogResult.OK)
					{
						//Save using the dataprovider
						dataProvider.SaveCustomDesign(cd);
					}
				}
			}
		}
		#endregion

		#region Dispose
		/// <summary>
		/// The control disposes the provider it was given, then the header controls, the design
		/// rows with their handlers removed, the panel and the help button.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (dataProvider != null)
				{
					dataProvider.AvailableDesignsChanged -= OnDesignsUpdated;
					dataProvider.Dispose();
					dataProvider = null;
				}

				foreach (Control c in addedControls)
				{
					Controls.Remove(c);
					c.Dispose();
				}
				addedControls.Clear();
				addedControls = null;

				// The same copy-before-dispose pattern as the rebuild, for the same reason.
				Control[] controls = new Control[fpControls.Controls.Count];
				fpControls.Controls.CopyTo(controls, 0);
				foreach (Control c in controls)
				{
					ExperimentalDesignSelectionControl edsc = (ExperimentalDesignSelectionControl)c;
					edsc.SelectedChanged -= OnSelectedChanged;
					edsc.Dispose();
				}
				fpControls.Controls.Clear();
				Controls.Remove(fpControls);
				fpControls.Dispose();
				fpControls = null;

				helpButton1.Dispose();
				helpButton1 = null;

				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer generated code
		private System.ComponentModel.IContainer components;
		private Mimera.Htpd.Gui.Component.Line line1;
		private Mimera.Htpd.Gui.Component.Line line2;
		private Mimera.Htpd.Gui.Component.Line line3;
		private Mimera.Htpd.Gui.Component.Line lineBottom;
		private System.Windows.Forms.Label lblDesign;
		private Mimera.Htpd.Gui.Component.Line lineDesign;
		private System.Windows.Forms.Label lblReplicates;
		private Mimera.Htpd.Gui.Component.DoubleBufferedFlowPanel fpControls;
		private Mimera.Htpd.Gui.Component.HelpButton helpButton1;
		private Button btnImport;
		private Label lblDescription;
		private Label label1;
		private ToolTip toolTip;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ExperimentalDesignSelectionControllerControl));
			this.lblDesign = new Label();
			this.lblReplicates = new Label();
			this.btnImport = new Button();
			this.lblDescription = new Label();
			this.label1 = new Label();
			this.toolTip = new ToolTip(this.components);
			this.lineBottom = new Line();
			this.helpButton1 = new HelpButton();
			this.fpControls = new DoubleBufferedFlowPanel();
			this.line3 = new Line();
			this.lineDesign = new Line();
			this.line2 = new Line();
			this.line1 = new Line();
			this.SuspendLayout();
			// 
			// lblDesign
			// 
			this.lblDesign.Location = new Point(40, 5);
			this.lblDesign.Name = "lblDesign";
			this.lblDesign.Size = new Size(200, 16);
			this.lblDesign.TabIndex = 13;
			this.lblDesign.Text = "Design";
			// 
			// lblReplicates
			// 
			this.lblReplicates.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.lblReplicates.Location = new Point(585, 5);
			this.lblReplicates.Name = "lblReplicates";
			this.lblReplicates.Size = new Size(70, 16);
			this.lblReplicates.TabIndex = 15;
			this.lblReplicates.Text = "Replicates";
			// 
			// btnImport
			// 
			this.btnImport.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.btnImport.BackColor = SystemColors.ButtonFace;
			this.btnImport.Location = new Point(1, 294);
			this.btnImport.Name = "btnImport";
			this.btnImport.Size = new Size(136, 23);
			this.btnImport.TabIndex = 1;
			this.btnImport.Text = "Import Design/Layout...";
			this.btnImport.UseVisualStyleBackColor = true;
			this.btnImport.Click += new EventHandler(this.OnImportClicked);
			// 
			// lblDescription
			// 
			this.lblDescription.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lblDescription.AutoEllipsis = true;
			this.lblDescription.BackColor = SystemColors.Info;
			this.lblDescription.Location = new Point(0, 243);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new Size(663, 43);
			this.lblDescription.TabIndex = 22;
			this.lblDescription.Text = "Rad 1\r\nRad 2\r\nRad 3";
			// 
			// label1
			// 
			this.label1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.label1.AutoSize = true;
			this.label1.Location = new Point(29, 328);
			this.label1.Name = "label1";
			this.label1.Size = new Size(628, 13);
			this.label1.TabIndex = 23;
			this.label1.Text = "The help text provides practical considerations regarding the plate layout when incubation time is selected as an experimental factor.";
			// 
			// lineBottom
			// 
			this.lineBottom.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.lineBottom.Flip = true;
			this.lineBottom.GradientColorFrom = Color.DarkGray;
			this.lineBottom.GradientColorTo = SystemColors.Control;
			this.lineBottom.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.lineBottom.LineType = LineType.Gradient;
			this.lineBottom.Location = new Point(1, 19);
			this.lineBottom.Name = "lineBottom";
			this.lineBottom.Size = new Size(661, 7);
			this.lineBottom.TabIndex = 12;
			this.lineBottom.Text = "line6";
			// 
			// helpButton1
			// 
			this.helpButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.helpButton1.BackColor = SystemColors.ButtonFace;
			this.helpButton1.Image = (Image)resources.GetObject("helpButton1.Image");
			this.helpButton1.Location = new Point(0, 323);
			this.helpButton1.Name = "helpButton1";
			this.helpButton1.Size = new Size(23, 23);
			this.helpButton1.TabIndex = 21;
			this.helpButton1.TabStop = false;
			this.helpButton1.TopicName = "Select type of Experimental Design";
			this.helpButton1.UseVisualStyleBackColor = true;
			// 
			// fpControls
			// 
			this.fpControls.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.fpControls.AutoScroll = true;
			this.fpControls.BackColor = SystemColors.Window;
			this.fpControls.FlowDirection = FlowDirection.TopDown;
			this.fpControls.Location = new Point(0, 27);
			this.fpControls.Margin = new Padding(0);
			this.fpControls.Name = "fpControls";
			this.fpControls.Size = new Size(663, 213);
			this.fpControls.TabIndex = 18;
			this.fpControls.TabStop = true;
			this.fpControls.WrapContents = false;
			// 
			// line3
			// 
			this.line3.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.line3.Direction = LineDirection.Vertical;
			this.line3.Flip = true;
			this.line3.LineType = LineType.Sunken;
			this.line3.Location = new Point(661, 1);
			this.line3.Name = "line3";
			this.line3.Size = new Size(2, 26);
			this.line3.TabIndex = 11;
			this.line3.Text = "line3";
			// 
			// lineDesign
			// 
			this.lineDesign.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.lineDesign.Direction = LineDirection.Vertical;
			this.lineDesign.LineType = LineType.Sunken;
			this.lineDesign.Location = new Point(577, 3);
			this.lineDesign.Name = "lineDesign";
			this.lineDesign.Size = new Size(2, 21);
			this.lineDesign.TabIndex = 14;
			this.lineDesign.Text = "line4";
			// 
			// line2
			// 
			this.line2.Direction = LineDirection.Vertical;
			this.line2.LineType = LineType.Sunken;
			this.line2.Location = new Point(0, 1);
			this.line2.Name = "line2";
			this.line2.Size = new Size(2, 26);
			this.line2.TabIndex = 10;
			this.line2.Text = "line2";
			// 
			// line1
			// 
			this.line1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.line1.Flip = true;
			this.line1.LineType = LineType.Sunken;
			this.line1.Location = new Point(1, 0);
			this.line1.Name = "line1";
			this.line1.Size = new Size(661, 2);
			this.line1.TabIndex = 0;
			this.line1.Text = "line1";
			// 
			// ExperimentalDesignSelectionControllerControl
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.None;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.btnImport);
			this.Controls.Add(this.lineBottom);
			this.Controls.Add(this.helpButton1);
			this.Controls.Add(this.fpControls);
			this.Controls.Add(this.line3);
			this.Controls.Add(this.lblReplicates);
			this.Controls.Add(this.lineDesign);
			this.Controls.Add(this.lblDesign);
			this.Controls.Add(this.line2);
			this.Controls.Add(this.line1);
			this.MinimumSize = new Size(602, 0);
			this.Name = "ExperimentalDesignSelectionControllerControl";
			this.Size = new Size(663, 349);
			this.Resize += new EventHandler(this.OnResize);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
