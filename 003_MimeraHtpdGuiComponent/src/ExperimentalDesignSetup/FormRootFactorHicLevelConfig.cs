using System;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui.Component.ExperimentalDesignSetup
{
    /// <summary>
    /// Factor level dialog for a HIC design on a screening plate: the levels are set per pair of
    /// root level and HIC root level. The HIC levels listed belong to the chosen root level.
    /// </summary>
    public class FormRootFactorHicLevelConfig : FormRootFactorLevelConfig
    {
        private readonly ComboBox cboHicLevel;

        public FormRootFactorHicLevelConfig()
        {
            int height = TopPanel.Height;
            cboHicLevel = AddLevelChoice("HIC root factor level:", height);
            cboHicLevel.SelectedIndexChanged += OnHicLevelChanged;
            ClientSize = new System.Drawing.Size(ClientSize.Width, ClientSize.Height + TopPanel.Height - height);
        }

        public override void Init(IExperimentalFactorConfig provider)
        {
            base.Init(provider);
            provider.SelectedRootLevelDuringValidation = provider.SelectedRootLevelIndex;
            FillHicLevels();
        }

        protected override void OnRootLevelSelected(RootLevelItems level)
        {
            DataProvider.SelectedRootLevelDuringValidation = level.Index;
            FillHicLevels();
        }

        private void FillHicLevels()
        {
            SuppressEvents = true;
            FillLevels(cboHicLevel, DataProvider.RootLevelsInHICDesign, DataProvider.SelectedRootHicLevelIndex);
            SuppressEvents = false;
        }

        private void OnHicLevelChanged(object sender, EventArgs e)
        {
            if (!SuppressEvents && cboHicLevel.SelectedIndex >= 0)
            {
                DataProvider.SelectedRootHicLevelIndex = cboHicLevel.SelectedIndex;
            }
        }
    }
}
