/*
 * Lists studies from an IStudySelection provider as StudyItemControl rows in a top-down flow panel
 * below a header strip. When any row's selection changes, the other rows are cleared and that
 * row's index is written back to the provider. Init must be called once after construction, and
 * the provider then belongs to the control, which disposes it. Resizing pushes the panel width to
 * every row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Component.TypeOfStudy
{
/// <summary>
/// Class for control the selection of study.
/// </summary>
  public class StudySelectionControl : UserControl
  {
    #region Inherited from UserControl      
    
    /// <summary>
    /// Inherited from UserControl. 
    /// </summary>
    public StudySelectionControl()
    {  
      // Painting is done entirely by the control into a double buffer, which reduces flicker when
      // the rows redraw.
      SetStyle(
        ControlStyles.UserPaint |
        ControlStyles.AllPaintingInWmPaint |
        ControlStyles.DoubleBuffer, true);      
      InitializeComponent();
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Initializes the class with the data needed.
    /// </summary>
    /// <param name="provider">Provider implementing IStudySelection</param>
    public void Init(IStudySelection provider)
    {
      // Init can run only once per control, because the provider and its rows are kept until
      // disposal.
      if (dataProvider != null)
        throw new DataProviderExistsException();

      dataProvider = provider;
      string[] studies = dataProvider.Studies;
      // Row order matches the provider's study indices, so a row's position in fpItems is used as
      // its study index later.
      for (int i = 0; i < studies.Length; i++)
      {
        string item = studies[i];
        string description = dataProvider.StudyDescription(i);
        StudyItemControl studyItemControl = new StudyItemControl(item, description);
        // Each row reports to OnSelectedChanged, which deselects the others; Dispose removes this
        // handler again.
        studyItemControl.SelectedChanged += new EventHandler(OnSelectedChanged);
        this.fpItems.Controls.Add(studyItemControl);
      }
      // The provider's SelectedStudy is preselected when it is within range; otherwise the first
      // row is. For example, with 3 studies and SelectedStudy 5, row 0 is selected. With no
      // studies, nothing is selected.
      if (fpItems.Controls.Count > 0 &&
        fpItems.Controls.Count > dataProvider.SelectedStudy)
        ((StudyItemControl)fpItems.Controls[dataProvider.SelectedStudy]).Selected = true;
      else
        if (fpItems.Controls.Count > 0)
        ((StudyItemControl)fpItems.Controls[0]).Selected = true;
    }

    #endregion

    #region Private variables

    private IStudySelection dataProvider;

    #endregion

    #region Application events

    /// <summary>
    /// From StudyItemControl, OnSelectedChanged.
    /// </summary>
    private void OnSelectedChanged(object sender, EventArgs e)
    {
      StudyItemControl studyItemControl = sender as StudyItemControl;
      if (studyItemControl == null)
        return;

      // The loop casts every child to StudyItemControl, so fpItems must hold only rows added by
      // Init.
      foreach (StudyItemControl sic in fpItems.Controls)
      {
        if (sic != studyItemControl)
          sic.Selected = false;
      }
      // IndexOf gives the row's position, which equals its index in the provider's Studies array.
      int i = fpItems.Controls.IndexOf(studyItemControl);
      dataProvider.SelectedStudy = i;
    }

    /// <summary>
    /// OnSizeChanged, update the StudyItemControls.
    /// </summary>
    private void OnSizeChanged(object sender, System.EventArgs e)
    {
      // Rows are sized to the panel width so the flow panel does not need to scroll sideways.
      foreach (Control one in fpItems.Controls)
      {
        StudyItemControl studyItemControl = one as StudyItemControl;
        if (studyItemControl != null)
          studyItemControl.SetWidth(fpItems.Width);
      }
    }
 
    /// <summary>
    /// Dispose, method for freeing resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      if (disposing)
      {
        // The children are copied to an array first, so the loop does not walk the live collection
        // while rows are unhooked and disposed.
        Control[] ctl = new Control[ this.fpItems.Controls.Count ];
        this.fpItems.Controls.CopyTo(ctl,0);

        foreach (Control item in ctl)
        {
          StudyItemControl control = (StudyItemControl) item;
          control.SelectedChanged -= new EventHandler(OnSelectedChanged);
          control.Dispose();
        }
        fpItems.Controls.Clear();
        this.fpItems.Dispose();
        fpItems = null;
        foreach (Control one in this.Controls)
        {
          Line line = one as Line;
          if (line != null)
            line.Dispose();
        }
        // The provider handed to Init is disposed here along with the control.
        if (dataProvider != null)
        {
          dataProvider.Dispose();
          dataProvider = null;
        }
      }
      base.Dispose(disposing);
    }

    #endregion

    #region Designer code
    /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

      private Mimera.Htpd.Gui.Component.Line line1;
      private Mimera.Htpd.Gui.Component.Line line2;
      private System.Windows.Forms.Panel panel1;
      private Mimera.Htpd.Gui.Component.Line line5;
      private Mimera.Htpd.Gui.Component.Line line4;
      private Mimera.Htpd.Gui.Component.Line line6;
      private System.Windows.Forms.Label label2;
      private System.Windows.Forms.Label label1;
      private System.Windows.Forms.FlowLayoutPanel fpItems;


		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
    private void InitializeComponent()
    {
        this.fpItems = new System.Windows.Forms.FlowLayoutPanel();
        this.panel1 = new System.Windows.Forms.Panel();
        this.line6 = new Mimera.Htpd.Gui.Component.Line();
        this.line4 = new Mimera.Htpd.Gui.Component.Line();
        this.line5 = new Mimera.Htpd.Gui.Component.Line();
        this.line2 = new Mimera.Htpd.Gui.Component.Line();
        this.line1 = new Mimera.Htpd.Gui.Component.Line();
        this.label2 = new System.Windows.Forms.Label();
        this.label1 = new System.Windows.Forms.Label();
        this.panel1.SuspendLayout();
        this.SuspendLayout();
        // 
        // fpItems
        // 
        this.fpItems.AutoScroll = true;
        this.fpItems.BackColor = System.Drawing.SystemColors.Window;
        this.fpItems.Dock = System.Windows.Forms.DockStyle.Fill;
        this.fpItems.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
        this.fpItems.Location = new System.Drawing.Point(0, 26);
        this.fpItems.Margin = new System.Windows.Forms.Padding(0);
        this.fpItems.Name = "fpItems";
        this.fpItems.Size = new System.Drawing.Size(518, 249);
        this.fpItems.TabIndex = 2;
        this.fpItems.WrapContents = false;
        // 
        // panel1
        // 
        this.panel1.BackColor = System.Drawing.SystemColors.Control;
        this.panel1.Controls.Add(this.line6);
        this.panel1.Controls.Add(this.line4);
        this.panel1.Controls.Add(this.line5);
        this.panel1.Controls.Add(this.line2);
        this.panel1.Controls.Add(this.line1);
        this.panel1.Controls.Add(this.label2);
        this.panel1.Controls.Add(this.label1);
        this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
        this.panel1.Location = new System.Drawing.Point(0, 0);
        this.panel1.Name = "panel1";
        this.panel1.Size = new System.Drawing.Size(518, 26);
        this.panel1.TabIndex = 1;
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
        this.line6.Size = new System.Drawing.Size(516, 7);
        this.line6.TabIndex = 9;
        this.line6.Text = "line6";
        // 
        // line4
        // 
        this.line4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
        this.line4.Flip = true;
        this.line4.LineType = Mimera.Htpd.Gui.Component.LineType.Sunken;
        this.line4.Location = new System.Drawing.Point(1, 0);
        this.line4.Name = "line4";
        this.line4.Size = new System.Drawing.Size(516, 4);
        this.line4.TabIndex = 7;
        this.line4.Text = "line4";
        // 
        // line5
        // 
        this.line5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Right)));
        this.line5.Direction = Mimera.Htpd.Gui.Component.LineDirection.Vertical;
        this.line5.Flip = true;
        this.line5.LineType = Mimera.Htpd.Gui.Component.LineType.Sunken;
        this.line5.Location = new System.Drawing.Point(516, 0);
        this.line5.Name = "line5";
        this.line5.Size = new System.Drawing.Size(4, 26);
        this.line5.TabIndex = 8;
        this.line5.Text = "line5";
        // 
        // line2
        // 
        this.line2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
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
        this.line1.Location = new System.Drawing.Point(225, 3);
        this.line1.Name = "line1";
        this.line1.Size = new System.Drawing.Size(4, 21);
        this.line1.TabIndex = 4;
        this.line1.Text = "line1";
        // 
        // label2
        // 
        this.label2.AutoSize = true;
        this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label2.Location = new System.Drawing.Point(235, 7);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(60, 13);
        this.label2.TabIndex = 2;
        this.label2.Text = "Description";
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label1.Location = new System.Drawing.Point(48, 7);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(73, 13);
        this.label1.TabIndex = 1;
        this.label1.Text = "Type of Study";
        // 
        // StudySelectionControl
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.fpItems);
        this.Controls.Add(this.panel1);
        this.Name = "StudySelectionControl";
        this.Size = new System.Drawing.Size(518, 275);
        this.SizeChanged += new System.EventHandler(this.OnSizeChanged);
        this.panel1.ResumeLayout(false);
        this.panel1.PerformLayout();
        this.ResumeLayout(false);

    }
    #endregion
  }
}
