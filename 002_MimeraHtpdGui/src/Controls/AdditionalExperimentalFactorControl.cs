using System;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Controls
{
	/// <summary>
	/// A factor that is on no axis: its name and a drop-down of its values. Choosing a value raises
	/// ValueChanged with the factor's index and the chosen position.
	/// </summary>
	public class AdditionalExperimentalFactorControl : UserControl
	{
		private readonly int factorIndex;
		private Label lblFactor;
		private ComboBox cboValues;

		public event EventHandler<AdditionalExperimentalFactorEventArgs> ValueChanged;

		public AdditionalExperimentalFactorControl(int factorIndex)
		{
			this.factorIndex = factorIndex;
			InitializeComponent();
		}

		public string FactorName
		{
			set { this.lblFactor.Text = value; }
		}

		public void SetValues(string[] values)
		{
			this.cboValues.Items.Clear();
			this.cboValues.Items.AddRange(values);
		}

		public void SetSelected(int index)
		{
			this.cboValues.SelectedIndex = index;
		}

		/// <summary>
		/// Fits the control into a panel of the given width, leaving room for its scroll bar.
		/// </summary>
		public void SetWidth(int width)
		{
			this.Width = Math.Max(width - 25, this.cboValues.Left + 50);
		}

		private void OnSelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.ValueChanged != null)
				this.ValueChanged(this, new AdditionalExperimentalFactorEventArgs(this.factorIndex, this.cboValues.SelectedIndex));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.ValueChanged = null;
				this.cboValues.SelectedIndexChanged -= this.OnSelectedIndexChanged;
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.lblFactor = new Label();
			this.cboValues = new ComboBox();
			this.SuspendLayout();
			this.lblFactor.AutoEllipsis = true;
			this.lblFactor.Location = new System.Drawing.Point(3, 6);
			this.lblFactor.Size = new System.Drawing.Size(150, 15);
			this.cboValues.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.cboValues.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cboValues.Location = new System.Drawing.Point(156, 3);
			this.cboValues.Size = new System.Drawing.Size(190, 21);
			this.cboValues.SelectedIndexChanged += this.OnSelectedIndexChanged;
			this.Controls.Add(this.lblFactor);
			this.Controls.Add(this.cboValues);
			this.Name = "AdditionalExperimentalFactorControl";
			this.Size = new System.Drawing.Size(350, 27);
			this.ResumeLayout(false);
		}
	}
}
