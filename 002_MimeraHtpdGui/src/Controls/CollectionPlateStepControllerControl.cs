/*
 * Shows one row per collection step from a DataLoadingDataProvider, under a header whose column
 * labels are the provider's data types. Init(provider) must run once: it builds the header and the
 * column widths, then fills the flow panel with step controls sized to those widths. A Refresh
 * from the provider rebuilds only the rows, not the header. Row events go back to the provider,
 * either as a data type change or through a modal load dialog. The provider is held here and
 * disposed with the control.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Mimera.Htpd.Gui.DataProviders;
using Mimera.Htpd.Gui.Forms;
using Mimera.Htpd.Gui.Component;

namespace Mimera.Htpd.Gui.Controls
{
	public partial class CollectionPlateStepControllerControl : UserControl
	{
		/// <summary>
		/// Unsubscribed and disposed in Dispose.
		/// </summary>
		DataLoadingDataProvider dataProvider;
		/// <summary>
		/// One width per data type column, filled by AddHeaders and passed to every step control;
		/// AddStep needs it set first.
		/// </summary>
		List<int> widths;

		public CollectionPlateStepControllerControl()
		{
			InitializeComponent();
		}

		public void Init(DataLoadingDataProvider provider)
		{
			// A second call throws, so the Refresh handler is never attached twice.
			if (dataProvider != null) throw new DataProviderExistsException();
			dataProvider = provider;
			dataProvider.Refresh += dataProvider_Refresh;

			// Headers are built before the rows because AddStep reads widths.
			AddHeaders(dataProvider.DataTypes);

			Init();
		}

		private void Init()
		{
			SuspendLayout();
			// stop event refreshes
			Control[] stepControls = new Control[fnlSteps.Controls.Count];
			// Copied to an array because disposing a control removes it from its parent's
			// collection, which would change the list being walked.
			fnlSteps.Controls.CopyTo(stepControls, 0);
			foreach (Control c in stepControls)
			{
				CollectionPlateStepControl cp = (CollectionPlateStepControl)c;
				cp.CollectionPlateClick -= stepControl_CollectionPlateClick;
				cp.DataTypeChanged -= stepControl_DataTypeChanged;
				cp.Dispose();
			}
			fnlSteps.Controls.Clear();

			foreach (ExpDataFromStepItem item in dataProvider.Steps)
			{
				AddStep(item);
			}
			ResumeLayout(true);
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			// Runs for controls added directly to this control; rows go into fnlSteps and do not
			// pass through here.
			e.Control.Width = fnlSteps.Width - 23;
			e.Control.Focus();
		}

		private void AddStep(ExpDataFromStepItem item)
		{
			CollectionPlateStepControl cp = new CollectionPlateStepControl(item, widths.ToArray());
			cp.CollectionPlateClick += stepControl_CollectionPlateClick;
			cp.DataTypeChanged += stepControl_DataTypeChanged;
			fnlSteps.Controls.Add(cp);
			// 48 px per row plus 32, e.g. 3 steps give a height of 176.
			panel1.Height = fnlSteps.Controls.Count * 48 + 32;
		}

		private void AddHeaders(IEnumerable<string> headers)
		{
			// Starts 6 px past the fixed Step column divider: 110 + 5 + 6 = 121.
			int leftTick = firstLine.Location.X + firstLine.Width + 6;
			widths = new List<int>();

			foreach (string header in headers)
			{
				Label lbl = new Label();
				lbl.AutoSize = true;
				lbl.Text = header;
				lbl.Location = new System.Drawing.Point(leftTick, 7);
				headerPanel.Controls.Add(lbl);
				int labelWidth = lbl.Width; // precalc needed otherwise lbl width is increased in the line drawing below
				// Narrow headers are padded to 53 px; e.g. a 40 px header moves leftTick from 121
				// to 180, its divider goes at 180 and the next column starts at 191.
				if (labelWidth < 53) labelWidth = 53;
				leftTick += labelWidth + 6;
				widths.Add(labelWidth);

				Line line = new Line();
				line.Direction = LineDirection.Vertical;
				line.LineType = LineType.Sunken;
				line.Size = new System.Drawing.Size(5, 21);
				line.Location = new System.Drawing.Point(leftTick, 3);
				headerPanel.Controls.Add(line);
				leftTick += line.Width + 6;
			}
			lblSelectedType.Location = new System.Drawing.Point(leftTick, 7);
			leftTick += lblSelectedType.Width + 105; // magic number 105 as the grid can handle 105px part of the panel containing text

			// The panel is widened to fit all columns plus 8 px; its height stays that of the
			// control.
			panel1.Size = new System.Drawing.Size(leftTick + 8, this.Size.Height);
		}



		private void dataProvider_Refresh(object sender, EventArgs e)
		{
			// Headers are not rebuilt here, so new rows reuse the widths from the first Init.
			Init();
		}

		void stepControl_DataTypeChanged(object sender, CollectionStepEventArgs e)
		{
			dataProvider.UpdateCollectionDataTypeForAnalysis(e.CollectionStep, e.DataType);
		}

		void stepControl_CollectionPlateClick(object sender, CollectionStepEventArgs e)
		{
			using (FormLoadPlateData fmLoad = new FormLoadPlateData())
			using (FormLoadingDataProvider plateProvider = dataProvider.GetFormDataProvider(e.CollectionStep, e.DataType))
			{
				fmLoad.Init(plateProvider);
				// On any result other than OK nothing is written back.
				if (fmLoad.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
				// Inside the using block, so the form provider is not yet disposed when it is
				// handed back to the main provider.
				dataProvider.UpdateExpDataItem(plateProvider);
			}
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                // Disposes any Line that is a direct child of this control.
                Control[] lineControls = new Control[Controls.Count];
                Controls.CopyTo(lineControls, 0);
                foreach (Control lineControl in lineControls)
                {
                    Line l = lineControl as Line;
                    if (l != null)
                    {
                        l.Dispose();
                    }
                }

                // collection controls:
                Control[] controls = new Control[fnlSteps.Controls.Count];
                fnlSteps.Controls.CopyTo(controls, 0);
                foreach (Control control in controls)
                {
                    CollectionPlateStepControl cp = (CollectionPlateStepControl)control;
                    // stop event refreshes
                    cp.CollectionPlateClick -= stepControl_CollectionPlateClick;
                    cp.DataTypeChanged -= stepControl_DataTypeChanged;
                    cp.Dispose();
                }
                fnlSteps.Controls.Clear();

                fnlSteps.Dispose();
                fnlSteps = null;

                if (dataProvider != null)
                {
                    // Unhooked before disposing so the provider no longer calls back into this
                    // control.
                    dataProvider.Refresh -= dataProvider_Refresh;
                    dataProvider.Dispose();
                    dataProvider = null;
                }
            }
            base.Dispose(disposing);
        }
	}
}
