/*
 * Binds one experimental factor's configuration provider to an editor that offers two modes: a
 * min/max range typed into two text boxes, or individual levels edited in the first grid column.
 * Provider events drive the view: ViewChanged reloads everything through Init, ValuesChanged
 * rebinds the grid, and ValuesValidated recolours cells. Each data-source change also triggers
 * that recolouring. The text-box handlers validate the range and write RangeMin/RangeMax back to
 * the provider. They do so only while minMaxChangedEventEnabled is set, which Init clears while it
 * loads provider values into the boxes. Copy and Paste move the grid contents through the
 * clipboard as tab-separated lines.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Component.ExperimentalDesignSetup
{
   public class ExperimentalFactorConfigControl : UserControl
   {
      /// <summary>
      /// Set once by the public Init; a second call throws DataProviderExistsException. Dispose
      /// unsubscribes the handlers and clears it.
      /// </summary>
      private IExperimentalFactorConfig dataProvider;
      /// <summary>
      /// Gates every write to RangeMin/RangeMax from the text-box handlers. Init turns it off while
      /// it fills the boxes, so loading the provider's own values does not echo them back.
      /// </summary>
      private bool minMaxChangedEventEnabled;
      /// <summary>
      /// Holds a "row:column" key for each grid cell the provider reports as invalid.
      /// ValidateGridValues rebuilds it on every pass.
      /// </summary>
      private readonly List<string> errorCells;

      public bool HaveValueErrors { get { return errorCells.Count > 0; } }

      /// <summary>
      /// Inclusive bounds that a typed range value must fall within, checked in both OnMinChanged
      /// and OnMaxChanged. Because the fields are static, changing them affects every instance.
      /// </summary>
      public static int configurationMinimumValue = 0;
      public static int configurationMaximumValue = 10000;

      #region Component Designer generated code

      private System.ComponentModel.IContainer components;

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         // The grid's DataSourceChanged handler and the provider events are detached here, so a
         // disposed control is not called back.
         if (disposing)
         {
            if (components != null)
            {
               components.Dispose();
               components = null;
            }

            btnPaste.Image = null;
            btnCopy.Image = null;
            if (dataGrid != null)
            {
               dataGrid.DataSourceChanged -= OnDataSourceChanged;
               // Only an OutOfMemoryException whose inner exception is a NullReferenceException is
               // swallowed; any other exception from the grid's Dispose is rethrown.
               try
               {
                  dataGrid.Dispose();
               }
               catch (OutOfMemoryException e)
               {
                  // KnownIssue.  It's too bad that .Dispose throws these.
                  // https://support.microsoft.com/en-us/help/828453/error-message-when-you-try-to-project-a-mhtml-document-in-internet-exp
                  if (e.InnerException == null || !(e.InnerException is NullReferenceException))
                  {
                     throw;
                  }
               }

               dataGrid = null;
            }

            if (dataProvider != null)
            {
               dataProvider.ValuesChanged -= OnValuesChanged;
               dataProvider.ValuesValidated -= OnValuesValidated;
               dataProvider.ViewChanged -= OnViewChanged;
               dataProvider = null;
            }
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// This method is required for Windows Forms designer support.
      /// Do not change the method contents inside the source code editor. The Forms designer might
      /// not be able to load this method if it was changed manually.
      /// </summary>
      private void InitializeComponent()
      {
         System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExperimentalFactorConfigControl));
         this.rbRange = new System.Windows.Forms.RadioButton();
         this.rbCustom = new System.Windows.Forms.RadioButton();
         this.tbMin = new System.Windows.Forms.TextBox();
         this.label1 = new System.Windows.Forms.Label();
         this.tbMax = new System.Windows.Forms.TextBox();
         this.lblUnit = new System.Windows.Forms.Label();
         this.dataGrid = new System.Windows.Forms.DataGridView();
         this.btnCopy = new System.Windows.Forms.Button();
         this.btnPaste = new System.Windows.Forms.Button();
         ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
         this.SuspendLayout();
         // 
         // rbRange
         // 
         this.rbRange.AutoSize = true;
         this.rbRange.Location = new System.Drawing.Point(16, 12);
         this.rbRange.Name = "rbRange";
         this.rbRange.Size = new System.Drawing.Size(89, 17);
         this.rbRange.TabIndex = 1;
         this.rbRange.Text = "Range:   from";
         this.rbRange.UseVisualStyleBackColor = true;
         this.rbRange.CheckedChanged += new System.EventHandler(this.OnRadioButtonCheckedChanged);
         // 
         // rbCustom
         // 
         this.rbCustom.AutoSize = true;
         this.rbCustom.Location = new System.Drawing.Point(16, 35);
         this.rbCustom.Name = "rbCustom";
         this.rbCustom.Size = new System.Drawing.Size(166, 17);
         this.rbCustom.TabIndex = 2;
         this.rbCustom.Text = "Define individual factor levels:";
         this.rbCustom.UseVisualStyleBackColor = true;
         this.rbCustom.CheckedChanged += new System.EventHandler(this.OnRadioButtonCheckedChanged);
         // 
         // tbMin
         // 
         this.tbMin.Location = new System.Drawing.Point(106, 11);
         this.tbMin.Name = "tbMin";
         this.tbMin.Size = new System.Drawing.Size(35, 20);
         this.tbMin.TabIndex = 3;
         this.tbMin.TextChanged += new System.EventHandler(this.OnMinChanged);
         // 
         // label1
         // 
         this.label1.AutoSize = true;
         this.label1.Location = new System.Drawing.Point(142, 14);
         this.label1.Name = "label1";
         this.label1.Size = new System.Drawing.Size(16, 13);
         this.label1.TabIndex = 4;
         this.label1.Text = "to";
         // 
         // tbMax
         // 
         this.tbMax.Location = new System.Drawing.Point(159, 11);
         this.tbMax.Name = "tbMax";
         this.tbMax.Size = new System.Drawing.Size(35, 20);
         this.tbMax.TabIndex = 5;
         this.tbMax.TextChanged += new System.EventHandler(this.OnMaxChanged);
         // 
         // lblUnit
         // 
         this.lblUnit.AutoSize = true;
         this.lblUnit.Location = new System.Drawing.Point(196, 14);
         this.lblUnit.Name = "lblUnit";
         this.lblUnit.Size = new System.Drawing.Size(0, 13);
         this.lblUnit.TabIndex = 6;
         // 
         // dataGrid
         // 
         this.dataGrid.AllowUserToAddRows = false;
         this.dataGrid.AllowUserToDeleteRows = false;
         this.dataGrid.AllowUserToResizeColumns = false;
         this.dataGrid.AllowUserToResizeRows = false;
         this.dataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                     | System.Windows.Forms.AnchorStyles.Left)));
         this.dataGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
         this.dataGrid.BackgroundColor = System.Drawing.SystemColors.Window;
         this.dataGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
         this.dataGrid.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.SingleHorizontal;
         this.dataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
         dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
         dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
         dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
         dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Window;
         dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.ControlText;
         dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
         this.dataGrid.DefaultCellStyle = dataGridViewCellStyle1;
         this.dataGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
         this.dataGrid.Location = new System.Drawing.Point(16, 58);
         this.dataGrid.MultiSelect = false;
         this.dataGrid.Name = "dataGrid";
         this.dataGrid.RowHeadersVisible = false;
         this.dataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
         this.dataGrid.Size = new System.Drawing.Size(243, 159);
         this.dataGrid.TabIndex = 7;
         this.dataGrid.DataSourceChanged += new System.EventHandler(this.OnDataSourceChanged);
         // 
         // btnCopy
         // 
         this.btnCopy.BackColor = System.Drawing.SystemColors.ButtonFace;
         this.btnCopy.Image = ((System.Drawing.Image)(resources.GetObject("btnCopy.Image")));
         this.btnCopy.Location = new System.Drawing.Point(262, 58);
         this.btnCopy.Name = "btnCopy";
         this.btnCopy.Size = new System.Drawing.Size(77, 23);
         this.btnCopy.TabIndex = 8;
         this.btnCopy.Text = "Copy All";
         this.btnCopy.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
         this.btnCopy.UseVisualStyleBackColor = true;
         this.btnCopy.Click += new System.EventHandler(this.OnCopyClicked);
         // 
         // btnPaste
         // 
         this.btnPaste.BackColor = System.Drawing.SystemColors.ButtonFace;
         this.btnPaste.Image = ((System.Drawing.Image)(resources.GetObject("btnPaste.Image")));
         this.btnPaste.Location = new System.Drawing.Point(262, 87);
         this.btnPaste.Name = "btnPaste";
         this.btnPaste.Size = new System.Drawing.Size(77, 23);
         this.btnPaste.TabIndex = 9;
         this.btnPaste.Text = "Paste All";
         this.btnPaste.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
         this.btnPaste.UseVisualStyleBackColor = true;
         this.btnPaste.Click += new System.EventHandler(this.OnPasteClicked);
         // 
         // ExperimentalFactorConfigControl
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.BackColor = System.Drawing.SystemColors.Info;
         this.Controls.Add(this.tbMin);
         this.Controls.Add(this.btnPaste);
         this.Controls.Add(this.btnCopy);
         this.Controls.Add(this.dataGrid);
         this.Controls.Add(this.tbMax);
         this.Controls.Add(this.label1);
         this.Controls.Add(this.rbCustom);
         this.Controls.Add(this.rbRange);
         this.Controls.Add(this.lblUnit);
         this.Name = "ExperimentalFactorConfigControl";
         this.Size = new System.Drawing.Size(353, 229);
         ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
         this.ResumeLayout(false);
         this.PerformLayout();

      }

      private System.Windows.Forms.RadioButton rbRange;
      private System.Windows.Forms.RadioButton rbCustom;
      private System.Windows.Forms.TextBox tbMin;
      private System.Windows.Forms.Label label1;
      private System.Windows.Forms.TextBox tbMax;
      private System.Windows.Forms.Label lblUnit;
      private System.Windows.Forms.DataGridView dataGrid;
      private System.Windows.Forms.Button btnCopy;
      private System.Windows.Forms.Button btnPaste;

      #endregion


      #region Constructors

      /// <summary>
      /// errorCells must exist before any validation runs, because HaveValueErrors and
      /// ValidateGridValues read it.
      /// </summary>
      public ExperimentalFactorConfigControl()
      {
         InitializeComponent();

         errorCells = new List<string>();
      }

      #endregion


      #region Interface

      /// <summary>
      /// Subscribes to the provider's three events and then loads the view. The provider can be
      /// bound only once per control.
      /// </summary>
      public void Init(IExperimentalFactorConfig provider)
      {
         if (dataProvider != null)
         {
            throw new DataProviderExistsException();
         }

         dataProvider = provider;

         dataProvider.ValuesChanged += OnValuesChanged;
         dataProvider.ValuesValidated += OnValuesValidated;
         dataProvider.ViewChanged += OnViewChanged;

         Init();
      }

      #endregion

      private void OnViewChanged(object sender, EventArgs e)
      {
         Init();
      }

      private void OnValuesChanged(object sender, EventArgs e)
      {
         dataGrid.DataSource = dataProvider.ValuesTable;
      }

      /// <summary>
      /// Runs for both radio buttons, so a single mode switch fires it twice: once for the button
      /// being cleared and once for the one being checked. The first column is editable and white
      /// only in custom mode. In range mode it is read-only and grey, except for cells the provider
      /// flags, which stay pink.
      /// </summary>
      private void OnRadioButtonCheckedChanged(object sender, EventArgs e)
      {
         dataGrid.Columns[0].ReadOnly = !rbCustom.Checked;
         dataGrid.Columns[0].DefaultCellStyle.BackColor = rbCustom.Checked ? SystemColors.Window : SystemColors.Control;
         dataGrid.Columns[0].DefaultCellStyle.SelectionBackColor = rbCustom.Checked ? SystemColors.Window : SystemColors.Control;

         foreach (DataGridViewRow row in dataGrid.Rows)
         {
            bool haveError = dataProvider.IsValueError(dataProvider.ValuesTable.TableName, row.Index, 0);

            row.Cells[0].Style.BackColor = haveError ? Color.LightPink : (rbCustom.Checked ? SystemColors.Window : SystemColors.Control);
            row.Cells[0].Style.SelectionBackColor = haveError ? Color.LightPink : (rbCustom.Checked ? SystemColors.Window : SystemColors.Control);
         }

         tbMin.Enabled = rbRange.Checked;
         tbMax.Enabled = rbRange.Checked;
         tbMin.BackColor = rbRange.Checked ? SystemColors.Window : SystemColors.Control;
         tbMax.BackColor = rbRange.Checked ? SystemColors.Window : SystemColors.Control;

         // Clearing and restoring the texts raises TextChanged on boxes that hold text. That
         // reruns the min/max validation, which recolours the boxes and, once Init has finished,
         // writes the range to the provider.
         if (rbRange.Checked)
         {
            string min = tbMin.Text;
            string max = tbMax.Text;

            tbMin.Text = "";
            tbMax.Text = "";

            tbMin.Text = min;
            tbMax.Text = max;
         }

         // Switching to individual levels discards the provider's range values.
         if(rbCustom.Checked == true) 
         { 
            dataProvider.ClearRangeValues();
         }

      }

      private void OnMinChanged(object sender, EventArgs e)
      {
         // A comma is rejected outright. Because the invariant culture treats it as a group
         // separator, a value like "1,5" would otherwise be read as 15.
         bool haveNoComma = tbMin.Text.IndexOf(",", StringComparison.Ordinal) < 0;
         // The other box is read too, because a valid min is also compared against max. The max
         // box is coloured from here: it turns pink when empty and white when it becomes greater
         // than min.
         string maxValue = tbMax.Text.Trim();

         float min;
         if (float.TryParse(tbMin.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out min) && haveNoComma && min >= configurationMinimumValue && min <= configurationMaximumValue)
         {
            haveNoComma = tbMax.Text.IndexOf(",", StringComparison.Ordinal) < 0;
            float max = 0f;

            bool isMaxValueFloat = false;
            if (!String.IsNullOrEmpty(maxValue))
            {
               isMaxValueFloat = float.TryParse(maxValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out max);
            }

            // Example: with max "10", typing min "12" turns min pink but still writes RangeMin =
            // 12. Typing "5" instead clears max's pink, rewrites RangeMax = 10, then writes
            // RangeMin = 5.
            if (isMaxValueFloat && haveNoComma && min >= max)
            {
               tbMin.BackColor = Color.LightPink;

               if (minMaxChangedEventEnabled)
               {
                  dataProvider.RangeMin = Convert.ToSingle(tbMin.Text, CultureInfo.InvariantCulture);
               }

               return;
            }
            else if(isMaxValueFloat && haveNoComma && min < max)
            {
               tbMax.BackColor = SystemColors.Window;

               if (minMaxChangedEventEnabled)
               {
                  dataProvider.RangeMax = Convert.ToSingle(tbMax.Text, CultureInfo.InvariantCulture);
               }

            }

            // An empty max leaves min accepted but marks max pink as still required.
            if (String.IsNullOrEmpty(maxValue))
            {
               tbMax.BackColor = Color.LightPink;
            }

            tbMin.BackColor = SystemColors.Window;
            if (minMaxChangedEventEnabled)
            {
               dataProvider.RangeMin = Convert.ToSingle(tbMin.Text, CultureInfo.InvariantCulture);
            }


         }
         else
         {
            // A value that does not parse, contains a comma, or lies outside the configured bounds
            // is passed to the provider as NaN.
            tbMin.BackColor = Color.LightPink;

            if (minMaxChangedEventEnabled)
            {
               dataProvider.RangeMin = float.NaN;
            }
         }
      }

      /// <summary>
      /// Mirror of OnMinChanged with the roles swapped. Max must be strictly greater than min;
      /// otherwise max turns pink but its value is still written to the provider.
      /// </summary>
      private void OnMaxChanged(object sender, EventArgs e)
      {
         bool haveNoComma = tbMax.Text.IndexOf(",", StringComparison.Ordinal) < 0;
         string minValue = tbMin.Text.Trim();

         float max;
         if (float.TryParse(tbMax.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out max) && haveNoComma && max >= configurationMinimumValue && max <= configurationMaximumValue)
         {
            haveNoComma = tbMin.Text.IndexOf(",", StringComparison.Ordinal) < 0;
            float min = 0f;

            bool isMinValueFloat = false;
            if (!String.IsNullOrEmpty(minValue))
            {
               isMinValueFloat = float.TryParse(tbMin.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out min);
            }

            if (isMinValueFloat && haveNoComma && max <= min)
            {
               tbMax.BackColor = Color.LightPink;

               if (minMaxChangedEventEnabled)
               {
                  dataProvider.RangeMax = Convert.ToSingle(tbMax.Text, CultureInfo.InvariantCulture);
               }

               return;
            }
            else if (isMinValueFloat && haveNoComma && max > min)
            {
               tbMin.BackColor = SystemColors.Window;

               if (minMaxChangedEventEnabled)
               {
                  dataProvider.RangeMin = Convert.ToSingle(tbMin.Text, CultureInfo.InvariantCulture);
               }

            }

            if (String.IsNullOrEmpty(minValue))
            {
               tbMin.BackColor = Color.LightPink;
            }


            tbMax.BackColor = SystemColors.Window;
            if (minMaxChangedEventEnabled)
            {
               dataProvider.RangeMax = Convert.ToSingle(tbMax.Text, CultureInfo.InvariantCulture);
            }
         }
         else
         {
            tbMax.BackColor = Color.LightPink;

            if (minMaxChangedEventEnabled)
            {
               dataProvider.RangeMax = float.NaN;
            }
         }
      }

      /// <summary>
      /// Clipboard lines fill grid rows in order, and tab-separated fields fill cells left to
      /// right. Extra lines and fields are ignored, and rows without a matching line are left
      /// unchanged. Pasting always switches to custom mode.
      /// </summary>
      private void OnPasteClicked(object sender, EventArgs e)
      {
         if (!Clipboard.ContainsText())
         {
            return;
         }

         // The text is split on '\r' and '\n' separately, so "1\r\n2" becomes ["1", "", "2"].
         // RemoveEmptyLines then gives ["1", "2"]. Genuinely blank lines are dropped as well,
         // which moves later lines up a row.
         string[] items = RemoveEmptyLines(Clipboard.GetText().Split(Environment.NewLine.ToCharArray()));

         foreach (DataGridViewRow row in dataGrid.Rows)
         {
            if (row.Index >= items.Length)
            {
               break;
            }

            string[] value = items[row.Index].Split(new[] { '\t' }); ;
            for (int i = 0; i < row.Cells.Count; i++)
            {
               if (i >= value.Length)
               {
                  break;
               }

               row.Cells[i].Value = value[i];
            }
         }

         rbCustom.Checked = true;
      }

      /// <summary>
      /// Writes one line per row with the cell values joined by tabs; null cell values become empty
      /// fields. Each value is prefixed with a tab, and the first tab is removed afterwards.
      /// </summary>
      private void OnCopyClicked(object sender, EventArgs e)
      {
         StringBuilder builder = new StringBuilder();
         foreach (DataGridViewRow row in dataGrid.Rows)
         {
            StringBuilder rowLine = new StringBuilder();

            foreach (DataGridViewCell cell in row.Cells)
            {
               rowLine.Append("\t" + cell.Value?.ToString());
            }

            builder.AppendLine(rowLine.ToString().Remove(0, 1));
         }

         Clipboard.SetText(builder.ToString());
      }

      private static string[] RemoveEmptyLines(IEnumerable<string> items)
      {
         List<string> data = new List<string>();

         foreach (string item in items)
         {
            if (!string.IsNullOrEmpty(item))
            {
               data.Add(item);
            }
         }

         return data.ToArray();
      }

      /// <summary>
      /// Fires on every rebinding, so column formatting is reapplied to the freshly generated
      /// columns. A null data source has no columns, so it is skipped.
      /// </summary>
      private void OnDataSourceChanged(object sender, EventArgs e)
      {
         if (dataGrid.DataSource == null)
         {
            return;
         }

         if (dataProvider.IsQuantitative)
         {
            dataGrid.Columns[0].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
         }

         // Sorting is disabled because cell errors are looked up by row.Index. Reordering rows
         // would colour the wrong cells.
         foreach (DataGridViewColumn column in dataGrid.Columns)
         {
            column.SortMode = DataGridViewColumnSortMode.NotSortable;
         }

         ValidateGridValues();
      }

      private void OnValuesValidated(object sender, EventArgs e)
      {
         ValidateGridValues();
      }

      /// <summary>
      /// The data source is bound first, which colours the grid before the mode is restored. A
      /// provider-defined range selects range mode with its values; otherwise the boxes are cleared
      /// and custom mode is selected. Range mode is available only for quantitative factors. An
      /// unconfigured quantitative factor is then forced into range mode.
      /// </summary>
      private void Init()
      {
         dataGrid.DataSource = dataProvider.ValuesTable;
         lblUnit.Text = dataProvider.FactorUnit;
         minMaxChangedEventEnabled = false;

         if (dataProvider.IsRangeDefined)
         {
            rbRange.Checked = true;
            tbMin.Text = dataProvider.RangeMin.ToString(CultureInfo.InvariantCulture);
            tbMax.Text = dataProvider.RangeMax.ToString(CultureInfo.InvariantCulture);
            tbMin.Select();
         }
         else
         {
            tbMin.Text = "";
            tbMax.Text = "";
            rbCustom.Checked = true;
         }

         rbRange.Enabled = dataProvider.IsQuantitative;
         minMaxChangedEventEnabled = true;

         if (dataProvider.IsNotConfigured && dataProvider.IsQuantitative)
         {
            rbRange.Checked = true;
            tbMin.Select();
         }
      }

      /// <summary>
      /// Asks the provider about every cell and stores the flagged ones for HaveValueErrors.
      /// Flagged cells turn pink. Other cells are white, except the first column in range mode,
      /// which is grey to show it is read-only.
      /// </summary>
      private void ValidateGridValues()
      {
         errorCells.Clear();
         foreach (DataGridViewRow row in dataGrid.Rows)
         {
            for (int i = 0; i < row.Cells.Count; i++)
            {
               bool haveError = dataProvider.IsValueError(dataProvider.ValuesTable.TableName, row.Index, i);
               if (haveError)
               {
                  errorCells.Add(row.Index + ":" + i);
               }

               row.Cells[i].Style.BackColor = haveError ? Color.LightPink : (rbCustom.Checked ? SystemColors.Window : i == 0 ? SystemColors.Control : SystemColors.Window);
               row.Cells[i].Style.SelectionBackColor = haveError ? Color.LightPink : (rbCustom.Checked ? SystemColors.Window : i == 0 ? SystemColors.Control : SystemColors.Window);
            }
         }
      }
   }
}
