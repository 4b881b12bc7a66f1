/*
 * Plots a standard curve with NPlot, taking its data from an IStandardCurvePlotter provider: the
 * measured points appear as blue squares, and the fitted straight line built from the intercept
 * and slope appears in red, on linear axes with a fine grid. Init takes the provider once and
 * draws right away. UpdatePlotter rebuilds the whole plot each time it is called, and does nothing
 * until the provider reports that its values are calculated. The control disposes the provider
 * along with the plot surface.
 */
using NPlot;
using NPlot.Windows;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Component.LoadData
{
    public class StandardCurvePlotterControl : UserControl
    {
        #region Constructor
        public StandardCurvePlotterControl()
        {
            InitializeComponent();
        }
        #endregion Constructor

        #region PublicMethods

        /// <summary>
        /// Initializes the standard curve plotter.
        /// </summary>
        /// <param name="provider">The standard curve plotter provider.</param>
        /// <exception cref="DataProviderExistsException">Thrown if plotter provider is already set.</exception>
        public void Init(IStandardCurvePlotter provider)
        {
            if (dataProvider != null)
            {
                throw new DataProviderExistsException();
            }

            dataProvider = provider;
            UpdatePlotter();
        }

        /// <summary>
        /// Clears the plotter.
        /// </summary>
        public void ClearPlotter()
        {
            // Removes everything added to the surface, and Refresh repaints it at once.
            plotSurface.Clear();
            plotSurface.Refresh();
        }

        /// <summary>
        /// Updates the plotter.
        /// 
        /// If provider is not complete, does nothing.
        /// </summary>
        public void UpdatePlotter()
        {
            // dataProvider must already be set by Init; while the values are not calculated, the
            // previous plot stays on screen unchanged.
            if (!dataProvider.IsCalculated)
            {
                return;
            }

            double intercept = dataProvider.Intercept;
            double slope = dataProvider.Slope;
            double xLow = dataProvider.XRangeL;
            double xHigh = dataProvider.XRangeH;

            double[] yValues = dataProvider.YValues;
            double[] xValues = dataProvider.XValues;

            plotSurface.Clear();

            // Initialize axix
            LinearAxis xAxis = new LinearAxis();
            xAxis.Label = "Concentration (µg/µL)";
            // The axis reaches 10% of the data range past xHigh; for example xLow 1 and xHigh 11
            // give a range of 10 and a WorldMax of 12. A reversed range is clamped to 0, so
            // WorldMax never falls below xHigh.
            double offset = xHigh - xLow;
            if (offset < 0)
            {
                offset = 0;
            }

            // The X axis starts at 0 so that the line's value at x = 0, the intercept, stays in
            // view.
            xAxis.WorldMin = 0;
            xAxis.WorldMax = xHigh + (0.1 * offset);
            xAxis.TickTextNextToAxis = false;
            plotSurface.XAxis1 = xAxis;

            LinearAxis yAxis = new LinearAxis();
            yAxis.Label = "UV Absorbance (AU)";
            plotSurface.YAxis1 = yAxis;

            // add a grid with fine tick marks
            Grid grid = new Grid();
            grid.HorizontalGridType = Grid.GridType.Fine;
            grid.VerticalGridType = Grid.GridType.Fine;
            plotSurface.Add(grid);

            // create a line plot, load it with data, and add it to the surface
            LinePlot line1 = new LinePlot();
            // Two points are enough for the straight fit y = intercept + slope * x, drawn from x =
            // 0 to xHigh; for example intercept 0.05, slope 0.2 and xHigh 10 give a line from 0.05
            // to 2.05.
            line1.OrdinateData = new double[] { intercept, intercept + slope * xHigh };
            line1.AbscissaData = new double[] { 0, xHigh };
            line1.Pen = new Pen(Color.Red);
            plotSurface.Add(line1);

            PointPlot point = new PointPlot(new Marker(Marker.MarkerType.Square, 2, new Pen(Color.Blue, 2)));
            // The points are plotted as given, pairing yValues with xValues by index.
            point.OrdinateData = yValues;
            point.AbscissaData = xValues;
            point.Label = "UV absorbance (AU)";
            plotSurface.Add(point);

            plotSurface.Refresh();
        }
        #endregion PublicMethods

        #region Non-public/Protected methods
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                // When disposing, plotSurface is always disposed, and the provider passed to Init
                // is disposed here as well.
                plotSurface.Dispose();
                plotSurface = null;

                if (dataProvider != null)
                {
                    dataProvider.Dispose();
                    dataProvider = null;
                }
            }

            base.Dispose(disposing);
        }
        #endregion Non-public/Protected methods

        #region Generated Code

#pragma warning disable 1591
        private System.ComponentModel.IContainer components = null;
        //Windows control
        private PlotSurface2D plotSurface;
        private IStandardCurvePlotter dataProvider;

        private void InitializeComponent()
        {
            this.plotSurface = new NPlot.Windows.PlotSurface2D();
            this.SuspendLayout();
            // 
            // plotSurface
            // 
            this.plotSurface.AutoScaleAutoGeneratedAxes = false;
            this.plotSurface.AutoScaleTitle = false;
            this.plotSurface.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.plotSurface.DateTimeToolTip = false;
            this.plotSurface.Dock = System.Windows.Forms.DockStyle.Fill;
            this.plotSurface.Legend = null;
            this.plotSurface.LegendZOrder = -1;
            this.plotSurface.Location = new System.Drawing.Point(0, 0);
            this.plotSurface.Name = "plotSurface";
            this.plotSurface.RightMenu = null;
            this.plotSurface.ShowCoordinates = true;
            this.plotSurface.Size = new System.Drawing.Size(360, 266);
            this.plotSurface.SmoothingMode = SmoothingMode.None;
            this.plotSurface.TabIndex = 0;
            this.plotSurface.Text = "plotSurface2D1";
            this.plotSurface.Title = "";
            this.plotSurface.TitleFont = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.plotSurface.XAxis1 = null;
            this.plotSurface.XAxis2 = null;
            this.plotSurface.YAxis1 = null;
            this.plotSurface.YAxis2 = null;
            // 
            // StandardCurvePlotterControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.plotSurface);
            this.Name = "StandardCurvePlotterControl";
            this.Size = new System.Drawing.Size(360, 266);
            this.ResumeLayout(false);

        }
#pragma warning restore 1591
        #endregion Generated Code
    }
}
