/*
 * A UserControl that lists the steps supplied by an IPhaseSelection provider as PhaseControls
 * stacked in a scrolling panel, with an ArrowControl under items flagged for one. Init must be
 * called exactly once before anything else: it subscribes to the provider's Refresh event, builds
 * the Insert menu from the provider's menu items and draws the list. Every redraw disposes and
 * rebuilds the whole list from the provider. Clicks become a step index written to SelectedStep,
 * the Insert menu and Delete button call the provider, and Dispose unsubscribes from the provider
 * and disposes it.
 */
using System;
using System.Windows.Forms;



namespace Mimera.Htpd.Gui.Component.ExperimentalProtocol
{
    public class PhaseSelectionControl 
        : UserControl
    {
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Panel pnlBottom;
		private ContextMenuStrip cmnuPhase;
		private DoubleBufferedPanel pnlTop;
        private ImageList imageList1;

 
        /// <summary>
        /// Null until Init; the redraw, click and delete paths all read it.
        /// </summary>
        private IPhaseSelection dataProvider = null;
		private HelpButton helpButton1;
		private Button btnDelete;
		private Button btnInsert;

        public PhaseSelectionControl()
        {
           InitializeComponent();
        }

		private void OnInsertClicked(object sender, EventArgs e)
		{
			// The menu opens just below the Insert button, aligned with its left edge.
			cmnuPhase.Show(btnInsert, 0, btnInsert.Height);
		}

		/// <summary>
		/// A second call throws DataProviderExistsException. Each menu item's Tag holds the item
		/// value, which is later passed to InsertStep as a string.
		/// </summary>
		public void Init(IPhaseSelection provider)
		{
			if (dataProvider != null)
			{
				throw new DataProviderExistsException();
			}

			dataProvider = provider;
			dataProvider.Refresh += OnRefresh;

			foreach (PhaseSelectionMenuItem item in provider.MenuItems)
			{
				ToolStripMenuItem menuItem = new ToolStripMenuItem(item.Text);
				menuItem.Tag = item.Value;
				menuItem.Click += OnMenuItemClicked;
				cmnuPhase.Items.Add(menuItem);
			}

			RedrawButtons();
		}

		public void PerformSelectedRefresh()
		{
			RedrawButtons();
		}

		/// <summary>
		/// Runs from Init, PerformSelectedRefresh and the provider's Refresh event; Selected is set
		/// on a button only here, from SelectedStep.
		/// </summary>
		private void RedrawButtons()
		{
			// Disposing a control also removes it from pnlTop.
			while (pnlTop.Controls.Count > 0)
			{
				pnlTop.Controls[0].Dispose();
			}

			// Phases sit at x=10 with 10 pixels between them, and an arrow at x=142 fills the gap
			// under its phase. For a first control 50 high: the phase is at y=10, the next
			// position is 70, the arrow is at y=60, and the next position grows by the arrow's
			// height.
			int yPosition = 10;
			for (int idx = 0; idx < dataProvider.ControlItems.Items.Length; idx++)
			{
				CompositionItem item = dataProvider.ControlItems.Items[idx];
				PhaseControl pc = new PhaseControl(item.Text);
				pc.IsError = item.IsError;
				pc.Location = new System.Drawing.Point(10, yPosition);
				pc.PhaseMouseDownEvent += OnPhaseClicked;

				if ((item.Style & CompositionItemStyles.DarkColor) == CompositionItemStyles.DarkColor)
				{
					pc.PhaseButtonControl.EndColorDeselected = System.Drawing.SystemColors.ControlDark;
				}
			
				pnlTop.Controls.Add(pc);

				if (idx == dataProvider.SelectedStep)
				{
					pc.PhaseButtonControl.Selected = true;
				}

				yPosition += pc.Size.Height + 10;

				if ((item.Style & CompositionItemStyles.Arrow) == CompositionItemStyles.Arrow)
				{
					ArrowControl arrow = new ArrowControl();
					arrow.Location = new System.Drawing.Point(142, yPosition - 10);
					pnlTop.Controls.Add(arrow);
					yPosition += arrow.Size.Height;
				}
			}

			// Delete is enabled only when the provider allows it, and that is re-checked on every
			// rebuild.
			ScrollToSelectedPhaseStep();
			btnDelete.Enabled = dataProvider.CanDeleteStep;
		}

		private void InsertNewStep(string type)
		{
			dataProvider.InsertStep(type);
		}

		private void ScrollToSelectedPhaseStep()
		{			
			// Scroll to show last phase in the list that is "selected"
			foreach (Control pnlSubItem in pnlTop.Controls)
			{
				PhaseControl phaseControl = pnlSubItem as PhaseControl;
				if (phaseControl != null)
				{
					if (phaseControl.PhaseButtonControl.Selected)
					{
						pnlTop.ScrollControlIntoView(pnlSubItem);
					}
				}
			}
		}

		private void OnRefresh(object sender, EventArgs e)
		{
			RedrawButtons();
		}

		/// <summary>
		/// Converts the clicked control into a step index that counts PhaseControls only, because
		/// arrows are interleaved in pnlTop.
		/// </summary>
		private void OnPhaseClicked(object sender, MouseEventArgs e)
		{
			PhaseControl clickedPhase = (PhaseControl)sender;

			int controlIdx = 0;
			foreach (Control control in pnlTop.Controls)
			{
				PhaseControl pc = control as PhaseControl;
				if (pc != null)
				{
					if (pc == clickedPhase)
					{
						break;
					}
					controlIdx++;
				}
			}

			// Nothing is highlighted here; the button changes only when the list is next rebuilt.
			dataProvider.SelectedStep = controlIdx;
		}

		private void OnMenuItemClicked(object sender, EventArgs e)
		{
			InsertNewStep(((ToolStripMenuItem)sender).Tag.ToString());
		}

		private void OnDeleteClicked(object sender, EventArgs e)
		{
            // confirm deletion with the user
			const string deleteMessage = "This will remove the selected step permanently. Are you sure you want to continue?";
			// Button2 makes No the default answer.
			DialogResult result = MessageBox.Show(deleteMessage, "Assist", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);

			if (result != DialogResult.Yes)
			{
				return;
			}

			// A DeleteStepException is shown to the user; other exceptions are not caught here.
			try
			{
				dataProvider.DeleteStep();
			}
			catch (DeleteStepException ex)
			{
				MessageBox.Show(ex.Message, "Assist", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

        /// <summary>
        /// The Insert button lets go of the image list before the list is disposed. After Init this
        /// control owns the provider: disposal unsubscribes from Refresh and disposes the provider
        /// as well.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            
            if (disposing)
            {				
				this.btnInsert.ImageList = null;
				this.imageList1.Dispose();

				// Copied first: disposing a menu item removes it from cmnuPhase.Items.
				ToolStripItem[] menuItems = new ToolStripItem[cmnuPhase.Items.Count];
				cmnuPhase.Items.CopyTo(menuItems, 0);
				foreach (ToolStripMenuItem menuItem in menuItems)
				{
					menuItem.Click -= OnMenuItemClicked;
					menuItem.Dispose();
				}
				cmnuPhase.Items.Clear();
				cmnuPhase.Dispose();
				cmnuPhase = null;

				// Copied first for the same reason as the menu items: disposing a child removes it
				// from pnlTop.Controls.
				Control[] pcArray = new Control[pnlTop.Controls.Count];
				pnlTop.Controls.CopyTo(pcArray, 0);
				foreach (Control control in pcArray)
				{
					control.Dispose();
				}
				pnlTop.Controls.Clear();
				pnlTop.Dispose();
				pnlTop = null;

				helpButton1.Dispose();
				helpButton1 = null;

				if (dataProvider != null)
				{
					dataProvider.Refresh -= OnRefresh;
					dataProvider.Dispose();
					dataProvider = null;
				}
			}
            
			base.Dispose( disposing );
		}

		#region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PhaseSelectionControl));
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.cmnuPhase = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.pnlBottom = new System.Windows.Forms.Panel();
			this.helpButton1 = new Mimera.Htpd.Gui.Component.HelpButton();
			this.btnDelete = new System.Windows.Forms.Button();
			this.btnInsert = new System.Windows.Forms.Button();
			this.pnlTop = new Mimera.Htpd.Gui.Component.DoubleBufferedPanel();
			this.pnlBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
			this.imageList1.Images.SetKeyName(0, "downArrow.ico");
			this.imageList1.Images.SetKeyName(1, "navigate_close.png");
			this.imageList1.Images.SetKeyName(2, "navigate_close.png");
			// 
			// cmnuPhase
			// 
			this.cmnuPhase.Name = "cmnuPhase";
			this.cmnuPhase.Size = new System.Drawing.Size(61, 4);
			// 
			// pnlBottom
			// 
			this.pnlBottom.BackColor = System.Drawing.SystemColors.ControlDark;
			this.pnlBottom.Controls.Add(this.helpButton1);
			this.pnlBottom.Controls.Add(this.btnDelete);
			this.pnlBottom.Controls.Add(this.btnInsert);
			this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlBottom.Location = new System.Drawing.Point(0, 459);
			this.pnlBottom.Name = "pnlBottom";
			this.pnlBottom.Size = new System.Drawing.Size(301, 41);
			this.pnlBottom.TabIndex = 0;
			// 
			// helpButton1
			// 
			this.helpButton1.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.helpButton1.Image = ((System.Drawing.Image)(resources.GetObject("helpButton1.Image")));
			this.helpButton1.Location = new System.Drawing.Point(3, 9);
			this.helpButton1.Name = "helpButton1";
			this.helpButton1.Size = new System.Drawing.Size(23, 23);
			this.helpButton1.TabIndex = 6;
			this.helpButton1.TabStop = false;
			this.helpButton1.TopicName = "Experimental Protocol";
			this.helpButton1.UseVisualStyleBackColor = true;
			// 
			// btnDelete
			// 
			this.btnDelete.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.btnDelete.Enabled = false;
			this.btnDelete.Location = new System.Drawing.Point(126, 9);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(64, 23);
			this.btnDelete.TabIndex = 2;
			this.btnDelete.Text = "Delete";
			this.btnDelete.UseVisualStyleBackColor = true;
			this.btnDelete.Click += new System.EventHandler(this.OnDeleteClicked);
			// 
			// btnInsert
			// 
			this.btnInsert.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.btnInsert.ContextMenuStrip = this.cmnuPhase;
			this.btnInsert.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnInsert.ImageIndex = 0;
			this.btnInsert.ImageList = this.imageList1;
			this.btnInsert.Location = new System.Drawing.Point(39, 9);
			this.btnInsert.Name = "btnInsert";
			this.btnInsert.Size = new System.Drawing.Size(81, 23);
			this.btnInsert.TabIndex = 1;
			this.btnInsert.Text = "Insert Step";
			this.btnInsert.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnInsert.UseVisualStyleBackColor = true;
			this.btnInsert.Click += new System.EventHandler(this.OnInsertClicked);
			// 
			// pnlTop
			// 
			this.pnlTop.AutoScroll = true;
			this.pnlTop.AutoScrollMargin = new System.Drawing.Size(5, 5);
			this.pnlTop.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlTop.Location = new System.Drawing.Point(0, 0);
			this.pnlTop.Name = "pnlTop";
			this.pnlTop.Size = new System.Drawing.Size(301, 500);
			this.pnlTop.TabIndex = 0;
			// 
			// PhaseSelectionControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ContextMenuStrip = this.cmnuPhase;
			this.Controls.Add(this.pnlBottom);
			this.Controls.Add(this.pnlTop);
			this.DoubleBuffered = true;
			this.Name = "PhaseSelectionControl";
			this.Padding = new System.Windows.Forms.Padding(0, 0, 0, 2);
			this.Size = new System.Drawing.Size(301, 502);
			this.pnlBottom.ResumeLayout(false);
			this.ResumeLayout(false);

        }
		#endregion
	}
}
