/*
 * Edits one Calibration, either as a standard curve or as a typed factor, and writes into it only
 * when OK passes validation. The constructor resets the shared plotter and fills it with the
 * calibration's stored plates and volume. After that, each load, paste or volume change feeds the
 * plotter and calls UpdateCurve, which refreshes the status labels, the fit figures and the plot.
 * The signal and concentration fields hold what will be written back: they start as the
 * calibration's arrays and are replaced, never modified, by newly read plates. Cancel closes the
 * form without touching the calibration.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Mimera.Htpd.Gui.Component.LoadData;
using Mimera.Htpd.Gui.DataProviders;
using Mimera.Htpd.MLC;
using Mimera.Htpd.PDC;

namespace Mimera.Htpd.Gui.Forms
{
    /// <summary>
    /// Edits one calibration: either a standard curve fitted to a signal plate and a
    /// concentration plate, or a calibration factor typed in. Loaded plates are new arrays, so the
    /// arrays the calibration shares with the workspace's copy are never changed.
    /// </summary>
    public class FormCalibrationCurve : Form
    {
        /// <summary>
        /// Shared with other edits and reset in the constructor; all fitting is delegated to it.
        /// </summary>
        private readonly StandardCurvePlotterDataProvider plotter;
        private readonly Calibration curve;
        /// <summary>
        /// The plates to write back on OK; null when the calibration has none and none has been
        /// loaded.
        /// </summary>
        private float[][] signal;
        private float[][] concentration;
        private RadioButton rbStandardCurve;
        private RadioButton rbFactor;
        private TextBox tbFactor;
        private TextBox tbVolume;
        private Label lblSignal;
        private Label lblConcentration;
        private Label lblResult;
        private GroupBox grpCurve;
        private StandardCurvePlotterControl plotterControl;
        private OpenFileDialog ofdPlate;

        /// <summary>
        /// The plotter is shared by every edit of the calibration screen; it is reset here and
        /// not disposed with the form.
        /// </summary>
        public FormCalibrationCurve(StandardCurvePlotterDataProvider plotter, Calibration calibration)
        {
            this.plotter = plotter;
            this.curve = calibration;
            InitializeComponent();
            Text = "Calibration - " + calibration.Sample + ", " + calibration.DataType;

            // Reset clears what an earlier edit left in the shared plotter. A plate is handed over
            // only when the calibration has one, so a missing plate leaves that input unset after
            // the reset.
            signal = calibration.AbsorbanceSignal;
            concentration = calibration.ConcentrationSeries;
            plotter.Reset();
            plotter.LiquidVolume = calibration.LiquidVolume;
            if (signal != null)
            {
                plotter.AbsorbanceSignal = signal;
            }
            if (concentration != null)
            {
                plotter.ConcentrationSeries = concentration;
            }
            // The wrapper's empty Dispose stops the plot control from disposing the shared
            // plotter.
            plotterControl.Init(new SharedPlotter(plotter));

            // The invariant culture matches the parsing in OnVolumeChanged and OnOKClicked. A NaN
            // factor means no factor and is shown as an empty box.
            tbVolume.Text = calibration.LiquidVolume.ToString(CultureInfo.InvariantCulture);
            tbFactor.Text = Double.IsNaN(calibration.CalibrationFactor) ? "" : calibration.CalibrationFactor.ToString("G6", CultureInfo.InvariantCulture);
            // Any type other than StandardCurve selects the factor option. Setting Checked fires
            // OnTypeChanged, which enables the matching inputs.
            rbStandardCurve.Checked = calibration.CalibrationType == CalibrationType.StandardCurve;
            rbFactor.Checked = !rbStandardCurve.Checked;
            UpdateCurve();
        }

        public Calibration Curve
        {
            get { return curve; }
        }

        private void UpdateCurve()
        {
            lblSignal.Text = signal == null ? "not loaded" : "loaded";
            lblConcentration.Text = concentration == null ? "not loaded" : "loaded";
            // Without a fitted curve, the plot is cleared and a prompt is shown, so no stale
            // figures remain.
            if (plotter.IsCalculated)
            {
                plotterControl.UpdatePlotter();
                // G4 keeps four significant digits and F4 keeps four decimals; for example, a
                // slope of 0.0123456 shows as 0.01235 and an R² of 0.99871 shows as 0.9987.
                lblResult.Text = String.Format(CultureInfo.InvariantCulture,
                    "Slope: {0:G4} AU/(µg/µL)\nIntercept: {1:G4} AU\nR²: {2:F4}\n\nCalibration factor: {3:G4} AU/µg",
                    plotter.Slope, plotter.Intercept, plotter.R2, plotter.CalibrationFactor);
            }
            else
            {
                plotterControl.ClearPlotter();
                lblResult.Text = "Load the signal and the concentration plate.";
            }
        }

        private void OnTypeChanged(object sender, EventArgs e)
        {
            // Only the inputs of the checked option are enabled; both radio buttons call this
            // handler.
            grpCurve.Enabled = rbStandardCurve.Checked;
            tbFactor.Enabled = rbFactor.Checked;
        }

        private void OnVolumeChanged(object sender, EventArgs e)
        {
            float volume;
            // Text that is not a positive invariant-culture number is ignored, so the plotter
            // keeps the last valid volume while the user types. For example, typing 2.5 updates at
            // "2." (as 2) and again at "2.5", while "0" is skipped.
            if (float.TryParse(tbVolume.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out volume) && volume > 0)
            {
                plotter.LiquidVolume = volume;
                UpdateCurve();
            }
        }

        private void OnLoadSignalClicked(object sender, EventArgs e)
        {
            // A null result means the user cancelled or the plate could not be read, and the
            // current plate is kept. Otherwise the new array replaces both the field and the
            // plotter input before the view is refreshed.
            float[][] data = LoadPlate(true);
            if (data != null)
            {
                signal = data;
                plotter.AbsorbanceSignal = data;
                UpdateCurve();
            }
        }

        private void OnPasteSignalClicked(object sender, EventArgs e)
        {
            // Same as loading from a file, but the plate is read from the clipboard text.
            float[][] data = LoadPlate(false);
            if (data != null)
            {
                signal = data;
                plotter.AbsorbanceSignal = data;
                UpdateCurve();
            }
        }

        private void OnLoadConcentrationClicked(object sender, EventArgs e)
        {
            // Same handling as the signal plate, applied to the concentration input.
            float[][] data = LoadPlate(true);
            if (data != null)
            {
                concentration = data;
                plotter.ConcentrationSeries = data;
                UpdateCurve();
            }
        }

        private void OnPasteConcentrationClicked(object sender, EventArgs e)
        {
            // Clipboard counterpart of the concentration load.
            float[][] data = LoadPlate(false);
            if (data != null)
            {
                concentration = data;
                plotter.ConcentrationSeries = data;
                UpdateCurve();
            }
        }

        /// <summary>
        /// Reads a plate from a SoftMax, Tecan or tab separated text file, or from the clipboard;
        /// the unnamed matrix is taken, else the first wavelength's. Returns null on cancel or
        /// error.
        /// </summary>
        private float[][] LoadPlate(bool fromFile)
        {
            // Cancelling the file dialog returns null without a message; the clipboard path never
            // shows a dialog.
            if (fromFile && ofdPlate.ShowDialog() != DialogResult.OK)
            {
                return null;
            }
            try
            {
                UVPlateData data = fromFile ? ParserService.LoadFromTextFile(ofdPlate.FileName) : ParserService.LoadFromText(Clipboard.GetText());
                // When this gives null, the first listed wavelength's matrix is tried instead. If
                // both are missing, the FormatException below leads to the error message.
                float[][] matrix = data[""];
                if (matrix == null && data.Wavelengths != null && data.Wavelengths.Length > 0)
                {
                    matrix = data[data.Wavelengths[0]];
                }
                if (matrix == null)
                {
                    throw new FormatException();
                }
                return matrix;
            }
            catch (Exception ex)
            {
                // Only format, index, I/O and access errors become the message and a null result;
                // any other exception is rethrown unchanged.
                if (!(ex is FormatException || ex is IndexOutOfRangeException || ex is IOException || ex is UnauthorizedAccessException))
                {
                    throw;
                }
                MessageBox.Show("The plate could not be read. Use tab separated text, SoftMax or Tecan files (see help for plate size and file formats).", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>
        /// Writes the choice into the calibration; an empty typed factor leaves it without a
        /// factor, which removes the calibration.
        /// </summary>
        private void OnOKClicked(object sender, EventArgs e)
        {
            if (rbStandardCurve.Checked)
            {
                // A curve is accepted only when it is fitted and gives a finite, non-zero factor.
                // Otherwise the form stays open and nothing is written.
                double factor = plotter.CalibrationFactor;
                if (!plotter.IsCalculated || Double.IsNaN(factor) || Double.IsInfinity(factor) || factor == 0)
                {
                    MessageBox.Show("The standard curve gives no calibration factor. Load both plates and enter the liquid volume.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                // Stores the plates in use, which are the calibration's own arrays if none were
                // reloaded, together with the plotter's volume and factor.
                curve.CalibrationType = CalibrationType.StandardCurve;
                curve.AbsorbanceSignal = signal;
                curve.ConcentrationSeries = concentration;
                curve.LiquidVolume = plotter.LiquidVolume;
                curve.CalibrationFactor = factor;
            }
            else
            {
                // An empty box keeps NaN, so the calibration is saved without a factor, while
                // unparsable text stops OK. For example, "0.0021" stores 0.0021, but "0,0021"
                // fails in the invariant culture.
                double factor = Double.NaN;
                if (tbFactor.Text.Trim().Length > 0 && !Double.TryParse(tbFactor.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out factor))
                {
                    MessageBox.Show("The calibration factor must be a number, e.g. 0.0021.", "Assist", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                // The plates and volume stay as they were; only the type and the factor change.
                curve.CalibrationType = CalibrationType.SpecifiedFactor;
                curve.CalibrationFactor = factor;
            }
            // Setting DialogResult closes the modal form. The OK button has no DialogResult of its
            // own, so the early returns above keep the form open.
            DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The file dialog is not among the form's controls, so it is disposed here.
                ofdPlate.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.rbStandardCurve = new RadioButton();
            this.rbFactor = new RadioButton();
            this.tbFactor = new TextBox();
            this.tbVolume = new TextBox();
            this.lblSignal = new Label();
            this.lblConcentration = new Label();
            this.lblResult = new Label();
            this.grpCurve = new GroupBox();
            this.plotterControl = new StandardCurvePlotterControl();
            this.ofdPlate = new OpenFileDialog();
            FlowLayoutPanel pnlTop = new FlowLayoutPanel();
            Panel pnlLeft = new Panel();
            FlowLayoutPanel pnlButtons = new FlowLayoutPanel();
            Button btnOK = new Button();
            Button btnCancel = new Button();
            this.SuspendLayout();

            this.rbStandardCurve.Text = "Standard curve";
            this.rbStandardCurve.AutoSize = true;
            this.rbStandardCurve.Margin = new Padding(8, 8, 3, 0);
            this.rbStandardCurve.CheckedChanged += new EventHandler(this.OnTypeChanged);
            this.rbFactor.Text = "Specified calibration factor (AU/µg):";
            this.rbFactor.AutoSize = true;
            this.rbFactor.Margin = new Padding(20, 8, 3, 0);
            this.rbFactor.CheckedChanged += new EventHandler(this.OnTypeChanged);
            this.tbFactor.Margin = new Padding(3, 6, 3, 0);
            this.tbFactor.Size = new System.Drawing.Size(90, 20);
            pnlTop.Dock = DockStyle.Top;
            pnlTop.Height = 34;
            pnlTop.Controls.AddRange(new Control[] { this.rbStandardCurve, this.rbFactor, this.tbFactor });

            int y = 4;
            AddPlateRow(pnlLeft, "Signal plate (AU):", this.lblSignal, OnLoadSignalClicked, OnPasteSignalClicked, ref y);
            AddPlateRow(pnlLeft, "Concentration plate (µg/µL):", this.lblConcentration, OnLoadConcentrationClicked, OnPasteConcentrationClicked, ref y);
            pnlLeft.Controls.Add(new Label { Text = "Liquid volume (µL):", AutoSize = true, Location = new System.Drawing.Point(4, y + 3) });
            this.tbVolume.Location = new System.Drawing.Point(130, y);
            this.tbVolume.Size = new System.Drawing.Size(70, 20);
            this.tbVolume.TextChanged += new EventHandler(this.OnVolumeChanged);
            this.lblResult.Location = new System.Drawing.Point(4, y + 32);
            this.lblResult.Size = new System.Drawing.Size(240, 110);
            pnlLeft.Controls.Add(this.tbVolume);
            pnlLeft.Controls.Add(this.lblResult);
            pnlLeft.Dock = DockStyle.Left;
            pnlLeft.Width = 250;
            this.plotterControl.Dock = DockStyle.Fill;
            this.grpCurve.Text = "Standard curve";
            this.grpCurve.Dock = DockStyle.Fill;
            this.grpCurve.Controls.Add(this.plotterControl);
            this.grpCurve.Controls.Add(pnlLeft);

            btnOK.Text = "OK";
            btnOK.Size = new System.Drawing.Size(75, 23);
            btnOK.Click += new EventHandler(this.OnOKClicked);
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Size = new System.Drawing.Size(75, 23);
            pnlButtons.Dock = DockStyle.Bottom;
            pnlButtons.Height = 40;
            pnlButtons.FlowDirection = FlowDirection.RightToLeft;
            pnlButtons.Padding = new Padding(0, 5, 5, 0);
            pnlButtons.Controls.Add(btnCancel);
            pnlButtons.Controls.Add(btnOK);

            this.ofdPlate.Title = "Choose plate file...";
            this.ofdPlate.Filter = "Text File|*.txt|All Files|*.*";
            this.CancelButton = btnCancel;
            this.ClientSize = new System.Drawing.Size(695, 420);
            this.Controls.Add(this.grpCurve);
            this.Controls.Add(pnlTop);
            this.Controls.Add(pnlButtons);
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "FormCalibrationCurve";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Places a title label, Load and Paste buttons and the status label at height y, then
        /// moves y down by 50 so the next row starts below this one.
        /// </summary>
        private static void AddPlateRow(Panel panel, string title, Label status, EventHandler load, EventHandler paste, ref int y)
        {
            panel.Controls.Add(new Label { Text = title, AutoSize = true, Location = new System.Drawing.Point(4, y) });
            Button btnLoad = new Button { Text = "Load...", Location = new System.Drawing.Point(4, y + 18), Size = new System.Drawing.Size(70, 23) };
            btnLoad.Click += load;
            Button btnPaste = new Button { Text = "Paste", Location = new System.Drawing.Point(78, y + 18), Size = new System.Drawing.Size(60, 23) };
            btnPaste.Click += paste;
            status.Location = new System.Drawing.Point(144, y + 23);
            status.AutoSize = true;
            panel.Controls.AddRange(new Control[] { btnLoad, btnPaste, status });
            y += 50;
        }

        /// <summary>
        /// Hands the shared plotter to the plot control, which disposes what it is given; this
        /// wrapper keeps the plotter alive for the next edit.
        /// </summary>
        private class SharedPlotter : IStandardCurvePlotter
        {
            private readonly IStandardCurvePlotter plotter;

            public SharedPlotter(IStandardCurvePlotter plotter)
            {
                this.plotter = plotter;
            }

            public double Intercept { get { return plotter.Intercept; } }
            public double CalibrationFactor { get { return plotter.CalibrationFactor; } }
            public double Slope { get { return plotter.Slope; } }
            public double YRangeL { get { return plotter.YRangeL; } }
            public double YRangeH { get { return plotter.YRangeH; } }
            public double XRangeL { get { return plotter.XRangeL; } }
            public double XRangeH { get { return plotter.XRangeH; } }
            public double[] YValues { get { return plotter.YValues; } }
            public double[] XValues { get { return plotter.XValues; } }
            public bool IsCalculated { get { return plotter.IsCalculated; } }

            /// <summary>
            /// Empty, so disposal by the plot control leaves the shared plotter usable; every other
            /// member forwards to the wrapped plotter.
            /// </summary>
            public void Dispose()
            {
            }
        }
    }
}
