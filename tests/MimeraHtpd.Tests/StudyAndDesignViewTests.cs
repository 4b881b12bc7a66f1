/*
 * Drives the Type of Study, Experimental Design and Plate Layout views through their controls,
 * then checks what lands in the workspace and in the StateMachine flags. StudyStep is the common
 * start: it resets the shared StateMachine, makes a new workspace from the shipped configuration
 * and initialises the study view on a provider. NewWorkspace and ChooseStudy then save that step,
 * either with its defaults or with a chosen study and plate. Find collects every descendant of a
 * type in tree order, so indexes into its result follow control order. The layout test reads a
 * private field through reflection, and the refusal test answers a question box from a Timer tick.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mimera.Htpd.Gui;
using Mimera.Htpd.Gui.Component.ExperimentalDesignSetup;
using Mimera.Htpd.Gui.Component.PhysicalLayout;
using Mimera.Htpd.Gui.Component.TypeOfStudy;
using Mimera.Htpd.Gui.Controls;
using Mimera.Htpd.Gui.DataProviders;
using Mimera.Htpd.MLC;
using Mimera.Htpd.PDC;
using Xunit;

namespace Mimera.Htpd.Tests
{
    // The Type of Study, Experimental Design and Plate Layout views on a new workspace from the shipped configuration.
    public class StudyAndDesignViewTests
    {
        static T[] Find<T>(Control c) where T : Control
        {
            // Every descendant of type T, excluding c itself, each parent before its children; the
            // search also continues inside a matching control.
            return c.Controls.Cast<Control>().SelectMany(x => (x is T ? new[] { (T)x } : new T[0]).Concat(Find<T>(x))).ToArray();
        }

        static TypeOfStudyDataProvider StudyStep(out Workspace ws, out TypeOfStudyViewControl view)
        {
            ConfigDataLocation.BasePath = AppDomain.CurrentDomain.BaseDirectory;
            // StateMachine.Instance is shared by all tests, so it is reset before each new
            // workspace is made.
            StateMachine.Instance.Reset();
            ws = WorkspaceService.CreateNew();
            var p = new TypeOfStudyDataProvider(ws);
            view = new TypeOfStudyViewControl();
            // The view is handed back still alive; the caller saves through the provider and then
            // disposes the view.
            view.Init(p);
            return p;
        }

        // A new workspace whose Type of Study step was left with its defaults (Generic study, G96, 4 x 4 design).
        static Workspace NewWorkspace()
        {
            Workspace ws;
            TypeOfStudyViewControl view;
            StudyStep(out ws, out view).SaveToWorkspace();
            view.Dispose();
            return ws;
        }

        // A new workspace whose Type of Study step was left with the given study and its first plate.
        static Workspace ChooseStudy(int study)
        {
            Workspace ws;
            TypeOfStudyViewControl view;
            TypeOfStudyDataProvider p = StudyStep(out ws, out view);
            using (view)
            {
                // The study index is a position among the StudyItemControls in control order; the
                // first plate of the first plate list is chosen.
                Find<StudyItemControl>(view)[study].Selected = true;
                Find<PlateTypeSelectionControl>(view)[0].Controls.OfType<ListBox>().Single().SelectedIndex = 0;
                // What MainControl does when the user leaves the step.
                Assert.True(p.SaveToWorkspace());
            }
            return ws;
        }

        [Fact]
        public void ChoosingStudyAndPlateInTheViewStoresThem()
        {
            // Study 2 is the resin screening study with plate RS96; saving sets both existence
            // flags and marks the workspace dirty.
            Workspace ws = ChooseStudy(2);
            Assert.Equal("Resin screening study", ws.Study.Name);
            Assert.Equal("RS96", ws.PlateType.Code);
            Assert.True(StateMachine.Instance.GetState(StateProperty.TypeOfStudyExists));
            Assert.True(StateMachine.Instance.GetState(StateProperty.PlateTypeExists));
            Assert.True(StateMachine.Instance.WorkspaceIsDirty);
        }

        [Fact]
        public void IsothermStudyListsItsDesign()
        {
            Workspace ws = ChooseStudy(0);
            // The hidden plate factor Resin is no user factor, so the one-factor isotherm design fits.
            using (var d = new ExperimentalDesignSelectionDataProvider(ws))
                Assert.Equal("Isotherm 4 x 6 resin volumes", d.Designs.Single().Name);
        }

        [Fact]
        public void RefusingTheStudyChangeKeepsStudyAndDesign()
        {
            Workspace ws = NewWorkspace();
            // Kept to check that the very same design object survives the refusal.
            ExpDesign design = ws.ExperimentalDesign;
            var p = new TypeOfStudyDataProvider(ws);
            bool asked = false;
            using (var view = new TypeOfStudyViewControl())
            using (var timer = new Timer { Interval = 200 })
            {
                view.Init(p);
                Find<StudyItemControl>(view)[2].Selected = true;
                // Closing the question without Yes refuses the change.
                timer.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) { asked = true; f.Close(); } };
                // The tick fires while SaveToWorkspace waits on the question; the form list is
                // copied first because closing forms changes Application.OpenForms.
                timer.Start();
                // Saving reports false when the change is refused.
                Assert.False(p.SaveToWorkspace());
            }
            Assert.True(asked);
            Assert.Equal("Generic study", ws.Study.Name);
            Assert.Same(design, ws.ExperimentalDesign);
        }

        [Fact]
        public void DesignBecomesValidOnlyWhenEveryFactorHasLevels()
        {
            Workspace ws = NewWorkspace();
            var p = new ExperimentalDesignDataProvider(ws);
            using (var view = new ExperimentalDesignViewControl())
            {
                view.Init(p);
                // The Factor 2 box holds more than one combo box; the factor choice is the one
                // that lists Elution volume.
                ComboBox factor2 = Find<ComboBox>(Find<ExperimentalFactorSelectionControl>(view).Single(f => f.BoxName == "Factor 2")).First(c => c.Items.Contains("Elution volume"));
                factor2.SelectedItem = "Elution volume";
                Assert.Equal(new[] { "Sample concentration", "Elution volume" }, ws.ExperimentalDesign.Factors.Select(f => f.Name));
                // The design keeps its 4 x 4 full factorial name with the new second factor.
                Assert.Equal("4 x 4 full factorial", ws.ExperimentalDesign.Name);

                FactorLevelsDataProvider[] levels = p.FactorLevelsDataProvider.Providers;
                for (int i = 0; i < 2; i++)
                {
                    // What the level dialog does on OK after a range is typed.
                    using (IExperimentalFactorConfig config = levels[i].ConfigDataProvider)
                    {
                        config.RangeMin = 1;
                        config.RangeMax = 4;
                        levels[i].UpdateFactorLevelValues(config);
                    }
                    // Validity needs both factors' levels: false after factor 1, true after factor
                    // 2.
                    Assert.Equal(i == 1, StateMachine.Instance.GetState(StateProperty.DesignIsValid));
                }
            }
        }

        [Fact]
        public void SelectingAnotherLayoutRedrawsThePlateMapWithItsConditions()
        {
            Workspace ws = NewWorkspace();
            // numbers is the map's private per-well grid, indexed [row][column].
            FieldInfo numbers = typeof(PlateLayoutDisplayControl).GetField("numbers", BindingFlags.NonPublic | BindingFlags.Instance);
            using (var view = new PlateLayoutViewControl())
            {
                view.Init(new PlateLayoutDataProvider(ws));
                var map = Find<PlateLayoutDisplayControl>(view)[0];
                // The first view shows factor 1: in blocks of three columns, then in pairs of rows.
                Assert.Equal(3, ((int[][])numbers.GetValue(map))[7][11]);
                // Choosing layout 1 stores it in the design and redraws the map from a new grid.
                Find<PlateLayoutSelectionControl>(view)[0].Controls.OfType<ListBox>().Single().SelectedIndex = 1;
                int[][] after = (int[][])numbers.GetValue(map);
                Assert.Equal("Rows x columns", ws.ExperimentalDesign.SelectedPlateLayout.Name);
                // In Rows x columns every well shows row / 2, so rows A and B give 0 and G and H
                // give 3; e.g. w = 95 is row 7, 7 / 2 = 3.
                Assert.All(Enumerable.Range(0, 96), w => Assert.Equal(w / 12 / 2, after[w / 12][w % 12]));
                Assert.True(StateMachine.Instance.GetState(StateProperty.PlateLayoutExists));
            }
        }

        [Fact]
        public void ImportedLayoutFileIsCheckedAndItsLevelCombinationsListed()
        {
            string path = Path.GetTempFileName();
            // GetTempFileName leaves an empty file at the path, and it is rewritten before each
            // validation, so the provider reads whatever the file holds when validation runs.
            using (var p = new CustomDesignDataProvider { SourceFilePath = path, Factors = 2, Replicates = "1" })
            {
                File.WriteAllText(path, "Row\tColumn\tConc\tVol\r\n\t1\t1\t2\r\nA\t2\t2\t1\r\n");
                // The empty Row name on the second line is the only error reported.
                Assert.Equal(new[] { "Row name  is invalid. Only A to H is valid row names." }, p.DoSetupValidation());
                // Levels 1 and 23 in A1 and A3, 12 and 3 in A2: two combinations.
                File.WriteAllText(path, "Row\tColumn\tConc\tVol\r\nA\t1\t1\t23\r\nA\t2\t12\t3\r\nA\t3\t1\t23\r\n");
                Assert.Empty(p.DoSetupValidation());
                p.SelectedViewIndex = Array.IndexOf(p.Views, CustomDesignDataProvider.ConditionsViewName);
                // Well counts per combination, sorted: one well for (12, 3) and two for (1, 23).
                Assert.Equal(new[] { 1, 2 }, p.ValidationDataTable.Rows.Cast<DataRow>().Select(r => (int)r["Number of wells"]).OrderBy(n => n));
            }
            File.Delete(path);
        }
    }
}
