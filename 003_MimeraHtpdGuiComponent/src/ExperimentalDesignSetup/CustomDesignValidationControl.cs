/*
 * Shows a custom design's validation table in a read-only grid and lets the user pick which view
 * to show. Picking an item in the combo box writes its index to the provider. When the provider
 * raises SelectedViewChanged, the grid is rebound to ValidationDataTable. The grid's
 * DataSourceChanged then reformats the columns for the provider's SelectedView. Init must run
 * before the control loads, because OnLoad formats through the provider.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace Mimera.Htpd.Gui.Component.ExperimentalDesignSetup
{
	public class CustomDesignValidationControl : UserControl, ICustomDesignControl
	{
		/// <summary>
		/// Set once by Init and null until then; Dispose unsubscribes from it and clears it.
		/// </summary>
		private ICustomDesign dataProvider;
		private IContainer components;
		private GroupBox groupBox1;
		private ComboBox cbDisplay;
		private Label label1;
		private DataGridView dgvMain;
		private HelpButton helpButton1;

		public CustomDesignValidationControl() => this.InitializeComponent();

		public void Init(ICustomDesign provider)
		{
			// Init can run only once: a second call throws, even with the same provider.
			if (this.dataProvider != null)
				throw new DataProviderExistsException();
			this.dataProvider = provider;
			this.dataProvider.SelectedViewChanged += new EventHandler(this.OnSelectedViewChanged);
			// The subscription above must come first, because selecting index 0 fires
			// OnDisplayChanged and pushes that index to the provider. With an empty Views array,
			// SelectedIndex = 0 throws ArgumentOutOfRangeException.
			this.cbDisplay.Items.AddRange(this.dataProvider.Views);
			this.cbDisplay.SelectedIndex = 0;
			// This only covers columns present now; the Overview and WellPerFactorCombo formatters
			// set the same mode again after each rebind.
			foreach (DataGridViewColumn column in this.dgvMain.Columns)
				column.SortMode = DataGridViewColumnSortMode.Programmatic;
		}

		/// <summary>
		/// Returns true without checking anything.
		/// </summary>
		public bool DoValidation() => true;

		private void OnSelectedViewChanged(object sender, EventArgs e) => this.dgvMain.DataSource = this.dataProvider.ValidationDataTable;

		private void OnDisplayChanged(object sender, EventArgs e) => this.dataProvider.SelectedViewIndex = this.cbDisplay.SelectedIndex;

		/// <summary>
		/// Formats the current binding once on load, since DataSourceChanged may have fired before
		/// the control was shown.
		/// </summary>
		private void OnLoad(object sender, EventArgs e)
		{
			this.Dock = DockStyle.Fill;
			this.OnDataSourceChanged(this, EventArgs.Empty);
		}

		private void OnDataSourceChanged(object sender, EventArgs e)
		{
			// Any view outside the three handled below throws.
			switch (this.dataProvider.SelectedView)
			{
				case CustomDesignDisplayType.Conditions:
					this.FormatForConditions();
					break;
				case CustomDesignDisplayType.Overview:
					this.FormatForOverview();
					break;
				case CustomDesignDisplayType.WellPerFactorCombo:
					this.FormatForWellPerFactorCombo();
					break;
				default:
					throw new InvalidOperationException();
			}
		}

		private void FormatForConditions()
		{
			foreach (DataGridViewColumn column in this.dgvMain.Columns)
				column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
		}

		/// <summary>
		/// Column 0 gets matching normal and selected colours, so selecting it shows no highlight.
		/// </summary>
		private void FormatForWellPerFactorCombo()
		{
			for (int index = 0; index < this.dgvMain.ColumnCount; ++index)
			{
				this.dgvMain.Columns[index].SortMode = DataGridViewColumnSortMode.Programmatic;
				this.dgvMain.Columns[index].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
				if (index == 0)
				{
					DataGridViewCellStyle defaultCellStyle1 = this.dgvMain.Columns[0].DefaultCellStyle;
					Color control1 = SystemColors.Control;
					defaultCellStyle1.SelectionBackColor = control1;
					DataGridViewCellStyle defaultCellStyle2 = this.dgvMain.Columns[0].DefaultCellStyle;
					Color controlText1 = SystemColors.ControlText;
					defaultCellStyle2.SelectionForeColor = controlText1;
					DataGridViewCellStyle defaultCellStyle3 = this.dgvMain.Columns[0].DefaultCellStyle;
					Color control2 = SystemColors.Control;
					defaultCellStyle3.BackColor = control2;
					DataGridViewCellStyle defaultCellStyle4 = this.dgvMain.Columns[0].DefaultCellStyle;
					Color controlText2 = SystemColors.ControlText;
					defaultCellStyle4.ForeColor = controlText2;
				}
			}
		}

		private void FormatForOverview()
		{
			// With no columns, there is nothing to style and column 0 does not exist.
			if (this.dgvMain.Columns.Count == 0)
				return;
			this.dgvMain.Columns[0].Width = 19;
			DataGridViewCellStyle defaultCellStyle1 = this.dgvMain.Columns[0].DefaultCellStyle;
			Color control1 = SystemColors.Control;
			defaultCellStyle1.SelectionBackColor = control1;
			DataGridViewCellStyle defaultCellStyle2 = this.dgvMain.Columns[0].DefaultCellStyle;
			Color controlText1 = SystemColors.ControlText;
			defaultCellStyle2.SelectionForeColor = controlText1;
			DataGridViewCellStyle defaultCellStyle3 = this.dgvMain.Columns[0].DefaultCellStyle;
			Color control2 = SystemColors.Control;
			defaultCellStyle3.BackColor = control2;
			DataGridViewCellStyle defaultCellStyle4 = this.dgvMain.Columns[0].DefaultCellStyle;
			Color controlText2 = SystemColors.ControlText;
			defaultCellStyle4.ForeColor = controlText2;
			this.dgvMain.Columns[0].SortMode = DataGridViewColumnSortMode.Programmatic;
			for (int columnIndex = 1; columnIndex < this.dgvMain.ColumnCount; ++columnIndex)
			{
				this.dgvMain.Columns[columnIndex].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
				this.dgvMain.Columns[columnIndex].SortMode = DataGridViewColumnSortMode.Programmatic;
			}
			// Maps each distinct cell value to a background colour, in the order values are first
			// met, row by row. For example, "A", "B", "A", "" gives A colour 0, B colour 1, A
			// colour 0 again, and the empty cell gets the Control colour. DBNull cells print as
			// empty, so they also get Control. Keys are compared with Equals, so the number 1 and
			// the text "1" get different colours.
			Hashtable hashtable = new Hashtable();
			int num = 0;
			foreach (DataGridViewRow row in this.dgvMain.Rows)
			{
				for (int index = 1; index < this.dgvMain.ColumnCount; ++index)
				{
					object key = row.Cells[index].Value;
					if (!hashtable.ContainsKey(key))
					{
						if (string.IsNullOrEmpty(key.ToString()))
						{
							hashtable[key] = SystemColors.Control;
						}
						else
						{
							hashtable[key] = this.dataProvider.GetCellColor(num);
							++num;
						}
					}
					row.Cells[index].Style.BackColor = (Color) hashtable[key];
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
				this.components.Dispose();
			if (disposing)
			{
				if (this.dgvMain != null)
				{
					try
					{
						this.dgvMain.Dispose();
					}
					catch (OutOfMemoryException ex)
					{
						// Only an OutOfMemoryException wrapping a NullReferenceException is
						// swallowed; any other exception is rethrown.
						if (ex.InnerException == null || !(ex.InnerException is NullReferenceException))
							throw;
					}
					this.dgvMain = null;
				}
				if (this.helpButton1 != null)
				{
					this.helpButton1.Dispose();
					this.helpButton1 = null;
				}
				if (this.dataProvider != null)
				{
					// Unsubscribing keeps the provider from calling into this control after
					// disposal.
					this.dataProvider.SelectedViewChanged -= new EventHandler(this.OnSelectedViewChanged);
					this.dataProvider = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Wires the grid's DataSourceChanged, the combo's SelectedIndexChanged and the control's
		/// Load event to the handlers above. The grid is read-only and single-select, and users
		/// cannot add, delete or resize rows.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof (CustomDesignValidationControl));
			this.groupBox1 = new GroupBox();
			this.dgvMain = new DataGridView();
			this.cbDisplay = new ComboBox();
			this.label1 = new Label();
			this.helpButton1 = new HelpButton();
			this.groupBox1.SuspendLayout();
			((ISupportInitialize) this.dgvMain).BeginInit();
			this.SuspendLayout();
			this.groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.groupBox1.Controls.Add(this.dgvMain);
			this.groupBox1.Controls.Add(this.cbDisplay);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Location = new Point(12, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new Size(629, 322);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Plate layout validation";
			this.dgvMain.AllowUserToAddRows = false;
			this.dgvMain.AllowUserToDeleteRows = false;
			this.dgvMain.AllowUserToResizeColumns = false;
			this.dgvMain.AllowUserToResizeRows = false;
			this.dgvMain.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.dgvMain.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
			this.dgvMain.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
			this.dgvMain.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvMain.Location = new Point(6, 56);
			this.dgvMain.MultiSelect = false;
			this.dgvMain.Name = "dgvMain";
			this.dgvMain.ReadOnly = true;
			this.dgvMain.RowHeadersVisible = false;
			this.dgvMain.RowTemplate.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
			this.dgvMain.Size = new Size(617, 260);
			this.dgvMain.TabIndex = 2;
			this.dgvMain.DataSourceChanged += new EventHandler(this.OnDataSourceChanged);
			this.cbDisplay.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbDisplay.FormattingEnabled = true;
			this.cbDisplay.Location = new Point(66, 29);
			this.cbDisplay.Name = "cbDisplay";
			this.cbDisplay.Size = new Size(336, 21);
			this.cbDisplay.TabIndex = 1;
			this.cbDisplay.SelectedIndexChanged += new EventHandler(this.OnDisplayChanged);
			this.label1.AutoSize = true;
			this.label1.Location = new Point(16, 32);
			this.label1.Name = "label1";
			this.label1.Size = new Size(44, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Display:";
			this.helpButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.helpButton1.BackColor = SystemColors.ButtonFace;
			this.helpButton1.Image = (Image) componentResourceManager.GetObject("helpButton1.Image");
			this.helpButton1.Location = new Point(12, 340);
			this.helpButton1.Name = "helpButton1";
			this.helpButton1.Size = new Size(23, 23);
			this.helpButton1.TabIndex = 1;
			this.helpButton1.TopicName = "Custom Design and Plate Validation";
			this.helpButton1.UseVisualStyleBackColor = true;
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.helpButton1);
			this.Controls.Add(this.groupBox1);
			this.Name = "CustomDesignValidationControl";
			this.Size = new Size(653, 367);
			this.Load += new EventHandler(this.OnLoad);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((ISupportInitialize) this.dgvMain).EndInit();
			this.ResumeLayout(false);
		}
	}
}
