/*
 * Shows the adsorption isotherm results held by an AIDataProvider: a read-only grid of fitted
 * conditions and three NPlot surfaces for residuals, model fit against raw data, and the isotherm
 * with its model curves. Init(provider) must be called exactly once; it subscribes to the
 * provider's DataUpdated and GraphsUpdated events, which rebind the grid and redraw all plots
 * respectively. User actions flow the other way: checkbox changes, row selection, column sorting
 * and plot options are written into the provider, while the plots redraw directly only after plot
 * options change or on GraphsUpdated. Two flags, supressCheckboxEvent and isSortingTable, keep the
 * control's own updates of checkboxes and grid selection from being written back into the
 * provider. The control takes ownership of the provider and disposes it in Dispose.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Mimera.Htpd.Gui.Component;
using Mimera.Htpd.Gui.DataProviders;
using Mimera.Htpd.Gui.Forms;
using Mimera.Htpd.Gui.Resources;
using NPlot;

namespace Mimera.Htpd.Gui.Controls
{
    public partial class AdsorptionIsothermViewControl : UserControl
    {
        /// <summary>
        /// Numeric format applied to every double-typed grid column, so 1.23456 is shown as 1.235.
        /// </summary>
        private const string FORMATVALUE = "F3";
        private const string MODELFITPLOTTITLE = "Model Fit to Raw Data";
        /// <summary>
        /// Null until Init(provider) assigns it; it is assigned only once and is unsubscribed and
        /// disposed in Dispose.
        /// </summary>
        AIDataProvider dataProvider;
        /// <summary>
        /// True while the control itself sets checkbox states, so the CheckedChanged handlers do
        /// not push those values back into the provider.
        /// </summary>
        bool supressCheckboxEvent;
        /// <summary>
        /// True while a column-header sort or a grid rebind is in progress, so SelectionChanged
        /// ignores the selection changes the grid raises meanwhile.
        /// </summary>
        bool isSortingTable;

	    public AdsorptionIsothermViewControl()
	    {
		    InitializeComponent();
	    }

	    /// <summary>
	    /// Rejects a null provider and any second call, then subscribes to the provider, syncs the
	    /// checkboxes, binds the grid, draws the plots, and finally reports fit errors; the events
	    /// are hooked before drawing so later provider changes are not missed.
	    /// </summary>
	    public void Init(AIDataProvider provider)
	    {
		    if (provider == null)
		    {
			    throw new ArgumentNullException(@"provider");
		    }

		    if (dataProvider != null)
		    {
			    throw new DataProviderExistsException();
		    }

            dataProvider = provider;
            dataProvider.DataUpdated += DataUpdated;
	        dataProvider.GraphsUpdated += OnGraphsUpdated;
			
            // Setting Checked raises CheckedChanged; the flag stops that from writing ShowElution
            // or ShowFlowthrough back to the provider during this sync.
            supressCheckboxEvent = true;
            cbElution.Checked = dataProvider.ShowElution;
            // A checkbox is enabled only when the provider has a model for that data set; its
            // checked state still mirrors the provider's Show flag.
            cbElution.Enabled = dataProvider.ElutionModelExists;
            cbFlowthrough.Checked = dataProvider.ShowFlowthrough;
            cbFlowthrough.Enabled = dataProvider.FlowthroughModelExists;
            supressCheckboxEvent = false;

		    // The parameterless Init binds the grid and restores the selection; it is the same
		    // routine DataUpdated uses.
		    Init();

	        UpdateGraphs();

	        // The else-if chain shows at most one message: the combined text when both fits
	        // failed, otherwise the one matching the single failed fit.
	        if (dataProvider.FlowthroughError && dataProvider.ElutionError)
	        {
		        MessageBox.Show(@"An error occurs when trying to fit the model with flow through and elution data. Please verify loaded data and try again."
			        , @"Assist"
			        , MessageBoxButtons.OK
			        , MessageBoxIcon.Error);
	        }
	        else if (dataProvider.ElutionError)
	        {
		        MessageBox.Show(@"An error occurs when trying to fit the model with elution data. Please verify loaded data and try again."
			        , @"Assist"
			        , MessageBoxButtons.OK
			        , MessageBoxIcon.Error);
	        }
	        else if (dataProvider.FlowthroughError)
	        {
		        MessageBox.Show(@"An error occurs when trying to fit the model with flow through data. Please verify loaded data and try again."
			        , @"Assist"
			        , MessageBoxButtons.OK
			        , MessageBoxIcon.Error);
	        }
        }

	    /// <summary>
	    /// Redraws all three plots from the provider's current chart items.
	    /// </summary>
	    private void OnGraphsUpdated(object sender, EventArgs e)
	    {
		    UpdateGraphs();
	    }

	    /// <summary>
	    /// Only the grid is rebound here; the plots change only through GraphsUpdated or the plot
	    /// options dialog.
	    /// </summary>
	    private void DataUpdated(object sender, EventArgs e)
	    {
		    Init();
	    }

	    /// <summary>
	    /// Writes the new state into the provider; this handler does not redraw, so the plots
	    /// change only once the provider raises GraphsUpdated.
	    /// </summary>
	    private void ElutionCheckedChanged(object sender, EventArgs e)
	    {
			if (supressCheckboxEvent)
				return;

		    dataProvider.ShowElution = cbElution.Checked;
	    }

	    private void FlowthroughCheckedChanged(object sender, EventArgs e)
	    {
			if (supressCheckboxEvent)
				return;

		    dataProvider.ShowFlowthrough = cbFlowthrough.Checked;
	    }

        /// <summary>
        /// Copies the selected row's index into the provider unless the change came from sorting or
        /// rebinding.
        /// </summary>
        private void dgwMain_SelectionChanged(object sender, EventArgs e)
        {
            if (isSortingTable)
            {
                return;
            }

            // Stays -1 when no row is selected (for example after ClearSelection), in which case
            // the provider's index is left unchanged; with MultiSelect off at most one row is
            // visited.
            var selectedIndex = -1;

            foreach (DataGridViewRow row in dgwMain.SelectedRows)
            {
                selectedIndex = row.Index;
            }

            if (selectedIndex >= 0)
            {
                dataProvider.SelectedIndex = selectedIndex;
            }
        }

        /// <summary>
        /// Writes the isotherm plot to an Enhanced Metafile at the path chosen in the dialog, using
        /// the plot's screen device context as the metafile's reference.
        /// </summary>
        private void SaveGraphButtonClicked(object sender, EventArgs e)
	    {
            if (sfdSaveGraph.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            try
            {
                using (var gr = plotIsotherms.CreateGraphics())
                {
                    var hdc = gr.GetHdc();
                    using (var mf = new Metafile(sfdSaveGraph.FileName, hdc, EmfType.EmfOnly))
                    {
                        using (var g = Graphics.FromImage(mf))
                        {
                            // The on-screen plot has no legend; one is attached only while drawing
                            // into the metafile and removed again, so the exported file carries
                            // the legend and the screen does not.
                            var legend = new Legend { BorderStyle = LegendBase.BorderType.Line };
                            plotIsotherms.Legend = legend;
                            plotIsotherms.Draw(g, plotIsotherms.ClientRectangle);
                            plotIsotherms.Legend = null;
                        }
                    }
                    gr.ReleaseHdc(hdc);
                }
            }
            catch
            {
                // The message differs depending on whether a file already exists at the chosen
                // path.
                if(File.Exists(sfdSaveGraph.FileName))
                { 
                    MessageBox.Show("An error occurred while trying to save the file. Verify that the target file doesn’t exist and is read-only.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show("An error occurred while trying to save the file.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
	    }

	    /// <summary>
	    /// Clears the sort flag when the pointer leaves the grid, so a header press that did not
	    /// end in a Sorted event does not keep blocking selection updates.
	    /// </summary>
	    private void dgwMain_MouseLeave(object sender, EventArgs e)
	    {
		    isSortingTable = false;
	    }

	    /// <summary>
	    /// A press on a column header precedes the grid's own sort; raising the flag here makes
	    /// SelectionChanged ignore the selection shuffling the sort causes.
	    /// </summary>
	    private void dgwMain_MouseDown(object sender, MouseEventArgs e)
	    {
		    var info = dgwMain.HitTest(e.X, e.Y);
		    if (info.Type == DataGridViewHitTestType.ColumnHeader)
		    {
			    isSortingTable = true;
		    }
	    }

	    /// <summary>
	    /// Stores the sort column and order in the provider, then clears the selection and
	    /// reselects the row at the provider's stored index and scrolls to it.
	    /// </summary>
	    private void dgwMain_Sorted(object sender, EventArgs e)
	    {
			dataProvider.SetSorting(dgwMain.SortedColumn.Name, dgwMain.SortOrder);
			// The flag is cleared before ClearSelection, so that call raises SelectionChanged with
			// no selected row (index -1, ignored), and selecting the target row writes the same
			// index back.
			isSortingTable = false;
		    dgwMain.ClearSelection();
		    foreach (DataGridViewRow dataGridViewRow in dgwMain.Rows)
		    {
			    if (dataGridViewRow.Index == dataProvider.SelectedIndex)
			    {
				    dataGridViewRow.Selected = true;
				    break;
			    }
		    }

			dgwMain.FirstDisplayedScrollingRowIndex = dataProvider.SelectedIndex;
	    }

	    /// <summary>
	    /// Opens the plot options dialog only when the provider has both axis options; it refuses
	    /// when there are no isotherm points to plot.
	    /// </summary>
	    private void btnXAxisOptions_Click(object sender, EventArgs e)
		{
			if (dataProvider.XAxisplotOptions != null && dataProvider.YAxisplotOptions != null)
			{
                if (dataProvider.IsothermChartItem().Length == 0)
                {
                    MessageBox.Show("No data available for plotting.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                using (var popup = new FormXYPlotOption())
				{
                    var usrXPlotOption = dataProvider.XAxisplotOptions;
                    var defXPlotOption = dataProvider.GetDefaultXPlotOptions();
                    var usrYPlotOption = dataProvider.YAxisplotOptions;
                    var defYPlotOption = dataProvider.GetDefaultYPlotOptions();
					// The dialog receives both the default and the current options for each axis;
					// on OK the edited options replace the provider's and all plots are redrawn.
					popup.Init(defXPlotOption, usrXPlotOption, defYPlotOption, usrYPlotOption);

					if (popup.ShowDialog() == DialogResult.OK)
					{
						dataProvider.XAxisplotOptions = popup.GetXUpdatesPlotOptions();
						dataProvider.YAxisplotOptions = popup.GetYUpdatesPlotOptions();
						UpdateGraphs();
					}
				}
			}
		}

	    /// <summary>
	    /// Delegates writing the table to the provider; on failure the message choice depends on
	    /// whether the target file exists, using the shared resource strings.
	    /// </summary>
	    private void btnExportTable_Click(object sender, EventArgs e)
	    {
		    if (sfdExportTable.ShowDialog() == DialogResult.OK)
		    {
			    try
			    {
					dataProvider.ExportTable(sfdExportTable.FileName);
			    }
			    catch
			    {
				    if (File.Exists(sfdExportTable.FileName))
				    {
					    MessageBox.Show(GUIResources.strErrorSaveFileReadOnly, GUIResources.strProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				    }
				    else
				    {
					    MessageBox.Show(GUIResources.strErrorSaveFile, GUIResources.strProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				    }
			    }
		    }
	    }

	    /// <summary>
	    /// Each plot method clears its surface, reads fresh chart items from the provider and
	    /// refreshes, so the three are independent; an empty item list leaves that plot blank.
	    /// </summary>
	    private void UpdateGraphs()
        {
            PlotResiduals();
            PlotModelFit();
			PlotIsothermAndModel();
        }

        /// <summary>
        /// Draws each residual series as crosses plus a grey zero line, then sets both axes to the
        /// union of all series ranges padded by 2 percent.
        /// </summary>
        private void PlotResiduals()
        {
            plotResidue.Clear();
			ChartItem[] residualChartItems = dataProvider.ResidualChartItem();
			if (residualChartItems.Length == 0)
			{
				plotResidue.Refresh();
				return;
			}

			// Seeded with the opposite extremes so the first item always replaces them.
			double xMin = Double.MaxValue;
			double xMax = Double.MinValue;
			double yMin = Double.MaxValue;
			double yMax = Double.MinValue;
			foreach (var item in residualChartItems)
            {
				var color = item.Color;
				var dataPlot = new PointPlot(new Marker(Marker.MarkerType.Cross1, 6, new Pen(color, 2f))) { AbscissaData = item.XValues, OrdinateData = item.YValues, Label = item.Title };
				dataPlot.Marker.Color = color;
                plotResidue.Add(dataPlot);
                // Axis labels end up taken from the last item; the per-item Y world range set here
                // is overwritten by the padded union further down.
                plotResidue.XAxis1.Label = item.XLabel;
                plotResidue.YAxis1.Label = item.YLabel;
                plotResidue.YAxis1.WorldMin = item.YMin;
                plotResidue.YAxis1.WorldMax = item.YMax;
				if (item.XMax > xMax)
				{
					xMax = item.XMax;
				}

				if (item.XMin < xMin)
				{
					xMin = item.XMin;
				}
				if (item.YMax > yMax)
				{
					yMax = item.YMax;
				}
				if (item.YMin < yMin)
				{
					yMin = item.YMin;
				}
			}

			var xzero = new double[]{xMin,xMax};
			// Both Y values default to 0, so the baseline runs along y = 0 from the smallest to
			// the largest X.
			var yzero = new double[2];
			var baseLine = new LinePlot(yzero, xzero);
			baseLine.Color = Color.Gray;
			plotResidue.Add(baseLine);
			// Two percent of the span on each side: X from 0 to 10 gives a world range of -0.2 to
			// 10.2.
			plotResidue.XAxis1.WorldMin = xMin - 0.02 * (xMax - xMin);
			plotResidue.XAxis1.WorldMax = xMax + 0.02 * (xMax - xMin);
			plotResidue.YAxis1.WorldMin = yMin - 0.02 * (yMax - yMin);
			plotResidue.YAxis1.WorldMax = yMax + 0.02 * (yMax - yMin);
            plotResidue.Refresh();
        }

        /// <summary>
        /// Draws the measured points as crosses and the model curves as lines on one surface; the
        /// axis range is the union of both sets.
        /// </summary>
        private void PlotModelFit()
		{
			plotModelFit.Clear();
			ChartItem[] dataChartItems = dataProvider.DataChartItem();

			// Model curves are not drawn when there are no data points, because of this early
			// return.
			if (dataChartItems.Length == 0)
			{
				plotModelFit.Refresh();
				return;
			}

			double xMin = Double.MaxValue;
			double xMax = Double.MinValue;
			double yMin = Double.MaxValue;
			double yMax = Double.MinValue;

			foreach (var item in dataChartItems)
            {
				var color = item.Color;
				var dataPlot = new PointPlot(new Marker(Marker.MarkerType.Cross1, 6, new Pen(color, 2f))) { AbscissaData = item.XValues, OrdinateData = item.YValues, Label = item.Title };
				dataPlot.Marker.Color = color;
                plotModelFit.Add(dataPlot);
                plotModelFit.XAxis1.Label = item.XLabel;
                plotModelFit.YAxis1.Label = item.YLabel;

				if (item.XMax > xMax)
				{
					xMax = item.XMax;
				}

				if (item.XMin < xMin)
				{
					xMin = item.XMin;
				}
				if (item.YMax > yMax)
				{
					yMax = item.YMax;
				}
				if (item.YMin < yMin)
				{
					yMin = item.YMin;
				}
			}

			var modelChartItems = dataProvider.DataModelChartItem();
			foreach (var item in modelChartItems)
			{
				var linePlot = new LinePlot(item.YValues, item.XValues) { Label = item.Title, Pen = new Pen(item.Color, 2f) };

				plotModelFit.Add(linePlot);

				if (item.XMax > xMax)
				{
					xMax = item.XMax;
				}

				if (item.XMin < xMin)
				{
					xMin = item.XMin;
				}
				if (item.YMax > yMax)
				{
					yMax = item.YMax;
				}
				if (item.YMin < yMin)
				{
					yMin = item.YMin;
				}
			}

			// Same 2 percent padding as the residual plot, applied to the combined point and curve
			// range.
			plotModelFit.XAxis1.WorldMin = xMin - 0.02 * (xMax - xMin);
			plotModelFit.XAxis1.WorldMax = xMax + 0.02 * (xMax - xMin);
			plotModelFit.YAxis1.WorldMin = yMin - 0.02 * (yMax - yMin);
			plotModelFit.YAxis1.WorldMax = yMax + 0.02 * (yMax - yMin);
			plotModelFit.Title = MODELFITPLOTTITLE;
            plotModelFit.Refresh();
        }

        /// <summary>
        /// Draws isotherm points and model curves; the axis range comes either from user-set plot
        /// options or from the data.
        /// </summary>
        private void PlotIsothermAndModel()
        {
            plotIsotherms.Clear();
            ChartItem[] isothermChartItems = dataProvider.IsothermChartItem();
            if(isothermChartItems.Length == 0)
            {
                plotIsotherms.Refresh();
                return;
            }

            var xMax = Double.MinValue;
            var xMin = Double.MaxValue;
            var yMax = Double.MinValue;
            var yMin = Double.MaxValue;
            // check if user has requested custom plot options
            bool rangeFromData = true;
            if(dataProvider.XAxisplotOptions != null && dataProvider.YAxisplotOptions != null)
            {
                xMax = dataProvider.XAxisplotOptions.Maximum;
                xMin = dataProvider.XAxisplotOptions.Minimum;
                yMin = dataProvider.YAxisplotOptions.Minimum;
                yMax = dataProvider.YAxisplotOptions.Maximum;
                // A single NaN among the four limits discards all of them, so limits of 0 to 5 on
                // X with a NaN on Y still give a fully data-driven range.
                if (double.IsNaN(xMin) || double.IsNaN(xMax) || double.IsNaN(yMin) || double.IsNaN(yMax))
                {
                    // if any of the values entered is NaN treat values in normal way
                    rangeFromData = true;
                    xMax = Double.MinValue;
                    xMin = Double.MaxValue;
                    yMax = Double.MinValue;
                    yMin = Double.MaxValue;
                }
                else
                {
                    rangeFromData = false;
                }
            }
            else
            {
                rangeFromData = true;
            }

            foreach (var item in isothermChartItems)
            {
                var color = item.Color;
                var dataPlot = new PointPlot(new Marker(Marker.MarkerType.Cross1, 6, new Pen(color, 2f)))
                {
                    AbscissaData = item.XValues,
                    OrdinateData = item.YValues,
                    Label = item.Title,
                    ShowInLegend = item.ShowInLegend
                };

                dataPlot.Marker.Color = color;
                plotIsotherms.Add(dataPlot);
                plotIsotherms.XAxis1.Label = item.XLabel;
                plotIsotherms.YAxis1.Label = item.YLabel;

                // Data points widen the range only when the data decides it, so user limits stay
                // as entered.
                if (rangeFromData)
                {
                    if (item.XMin < xMin)
                    {
                        xMin = item.XMin;
                    }

                    if (item.XMax > xMax)
                    {
                        xMax = item.XMax;
                    }

                    if (item.YMin < yMin)
                    {
                        yMin = item.YMin;
                    }

                    if (item.YMax > yMax)
                    {
                        yMax = item.YMax;
                    }
                }
            }

            // Model curves join the data points in widening the range when it is data-driven; with
            // user limits they are drawn but do not move the axes.
            ChartItem[] isoModelChartItems = dataProvider.IsothermModelChartItem();
            foreach (var item in isoModelChartItems)
            {
                var linePlot = new LinePlot(item.YValues, item.XValues)
                {
                    Pen = new Pen(item.Color, 2f),
                    Label = item.Title,
                    ShowInLegend = item.ShowInLegend
                };

                plotIsotherms.Add(linePlot);

                if (rangeFromData)
                {
                    if (item.XMin < xMin)
                    {
                        xMin = item.XMin;
                    }

                    if (item.XMax > xMax)
                    {
                        xMax = item.XMax;
                    }

                    if (item.YMin < yMin)
                    {
                        yMin = item.YMin;
                    }

                    if (item.YMax > yMax)
                    {
                        yMax = item.YMax;
                    }
                }
            }

            // Limits are rounded to two decimals before 5 percent padding: X from 0.123 to 4.567
            // becomes 0.12 to 4.57, span 4.45, so the axis runs from about -0.1025 to 4.7925.
            xMin = Math.Round(xMin, 2);
            xMax = Math.Round(xMax, 2);
            yMin = Math.Round(yMin, 2);
            yMax = Math.Round(yMax, 2);
            plotIsotherms.XAxis1.WorldMin = xMin - (xMax - xMin) * 0.05f;
            plotIsotherms.XAxis1.WorldMax = xMax + (xMax - xMin) * 0.05f;
            plotIsotherms.YAxis1.WorldMin = yMin - (yMax - yMin) * 0.05f;
            plotIsotherms.YAxis1.WorldMax = yMax + (yMax - yMin) * 0.05f;
            // Two-line title: a fixed heading over the provider's description of the selected
            // condition.
            plotIsotherms.Title = "Adsorption Isotherm" + Environment.NewLine + dataProvider.ConditionDescription;
            plotIsotherms.Refresh();
        }

        /// <summary>
        /// Binds the grid to the provider's conditions, applies column visibility and formatting,
        /// then restores the provider's selected row.
        /// </summary>
        private void Init()
        {
	        // Assigning the data source raises selection changes; the flag stops them from
	        // overwriting the provider's selected index.
	        isSortingTable = true;
	        dgwMain.DataSource = dataProvider.AIConditions;
	        isSortingTable = false;

            // Columns named in the hidden list are hidden and every other column is made visible
            // again, so a rebind with a shorter list shows previously hidden columns.
            var hiddenCols = dataProvider.GetHiddenColumns();
            foreach (DataGridViewColumn col in dgwMain.Columns)
            {
                if (Array.IndexOf(hiddenCols, col.Name) >= 0)
                {
                    col.Visible = false;
                }
                else
                {
                    col.Visible = true;
                }
            }

            foreach (DataGridViewColumn col in dgwMain.Columns)
            {
                col.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                // Freezing the first column keeps it in view while the rest of the grid scrolls
                // horizontally.
                if (col.Index == 0)
                {
                    col.Frozen = true;
                }

                if (col.ValueType == typeof(double))
                {
                    col.DefaultCellStyle.Format = FORMATVALUE;
                    col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                }
            }

            // Runs after the flag is cleared, so selecting the row raises SelectionChanged, which
            // writes the same index back to the provider.
            foreach (DataGridViewRow dataGridViewRow in dgwMain.Rows)
            {
                if (dataGridViewRow.Index == dataProvider.SelectedIndex)
                {
                    dataGridViewRow.Selected = true;
                    break;
                }
            }

            // Skips scrolling when the stored index lies past the last row, for example index 5
            // with only 3 rows.
            if (dgwMain.Rows.Count > dataProvider.SelectedIndex)
            {
                dgwMain.FirstDisplayedScrollingRowIndex = dataProvider.SelectedIndex;
            }
        }

        /// <summary>
        /// Raises the checkbox flag first so any CheckedChanged raised during teardown is ignored,
        /// then disposes the child controls and finally the provider.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                supressCheckboxEvent = true;
                if (components != null)
                {
                    components.Dispose();
                    components = null;
                }
                if (helpButton1 != null)
                {
                    helpButton1.Dispose();
                    helpButton1 = null;
                }

                if (plotResidue != null)
                {
                    plotResidue.Dispose();
                    plotResidue = null;
                }
                if (plotModelFit != null)
                {
                    plotModelFit.Dispose();
                    plotModelFit = null;
                }
                if (plotIsotherms != null)
                {
                    plotIsotherms.Dispose();
                    plotIsotherms = null;
                }
                if (dgwMain != null)
                {
                    try
                    {
                        dgwMain.Dispose();
                    }
                    catch (OutOfMemoryException outOfMemEx)
                    {
                        // An OutOfMemoryException from disposing the grid is swallowed only when
                        // its inner exception is a NullReferenceException; any other is rethrown.
                        if ((outOfMemEx.InnerException == null) || (!(outOfMemEx.InnerException is NullReferenceException)))
                        {
                            throw;
                        }
                    }

                    dgwMain = null;
                }
                if (sfdSaveGraph != null)
                {
                    sfdSaveGraph.Dispose();
                    sfdSaveGraph = null;
                }

                if (dataProvider != null)
                {
                    // The handlers are removed before the provider is disposed so no provider
                    // event reaches this disposed control.
                    dataProvider.DataUpdated -= DataUpdated;
                    dataProvider.GraphsUpdated -= OnGraphsUpdated;
                    dataProvider.Dispose();
                    dataProvider = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
