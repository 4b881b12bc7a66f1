/*
 * Shows one calibration row with a sample name, a data type and whether that curve is valid, and
 * raises EditCurve with the sample and data type when its View / Edit button is pressed. The row
 * turns AliceBlue while focus is inside it. Clicking any label moves focus to the row so that
 * highlight also appears for label clicks. CalibrationCurveEventArgs carries the two label texts
 * to the subscriber.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Controls
{
    public class CalibrationCurveControl : UserControl
    {
        private bool curveIsValid;
        public CalibrationCurveControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the labels exist before their text is set;
        /// assigning the property rather than the field also styles the status label.
        /// </summary>
        public CalibrationCurveControl(string sample, string dataType, bool curveIsValid) : this()
        {
            lblSample.Text = sample;
            lblData.Text = dataType;
            CurveIsValid = curveIsValid;
        }

        public bool CurveIsValid
        {
            get { return curveIsValid; }
            // Each set builds a new Font from the label's current one with only the style
            // replaced, so a later valid set turns bold back to regular. True gives "Valid" in the
            // normal window text color; false gives bold crimson "Incomplete".
            set
            {
                curveIsValid = value;
                if(curveIsValid)
                {
                    lblStatus.Text = "Valid";
                    lblStatus.Font = new Font(lblStatus.Font, FontStyle.Regular);
                    lblStatus.ForeColor = SystemColors.WindowText;
                }
                else
                {
                    lblStatus.Text = "Incomplete";
                    lblStatus.Font = new Font(lblStatus.Font, FontStyle.Bold);
                    lblStatus.ForeColor = Color.Crimson;
                }
            }
        }

        public event EventHandler<CalibrationCurveEventArgs> EditCurve;

        private void OnEnterControl(object sender, EventArgs e)
        {
            BackColor = Color.AliceBlue;
        }

        private void OnLeaveControl(object sender, EventArgs e)
        {
            BackColor = SystemColors.ControlLightLight;
        }

        /// <summary>
        /// Returns quietly when nobody subscribed. The args are read from the label texts, so they
        /// carry whatever the constructor displayed.
        /// </summary>
        private void OnEditCurve(object sender, EventArgs e)
        {
            if (EditCurve == null)
            {
                return;
            }
            CalibrationCurveEventArgs args = new CalibrationCurveEventArgs(lblSample.Text, lblData.Text);
            EditCurve(this, args);
        }

        /// <summary>
        /// Focusing the row fires its Enter event, so a label click highlights the row just as a
        /// button click would.
        /// </summary>
        private void OnLabelClick(object sender, EventArgs e)
        {
            Focus();
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Dropping subscribers on disposal leaves the row holding no references to handlers.
            if (disposing)
            {
                EditCurve = null;
            }
            base.Dispose(disposing);
        }

        #region Designer generated code
        private void InitializeComponent()
        {
            this.lblSample = new System.Windows.Forms.Label();
            this.btnEdit = new System.Windows.Forms.Button();
            this.lblData = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblSample
            // 
            this.lblSample.AutoEllipsis = true;
            this.lblSample.Location = new System.Drawing.Point(6, 9);
            this.lblSample.Name = "lblSample";
            this.lblSample.Size = new System.Drawing.Size(107, 18);
            this.lblSample.TabIndex = 0;
            this.lblSample.Text = "Sample";
            this.lblSample.Click += new System.EventHandler(this.OnLabelClick);
            // 
            // btnEdit
            // 
            this.btnEdit.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnEdit.Location = new System.Drawing.Point(442, 4);
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new System.Drawing.Size(75, 23);
            this.btnEdit.TabIndex = 1;
            this.btnEdit.Text = "View / Edit";
            this.btnEdit.UseVisualStyleBackColor = true;
            this.btnEdit.Click += new System.EventHandler(this.OnEditCurve);
            // 
            // lblData
            // 
            this.lblData.AutoEllipsis = true;
            this.lblData.Location = new System.Drawing.Point(119, 9);
            this.lblData.Name = "lblData";
            this.lblData.Size = new System.Drawing.Size(185, 18);
            this.lblData.TabIndex = 2;
            this.lblData.Text = "Data type";
            this.lblData.Click += new System.EventHandler(this.OnLabelClick);
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(310, 9);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(66, 13);
            this.lblStatus.TabIndex = 3;
            this.lblStatus.Text = "Curve status";
            this.lblStatus.Click += new System.EventHandler(this.OnLabelClick);
            // 
            // CalibrationCurveControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblData);
            this.Controls.Add(this.btnEdit);
            this.Controls.Add(this.lblSample);
            this.Name = "CalibrationCurveControl";
            this.Size = new System.Drawing.Size(520, 31);
            this.Enter += new System.EventHandler(this.OnEnterControl);
            this.Leave += new System.EventHandler(this.OnLeaveControl);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblSample;
        private System.Windows.Forms.Button btnEdit;
        private System.Windows.Forms.Label lblData;
        private System.Windows.Forms.Label lblStatus;
    }

    /// <summary>
    /// Immutable pair naming the curve whose edit button was pressed.
    /// </summary>
    public class CalibrationCurveEventArgs : EventArgs
    {
        private readonly string sample;
        private readonly string dataType;
        
        public CalibrationCurveEventArgs(string sample, string dataType)
        {
            this.sample = sample;
            this.dataType = dataType;
        }

        public string Sample
        {
            get { return sample; }
        }

        public string DataType
        {
            get { return dataType; }
        }
    }
}
