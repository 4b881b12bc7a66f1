/*
 * Shows one row for a collection step. It holds the step name, one PlateGridControl for each data
 * type laid out left to right, and a drop-down of the data types that may be chosen for analysis,
 * placed after the grids. The row works on the ExpDataFromStepItem it is given and writes the
 * drop-down choice back into item.SelectedDataType. A grid click raises CollectionPlateClick and a
 * new drop-down choice raises DataTypeChanged; both carry the step name and a data type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mimera.Htpd.Gui.Component.LoadData;

namespace Mimera.Htpd.Gui.Controls
{
    public class CollectionPlateStepControl : UserControl
    {
        private readonly ExpDataFromStepItem item;
        
        public CollectionPlateStepControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// widths gives one column width per data type and needs at least item.DataTypes.Count
        /// entries, or the layout loop throws.
        /// </summary>
        public CollectionPlateStepControl(ExpDataFromStepItem item, int[] widths) : this()
        {
            lblCollectionStep.Text = item.Name;
            // The drop-down lists only data types that are neither collect-only nor disabled,
            // while the grids below cover every data type, so the two counts can differ.
            foreach (DataTypeItem DataType in item.DataTypes)
            {
                if (!DataType.OnlyCollectData && DataType.Status != DataTypeItemStatus.Disabled)
                {
                    cboForAnalysis.Items.Add(DataType.DataType);
                }
            }
            // item must be stored before SelectedItem is set, because that assignment fires
            // SelectedIndexChanged, and OnDataTypeChanged reads item.
            this.item = item;
            if (cboForAnalysis.Items.Count != 0)
            {
                cboForAnalysis.SelectedItem = item.SelectedDataType;
            }

            // Grids start where the designer placed the drop-down, and each later one starts
            // widths[i] + 17 pixels further right. For example, widths {50, 60} put the grids at x
            // 121 and 188 and the drop-down at 265.
            int nextPosX = cboForAnalysis.Location.X;
            for (int i = 0; i < item.DataTypes.Count; i++)
            {
                DataTypeItem DataType = item.DataTypes[i];
                PlateGridControl ctrl = new PlateGridControl();
                ctrl.DataType = DataType.DataType;
                ctrl.Location = new Point(nextPosX, 3);
                ctrl.Click += OnCollectionClicked;
                // A disabled grid takes no clicks, a not-valid one is drawn empty and a valid one
                // full; any other status keeps the grid's default drawing.
                switch (DataType.Status)
                {
                    case DataTypeItemStatus.Disabled:
                        ctrl.Enabled = false;
                        break;
                    case DataTypeItemStatus.NotValid:
                        ctrl.PlateGridDrawMode = PlateGridMode.Empty;
                        break;
                    case DataTypeItemStatus.Valid:
                        ctrl.PlateGridDrawMode = PlateGridMode.Full;
                        break;
                }
                Controls.Add(ctrl);
                nextPosX += widths[i] + 17;
            }
            // The drop-down is anchored left and right, so resizing the row would stretch it; its
            // width is saved and restored after the resize. With the example above and the
            // designer width of 216, the row becomes 265 + 216 + 4 = 485 pixels wide.
            int width = cboForAnalysis.Width;
            cboForAnalysis.Location = new Point(nextPosX, 11);
            Size = new Size(nextPosX + cboForAnalysis.Width + 4, Size.Height);
            cboForAnalysis.Width = width;
        }

        public event EventHandler<CollectionStepEventArgs> CollectionPlateClick;
        public event EventHandler<CollectionStepEventArgs> DataTypeChanged;
        

        private void OnEnterControl(object sender, EventArgs e)
        {
            this.BackColor = Color.AliceBlue;
        }

        private void OnLeaveControl(object sender, EventArgs e)
        {
            this.BackColor = SystemColors.ControlLightLight;
        }

        private void OnLabelClicked(object sender, EventArgs e)
        {
            this.Focus();
        }

        private void OnCollectionClicked(object sender, PlateGridClickEventArgs e)
        {
            if (CollectionPlateClick != null)
            {
                CollectionPlateClick(this, new CollectionStepEventArgs(item.Name, e.DataType));
            }
        }

        /// <summary>
        /// The early return fires when the drop-down shows the stored selection, which is what
        /// happens when the constructor sets SelectedItem, so building a row raises no
        /// DataTypeChanged. If the stored selection is null, the event always fires.
        /// </summary>
        private void OnDataTypeChanged(object sender, EventArgs e)
        {
            if (item.SelectedDataType != null && item.SelectedDataType.Equals(cboForAnalysis.SelectedItem))
            {
                return;
            }
            // If the chosen name matches no data type in the item, the item's selection becomes
            // none.
            item.SelectedDataType = (string)cboForAnalysis.SelectedItem;
            if (DataTypeChanged != null)
            {
                DataTypeChanged(this, new CollectionStepEventArgs(item.Name, item.SelectedDataType));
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
                //remove events
                Control[] controlsToRemove = new Control[Controls.Count];
                Controls.CopyTo(controlsToRemove, 0);
                foreach (Control control in controlsToRemove)
                {
                    // Only the plate grids are detached and disposed here; the label and drop-down
                    // are left to base.Dispose.
                    PlateGridControl ctrl = control as PlateGridControl;
                    if (ctrl != null)
                    {
                        ctrl.Click -= OnCollectionClicked;
                        ctrl.Dispose();
                    }
                }
                CollectionPlateClick = null;
                DataTypeChanged = null;
            }

            base.Dispose(disposing);
        }

        #region Designer generated code
        private void InitializeComponent()
        {
            this.lblCollectionStep = new System.Windows.Forms.Label();
            this.cboForAnalysis = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // lblCollectionStep
            // 
            this.lblCollectionStep.AutoSize = true;
            this.lblCollectionStep.Location = new System.Drawing.Point(6, 14);
            this.lblCollectionStep.Name = "lblCollectionStep";
            this.lblCollectionStep.Size = new System.Drawing.Size(78, 13);
            this.lblCollectionStep.TabIndex = 0;
            this.lblCollectionStep.Text = "Collection Step";
            this.lblCollectionStep.Click += new System.EventHandler(this.OnLabelClicked);
            // 
            // cboForAnalysis
            // 
            this.cboForAnalysis.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            |System.Windows.Forms.AnchorStyles.Right)));
            this.cboForAnalysis.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboForAnalysis.FormattingEnabled = true;
            this.cboForAnalysis.Location = new System.Drawing.Point(121, 11);
            this.cboForAnalysis.Name = "cboForAnalysis";
            this.cboForAnalysis.Size = new System.Drawing.Size(216, 21);
            this.cboForAnalysis.TabIndex = 6;
            this.cboForAnalysis.SelectedIndexChanged += new System.EventHandler(this.OnDataTypeChanged);
            // 
            // CollectionPlateStepControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.cboForAnalysis);
            this.Controls.Add(this.lblCollectionStep);
            this.Name = "CollectionPlateStepControl";
            this.Size = new System.Drawing.Size(340, 43);
            this.Leave += new System.EventHandler(this.OnLeaveControl);
            this.Enter += new System.EventHandler(this.OnEnterControl);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblCollectionStep;
        private System.Windows.Forms.ComboBox cboForAnalysis;
    }

    /// <summary>
    /// Immutable pair naming a collection step and one of its data types.
    /// </summary>
    public class CollectionStepEventArgs : EventArgs
    {
        private string step;
        private string dataType;

        public CollectionStepEventArgs(string step, string dataType)
        {
            this.step = step;
            this.dataType = dataType;
        }


        public string CollectionStep
        {
            get { return step; }
        }

        public string DataType
        {
            get { return dataType; }
        }
    }
}
