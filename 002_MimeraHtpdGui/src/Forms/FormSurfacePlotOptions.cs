/*
 * Dialog for the value (Z) axis scale of a surface plot, with a minimum, a maximum and a step
 * count that can each come from defaults (Auto checkbox) or be typed in. Init copies the caller's
 * defaults and current values, then fills the checkbox captions and text boxes while
 * suppressEvents holds back validation. After that, every checkbox or text change runs a handler
 * that re-validates the affected field; for minimum and maximum it also re-validates the other
 * one. Accepted numbers go into plotOptions, which PlotOptions exposes. Rejected fields get a pink
 * background and a tag in errors, and ValidateOKButton enables OK only while errors is empty.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

// ReSharper disable InconsistentNaming

namespace Mimera.Htpd.Gui.Forms
    {
    public partial class FormSurfacePlotOptions : Form
        {
        /// <summary>
        /// True while Init fills the controls; the handlers then skip validation and default
        /// restoring, though the checkbox handlers still update Enabled and the Auto flags first.
        /// </summary>
        private bool suppressEvents;
        /// <summary>
        /// Caption formats for the three checkboxes; Init fills {0} with the default value in
        /// "0.##" form, so a default minimum of 2.5 shows "Minimum (2.5):" and 3.14159 shows
        /// "Minimum (3.14):".
        /// </summary>
        private const string MINTEXT = "Minimum ({0}):";
        private const string MAXTEXT = "Maximum ({0}):";
        private const string STEPTEXT = "Number of steps ({0}):";

        /// <summary>
        /// Working values edited by the dialog; Init builds them from the caller's values and the
        /// validators write each accepted number into them.
        /// </summary>
        private PlotOptionValues plotOptions;
        /// <summary>
        /// Defaults built in Init; ticking an Auto checkbox copies the matching value from here
        /// into plotOptions.
        /// </summary>
        private PlotOptionValues defaultPlotOptions;
        /// <summary>
        /// Tags of the fields now invalid: "min", "max" or "steps". A tag can be added several
        /// times, once per failed keystroke, but every clearing uses RemoveAll, which drops all
        /// copies at once.
        /// </summary>
        private readonly List<string> errors;

        public FormSurfacePlotOptions()
            {
            this.InitializeComponent();
            this.errors = new List<string>();
            }

        /// <summary>
        /// The setter replaces the working values only; it does not refresh the text boxes or
        /// checkboxes, which only Init fills.
        /// </summary>
        public PlotOptionValues PlotOptions
            {
            get
                {
                return this.plotOptions;
                }

            set
                {
                this.plotOptions = value;
                }
            }

        /// <summary>
        /// Ticking Auto minimum locks the text box and restores the default; unticking unlocks it
        /// but keeps whatever text it holds without re-validating it.
        /// </summary>
        private void OnMinimumChanged(object sender, EventArgs e)
        {
            this.tbxMinimum.Enabled = !this.cbxMinimum.Checked;
            this.plotOptions.MinAuto = this.cbxMinimum.Checked;

            // Enabled and MinAuto are set above this return so that Init's suppressed Checked
            // assignment still locks the box and records the flag.
            if (this.suppressEvents)
            {
                return;
            }

            if (this.cbxMinimum.Checked)
            {
                this.plotOptions.Minimum = this.defaultPlotOptions.Minimum;
                // Setting Text raises OnMinimumTextChanged, which runs ValidateMin on the default
                // before the lines below clear any min error it set, so the restored default ends
                // up accepted even if it is not below the typed maximum. The text is rounded to
                // two decimals by "0.##", and when ValidateMin passes it stores that rounded value
                // in plotOptions.Minimum.
                this.tbxMinimum.Text = string.Format(
                    CultureInfo.InvariantCulture,
                    this.PlotOptions.Minimum.ToString("0.##", CultureInfo.InvariantCulture));
                this.tbxMinimum.BackColor = SystemColors.Control;
                this.errors.RemoveAll(s => s.Equals("min"));
                this.ValidateOKButton();

                // With a typed maximum, re-check it against the restored minimum: a maximum
                // rejected as too low may now pass, or a valid one may now be too low.
                if (!this.cbxMaximum.Checked)
                {
                    this.ValidateMax();
                }
            }
            else
            {
                // White marks the box as editable again; the grey Control colour is set only when
                // Auto is ticked.
                this.tbxMinimum.BackColor = SystemColors.Window;
            }
        }

        /// <summary>
        /// Mirror of OnMinimumChanged for the maximum: ticking restores the default maximum, whose
        /// text change runs ValidateMax before its error is cleared, and re-checks a typed minimum
        /// against it via ValidateMin.
        /// </summary>
        private void OnMaximumChanged(object sender, EventArgs e)
        {
            this.tbxMaximum.Enabled = !this.cbxMaximum.Checked;
            this.plotOptions.MaxAuto = this.cbxMaximum.Checked;

            if (this.suppressEvents)
            {
                return;
            }

            if (this.cbxMaximum.Checked)
                {
                this.plotOptions.Maximum = this.defaultPlotOptions.Maximum;
                this.tbxMaximum.Text = string.Format(
                    CultureInfo.InvariantCulture,
                    this.PlotOptions.Maximum.ToString("0.##", CultureInfo.InvariantCulture));
                this.tbxMaximum.BackColor = SystemColors.Control;
                this.errors.RemoveAll(s => s.Equals("max"));
                this.ValidateOKButton();

                if (!this.cbxMinimum.Checked)
                    {
                    this.ValidateMin();
                    }
                }
            else
                {
                this.tbxMaximum.BackColor = SystemColors.Window;
                }
            }

        /// <summary>
        /// Same pattern with no partner field to re-check; ticking restores the default step count
        /// and clears any steps error.
        /// </summary>
        private void OnStepsChanged(object sender, EventArgs e)
            {
            this.tbxSteps.Enabled = !this.cbxSteps.Checked;
            this.plotOptions.StepsAuto = this.cbxSteps.Checked;

            if (this.suppressEvents)
                {
                return;
                }

            if (this.cbxSteps.Checked)
                {
                this.plotOptions.Steps = this.defaultPlotOptions.Steps;
                this.tbxSteps.Text = string.Format(
                    CultureInfo.InvariantCulture,
                    this.PlotOptions.Steps.ToString("0.##", CultureInfo.InvariantCulture));
                this.tbxSteps.BackColor = SystemColors.Control;
                this.errors.RemoveAll(s => s.Equals("steps"));
                this.ValidateOKButton();
                }
            else
                {
                this.tbxSteps.BackColor = SystemColors.Window;
                }
            }

        /// <summary>
        /// Runs on every edit, so each keystroke is validated; while typing "20" after a minimum of
        /// 10, the intermediate "2" in the maximum box is flagged and then cleared.
        /// </summary>
        private void OnMinimumTextChanged(object sender, EventArgs e)
            {
            if (this.suppressEvents)
                {
                return;
                }

            this.ValidateMin();
            }

        private void OnMaximumTextChanged(object sender, EventArgs e)
            {
            if (this.suppressEvents)
                {
                return;
                }

            this.ValidateMax();
            }

        private void OnStepsTextChanged(object sender, EventArgs e)
            {
            if (this.suppressEvents)
                {
                return;
                }

            this.ValidateSteps();
            }

        /// <summary>
        /// The handlers read defaultPlotOptions and write plotOptions, so this must run before the
        /// user edits anything. It runs no validator, so errors starts empty and OK starts enabled
        /// whatever the incoming values are.
        /// </summary>
        public void Init(PlotOptionValues defaultValues, PlotOptionValues values)
            {
            this.plotOptions = new PlotOptionValues(values);
            this.defaultPlotOptions = new PlotOptionValues(defaultValues);

            // A missing (NaN) current value is filled from the default when the default is a
            // number, e.g. Minimum NaN with default 0 becomes 0; a NaN default leaves it NaN.
            if (!double.IsNaN(this.defaultPlotOptions.Minimum) & double.IsNaN(this.plotOptions.Minimum))
                {
                this.plotOptions.Minimum = this.defaultPlotOptions.Minimum;
                }

            if (!double.IsNaN(this.defaultPlotOptions.Maximum) & double.IsNaN(this.plotOptions.Maximum))
                {
                this.plotOptions.Maximum = this.defaultPlotOptions.Maximum;
                }

            if (!double.IsNaN(this.defaultPlotOptions.Steps) & double.IsNaN(this.plotOptions.Steps))
                {
                this.plotOptions.Steps = this.defaultPlotOptions.Steps;
                }

            this.cbxMinimum.Text = string.Format(
                CultureInfo.InvariantCulture,
                MINTEXT,
                this.defaultPlotOptions.Minimum.ToString("0.##", CultureInfo.InvariantCulture));
            this.cbxMaximum.Text = string.Format(
                CultureInfo.InvariantCulture,
                MAXTEXT,
                this.defaultPlotOptions.Maximum.ToString("0.##", CultureInfo.InvariantCulture));
            this.cbxSteps.Text = string.Format(
                CultureInfo.InvariantCulture,
                STEPTEXT,
                this.defaultPlotOptions.Steps.ToString("0.##", CultureInfo.InvariantCulture));

            // Suppressed so that setting the texts does not validate half-filled fields, such as
            // the minimum against a maximum box that is still empty.
            this.suppressEvents = true;
            this.tbxMinimum.Text = string.Format(
                CultureInfo.InvariantCulture,
                this.plotOptions.Minimum.ToString("0.##", CultureInfo.InvariantCulture));
            // Checked is assigned after the text; if this changes it, OnMinimumChanged runs but
            // stops at the suppressEvents check, so the text keeps the current value instead of
            // the default and its background is left unchanged.
            this.cbxMinimum.Checked = values.MinAuto;
            this.tbxMaximum.Text = string.Format(
                CultureInfo.InvariantCulture,
                this.plotOptions.Maximum.ToString("0.##", CultureInfo.InvariantCulture));
            this.cbxMaximum.Checked = values.MaxAuto;
            this.tbxSteps.Text = string.Format(
                CultureInfo.InvariantCulture,
                this.plotOptions.Steps.ToString("0.##", CultureInfo.InvariantCulture));
            this.cbxSteps.Checked = values.StepsAuto;
            this.suppressEvents = false;
            }

        /// <summary>
        /// Accepts the maximum text only if it parses as an invariant-culture float with no comma.
        /// A typed minimum is re-parsed here too: a maximum at or below it is rejected and
        /// plotOptions.Maximum is left unchanged, while a maximum above it also clears and stores
        /// the minimum. Example: minimum 10 and maximum 5 flags max; maximum 20 then clears both
        /// and stores 10 and 20.
        /// </summary>
        private void ValidateMax()
            {
            // Any comma is refused, so "1,5" is read neither as 1.5 nor as 15; decimals must use a
            // period.
            var tbxHasNoComma = this.tbxMaximum.Text.IndexOf(",", StringComparison.Ordinal) < 0;
                                var minText = this.tbxMinimum.Text.Trim();

            if (double.TryParse(this.tbxMaximum.Text,
                                NumberStyles.Float,
                                CultureInfo.InvariantCulture,
                                out var inputMax) && tbxHasNoComma)
                {
                if (!this.cbxMinimum.Checked)
                    {
                    // tbxHasNoComma is reused from here on for the minimum text.
                    tbxHasNoComma = this.tbxMinimum.Text.IndexOf(",", StringComparison.Ordinal) < 0;
                    var otherValue = 0d;
                    var inputValid = false;

                    if (!string.IsNullOrEmpty(minText))
                        {
                        inputValid = double.TryParse(
                            minText,
                            NumberStyles.Float,
                            CultureInfo.InvariantCulture,
                            out otherValue);
                        }

                    // & binds tighter than &&, so this reads (inputValid & no comma) &&
                    // comparison. A minimum that is non-empty but unparseable matches neither
                    // branch and does not block the maximum.
                    if (inputValid & tbxHasNoComma && inputMax <= otherValue)
                        {
                        this.tbxMaximum.BackColor = Color.LightPink;
                        this.errors.Add("max");
                        this.ValidateOKButton();
                        return;
                        }
                    else if (inputValid & tbxHasNoComma && inputMax > otherValue)
                        {
                        // A minimum that was flagged for being at or above the old maximum becomes
                        // valid once the maximum rises above it, so its error is cleared and its
                        // value stored here.
                        this.tbxMinimum.BackColor = SystemColors.Window;
                        this.errors.RemoveAll(s => s.Equals("min"));
                        this.plotOptions.Minimum = otherValue;
                        this.ValidateOKButton();
                        }

                    // An empty minimum is flagged even though the maximum itself is still accepted
                    // below.
                    if (string.IsNullOrEmpty(minText))
                        {
                        this.tbxMinimum.BackColor = Color.LightPink;
                        this.errors.Add("min");
                        this.ValidateOKButton();
                        }
                    }
                else if (inputMax <= this.plotOptions.Minimum)
                    {
                    // Auto minimum: compare with the default minimum held in plotOptions.
                    this.tbxMaximum.BackColor = Color.LightPink;
                    this.errors.Add("max");
                    this.ValidateOKButton();
                    return;
                    }

                // Reached only when the maximum passed every check.
                this.tbxMaximum.BackColor = SystemColors.Window;
                this.errors.RemoveAll(s => s.Equals("max"));
                this.ValidateOKButton();
                this.plotOptions.Maximum = inputMax;
                }
            else
                {
                // Unparseable text or a comma; the previous plotOptions.Maximum stays in place.
                this.tbxMaximum.BackColor = Color.LightPink;
                this.errors.Add("max");
                this.ValidateOKButton();
                }
            }

        /// <summary>
        /// Mirror of ValidateMax: the minimum must be strictly below a typed maximum, or below
        /// plotOptions.Maximum when Auto maximum is ticked, and a valid minimum below a typed
        /// maximum also clears and stores that maximum. Equal bounds such as 5 and 5 are rejected.
        /// </summary>
        private void ValidateMin()
            {
            var tbxHasNoComma = this.tbxMinimum.Text.IndexOf(",", StringComparison.OrdinalIgnoreCase) < 0;
                                var maxText = this.tbxMaximum.Text.Trim();

            if (double.TryParse(this.tbxMinimum.Text,
                                NumberStyles.Float,
                                CultureInfo.InvariantCulture,
                                out var inputMin) && tbxHasNoComma)
                {
                if (!this.cbxMaximum.Checked)
                    {
                    tbxHasNoComma = this.tbxMaximum.Text.IndexOf(",", StringComparison.Ordinal) < 0;
                    var otherValue = 0d;
                    var inputValid = false;

                    if (!string.IsNullOrEmpty(maxText))
                        {
                        inputValid = double.TryParse(
                            maxText,
                            NumberStyles.Float,
                            CultureInfo.InvariantCulture,
                            out otherValue);
                        }

                    if (inputValid & tbxHasNoComma && inputMin >= otherValue)
                        {
                        this.tbxMinimum.BackColor = Color.LightPink;
                        this.errors.Add("min");
                        this.ValidateOKButton();
                        return;
                        }
                    else if (inputValid & tbxHasNoComma && inputMin < otherValue)
                        {
                        this.tbxMaximum.BackColor = SystemColors.Window;
                        this.errors.RemoveAll(s => s.Equals("max"));
                        this.plotOptions.Maximum = otherValue;
                        this.ValidateOKButton();
                        }

                    // An empty maximum box is flagged as a max error while the minimum is still
                    // accepted.
                    if (string.IsNullOrEmpty(maxText))
                        {
                        this.tbxMaximum.BackColor = Color.LightPink;
                        this.errors.Add("max");
                        this.ValidateOKButton();
                        }
                    }
                else if (inputMin >= this.plotOptions.Maximum)
                    {
                    this.tbxMinimum.BackColor = Color.LightPink;
                    this.errors.Add("min");
                    this.ValidateOKButton();
                    return;
                    }

                this.tbxMinimum.BackColor = SystemColors.Window;
                this.errors.RemoveAll(s => s.Equals("min"));
                this.ValidateOKButton();
                this.plotOptions.Minimum = inputMin;
                }
            else
                {
                this.tbxMinimum.BackColor = Color.LightPink;
                this.errors.Add("min");
                this.ValidateOKButton();
                }
        }

        /// <summary>
        /// Accepts a whole number from 1 to 50 inclusive. NumberStyles.Integer allows a sign and
        /// surrounding spaces but no decimal point, so "2.5" fails; "-3", "0" and "51" parse but
        /// fail the range check.
        /// </summary>
        private void ValidateSteps()
            {
            // A comma is rejected before parsing, as in the minimum and maximum checks.
            if (this.tbxSteps.Text.Contains(","))
                {
                this.tbxSteps.BackColor = Color.LightPink;
                this.errors.Add("steps");
                this.ValidateOKButton();
                }
            else if (double.TryParse(this.tbxSteps.Text,
                                     NumberStyles.Integer,
                                     CultureInfo.InvariantCulture,
                                     out var inputValue) && (inputValue > 0) && (inputValue < 51))
                {
                this.tbxSteps.BackColor = SystemColors.Window;
                this.errors.RemoveAll(value => value.Equals("steps"));
                this.ValidateOKButton();
                // The step count is stored as a double, e.g. "12" becomes 12.0.
                this.plotOptions.Steps = inputValue;
                }
            else
                {
                this.tbxSteps.BackColor = Color.LightPink;
                this.errors.Add("steps");
                this.ValidateOKButton();
                }
            }

        /// <summary>
        /// Every validation path calls this after changing errors; the designer also makes OK the
        /// AcceptButton.
        /// </summary>
        private void ValidateOKButton()
            {
            this.btnOK.Enabled = this.errors.Count == 0;
            }
        }
    }
