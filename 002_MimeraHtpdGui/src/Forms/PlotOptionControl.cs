/*
 * Provides an axis-range editor for one plot axis: minimum, maximum and an optional step count,
 * each either typed in or set to automatic through a checkbox. Init copies the caller's current
 * and default values and fills the boxes while events are suppressed. After that, each edit runs a
 * validator that colours the box, records or clears an error key, and writes accepted numbers into
 * the copy that PlotOptions returns. Minimum and maximum are validated against each other, so
 * editing one can clear or set the other's error. Every validation outcome raises DoValidation so
 * a host can poll HasError.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Mimera.Htpd.Gui.Component.ExperimentalDesignSetup;

namespace Mimera.Htpd.Gui.Forms
{
    public class PlotOptionControl : UserControl
    {
        private const string MINTEXT = "Minimum ({0}):";
        private const string MAXTEXT = "Maximum ({0}):";
        private const string XAXIS = "Value (X) Axis Scale:";
        private const string YAXIS = "Value (Y) Axis Scale:";
        private const string STEPTEXT = "Number of steps ({0}):";
        private bool xAxisSelected;
        private bool hideStepControls;
        /// <summary>
        /// While true, text-change handlers skip validation and checkbox handlers return before
        /// their default-restoring step; Init sets it around filling the boxes.
        /// </summary>
        private bool supressEvents;
        private PlotOptionValues plotOptions;
        private PlotOptionValues defaultPlotOptions;
        /// <summary>
        /// Bounds for typed minimum and maximum values, set in Init; until then both are zero.
        /// </summary>
        private int minAllowedValue;
        private int maxAllowedValue;
        /// <summary>
        /// Holds the keys "min", "max" and "steps" for fields in error. Add runs on each failed
        /// check, so a key can appear several times; every clearing call uses RemoveAll to drop all
        /// copies at once.
        /// </summary>
        private readonly List<string> errors;

        private IContainer components;
        private TextBox tbxMaximum;
        private TextBox tbxMinimum;
        private CheckBox cbxMaximum;
        private CheckBox cbxMinimum;
        private Label label2;
        private Label lblAxis;
        private GroupBox gbxOption;
        private Label lblstep;
        private TextBox tbxSteps;
        private CheckBox cbxSteps;

        public PlotOptionControl()
        {
            InitializeComponent();
            errors = new List<string>();
        }

        /// <summary>
        /// Raised after each validation outcome, including when a checkbox restores a default, so
        /// listeners can re-read HasError.
        /// </summary>
        public event EventHandler DoValidation;

        /// <summary>
        /// True while any error key remains, whichever field it belongs to.
        /// </summary>
        public bool HasError
        {
            get
            {
                if (errors.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public PlotOptionValues PlotOptions
        {
            get { return plotOptions; }
            set { plotOptions = value; }
        }

        public bool XAxisSelected
        {
            get { return xAxisSelected; }
            set
            {
                xAxisSelected = value;
                if (xAxisSelected)
                {
                    lblAxis.Text = XAXIS;
                }
                else
                {
                    lblAxis.Text = YAXIS;
                }
            }
        }

        /// <summary>
        /// Hides or shows the step row and shrinks or grows the group box to match. Init sets the
        /// same height again from the stored flag.
        /// </summary>
        public bool HideStepControls
        {
            get { return hideStepControls; }
            set
            {
                hideStepControls = value;
                if (hideStepControls)
                {
                    tbxSteps.Hide();
                    cbxSteps.Hide();
                    lblstep.Hide();
                    gbxOption.Height = 100;

                }
                else
                {
                    tbxSteps.Show();
                    cbxSteps.Show();
                    lblstep.Show();
                    gbxOption.Height = 165;
                }
            }
        }

        /// <summary>
        /// Every keystroke is validated at once, so a partly typed value such as "-" turns the box
        /// pink until it parses.
        /// </summary>
        private void tbxMinimum_TextChanged(object sender,
                                            EventArgs e)
        {
            if (supressEvents)
            {
                return;
            }

            ValidateMin();
        }

        private void tbxMaximum_TextChanged(object sender,
                                            EventArgs e)
        {
            if (supressEvents)
            {
                return;
            }

            ValidateMax();
        }

        /// <summary>
        /// Enables the box and records MinAuto before the suppression check, so these run during
        /// Init as well; the handler therefore needs Init to have created plotOptions first. On
        /// checking, the default minimum replaces the typed one and its error is cleared. The
        /// maximum is then revalidated when it is not automatic, because its comparison partner has
        /// changed and an earlier "max" error may now clear.
        /// </summary>
        private void cbxMinimum_CheckedChanged(object sender,
                                               EventArgs e)
        {
            tbxMinimum.Enabled = !cbxMinimum.Checked;
            plotOptions.MinAuto = cbxMinimum.Checked;

            if (supressEvents)
            {
                return;
            }

            if (cbxMinimum.Checked)
            {
                plotOptions.Minimum = defaultPlotOptions.Minimum;
                tbxMinimum.Text = string.Format(CultureInfo.InvariantCulture, PlotOptions.Minimum.ToString("0.##",
                    CultureInfo.InvariantCulture));
                tbxMinimum.BackColor = SystemColors.Control;
                errors.RemoveAll(s => s.Equals("min"));

                if (DoValidation != null)
                {
                    DoValidation(this, EventArgs.Empty);
                }

                if (!cbxMaximum.Checked)
                {
                    ValidateMax();
                }
            }
            else
            {
                tbxMinimum.BackColor = SystemColors.Window;
            }
        }
        /// <summary>
        /// Mirrors the minimum handler: it restores the default maximum and then revalidates a
        /// manual minimum against it.
        /// </summary>
        private void cbxMaximum_CheckedChanged(object sender,
                                               EventArgs e)
        {
            tbxMaximum.Enabled = !cbxMaximum.Checked;
            plotOptions.MaxAuto = cbxMaximum.Checked;

            if (supressEvents)
            {
                return;
            }

            if (cbxMaximum.Checked)
            {
                plotOptions.Maximum = defaultPlotOptions.Maximum;
                tbxMaximum.Text = string.Format(CultureInfo.InvariantCulture, PlotOptions.Maximum.ToString("0.##",
                    CultureInfo.InvariantCulture));
                tbxMaximum.BackColor = SystemColors.Control;
                errors.RemoveAll(s => s.Equals("max"));
                if (DoValidation != null)
                {
                    DoValidation(this, EventArgs.Empty);
                }

                if (!cbxMinimum.Checked)
                {
                    ValidateMin();
                }
            }
            else
            {
                tbxMaximum.BackColor = SystemColors.Window;
            }
        }

        private void tbxSteps_TextChanged(object sender,
                                          EventArgs e)
        {
            if (supressEvents)
            {
                return;
            }

            ValidateSteps();
        }
        /// <summary>
        /// Restores the default step count and clears its error. No other field depends on steps,
        /// so nothing else is revalidated.
        /// </summary>
        private void cbxSteps_CheckedChanged(object sender,
                                             EventArgs e)
        {
            tbxSteps.Enabled = !cbxSteps.Checked;
            plotOptions.StepsAuto = cbxSteps.Checked;

            if (supressEvents)
            {
                return;
            }

            if (cbxSteps.Checked)
            {
                plotOptions.Steps = defaultPlotOptions.Steps;
                tbxSteps.Text = string.Format(CultureInfo.InvariantCulture, PlotOptions.Steps.ToString("0.##",
                    CultureInfo.InvariantCulture));
                tbxSteps.BackColor = SystemColors.Control;
                errors.RemoveAll(s => s.Equals("steps"));
                if (DoValidation != null)
                {
                    DoValidation(this, EventArgs.Empty);
                }
            }
            else
            {
                tbxSteps.BackColor = SystemColors.Window;
            }
        }


        /// <summary>
        /// Works on copies of both inputs, so edits reach the caller only through PlotOptions. The
        /// checkbox captions show the default values formatted with "0.##", for example a minimum
        /// of 3.14159 shows as "Minimum (3.14):".
        /// </summary>
        public void Init(PlotOptionValues defaultValues,
                         PlotOptionValues values)
        {
            plotOptions = new PlotOptionValues(values);
            defaultPlotOptions = new PlotOptionValues(defaultValues);
            cbxMinimum.Text = string.Format(CultureInfo.InvariantCulture, MINTEXT, defaultPlotOptions.Minimum.ToString("0.##",
                                                                  CultureInfo.InvariantCulture));
            cbxMaximum.Text = string.Format(CultureInfo.InvariantCulture, MAXTEXT, defaultPlotOptions.Maximum.ToString("0.##",
                                                                  CultureInfo.InvariantCulture));

            // Suppression stops TextChanged from validating before the bounds below are set. It
            // also stops the checkbox handlers from replacing the loaded values with defaults.
            supressEvents = true;
            tbxMinimum.Text = string.Format(CultureInfo.InvariantCulture, plotOptions.Minimum.ToString("0.##",
                                                                  CultureInfo.InvariantCulture));
            cbxMinimum.Checked = values.MinAuto;
            tbxMaximum.Text = string.Format(CultureInfo.InvariantCulture, plotOptions.Maximum.ToString("0.##",
                                                                  CultureInfo.InvariantCulture));
            cbxMaximum.Checked = values.MaxAuto;

            tbxSteps.Text = string.Format(CultureInfo.InvariantCulture, plotOptions.Steps.ToString("0.##",
                                                                  CultureInfo.InvariantCulture));
            cbxSteps.Checked = values.StepsAuto;

            // Bounds are the configuration limits multiplied by 10000; for example, a configured
            // maximum of 5 allows typed values up to 50000.
            minAllowedValue = 10000*ExperimentalFactorConfigControl.configurationMinimumValue;// from experimental factor
            maxAllowedValue = 10000*ExperimentalFactorConfigControl.configurationMaximumValue;// from experimental factor

            // Reapplies the group height so a HideStepControls value set before Init still governs
            // the layout.
            if (hideStepControls)
            {
                gbxOption.Height = 100;
            }
            else
            {
                gbxOption.Height = 165;
            }

            supressEvents = false;
        }


        /// <summary>
        /// Accepts the typed maximum only if it contains no comma, parses with invariant culture,
        /// and lies within the allowed bounds. Then it must exceed the minimum: the typed minimum
        /// when that is manual, otherwise plotOptions.Minimum. On success, the value is stored and
        /// the "max" error is cleared.
        /// </summary>
        private void ValidateMax()
        {
            // A comma is rejected outright, so "1,5" fails even though it might read as a number
            // in some cultures.
            bool validData = tbxMaximum.Text.IndexOf(",", StringComparison.Ordinal) < 0;
            // The minimum box's text, the value the maximum is compared with.
            string minText = tbxMinimum.Text.Trim();
            double val;

            if (double.TryParse(tbxMaximum.Text,
                                NumberStyles.Float,
                                CultureInfo.InvariantCulture,
                                out val) &&
                validData &&
                (val >= minAllowedValue &&
                 val <= maxAllowedValue))
            {
             
                    // Parses the minimum text up front; an empty or unparsable minimum leaves
                    // otherConvert false, and the comparisons below are skipped.
                    double otherval = 0;
                    bool otherConvert = false;

                    if (!string.IsNullOrEmpty(minText))
                    {
                        otherConvert = double.TryParse(minText,
                                                         NumberStyles.Float,
                                                         CultureInfo.InvariantCulture,
                                                         out otherval);
                    }
                if (!cbxMinimum.Checked)
                {
                    validData = tbxMinimum.Text.IndexOf(",", StringComparison.Ordinal) < 0;
                  

                    // Example: minimum "10", maximum "5" gives 5 <= 10, so the maximum is flagged
                    // and validation stops before the value is stored.
                    if (otherConvert && validData && val <= otherval)
                    {
                        tbxMaximum.BackColor = Color.LightPink;
                        errors.Add("max");
                        if (DoValidation != null)
                        {
                            DoValidation(this, EventArgs.Empty);
                        }

                        return;
                    }

                    // Example: minimum "2" previously flagged against maximum "1"; typing maximum
                    // "5" makes 5 > 2, so the minimum's error clears and 2 is stored as the
                    // minimum here, without a separate ValidateMin call.
                    if (otherConvert && validData && val > otherval &&
                        otherval >= minAllowedValue && otherval <= maxAllowedValue)
                    {
                        tbxMinimum.BackColor = SystemColors.Window;
                        errors.RemoveAll(s => s.Equals("min"));
                        plotOptions.Minimum = otherval;
                        if (DoValidation != null)
                        {
                            DoValidation(this, EventArgs.Empty);
                        }
                    }

                    // An empty minimum flags the minimum box but does not return, so the maximum
                    // itself is still accepted below.
                    if (string.IsNullOrEmpty(minText))
                    {
                        tbxMinimum.BackColor = Color.LightPink;
                        errors.Add("min");
                        if (DoValidation != null)
                        {
                            DoValidation(this, EventArgs.Empty);
                        }
                    }

                }
                else
                {
                    // With an automatic minimum, the comparison uses the stored minimum, which the
                    // checkbox handler set to the default.
                    if (val <= plotOptions.Minimum)
                    {
                        tbxMaximum.BackColor = Color.LightPink;
                        errors.Add("max");
                        if (DoValidation != null)
                        {
                            DoValidation(this, EventArgs.Empty);
                        }

                        return;
                    }
                }

                // The maximum is stored only after listeners have been notified, so a DoValidation
                // handler reading PlotOptions still sees the previous maximum.
                tbxMaximum.BackColor = SystemColors.Window;
                errors.RemoveAll(s => s.Equals("max"));
                if (DoValidation != null)
                {
                    DoValidation(this, EventArgs.Empty);
                }

                plotOptions.Maximum = val;
            }
            else
            {
                // Covers a comma, a parse failure or an out-of-bounds value; the stored maximum
                // keeps its last accepted value.
                tbxMaximum.BackColor = Color.LightPink;
                errors.Add("max");

                if (DoValidation != null)
                {
                    DoValidation(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Mirror of ValidateMax with the comparisons reversed: the minimum must be strictly below
        /// the manual maximum text, or below plotOptions.Maximum when the maximum is automatic.
        /// Equal values are rejected on both sides.
        /// </summary>
        private void ValidateMin()
        {
            bool validData = tbxMinimum.Text.IndexOf(",", StringComparison.OrdinalIgnoreCase) < 0;
            string maxText = tbxMaximum.Text.Trim();
            double val;

            if (double.TryParse(tbxMinimum.Text,
                                NumberStyles.Float,
                                CultureInfo.InvariantCulture,
                                out val) &&
                validData &&
                (val >= minAllowedValue &&
                 val <= maxAllowedValue))
            {
              
                    double otherval = 0;
                    bool otherConvert = false;

                    if (!string.IsNullOrEmpty(maxText))
                    {
                        otherConvert = double.TryParse(maxText,
                                                         NumberStyles.Float,
                                                         CultureInfo.InvariantCulture,
                                                         out otherval);
                    }
                if (!cbxMaximum.Checked)
                {
                    validData = tbxMaximum.Text.IndexOf(",", StringComparison.Ordinal) < 0;
                  

                    if (otherConvert && validData && val >= otherval)
                    {
                        tbxMinimum.BackColor = Color.LightPink;
                        errors.Add("min");
                        if (DoValidation != null)
                        {
                            DoValidation(this, EventArgs.Empty);
                        }

                        return;
                    }

                    // Example: maximum "3" was flagged against minimum "8"; typing minimum "1"
                    // clears that error and stores 3 as the maximum.
                    if (otherConvert && validData && val < otherval &&
                        otherval >= minAllowedValue && otherval <= maxAllowedValue)
                    {
                        tbxMaximum.BackColor = SystemColors.Window;
                        errors.RemoveAll(s => s.Equals("max"));
                        plotOptions.Maximum = otherval;
                        if (DoValidation != null)
                        {
                            DoValidation(this, EventArgs.Empty);
                        }
                    }

                    if (string.IsNullOrEmpty(maxText))
                    {
                        tbxMaximum.BackColor = Color.LightPink;
                        errors.Add("max");
                        if (DoValidation != null)
                        {
                            DoValidation(this, EventArgs.Empty);
                        }
                    }

                }
                else
                {
                    // Example: automatic maximum 100 and typed minimum 100 is rejected, because
                    // the test uses >=.
                    if (val >= plotOptions.Maximum)
                    {
                        tbxMinimum.BackColor = Color.LightPink;
                        errors.Add("min");
                        if (DoValidation != null)
                        {
                            DoValidation(this, EventArgs.Empty);
                        }

                        return;
                    }
                }

                tbxMinimum.BackColor = SystemColors.Window;
                errors.RemoveAll(s => s.Equals("min"));
                if (DoValidation != null)
                {
                    DoValidation(this, EventArgs.Empty);
                }

                plotOptions.Minimum = val;
            }
            else
            {
                tbxMinimum.BackColor = Color.LightPink;
                errors.Add("min");

                if (DoValidation != null)
                {
                    DoValidation(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Accepts only whole numbers from 1 to 50. A comma is rejected first, so the range check
        /// never sees it.
        /// </summary>
        private void ValidateSteps()
        {
            if (tbxSteps.Text.Contains(","))
            {
                tbxSteps.BackColor = Color.LightPink;
                errors.Add("steps");
                if (DoValidation != null)
                {
                    DoValidation(this, EventArgs.Empty);
                }

                return;
            }

            double val;
            // NumberStyles.Integer makes "2.5" fail to parse, while " 7 " passes because leading
            // and trailing white space is allowed; 0 and 51 both fall outside the range.
            if (double.TryParse(tbxSteps.Text,
                                NumberStyles.Integer,
                                CultureInfo.InvariantCulture,
                                out val) &&
                (val > 0 &&
                 val < 51))
            {
                tbxSteps.BackColor = SystemColors.Window;
                errors.RemoveAll(value => value.Equals("steps"));
                if (DoValidation != null)
                {
                    DoValidation(this, EventArgs.Empty);
                }

                plotOptions.Steps = val;
            }
            else
            {
                tbxSteps.BackColor = Color.LightPink;
                errors.Add("steps");
                if (DoValidation != null)
                {
                    DoValidation(this, EventArgs.Empty);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires each text box and checkbox to its handler; the axis label text here is replaced
        /// when XAxisSelected is set.
        /// </summary>
        private void InitializeComponent()
        {
            tbxMaximum = new TextBox();
            tbxMinimum = new TextBox();
            cbxMaximum = new CheckBox();
            cbxMinimum = new CheckBox();
            label2 = new Label();
            lblAxis = new Label();
            gbxOption = new GroupBox();
            lblstep = new Label();
            tbxSteps = new TextBox();
            cbxSteps = new CheckBox();
            gbxOption.SuspendLayout();
            SuspendLayout();

            tbxMaximum.Location = new Point(224, 83);
            tbxMaximum.Margin = new Padding(4, 5, 4, 5);
            tbxMaximum.Name = "tbxMaximum";
            tbxMaximum.Size = new Size(120, 26);
            tbxMaximum.TabIndex = 19;
            tbxMaximum.TextChanged += tbxMaximum_TextChanged;

            tbxMinimum.Location = new Point(224, 48);
            tbxMinimum.Margin = new Padding(4, 5, 4, 5);
            tbxMinimum.Name = "tbxMinimum";
            tbxMinimum.Size = new Size(120, 26);
            tbxMinimum.TabIndex = 17;
            tbxMinimum.TextChanged += tbxMinimum_TextChanged;

            cbxMaximum.AutoSize = true;
            cbxMaximum.Location = new Point(21, 88);
            cbxMaximum.Margin = new Padding(4, 5, 4, 5);
            cbxMaximum.Name = "cbxMaximum";
            cbxMaximum.Size = new Size(106, 24);
            cbxMaximum.TabIndex = 18;
            cbxMaximum.Text = "Maximum:";
            cbxMaximum.UseVisualStyleBackColor = true;
            cbxMaximum.CheckedChanged += cbxMaximum_CheckedChanged;

            cbxMinimum.AutoSize = true;
            cbxMinimum.Location = new Point(21, 52);
            cbxMinimum.Margin = new Padding(4, 5, 4, 5);
            cbxMinimum.Name = "cbxMinimum";
            cbxMinimum.Size = new Size(102, 24);
            cbxMinimum.TabIndex = 15;
            cbxMinimum.Text = "Minimum:";
            cbxMinimum.UseVisualStyleBackColor = true;
            cbxMinimum.CheckedChanged += cbxMinimum_CheckedChanged;

            label2.AutoSize = true;
            label2.Location = new Point(12, 32);
            label2.Margin = new Padding(4, 0, 4, 0);
            label2.Name = "label2";
            label2.Size = new Size(43, 20);
            label2.TabIndex = 16;
            label2.Text = "Auto";

            lblAxis.AutoSize = true;
            lblAxis.Location = new Point(9, 0);
            lblAxis.Margin = new Padding(4, 0, 4, 0);
            lblAxis.Name = "lblAxis";
            lblAxis.Size = new Size(140, 20);
            lblAxis.TabIndex = 14;
            lblAxis.Text = "Value () axis scale:";

            gbxOption.Controls.Add(lblstep);
            gbxOption.Controls.Add(tbxSteps);
            gbxOption.Controls.Add(cbxSteps);
            gbxOption.Controls.Add(label2);
            gbxOption.Controls.Add(tbxMaximum);
            gbxOption.Controls.Add(lblAxis);
            gbxOption.Controls.Add(tbxMinimum);
            gbxOption.Controls.Add(cbxMaximum);
            gbxOption.Controls.Add(cbxMinimum);
            gbxOption.Location = new Point(7, 8);
            gbxOption.Margin = new Padding(4, 5, 4, 5);
            gbxOption.Name = "gbxOption";
            gbxOption.Padding = new Padding(4, 5, 4, 5);
            gbxOption.Size = new Size(358, 280);
            gbxOption.TabIndex = 20;
            gbxOption.TabStop = false;

            lblstep.Location = new Point(16, 178);
            lblstep.Margin = new Padding(4, 0, 4, 0);
            lblstep.Name = "lblstep";
            lblstep.Size = new Size(321, 66);
            lblstep.TabIndex = 22;
            lblstep.Text = "Increasing the number of steps will result in increased time to update the plot.";

            tbxSteps.Location = new Point(224, 123);
            tbxSteps.Margin = new Padding(4, 5, 4, 5);
            tbxSteps.Name = "tbxSteps";
            tbxSteps.Size = new Size(120, 26);
            tbxSteps.TabIndex = 21;
            tbxSteps.TextChanged += tbxSteps_TextChanged;

            cbxSteps.AutoSize = true;
            cbxSteps.Location = new Point(21, 128);
            cbxSteps.Margin = new Padding(4, 5, 4, 5);
            cbxSteps.Name = "cbxSteps";
            cbxSteps.Size = new Size(156, 24);
            cbxSteps.TabIndex = 20;
            cbxSteps.Text = "Number of steps:";
            cbxSteps.UseVisualStyleBackColor = true;
            cbxSteps.CheckedChanged += cbxSteps_CheckedChanged;

            AutoScaleDimensions = new SizeF(9F, 20F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(gbxOption);
            Margin = new Padding(4, 5, 4, 5);
            Name = "PlotOptionControl";
            Size = new Size(372, 296);
            gbxOption.ResumeLayout(false);
            gbxOption.PerformLayout();
            ResumeLayout(false);
        }
    }
}
