/*
 * Hosts a header and a scrolling, top-down list of CalibrationCurveControl rows, one for each data
 * type and sample pair of a CalibrationDataProvider. Init must be called once with the provider.
 * It subscribes to the provider's Refresh event and builds the rows, and each later Refresh
 * rebuilds them. A row's edit button opens a dialog on a clone of that calibration; on OK the
 * provider is updated and refreshed, which rebuilds the list. After Init the control owns the
 * provider: disposal unhooks and disposes it along with the rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mimera.Htpd.Gui.DataProviders;
using Mimera.Htpd.Gui.Forms;
using Mimera.Htpd.Gui.Component;

namespace Mimera.Htpd.Gui.Controls
{
    public class CalibrationCurveControllerControl : UserControl
    {
        private CalibrationDataProvider dataProvider;
        
        public CalibrationCurveControllerControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every row added to the flow panel is sized 23 pixels narrower than the panel and focused
        /// as it arrives. During a rebuild each new row takes focus in turn, so the last one added
        /// ends up focused.
        /// </summary>
        private void OnCurveAdded(object sender, ControlEventArgs e)
        {
            e.Control.Width = fnlCurves.Width - 23;
            e.Control.Focus();
        }

        /// <summary>
        /// Only one provider per control: a second call throws DataProviderExistsException.
        /// UpdateCurves dereferences dataProvider, so it must not run before this.
        /// </summary>
        public void Init(CalibrationDataProvider provider)
        {
            if (dataProvider != null)
            {
                throw new DataProviderExistsException();
            }

            dataProvider = provider;
            dataProvider.Refresh += OnRefresh;
            UpdateCurves();
        }

        public void UpdateCurves()
        {
            // The children are copied to an array before disposal because disposing a control
            // removes it from its parent's collection, which would break a live enumeration. The
            // cast assumes the panel holds only CalibrationCurveControl rows; any other child
            // would throw InvalidCastException.
            Control[] controlsToRemove = new Control[fnlCurves.Controls.Count];
            fnlCurves.Controls.CopyTo(controlsToRemove, 0);
            foreach (Control control in controlsToRemove)
            {
                CalibrationCurveControl calCtrl = (CalibrationCurveControl)control;
                calCtrl.EditCurve -= OnEditCurveClicked;
                calCtrl.Dispose();
            }
            fnlCurves.Controls.Clear();
            // Data types form the outer loop, so rows are grouped by data type. For example, 2
            // data types and 3 samples give 6 rows, with the first 3 for the first data type.
            foreach (string dataType in dataProvider.DataTypes)
            {
                foreach (string sample in dataProvider.Samples)
                {
                    bool valid = dataProvider.CalibrationIsValid(sample, dataType);
                    CalibrationCurveControl ctrl = new CalibrationCurveControl(sample, dataType, valid);
                    ctrl.EditCurve += OnEditCurveClicked;
                    fnlCurves.Controls.Add(ctrl);
                }
            }
        }

        private void OnRefresh(object sender, EventArgs e)
        {
            UpdateCurves();   
        }

        private void OnEditCurveClicked(object sender, CalibrationCurveEventArgs e)
        {
            // Editing a clone means a cancelled dialog leaves the provider's calibration
            // untouched; only on OK is the dialog's Curve written back.
            MLC.Calibration calibration = dataProvider.GetCalibration(e.Sample, e.DataType).Clone();
            using (FormCalibrationCurve cal = new FormCalibrationCurve(dataProvider.PlotterDataProvider, calibration))
            {
                if (cal.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                // Refresh rebuilds the list and, through the plate data provider, the collection
                // plates, whose status depends on the calibration.
                dataProvider.UpdateCalibration(cal.Curve);
                dataProvider.PerformRefresh();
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
                Control[] controlsForLineRemoval = new Control[Controls.Count];
                Controls.CopyTo(controlsForLineRemoval, 0);
                foreach (Control ctrl in controlsForLineRemoval)
                {
                    Line line = ctrl as Line;
                    if (line != null)
                    {
                        line.Dispose();
                    }
                }
                // Same teardown as UpdateCurves: each row's handler is detached before the row is
                // disposed.
                Control[] controlsToRemove = new Control[fnlCurves.Controls.Count];
                fnlCurves.Controls.CopyTo(controlsToRemove, 0);
                foreach (Control control in controlsToRemove)
                {
                    CalibrationCurveControl ctrl = (CalibrationCurveControl) control;
                    ctrl.EditCurve -= OnEditCurveClicked;
                    ctrl.Dispose();
                }
                fnlCurves.Controls.Clear();
                fnlCurves.Dispose();
                fnlCurves = null;
                // The null check covers a control disposed before Init ran. The provider is
                // disposed here, so it must not be shared with code that outlives this control.
                if (dataProvider != null)
                {
                    dataProvider.Refresh -= OnRefresh;
                    dataProvider.Dispose();
                    dataProvider = null;
                }
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.line6 = new Mimera.Htpd.Gui.Component.Line();
            this.line4 = new Mimera.Htpd.Gui.Component.Line();
            this.line5 = new Mimera.Htpd.Gui.Component.Line();
            this.line3 = new Mimera.Htpd.Gui.Component.Line();
            this.line2 = new Mimera.Htpd.Gui.Component.Line();
            this.line1 = new Mimera.Htpd.Gui.Component.Line();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.fnlCurves = new Mimera.Htpd.Gui.Component.DoubleBufferedFlowPanel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.line6);
            this.panel1.Controls.Add(this.line4);
            this.panel1.Controls.Add(this.line5);
            this.panel1.Controls.Add(this.line3);
            this.panel1.Controls.Add(this.line2);
            this.panel1.Controls.Add(this.line1);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(543, 26);
            this.panel1.TabIndex = 0;
            // 
            // line6
            // 
            this.line6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.line6.Flip = true;
            this.line6.GradientColorFrom = System.Drawing.Color.DarkGray;
            this.line6.GradientColorTo = System.Drawing.SystemColors.Control;
            this.line6.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.line6.LineType = Mimera.Htpd.Gui.Component.LineType.Gradient;
            this.line6.Location = new System.Drawing.Point(1, 20);
            this.line6.Name = "line6";
            this.line6.Size = new System.Drawing.Size(541, 7);
            this.line6.TabIndex = 9;
            this.line6.Text = "line6";
            // 
            // line4
            // 
            this.line4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            |System.Windows.Forms.AnchorStyles.Right)));
            this.line4.Flip = true;
            this.line4.LineType = Mimera.Htpd.Gui.Component.LineType.Sunken;
            this.line4.Location = new System.Drawing.Point(1, 0);
            this.line4.Name = "line4";
            this.line4.Size = new System.Drawing.Size(541, 4);
            this.line4.TabIndex = 7;
            this.line4.Text = "line4";
            // 
            // line5
            // 
            this.line5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            |System.Windows.Forms.AnchorStyles.Right)));
            this.line5.Direction = Mimera.Htpd.Gui.Component.LineDirection.Vertical;
            this.line5.Flip = true;
            this.line5.LineType = Mimera.Htpd.Gui.Component.LineType.Sunken;
            this.line5.Location = new System.Drawing.Point(541, 0);
            this.line5.Name = "line5";
            this.line5.Size = new System.Drawing.Size(4, 26);
            this.line5.TabIndex = 8;
            this.line5.Text = "line5";
            // 
            // line3
            // 
            this.line3.Direction = Mimera.Htpd.Gui.Component.LineDirection.Vertical;
            this.line3.LineType = Mimera.Htpd.Gui.Component.LineType.Sunken;
            this.line3.Location = new System.Drawing.Point(307, 4);
            this.line3.Name = "line3";
            this.line3.Size = new System.Drawing.Size(4, 21);
            this.line3.TabIndex = 6;
            this.line3.Text = "line3";
            // 
            // line2
            // 
            this.line2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            |System.Windows.Forms.AnchorStyles.Left)));
            this.line2.Direction = Mimera.Htpd.Gui.Component.LineDirection.Vertical;
            this.line2.LineType = Mimera.Htpd.Gui.Component.LineType.Sunken;
            this.line2.Location = new System.Drawing.Point(0, 0);
            this.line2.Name = "line2";
            this.line2.Size = new System.Drawing.Size(4, 26);
            this.line2.TabIndex = 5;
            this.line2.Text = "line2";
            // 
            // line1
            // 
            this.line1.Direction = Mimera.Htpd.Gui.Component.LineDirection.Vertical;
            this.line1.LineType = Mimera.Htpd.Gui.Component.LineType.Sunken;
            this.line1.Location = new System.Drawing.Point(117, 3);
            this.line1.Name = "line1";
            this.line1.Size = new System.Drawing.Size(4, 21);
            this.line1.TabIndex = 4;
            this.line1.Text = "line1";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(312, 7);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(89, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Calibration Status";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(122, 7);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(57, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Data Type";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(8, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Protein/Sample";
            // 
            // fnlCurves
            // 
            this.fnlCurves.AutoScroll = true;
            this.fnlCurves.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.fnlCurves.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fnlCurves.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.fnlCurves.Location = new System.Drawing.Point(0, 26);
            this.fnlCurves.Name = "fnlCurves";
            this.fnlCurves.Size = new System.Drawing.Size(543, 410);
            this.fnlCurves.TabIndex = 1;
            this.fnlCurves.WrapContents = false;
            this.fnlCurves.ControlAdded += new System.Windows.Forms.ControlEventHandler(this.OnCurveAdded);
            // 
            // CalibrationCurveControllerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.fnlCurves);
            this.Controls.Add(this.panel1);
            this.Name = "CalibrationCurveControllerControl";
            this.Size = new System.Drawing.Size(543, 436);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private Mimera.Htpd.Gui.Component.DoubleBufferedFlowPanel fnlCurves;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private Mimera.Htpd.Gui.Component.Line line2;
        private Mimera.Htpd.Gui.Component.Line line1;
        private Mimera.Htpd.Gui.Component.Line line5;
        private Mimera.Htpd.Gui.Component.Line line4;
        private Mimera.Htpd.Gui.Component.Line line3;
        private Mimera.Htpd.Gui.Component.Line line6;
    }
}
