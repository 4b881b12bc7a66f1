using System;
using System.Linq;
using System.Windows.Forms;
using Mimera.Htpd.Gui;
using Mimera.Htpd.Gui.Controls;
using Mimera.Htpd.Gui.DataProviders;
using Mimera.Htpd.MLC;
using Mimera.Htpd.PDC;
using Xunit;
using Xunit.Abstractions;

namespace Mimera.Htpd.Tests
{
    public class ProtocolAndDataViewTests
    {
        readonly ITestOutputHelper output;
        public ProtocolAndDataViewTests(ITestOutputHelper output) { this.output = output; }

        // File > New, the default study and plate, and the two default factors set to ranges, as a user does it.
        static Workspace NewWorkspace()
        {
            ConfigDataLocation.BasePath = AppDomain.CurrentDomain.BaseDirectory;
            var main = new MainDataProvider();
            main.NewWorkspace();
            Workspace ws = main.CurrentWorkspace;
            using (var view = new TypeOfStudyViewControl())
            {
                var study = new TypeOfStudyDataProvider(ws);
                view.Init(study);
                study.SaveToWorkspace();
            }
            using (var design = new ExperimentalDesignDataProvider(ws))
            {
                float[][] ranges = { new[] { 1f, 4f }, new[] { 50f, 200f } };
                for (int i = 0; i < 2; i++)
                {
                    FactorLevelsDataProvider factor = design.FactorLevelsDataProvider.Providers[i];
                    using (var config = factor.ConfigDataProvider)
                    {
                        config.RangeMin = ranges[i][0];
                        config.RangeMax = ranges[i][1];
                        factor.UpdateFactorLevelValues(config);
                    }
                }
                design.SaveToWorkspace();
            }
            StateMachine.UpdateAllStates(ws);
            return ws;
        }

        [Fact]
        public void Explore()
        {
            Workspace ws = NewWorkspace();
            var p = new ExperimentalProtocolDataProvider(ws);
            var view = new ExperimentalProtocolViewControl();
            view.Init(p);
            p.PhaseSelectionCompositionDataProvider.SelectedStep = 4;
            var dc = view.Controls.Find("DataCollectionSettingsControl", true)[0];
            var list = dc.Controls.OfType<CheckedListBox>().Single();
            var panel = dc.Controls.OfType<Panel>().Single();
            panel.Controls.OfType<TextBox>().Single().Text = "280";
            panel.Controls.OfType<Button>().First().PerformClick();
            for (int i = 0; i < list.Items.Count; i++) output.WriteLine(list.Items[i] + " " + list.GetItemChecked(i) + " " + p.DataCollectionSettingsDataProvider.IsItemChecked((string)list.Items[i]));
            foreach (var s in ws.ExperimentalProtocol.Steps) output.WriteLine(s.Name + " " + s.Type + " " + string.Join(",", s.CollectedDataTypes));
            output.WriteLine("" + p.DataCollectionSettingsDataProvider.SelectedStepIndex);
        }
    }
}
