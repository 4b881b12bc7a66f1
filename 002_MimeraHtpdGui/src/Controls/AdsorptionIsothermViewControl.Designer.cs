namespace Mimera.Htpd.Gui.Controls
{
    partial class AdsorptionIsothermViewControl
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdsorptionIsothermViewControl));
            this.scMain = new System.Windows.Forms.SplitContainer();
            this.dgwMain = new System.Windows.Forms.DataGridView();
            this.label1 = new System.Windows.Forms.Label();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.btnXAxisOptions = new System.Windows.Forms.Button();
            this.btnSaveGraph = new System.Windows.Forms.Button();
            this.plotIsotherms = new NPlot.Windows.PlotSurface2D();
            this.plotModelFit = new NPlot.Windows.PlotSurface2D();
            this.plotResidue = new NPlot.Windows.PlotSurface2D();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btnExportTable = new System.Windows.Forms.Button();
            this.helpButton1 = new Mimera.Htpd.Gui.Component.HelpButton();
            this.cbElution = new System.Windows.Forms.CheckBox();
            this.cbFlowthrough = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.sfdSaveGraph = new System.Windows.Forms.SaveFileDialog();
            this.sfdExportTable = new System.Windows.Forms.SaveFileDialog();
            this.scMain.Panel1.SuspendLayout();
            this.scMain.Panel2.SuspendLayout();
            this.scMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgwMain)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // scMain
            // 
            this.scMain.BackColor = System.Drawing.SystemColors.Window;
            this.scMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.scMain.Location = new System.Drawing.Point(0, 0);
            this.scMain.Name = "scMain";
            this.scMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // scMain.Panel1
            // 
            this.scMain.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.scMain.Panel1.Controls.Add(this.dgwMain);
            this.scMain.Panel1.Controls.Add(this.label1);
            // 
            // scMain.Panel2
            // 
            this.scMain.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.scMain.Panel2.Controls.Add(this.splitContainer1);
            this.scMain.Panel2.Controls.Add(this.panel2);
            this.scMain.Size = new System.Drawing.Size(865, 567);
            this.scMain.SplitterDistance = 192;
            this.scMain.TabIndex = 0;
            // 
            // dgwMain
            // 
            this.dgwMain.AllowUserToAddRows = false;
            this.dgwMain.AllowUserToDeleteRows = false;
            this.dgwMain.AllowUserToResizeRows = false;
            this.dgwMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgwMain.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dgwMain.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgwMain.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgwMain.Location = new System.Drawing.Point(3, 22);
            this.dgwMain.MultiSelect = false;
            this.dgwMain.Name = "dgwMain";
            this.dgwMain.ReadOnly = true;
            this.dgwMain.RowHeadersVisible = false;
            this.dgwMain.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgwMain.Size = new System.Drawing.Size(859, 167);
            this.dgwMain.TabIndex = 3;
            this.dgwMain.TabStop = false;
            this.dgwMain.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dgwMain_MouseDown);
            this.dgwMain.Sorted += new System.EventHandler(this.dgwMain_Sorted);
            this.dgwMain.MouseLeave += new System.EventHandler(this.dgwMain_MouseLeave);
            this.dgwMain.SelectionChanged += new System.EventHandler(this.dgwMain_SelectionChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(118, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Model Fit Results Table";
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = System.Drawing.SystemColors.Window;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Location = new System.Drawing.Point(0, 30);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.btnXAxisOptions);
            this.splitContainer1.Panel1.Controls.Add(this.btnSaveGraph);
            this.splitContainer1.Panel1.Controls.Add(this.plotIsotherms);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.plotModelFit);
            this.splitContainer1.Panel2.Controls.Add(this.plotResidue);
            this.splitContainer1.Size = new System.Drawing.Size(865, 341);
            this.splitContainer1.SplitterDistance = 438;
            this.splitContainer1.TabIndex = 4;
            // 
            // btnXAxisOptions
            // 
            this.btnXAxisOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnXAxisOptions.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnXAxisOptions.Location = new System.Drawing.Point(12, 315);
            this.btnXAxisOptions.Name = "btnXAxisOptions";
            this.btnXAxisOptions.Size = new System.Drawing.Size(128, 23);
            this.btnXAxisOptions.TabIndex = 8;
            this.btnXAxisOptions.Text = "Plot Options...";
            this.btnXAxisOptions.UseVisualStyleBackColor = true;
            this.btnXAxisOptions.Click += new System.EventHandler(this.btnXAxisOptions_Click);
            // 
            // btnSaveGraph
            // 
            this.btnSaveGraph.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSaveGraph.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnSaveGraph.Location = new System.Drawing.Point(155, 315);
            this.btnSaveGraph.Name = "btnSaveGraph";
            this.btnSaveGraph.Size = new System.Drawing.Size(92, 23);
            this.btnSaveGraph.TabIndex = 7;
            this.btnSaveGraph.Text = "Export Plot...";
            this.btnSaveGraph.UseVisualStyleBackColor = true;
            this.btnSaveGraph.Click += new System.EventHandler(this.SaveGraphButtonClicked);
            // 
            // plotIsotherms
            // 
            this.plotIsotherms.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.plotIsotherms.AutoScaleAutoGeneratedAxes = false;
            this.plotIsotherms.AutoScaleTitle = false;
            this.plotIsotherms.BackColor = System.Drawing.SystemColors.Info;
            this.plotIsotherms.DateTimeToolTip = false;
            this.plotIsotherms.Legend = null;
            this.plotIsotherms.LegendZOrder = -1;
            this.plotIsotherms.Location = new System.Drawing.Point(0, 0);
            this.plotIsotherms.Margin = new System.Windows.Forms.Padding(0);
            this.plotIsotherms.Name = "plotIsotherms";
            this.plotIsotherms.RightMenu = null;
            this.plotIsotherms.ShowCoordinates = false;
            this.plotIsotherms.Size = new System.Drawing.Size(438, 312);
            this.plotIsotherms.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            this.plotIsotherms.TabIndex = 1;
            this.plotIsotherms.TabStop = false;
            this.plotIsotherms.Text = "plotSurface2D1";
            this.plotIsotherms.Title = "";
            this.plotIsotherms.TitleFont = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.plotIsotherms.XAxis1 = null;
            this.plotIsotherms.XAxis2 = null;
            this.plotIsotherms.YAxis1 = null;
            this.plotIsotherms.YAxis2 = null;
            // 
            // plotModelFit
            // 
            this.plotModelFit.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.plotModelFit.AutoScaleAutoGeneratedAxes = false;
            this.plotModelFit.AutoScaleTitle = false;
            this.plotModelFit.BackColor = System.Drawing.SystemColors.Info;
            this.plotModelFit.DateTimeToolTip = false;
            this.plotModelFit.Legend = null;
            this.plotModelFit.LegendZOrder = -1;
            this.plotModelFit.Location = new System.Drawing.Point(0, 0);
            this.plotModelFit.Margin = new System.Windows.Forms.Padding(0);
            this.plotModelFit.Name = "plotModelFit";
            this.plotModelFit.RightMenu = null;
            this.plotModelFit.ShowCoordinates = false;
            this.plotModelFit.Size = new System.Drawing.Size(423, 192);
            this.plotModelFit.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            this.plotModelFit.TabIndex = 2;
            this.plotModelFit.TabStop = false;
            this.plotModelFit.Text = "plotSurface2D2";
            this.plotModelFit.Title = "";
            this.plotModelFit.TitleFont = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.plotModelFit.XAxis1 = null;
            this.plotModelFit.XAxis2 = null;
            this.plotModelFit.YAxis1 = null;
            this.plotModelFit.YAxis2 = null;
            // 
            // plotResidue
            // 
            this.plotResidue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.plotResidue.AutoScaleAutoGeneratedAxes = false;
            this.plotResidue.AutoScaleTitle = false;
            this.plotResidue.BackColor = System.Drawing.SystemColors.Info;
            this.plotResidue.DateTimeToolTip = false;
            this.plotResidue.Legend = null;
            this.plotResidue.LegendZOrder = -1;
            this.plotResidue.Location = new System.Drawing.Point(0, 195);
            this.plotResidue.Margin = new System.Windows.Forms.Padding(0);
            this.plotResidue.Name = "plotResidue";
            this.plotResidue.RightMenu = null;
            this.plotResidue.ShowCoordinates = false;
            this.plotResidue.Size = new System.Drawing.Size(423, 146);
            this.plotResidue.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            this.plotResidue.TabIndex = 3;
            this.plotResidue.TabStop = false;
            this.plotResidue.Text = "plotSurface2D3";
            this.plotResidue.Title = "";
            this.plotResidue.TitleFont = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.plotResidue.XAxis1 = null;
            this.plotResidue.XAxis2 = null;
            this.plotResidue.YAxis1 = null;
            this.plotResidue.YAxis2 = null;
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.SystemColors.ControlDark;
            this.panel2.Controls.Add(this.btnExportTable);
            this.panel2.Controls.Add(this.helpButton1);
            this.panel2.Controls.Add(this.cbElution);
            this.panel2.Controls.Add(this.cbFlowthrough);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(865, 30);
            this.panel2.TabIndex = 0;
            // 
            // btnExportTable
            // 
            this.btnExportTable.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnExportTable.Location = new System.Drawing.Point(331, 4);
            this.btnExportTable.Name = "btnExportTable";
            this.btnExportTable.Size = new System.Drawing.Size(92, 23);
            this.btnExportTable.TabIndex = 8;
            this.btnExportTable.Text = "Export Table...";
            this.btnExportTable.UseVisualStyleBackColor = true;
            this.btnExportTable.Click += new System.EventHandler(this.btnExportTable_Click);
            // 
            // helpButton1
            // 
            this.helpButton1.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.helpButton1.Image = ((System.Drawing.Image)(resources.GetObject("helpButton1.Image")));
            this.helpButton1.Location = new System.Drawing.Point(6, 4);
            this.helpButton1.Name = "helpButton1";
            this.helpButton1.Size = new System.Drawing.Size(23, 23);
            this.helpButton1.TabIndex = 3;
            this.helpButton1.TabStop = false;
            this.helpButton1.TopicName = "AdsorptionIsotherm";
            this.helpButton1.UseVisualStyleBackColor = true;
            // 
            // cbElution
            // 
            this.cbElution.AutoSize = true;
            this.cbElution.Checked = true;
            this.cbElution.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbElution.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbElution.ForeColor = System.Drawing.Color.Blue;
            this.cbElution.Location = new System.Drawing.Point(260, 8);
            this.cbElution.Name = "cbElution";
            this.cbElution.Size = new System.Drawing.Size(65, 17);
            this.cbElution.TabIndex = 6;
            this.cbElution.Text = "Elution";
            this.cbElution.UseVisualStyleBackColor = true;
            this.cbElution.CheckedChanged += new System.EventHandler(this.ElutionCheckedChanged);
            // 
            // cbFlowthrough
            // 
            this.cbFlowthrough.AutoSize = true;
            this.cbFlowthrough.Checked = true;
            this.cbFlowthrough.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbFlowthrough.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbFlowthrough.ForeColor = System.Drawing.Color.Red;
            this.cbFlowthrough.Location = new System.Drawing.Point(155, 8);
            this.cbFlowthrough.Name = "cbFlowthrough";
            this.cbFlowthrough.Size = new System.Drawing.Size(99, 17);
            this.cbFlowthrough.TabIndex = 5;
            this.cbFlowthrough.Text = "Flow through";
            this.cbFlowthrough.UseVisualStyleBackColor = true;
            this.cbFlowthrough.CheckedChanged += new System.EventHandler(this.FlowthroughCheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(38, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(111, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Data used for plotting:";
            // 
            // sfdSaveGraph
            // 
            this.sfdSaveGraph.DefaultExt = "emf";
            this.sfdSaveGraph.Filter = "Enhanced Metafile|*.emf";
            this.sfdSaveGraph.InitialDirectory = "c:\\";
            this.sfdSaveGraph.Title = "Export plot";
            // 
            // sfdExportTable
            // 
            this.sfdExportTable.Filter = "Text files|*.txt|All files|*.*";
            this.sfdExportTable.InitialDirectory = "c:\\";
            this.sfdExportTable.Title = "Export Table";
            // 
            // AdsorptionIsothermViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.scMain);
            this.Name = "AdsorptionIsothermViewControl";
            this.Size = new System.Drawing.Size(865, 567);
            this.scMain.Panel1.ResumeLayout(false);
            this.scMain.Panel1.PerformLayout();
            this.scMain.Panel2.ResumeLayout(false);
            this.scMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgwMain)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.SplitContainer scMain;
        private System.Windows.Forms.DataGridView dgwMain;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private NPlot.Windows.PlotSurface2D plotIsotherms;
        private NPlot.Windows.PlotSurface2D plotModelFit;
        private NPlot.Windows.PlotSurface2D plotResidue;
        private Mimera.Htpd.Gui.Component.HelpButton helpButton1;
        private System.Windows.Forms.CheckBox cbElution;
        private System.Windows.Forms.CheckBox cbFlowthrough;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnSaveGraph;
        private System.Windows.Forms.SaveFileDialog sfdSaveGraph;
        private System.Windows.Forms.Button btnXAxisOptions;
        private System.Windows.Forms.Button btnExportTable;
        private System.Windows.Forms.SaveFileDialog sfdExportTable;
    }
}
