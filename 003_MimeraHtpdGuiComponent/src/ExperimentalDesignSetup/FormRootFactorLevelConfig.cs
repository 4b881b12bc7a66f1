using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Component.ExperimentalDesignSetup
{
    /// <summary>
    /// Factor level dialog for a design with a root factor: the levels are set per root level,
    /// chosen in a combo box where levels with invalid values show in red, or once for all root
    /// levels when "use same range" is checked.
    /// </summary>
    public class FormRootFactorLevelConfig : FormFactorLevelConfig
    {
        private readonly ComboBox cboRootLevel;
        private readonly CheckBox cbUseSameRange;

        public FormRootFactorLevelConfig()
        {
            cboRootLevel = AddLevelChoice("Root factor level:", 8);
            cboRootLevel.SelectedIndexChanged += OnRootLevelChanged;
            cboRootLevel.DropDown += OnRootLevelDropDown;
            cbUseSameRange = new CheckBox();
            cbUseSameRange.Text = "Use the same levels for all root factor levels";
            cbUseSameRange.AutoSize = true;
            cbUseSameRange.Location = new Point(16, TopPanel.Height + 4);
            cbUseSameRange.CheckedChanged += OnUseSameRangeChanged;
            TopPanel.Controls.Add(cbUseSameRange);
            TopPanel.Height += 28;
            ClientSize = new Size(ClientSize.Width, ClientSize.Height + TopPanel.Height);
        }

        public override void Init(IExperimentalFactorConfig provider)
        {
            base.Init(provider);
            SuppressEvents = true;
            FillLevels(cboRootLevel, provider.RootLevels, provider.SelectedRootLevelIndex);
            cbUseSameRange.Checked = provider.UseSameRange;
            SuppressEvents = false;
        }

        public void DisableUseSameRangeCheckBox()
        {
            cbUseSameRange.Enabled = false;
        }

        /// <summary>
        /// Adds a label and a combo box of root levels on a new line of the top panel.
        /// </summary>
        protected ComboBox AddLevelChoice(string text, int top)
        {
            Label label = new Label();
            label.Text = text;
            label.AutoSize = true;
            label.Location = new Point(16, top + 3);
            ComboBox combo = new ComboBox();
            combo.DropDownStyle = ComboBoxStyle.DropDownList;
            combo.DrawMode = DrawMode.OwnerDrawFixed;
            combo.DrawItem += OnDrawLevel;
            combo.Bounds = new Rectangle(130, top, 207, 21);
            TopPanel.Controls.Add(label);
            TopPanel.Controls.Add(combo);
            TopPanel.Height = top + 28;
            return combo;
        }

        /// <summary>
        /// Fills the combo with the levels and selects the one whose Index is levelIndex.
        /// </summary>
        protected static void FillLevels(ComboBox combo, RootLevelItems[] levels, int levelIndex)
        {
            combo.Items.Clear();
            foreach (RootLevelItems level in levels)
            {
                combo.Items.Add(level);
            }

            combo.SelectedIndex = Array.FindIndex(levels, l => l.Index == levelIndex);
        }

        protected bool SuppressEvents { get; set; }

        /// <summary>
        /// Called after the user picked another root level and the provider was told.
        /// </summary>
        protected virtual void OnRootLevelSelected(RootLevelItems level)
        {
        }

        private void OnRootLevelChanged(object sender, EventArgs e)
        {
            if (SuppressEvents || cboRootLevel.SelectedIndex < 0)
            {
                return;
            }

            DataProvider.SelectedRootLevelIndex = cboRootLevel.SelectedIndex;
            OnRootLevelSelected((RootLevelItems)cboRootLevel.SelectedItem);
        }

        private void OnRootLevelDropDown(object sender, EventArgs e)
        {
            // The error state of each level follows the values entered so far.
            SuppressEvents = true;
            FillLevels(cboRootLevel, DataProvider.RootLevels, DataProvider.SelectedRootLevelIndex);
            SuppressEvents = false;
        }

        private void OnUseSameRangeChanged(object sender, EventArgs e)
        {
            if (!SuppressEvents)
            {
                DataProvider.UseSameRange = cbUseSameRange.Checked;
            }
        }

        private static void OnDrawLevel(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                RootLevelItems level = (RootLevelItems)((ComboBox)sender).Items[e.Index];
                TextRenderer.DrawText(e.Graphics, level.Name, e.Font, e.Bounds, level.IsError ? Color.Red : e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            }
            e.DrawFocusRectangle();
        }
    }
}
