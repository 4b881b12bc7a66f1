using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Component.ExperimentalDesignSetup
{
    /// <summary>
    /// One row of the design list: the design name, the levels of each factor and the replicates,
    /// in the columns that ExperimentalDesignSelectionControllerControl draws its headings in.
    /// Clicking the row selects it.
    /// </summary>
    public class ExperimentalDesignSelectionControl : UserControl
    {
        private readonly RadioButton rbSelected;
        private readonly Label lblName;
        private readonly Label lblReplicates;
        private readonly Label[] lblLevels;

        public ExperimentalDesignSelectionControl(DesignSelectionItem item)
        {
            // Double-buffered painting keeps the row from flickering when its colour changes.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            Item = item;
            Margin = new Padding(0);
            // Setting Size already raises OnResize, before the labels exist.
            Size = new Size(663, 25);

            rbSelected = new RadioButton();
            rbSelected.Bounds = new Rectangle(21, 6, 14, 13);
            rbSelected.CheckedChanged += OnCheckedChanged;
            Controls.Add(rbSelected);

            lblName = AddLabel(item.Name);
            lblName.Location = new Point(40, 6);
            lblName.Size = new Size(200, 16);
            lblReplicates = AddLabel(item.Replicates);
            lblLevels = new Label[item.FactorLevels.Length];
            for (int i = 0; i < lblLevels.Length; i++)
            {
                // Levels are formatted in the current culture, as the user enters them.
                lblLevels[i] = AddLabel(Convert.ToString(item.FactorLevels[i], CultureInfo.CurrentCulture));
            }

            Click += OnClicked;
            LayoutColumns();
        }

        /// <summary>
        /// Raised only when the row becomes selected, whether by a click or by code.
        /// </summary>
        public event EventHandler SelectedChanged;

        public DesignSelectionItem Item { get; }

        public bool Selected
        {
            get { return rbSelected.Checked; }
            set { rbSelected.Checked = value; }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (Parent != null)
            {
                // The row takes the parent's width when attached, and the resize lays out the
                // columns again.
                Width = Parent.Width;
                BackColor = Selected ? Color.AliceBlue : Parent.BackColor;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Skipped during construction, before the level labels are created.
            if (lblLevels != null)
            {
                LayoutColumns();
            }
        }

        private Label AddLabel(string text)
        {
            Label label = new Label();
            label.AutoEllipsis = true;
            label.Text = text;
            // Labels cover most of the row, so clicking one also selects the row.
            label.Click += OnClicked;
            Controls.Add(label);
            return label;
        }

        /// <summary>
        /// Same arithmetic as the controller's headings: factor columns share the room between
        /// x = 242 and the replicates column at Width - 72.
        /// </summary>
        private void LayoutColumns()
        {
            lblReplicates.Bounds = new Rectangle(Width - 72, 6, 70, 16);
            if (lblLevels.Length == 0)
            {
                return;
            }

            // For example, with Width 663 and 3 factors: (663 - 72 - 242 - 8) / 3 - 8 = 105. The
            // labels then start at x = 248, 358 and 468.
            int labelWidth = (Width - 72 - 242 - 8) / lblLevels.Length - 8;
            int x = 248;
            foreach (Label label in lblLevels)
            {
                // Clamped at 0 so a very narrow row gets no negative width.
                label.Bounds = new Rectangle(x, 6, Math.Max(labelWidth, 0), 16);
                x += labelWidth + 10;
            }
        }

        private void OnClicked(object sender, EventArgs e)
        {
            Selected = true;
        }

        private void OnCheckedChanged(object sender, EventArgs e)
        {
            if (Parent != null)
            {
                BackColor = Selected ? Color.AliceBlue : Parent.BackColor;
            }

            // Each row's radio button sits alone in its own control, so selecting one row does not
            // clear the others. That is left to the handler, and unselecting raises nothing.
            if (Selected && SelectedChanged != null)
            {
                SelectedChanged(this, EventArgs.Empty);
            }
        }
    }
}
