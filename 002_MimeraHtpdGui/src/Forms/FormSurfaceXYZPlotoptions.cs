/*
 * Dialog that edits X, Y and Z axis options of a surface plot through three PlotOptionControl
 * instances, with step controls shown for Z and hidden for X and Y. Init hands each control its
 * defaults and current values and subscribes one shared handler to each DoValidation event. That
 * handler enables OK only when none of the three reports HasError, and the Get…UpdatesPlotOptions
 * methods return each control's PlotOptions.
 */
using System;
// ReSharper disable InconsistentNaming

namespace Mimera.Htpd.Gui.Forms
    {
    public partial class FormSurfaceXYZPlotoptions : System.Windows.Forms.Form
        {
        public FormSurfaceXYZPlotoptions()
            {
            this.InitializeComponent();
            }

        /// <summary>
        /// Y's XAxisSelected is set to false after its Init, replacing the designer value true; X
        /// keeps true.
        /// </summary>
        public void Init(
            PlotOptionValues zdefaultplotOptionValues,
            PlotOptionValues zplotOptionValues,
            PlotOptionValues xdefaultplotOptionValues,
            PlotOptionValues xplotOptionValues,
            PlotOptionValues ydefaultplotOptionValues,
            PlotOptionValues yplotOptionValues)
        {
            this.ZPlotOptionControl.Init(zdefaultplotOptionValues, zplotOptionValues);
            this.ZPlotOptionControl.DoValidation += this.XYZPlotOptionControl_DoValidation;
            this.XPlotOptionControl.Init(xdefaultplotOptionValues, xplotOptionValues);
            this.XPlotOptionControl.XAxisSelected = true;
            this.XPlotOptionControl.DoValidation += this.XYZPlotOptionControl_DoValidation;
            this.YPlotOptionControl.Init(ydefaultplotOptionValues, yplotOptionValues);
            this.YPlotOptionControl.XAxisSelected = false;
            this.YPlotOptionControl.DoValidation += this.XYZPlotOptionControl_DoValidation;
        }

        public PlotOptionValues GetXUpdatesPlotOptions()
            {
            return this.XPlotOptionControl.PlotOptions;
            }

        public PlotOptionValues GetYUpdatesPlotOptions()
            {
            return this.YPlotOptionControl.PlotOptions;
            }

        public PlotOptionValues GetZUpdatesPlotOptions()
            {
            return this.ZPlotOptionControl.PlotOptions;
            }

        /// <summary>
        /// OK is re-evaluated only when a control raises DoValidation, so it stays enabled until
        /// the first such event.
        /// </summary>
        private void XYZPlotOptionControl_DoValidation(object sender, EventArgs e)
            {
            if (this.XPlotOptionControl.HasError || this.YPlotOptionControl.HasError || this.ZPlotOptionControl.HasError)
                {
                this.btnOK.Enabled = false;
                }
            else
                {
                this.btnOK.Enabled = true;
                }
            }
        }
    }
