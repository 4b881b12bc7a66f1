using System;
using System.Windows.Forms;
using NPlot;
namespace Mimera.Htpd.Gui.Controls
{
	partial class ResponseCurveViewControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
                this.supressEvents = true;
                if (this.components != null)
				{
					this.components.Dispose();
                    this.components = null;
				}
                if (this.plotSurface != null)
                {
                    this.plotSurface.Dispose();
                    this.plotSurface = null;
                }
                if (this.fpAdditionalFactors != null)
                {
                    Control[] controls = new Control[this.fpAdditionalFactors.Controls.Count];
                    this.fpAdditionalFactors.Controls.CopyTo(controls, 0);
                    foreach (Control c in controls)
                    {
                        AdditionalExperimentalFactorControl ctrl = (AdditionalExperimentalFactorControl)c;
                        ctrl.ValueChanged -= new EventHandler<AdditionalExperimentalFactorEventArgs>(this.additionalFactorControl_ValueChanged);
                        ctrl.Dispose();
                    }
                    this.fpAdditionalFactors.Controls.Clear();
                    this.fpAdditionalFactors.Dispose();
                    this.fpAdditionalFactors = null;
                }
                if (this.helpButton1 != null)
                {
                    this.helpButton1.Dispose();
                    this.helpButton1 = null;
                }
                if (this.dgwTable != null)
                {
                    try
                    {
                        this.dgwTable.Dispose();
                    }
                    #region Disabling code analysis
#pragma warning disable 168
                    catch (OutOfMemoryException outOfMemoryEx)
                    {
                        // There is a bug in the forms designer and when layout suspended and resumed and
                        // control disposing we could be getting a NullRef exception
                        if ((outOfMemoryEx.InnerException != null) && (outOfMemoryEx.InnerException is NullReferenceException))
                        {
                            // we will swallow the inner exception and move on
                        }
                        else
                        {
                            throw;
                        }
                    }
#pragma warning restore 168
                    #endregion
                    this.dgwTable = null;
                }
                if (this.sfdSaveGraph != null)
                {
                    this.sfdSaveGraph.Dispose();
                    this.sfdSaveGraph = null;
                }
                if (this.sfdSaveTable != null)
                {
                    this.sfdSaveTable.Dispose();
                    this.sfdSaveTable = null;
                }
                if (this.dataProvider != null)
                {
                    this.dataProvider.DataTableChanged -= new EventHandler(this.dataProvider_DataTableChanged);
                    this.dataProvider.SelectedXChanged -= new EventHandler(this.dataProvider_SelectedXChanged);
                    this.dataProvider.SelectedYChanged -= new EventHandler(this.dataProvider_SelectedYChanged);
                    this.dataProvider.Dispose();
                    this.dataProvider = null;
                }
            }
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResponseCurveViewControl));
            this.splitTopBottom = new System.Windows.Forms.SplitContainer();
            this.pSelections = new System.Windows.Forms.Panel();
            this.helpButton1 = new Mimera.Htpd.Gui.Component.HelpButton();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.fpAdditionalFactors = new Mimera.Htpd.Gui.Component.DoubleBufferedFlowPanel();
            this.cbShowIndividuals = new System.Windows.Forms.CheckBox();
            this.cboXaxis = new System.Windows.Forms.ComboBox();
            this.cboYaxis = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.splitLeftRight = new System.Windows.Forms.SplitContainer();
            this.plotSurface = new NPlot.Windows.PlotSurface2D();
            this.dgwTable = new System.Windows.Forms.DataGridView();
            this.pCmd = new System.Windows.Forms.Panel();
            this.btnXAxisOptions = new System.Windows.Forms.Button();
            this.btnSaveTable = new System.Windows.Forms.Button();
            this.btnSaveGraph = new System.Windows.Forms.Button();
            this.sfdSaveGraph = new System.Windows.Forms.SaveFileDialog();
            this.sfdSaveTable = new System.Windows.Forms.SaveFileDialog();
            this.splitTopBottom.Panel1.SuspendLayout();
            this.splitTopBottom.Panel2.SuspendLayout();
            this.splitTopBottom.SuspendLayout();
            this.pSelections.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.splitLeftRight.Panel1.SuspendLayout();
            this.splitLeftRight.Panel2.SuspendLayout();
            this.splitLeftRight.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgwTable)).BeginInit();
            this.pCmd.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitTopBottom
            // 
            this.splitTopBottom.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.splitTopBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitTopBottom.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitTopBottom.Location = new System.Drawing.Point(0, 0);
            this.splitTopBottom.Margin = new System.Windows.Forms.Padding(0);
            this.splitTopBottom.Name = "splitTopBottom";
            this.splitTopBottom.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitTopBottom.Panel1
            // 
            this.splitTopBottom.Panel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.splitTopBottom.Panel1.Controls.Add(this.pSelections);
            // 
            // splitTopBottom.Panel2
            // 
            this.splitTopBottom.Panel2.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.splitTopBottom.Panel2.Controls.Add(this.splitLeftRight);
            this.splitTopBottom.Panel2.Controls.Add(this.pCmd);
            this.splitTopBottom.Size = new System.Drawing.Size(798, 526);
            this.splitTopBottom.SplitterDistance = 199;
            this.splitTopBottom.TabIndex = 0;
            // 
            // pSelections
            // 
            this.pSelections.BackColor = System.Drawing.SystemColors.Control;
            this.pSelections.Controls.Add(this.helpButton1);
            this.pSelections.Controls.Add(this.label3);
            this.pSelections.Controls.Add(this.groupBox1);
            this.pSelections.Controls.Add(this.cbShowIndividuals);
            this.pSelections.Controls.Add(this.cboXaxis);
            this.pSelections.Controls.Add(this.cboYaxis);
            this.pSelections.Controls.Add(this.label2);
            this.pSelections.Controls.Add(this.label1);
            this.pSelections.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pSelections.Location = new System.Drawing.Point(0, 0);
            this.pSelections.Name = "pSelections";
            this.pSelections.Size = new System.Drawing.Size(798, 199);
            this.pSelections.TabIndex = 0;
            // 
            // helpButton1
            // 
            this.helpButton1.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.helpButton1.Image = ((System.Drawing.Image)(resources.GetObject("helpButton1.Image")));
            this.helpButton1.Location = new System.Drawing.Point(3, 167);
            this.helpButton1.Name = "helpButton1";
            this.helpButton1.Size = new System.Drawing.Size(23, 23);
            this.helpButton1.TabIndex = 6;
            this.helpButton1.TabStop = false;
            this.helpButton1.TopicName = "Response Curve View";
            this.helpButton1.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(3, 6);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(303, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Plot a response variable as a function of one factor.";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.fpAdditionalFactors);
            this.groupBox1.Location = new System.Drawing.Point(403, 34);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(389, 156);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Select how to treat remaining factors";
            this.groupBox1.SizeChanged += new System.EventHandler(this.groupBox1_SizeChanged);
            // 
            // fpAdditionalFactors
            // 
            this.fpAdditionalFactors.AutoScroll = true;
            this.fpAdditionalFactors.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fpAdditionalFactors.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.fpAdditionalFactors.Location = new System.Drawing.Point(3, 16);
            this.fpAdditionalFactors.Name = "fpAdditionalFactors";
            this.fpAdditionalFactors.Size = new System.Drawing.Size(383, 137);
            this.fpAdditionalFactors.TabIndex = 0;
            this.fpAdditionalFactors.WrapContents = false;
            // 
            // cbShowIndividuals
            // 
            this.cbShowIndividuals.AutoSize = true;
            this.cbShowIndividuals.Checked = true;
            this.cbShowIndividuals.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbShowIndividuals.Location = new System.Drawing.Point(6, 98);
            this.cbShowIndividuals.Name = "cbShowIndividuals";
            this.cbShowIndividuals.Size = new System.Drawing.Size(155, 17);
            this.cbShowIndividuals.TabIndex = 2;
            this.cbShowIndividuals.Text = "Show individual data points";
            this.cbShowIndividuals.UseVisualStyleBackColor = true;
            this.cbShowIndividuals.CheckedChanged += new System.EventHandler(this.cbShowIndividuals_CheckedChanged);
            // 
            // cboXaxis
            // 
            this.cboXaxis.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboXaxis.FormattingEnabled = true;
            this.cboXaxis.Location = new System.Drawing.Point(108, 61);
            this.cboXaxis.Name = "cboXaxis";
            this.cboXaxis.Size = new System.Drawing.Size(271, 21);
            this.cboXaxis.TabIndex = 1;
            this.cboXaxis.SelectedIndexChanged += new System.EventHandler(this.cboXaxis_SelectedIndexChanged);
            // 
            // cboYaxis
            // 
            this.cboYaxis.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboYaxis.FormattingEnabled = true;
            this.cboYaxis.Location = new System.Drawing.Point(108, 34);
            this.cboYaxis.Name = "cboYaxis";
            this.cboYaxis.Size = new System.Drawing.Size(271, 21);
            this.cboYaxis.TabIndex = 0;
            this.cboYaxis.SelectedIndexChanged += new System.EventHandler(this.cboYaxis_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 64);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(68, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "X axis factor:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 37);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(98, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Response variable:";
            // 
            // splitLeftRight
            // 
            this.splitLeftRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitLeftRight.Location = new System.Drawing.Point(0, 0);
            this.splitLeftRight.Margin = new System.Windows.Forms.Padding(0);
            this.splitLeftRight.Name = "splitLeftRight";
            // 
            // splitLeftRight.Panel1
            // 
            this.splitLeftRight.Panel1.Controls.Add(this.plotSurface);
            // 
            // splitLeftRight.Panel2
            // 
            this.splitLeftRight.Panel2.Controls.Add(this.dgwTable);
            this.splitLeftRight.Size = new System.Drawing.Size(798, 293);
            this.splitLeftRight.SplitterDistance = 514;
            this.splitLeftRight.TabIndex = 0;
            // 
            // plotSurface
            // 
            this.plotSurface.AutoScaleAutoGeneratedAxes = false;
            this.plotSurface.AutoScaleTitle = false;
            this.plotSurface.BackColor = System.Drawing.SystemColors.Info;
            this.plotSurface.DateTimeToolTip = false;
            this.plotSurface.Dock = System.Windows.Forms.DockStyle.Fill;
            this.plotSurface.Legend = null;
            this.plotSurface.LegendZOrder = -1;
            this.plotSurface.Location = new System.Drawing.Point(0, 0);
            this.plotSurface.Margin = new System.Windows.Forms.Padding(0);
            this.plotSurface.Name = "plotSurface";
            this.plotSurface.RightMenu = null;
            this.plotSurface.ShowCoordinates = false;
            this.plotSurface.Size = new System.Drawing.Size(514, 293);
            this.plotSurface.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            this.plotSurface.TabIndex = 0;
            this.plotSurface.TabStop = false;
            this.plotSurface.Text = "plotSurface2D1";
            this.plotSurface.Title = "";
            this.plotSurface.TitleFont = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.plotSurface.XAxis1 = null;
            this.plotSurface.XAxis2 = null;
            this.plotSurface.YAxis1 = null;
            this.plotSurface.YAxis2 = null;
            this.plotSurface.MouseMove += new System.Windows.Forms.MouseEventHandler(this.plotSurface_MouseMove);
            this.plotSurface.MouseClick += new System.Windows.Forms.MouseEventHandler(this.plotSurface_MouseClick);
            // 
            // dgwTable
            // 
            this.dgwTable.AllowUserToAddRows = false;
            this.dgwTable.AllowUserToDeleteRows = false;
            this.dgwTable.AllowUserToResizeRows = false;
            this.dgwTable.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgwTable.BackgroundColor = System.Drawing.SystemColors.Info;
            this.dgwTable.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgwTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgwTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgwTable.Location = new System.Drawing.Point(0, 0);
            this.dgwTable.Margin = new System.Windows.Forms.Padding(0);
            this.dgwTable.Name = "dgwTable";
            this.dgwTable.ReadOnly = true;
            this.dgwTable.RowHeadersVisible = false;
            this.dgwTable.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgwTable.Size = new System.Drawing.Size(280, 293);
            this.dgwTable.TabIndex = 0;
            this.dgwTable.TabStop = false;
            this.dgwTable.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgwTable_CellMouseClick);
            this.dgwTable.Sorted += new System.EventHandler(this.sortOrderChanged);
            this.dgwTable.MouseLeave += new System.EventHandler(this.dgwTable_MouseLeave);
            this.dgwTable.SelectionChanged += new System.EventHandler(this.dgwTable_SelectionChanged);
            // 
            // pCmd
            // 
            this.pCmd.BackColor = System.Drawing.SystemColors.Info;
            this.pCmd.Controls.Add(this.btnXAxisOptions);
            this.pCmd.Controls.Add(this.btnSaveTable);
            this.pCmd.Controls.Add(this.btnSaveGraph);
            this.pCmd.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pCmd.Location = new System.Drawing.Point(0, 293);
            this.pCmd.Name = "pCmd";
            this.pCmd.Size = new System.Drawing.Size(798, 30);
            this.pCmd.TabIndex = 1;
            // 
            // btnXAxisOptions
            // 
            this.btnXAxisOptions.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnXAxisOptions.Location = new System.Drawing.Point(199, 4);
            this.btnXAxisOptions.Name = "btnXAxisOptions";
            this.btnXAxisOptions.Size = new System.Drawing.Size(128, 23);
            this.btnXAxisOptions.TabIndex = 7;
            this.btnXAxisOptions.Text = "Plot Options...";
            this.btnXAxisOptions.UseVisualStyleBackColor = true;
            this.btnXAxisOptions.Click += new System.EventHandler(this.btnXAxisOptions_Click);
            // 
            // btnSaveTable
            // 
            this.btnSaveTable.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnSaveTable.Location = new System.Drawing.Point(101, 4);
            this.btnSaveTable.Name = "btnSaveTable";
            this.btnSaveTable.Size = new System.Drawing.Size(92, 23);
            this.btnSaveTable.TabIndex = 4;
            this.btnSaveTable.Text = "Export Table...";
            this.btnSaveTable.UseVisualStyleBackColor = true;
            this.btnSaveTable.Click += new System.EventHandler(this.btnSaveTable_Click);
            // 
            // btnSaveGraph
            // 
            this.btnSaveGraph.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnSaveGraph.Location = new System.Drawing.Point(3, 4);
            this.btnSaveGraph.Name = "btnSaveGraph";
            this.btnSaveGraph.Size = new System.Drawing.Size(92, 23);
            this.btnSaveGraph.TabIndex = 3;
            this.btnSaveGraph.Text = "Export Plot...";
            this.btnSaveGraph.UseVisualStyleBackColor = true;
            this.btnSaveGraph.Click += new System.EventHandler(this.btnSaveGraph_Click);
            // 
            // sfdSaveGraph
            // 
            this.sfdSaveGraph.DefaultExt = "emf";
            this.sfdSaveGraph.Filter = "Enhanced Metafile|*.emf";
            this.sfdSaveGraph.InitialDirectory = "c:\\";
            this.sfdSaveGraph.Title = "Export plot";
            // 
            // sfdSaveTable
            // 
            this.sfdSaveTable.DefaultExt = "txt";
            this.sfdSaveTable.Filter = "Text files|*.txt|All files|*.*";
            this.sfdSaveTable.InitialDirectory = "c:\\";
            this.sfdSaveTable.Title = "Export table";
            // 
            // ResponseCurveViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitTopBottom);
            this.Name = "ResponseCurveViewControl";
            this.Size = new System.Drawing.Size(798, 526);
            this.splitTopBottom.Panel1.ResumeLayout(false);
            this.splitTopBottom.Panel2.ResumeLayout(false);
            this.splitTopBottom.ResumeLayout(false);
            this.pSelections.ResumeLayout(false);
            this.pSelections.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.splitLeftRight.Panel1.ResumeLayout(false);
            this.splitLeftRight.Panel2.ResumeLayout(false);
            this.splitLeftRight.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgwTable)).EndInit();
            this.pCmd.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

        private SplitContainer splitTopBottom;
        private System.Windows.Forms.Panel pSelections;
        private SplitContainer splitLeftRight;
        private NPlot.Windows.PlotSurface2D plotSurface;
        private System.Windows.Forms.CheckBox cbShowIndividuals;
        private System.Windows.Forms.ComboBox cboXaxis;
        private System.Windows.Forms.ComboBox cboYaxis;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
        private Component.DoubleBufferedFlowPanel fpAdditionalFactors;
        private System.Windows.Forms.DataGridView dgwTable;
        private Component.HelpButton helpButton1;
        private System.Windows.Forms.Button btnSaveGraph;
        private System.Windows.Forms.Panel pCmd;
        private System.Windows.Forms.SaveFileDialog sfdSaveGraph;
        private System.Windows.Forms.SaveFileDialog sfdSaveTable;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnSaveTable;
        private System.Windows.Forms.Button btnXAxisOptions;
    }
}
