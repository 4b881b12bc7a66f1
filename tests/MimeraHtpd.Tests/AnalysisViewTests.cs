/*
 * Builds small in-memory workspaces with known plate data and checks what the analysis data
 * providers and views compute from them. Ws is the shared builder. It writes layout XML that puts
 * each well on row A at one level per factor, then fills Loading, Wash and Elution steps whose
 * concentration matrices also use only row A. TwoFactors gives a two-by-two design with known
 * elution masses. Isotherms derives its well data from a Langmuir model, so a fit can be checked
 * against the model's own parameters. Each test builds a fresh provider or view over its workspace
 * and compares tables, series or fits with traced numbers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Mimera.Htpd.DMC;
using Mimera.Htpd.Gui;
using Mimera.Htpd.Gui.Component;
using Mimera.Htpd.Gui.Controls;
using Mimera.Htpd.Gui.DataProviders;
using Mimera.Htpd.MLC;
using Mimera.Htpd.PDC;
using Mimera.Htpd.Surface3D;
using Xunit;

namespace Mimera.Htpd.Tests
{
    public class AnalysisViewTests
    {
        /// <summary>
        /// Data item name used to enable collection on each step, to add each step's data item and
        /// as the analysis data type, so all three refer to the same item.
        /// </summary>
        const string Conc = "Product conc (µg/µL)";

        /// <summary>
        /// Every property made here is numerical with unit µL, whatever its name, and its value is
        /// kept as the given string.
        /// </summary>
        static Property Prop(string name, string value)
        {
            return new Property(PropertyType.CreateNumericalCustomType(name, "µL")) { Value = value };
        }

        // Wells A1.. hold levels[w][f] of each factor; loading (200 µL of 2 µg/µL), wash (no data) and elution (50 µL) collect concentration.
        static Workspace Ws(PhysicalPlateTypes type, Factor[] factors, string[][] values, int[][] levels, float[] loading, float[] elution)
        {
            // An 8 x 12 plate whose Resin property of 10 is the resin volume that turns elution
            // masses into binding capacities of a tenth of their size.
            var plate = new PlateType("Plate", "P", 8, 12, new[] { "Generic" }, type);
            plate.Properties.Add(Prop("Resin", "10"));
            // The layout is assembled as XML text: one factor element per factor, each listing
            // every well of levels with that well's level for the factor.
            string xml = "<layout name='L'><description/><factors>";
            var setups = new FactorLevelSetup[factors.Length];
            var holders = new FactorPlaceholder[factors.Length];
            for (int f = 0; f < factors.Length; f++)
            {
                // Placeholder ids, XML factor ids and level setup ids all use f + 1, so a factor,
                // its layout entry and its level values line up.
                factors[f].PlaceholderId = f + 1;
                // Well w goes to row A, column w + 1, so levels can describe at most 12 wells;
                // levels[w][f] is a 1-based index into values[f].
                xml += "<factor id='" + (f + 1) + "'>" + string.Concat(levels.Select((l, w) => "<well row='A' column='" + (w + 1) + "' level='" + l[f] + "'/>")) + "</factor>";
                setups[f] = new FactorLevelSetup(f + 1);
                for (int i = 0; i < values[f].Length; i++)
                {
                    // Level numbers start at 1 to match the levels written into the layout, and
                    // the value string goes into the level's first field.
                    var level = new FactorLevel(i + 1, 1);
                    level.FieldValues[0] = values[f][i];
                    setups[f].AddFactorValue(level);
                }
                holders[f] = new FactorPlaceholder(f + 1, values[f].Length);
            }
            var layout = new XmlDocument();
            layout.LoadXml(xml + "</factors></layout>");
            var ws = new Workspace { PlateType = plate, ExperimentalDesign = new ExpDesign(new ExpDesignType("D", "", type, "1", holders, new[] { new PlateLayout(layout) }, true), 0, factors, setups) };
            ws.ExperimentalProtocol.AddCollectionDataType(new CollectionDataType(DataType.Concentration, "Product conc"));
            // Steps, their volume properties and their data arrays are matched by index; the wash
            // entry is null, so the wash step gets a data item but no data points.
            var steps = new[] { ExpProtocolStepTypes.Loading, ExpProtocolStepTypes.Wash, ExpProtocolStepTypes.Elution };
            var props = new[] { Prop("Sample volume", "200"), Prop("Wash volume", "100"), Prop("Elution volume", "50") };
            var data = new[] { loading, null, elution };
            for (int i = 0; i < 3; i++)
            {
                var step = new ExpProtocolStep(steps[i]);
                step.Properties.Add(props[i]);
                step.EnableDataCollection(Conc);
                ws.ExperimentalProtocol.AddStep(step);
                var stepData = new ExpDataFromStep(steps[i], 1) { DataTypeForAnalysis = Conc };
                stepData.AddDataItem(Conc);
                if (data[i] != null)
                {
                    // Values go into row 0 of an empty 8 x 12 matrix, the row A wells the layout
                    // uses; an array longer than 12 would make CopyTo throw.
                    float[][] points = DataMatrix.CreateEmptyMatrix(8, 12);
                    data[i].CopyTo(points[0], 0);
                    stepData.DefaultDataItem.CollectionMatrix.SetDataPoints(points);
                }
                ws.ExperimentalData.Add(stepData);
            }
            // The sample concentration goes on protocol step 0 once all steps are in place.
            ws.ExperimentalProtocol.Steps[0].Properties.Add(Prop("Sample concentration", "2"));
            return ws;
        }

        static Factor Numeric(string name, ExpProtocolStepTypes step, bool hidden)
        {
            // A numerical factor with no unit, tied to the given step, with hidden passed straight
            // through.
            return new Factor(PropertyType.CreateNumericalCustomType(name, ""), step, hidden);
        }

        // pH 5/7 by NaCl 0/100, two replicates each: conditions 1 (A1, A2) 5/0, 2 (A5, A6) 5/100, 3 (A3, A4) 7/0, 4 (A7, A8) 7/100.
        // Elution masses 100, 200, 300, 300, 150, 250, 350, 450 µg; binding capacity on 10 µL resin a tenth of them.
        static Workspace TwoFactors()
        {
            // Wells pair up as 1-2, 3-4, 5-6 and 7-8; elution concentration times the 50 µL
            // elution volume gives the masses above, e.g. 2 µg/µL x 50 = 100 µg in A1.
            return Ws(PhysicalPlateTypes.Generic, new[] { Numeric("pH", ExpProtocolStepTypes.Loading, false), Numeric("NaCl", ExpProtocolStepTypes.Loading, false) },
                new[] { new[] { "5", "7" }, new[] { "0", "100" } },
                new[] { new[] { 1, 1 }, new[] { 1, 1 }, new[] { 2, 1 }, new[] { 2, 1 }, new[] { 1, 2 }, new[] { 1, 2 }, new[] { 2, 2 }, new[] { 2, 2 } },
                new[] { .5f, .5f, .6f, .6f, .7f, .7f, .8f, .8f }, new[] { 2f, 4, 6, 6, 3, 5, 7, 9 });
        }

        [Fact]
        public void ReplicatePlotGivesMeanAndSpreadAndExclusionReachesMassTable()
        {
            var ws = TwoFactors();
            var provider = new ReplicateViewDataProvider(ws);
            // The elution step is picked by its display name among the provider's steps.
            provider.SelectedStep = Array.IndexOf(provider.Steps, "Elution 1");
            // Condition 1 is A1 and A2 with 100 and 200 µg: mean 150, and sample standard
            // deviation sqrt((50² + 50²) / 1) ≈ 70.71.
            DataRow condition = provider.MainTable.Select("[Condition #]=1")[0];
            Assert.Equal(150f, condition["Mean (µg)"]);
            Assert.Equal(70.71068f, (float)condition["Standard deviation (µg)"], 4);

            // Excluding A1 leaves only A2's 200 µg in condition 1, and a mass table built
            // afterwards shows the same exclusion: row 0 (A1) has no elution total while row 1
            // (A2) keeps 200.
            provider.ExcludeDataPoint(new[] { new WellItem("A", 1) });
            Assert.Equal(200f, provider.MainTable.Select("[Condition #]=1")[0]["Mean (µg)"]);
            DataTable mass = new MassTableService(ws).CreateMassTable(true);
            Assert.True(mass.Rows[0].IsNull(MassTableService.COLNAME_ELUTION_TOTAL));
            Assert.Equal(200f, mass.Rows[1][MassTableService.COLNAME_ELUTION_TOTAL]);
        }

        // Each loaded mass (in 200 µL) on four resin volumes, Langmuir qmax 40 and K 0.2: well w holds resin level w / n + 1 and mass level w % n + 1.
        // Flow-through concentration is the free concentration; the eluate holds the bound mass in 50 µL.
        static Workspace Isotherms(params double[] masses)
        {
            // The model uses the plate's accessible filter liquid volume and gel volume fraction,
            // the same constants that set the liquid volume below.
            var model = new AIModelService(PreDictorPlate.AccessibleFilterLiquidVolume, PreDictorPlate.AccessibleGelVolumeFraction);
            // Four resin volumes in µL, and the Langmuir parameters qmax 40 and K 0.2 that the fit
            // test expects back.
            double[] gels = { 2, 5, 10, 20 }, parameters = { 40, 0.2 };
            // Resin volume varies slowest: with two masses, wells 0-1 have 2 µL and wells 2-3 have
            // 5 µL, matching levels w / n + 1 and w % n + 1.
            var wells = gels.SelectMany(g => masses.Select(m => new { g, m })).ToArray();
            // Free concentration is flow-through mass over all liquid in the well: the 200 µL
            // sample plus the filter liquid plus the liquid share of the resin.
            float[] free = wells.Select(w => (float)(model.GetFlowthroughMass(w.m, 200, w.g, parameters) / (200 + PreDictorPlate.AccessibleFilterLiquidVolume + w.g * PreDictorPlate.AccessibleGelVolumeFraction))).ToArray();
            // Bound mass over the 50 µL elution volume gives the eluate concentration.
            float[] bound = wells.Select(w => (float)(model.GetBoundMass(w.m, 200, w.g, parameters) / 50)).ToArray();
            // A sample concentration type whose only field has the SampleLoading data type in
            // µg/µL, used for the loading factor.
            var sample = new PropertyType("Sample concentration", "", new[] { new PropertyFieldType("", PropertyDataType.SampleLoading, "µg/µL", new string[0], "", 0) }, false);
            // Resin is a hidden factor of the General step; sample levels are mass / 200, e.g. 400
            // µg gives 2 µg/µL.
            return Ws(PhysicalPlateTypes.AI, new[] { new Factor(PropertyType.CreateNumericalCustomType("Resin", "µL"), ExpProtocolStepTypes.General, true), new Factor(sample, ExpProtocolStepTypes.Loading, false) },
                new[] { gels.Select(g => g.ToString()).ToArray(), masses.Select(m => (m / 200).ToString()).ToArray() },
                Enumerable.Range(0, wells.Length).Select(w => new[] { w / masses.Length + 1, w % masses.Length + 1 }).ToArray(), free, bound);
        }

        [Fact]
        public void AdsorptionIsothermFitsBackKnownLangmuirParameters()
        {
            // One mass on four resin volumes gives a single condition whose data comes exactly
            // from the model.
            var ws = Isotherms(400);
            // The fits are read from the workspace after this provider has been built over it.
            var provider = new AIDataProvider(ws);
            foreach (AIModelFit fit in new[] { ws.FlowthroughAIModelFit[0], ws.ElutionAIModelFit[0] })
            {
                // Both data sets are exact, so each fit must give qmax 40 to two places and K 0.2
                // to three.
                Assert.Equal(40, fit.Qmax, 2);
                Assert.Equal(0.2, fit.K, 3);
            }
            Assert.Equal(40f, (float)provider.AIConditions.Rows[0][AIModelService.COLNAME_QMAX_FLOWTHROUGH], 2);
            // The loading factor is a number in the AI table, as in the mass table the response plots join it with.
            Assert.Equal(2f, provider.AIConditions.Rows[0]["Sample concentration (µg/µL) - Loading"]);
        }

        [Fact]
        public void SortingTheIsothermTableKeepsTheChosenConditionSelectedAndPlotted()
        {
            // The view sits in a shown form so the grid lays out rows, columns and header
            // positions.
            using (var form = new Form())
            using (var view = new AdsorptionIsothermViewControl { Dock = DockStyle.Fill })
            {
                form.Controls.Add(view);
                view.Init(new AIDataProvider(Isotherms(400, 800)));
                form.Show();
                var grid = (DataGridView)view.Controls.Find("dgwMain", true).Single();
                var plot = (NPlot.Windows.PlotSurface2D)view.Controls.Find("plotIsotherms", true).Single();
                // Row 1 is condition 2, whose plot title ends in its 4 µg/µL.
                grid.CurrentCell = grid.Rows[1].Cells[0];
                Assert.EndsWith(": 4", plot.Title);
                // Conditions 1 (2 µg/µL) and 2 (4 µg/µL). A click on a header, as the user sorts by condition, largest first.
                DataGridViewColumn column = grid.Columns["Condition #"];
                // Row index -1 gives the column header's rectangle; a point 5 pixels inside it is
                // sent to the private mouse-down handler, as a real header click would be, before
                // the grid sorts.
                Rectangle header = grid.GetCellDisplayRectangle(column.Index, -1, false);
                typeof(AdsorptionIsothermViewControl).GetMethod("dgwMain_MouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(view, new object[] { grid, new MouseEventArgs(MouseButtons.Left, 1, header.X + 5, header.Y + 5, 0) });
                grid.Sort(column, ListSortDirection.Descending);
                // Lets queued messages run so any handling that follows the sort takes effect
                // before the checks.
                Application.DoEvents();
                // After the descending sort, condition 2 is the top row, yet it is still the only
                // selected row and the plot keeps its title.
                Assert.Equal(new[] { 2 }, grid.SelectedRows.Cast<DataGridViewRow>().Select(r => Convert.ToInt32(r.Cells["Condition #"].Value)));
                Assert.EndsWith(": 4", plot.Title);
            }
        }

        [Fact]
        public void IsothermDesignFromShippedTemplateHasNoRootFactor()
        {
            // Template and plate files are read from the templates folder beside the test
            // assembly.
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates");
            ExpDesign design = ExpDesignService.CreateExpDesign(TemplateBroker.GetExpDesignType(Path.Combine(dir, "Isotherm.tmpl")),
                PlateTypeRepository.GetPlateTypeFromFile(Path.Combine(dir, "Isotherm96.plate")), new[] { Numeric("Sample concentration", ExpProtocolStepTypes.Loading, false) });
            // Only Sample concentration was passed in; Resin comes from the template and follows
            // it.
            Assert.Equal(new[] { "Sample concentration", "Resin" }, design.Factors.Select(f => f.Name));
            Assert.DoesNotContain(design.Factors, f => f.IsRoot);
        }

        [Fact]
        public void ResponseCurveHoldsOnePointPerLevelForEachHeldFactorValue()
        {
            var provider = new ResponseCurveViewDataProvider(TwoFactors());
            // Y is the elution binding capacity, a tenth of each well's elution mass on the 10 µL
            // resin.
            provider.SelectedY = Array.IndexOf(provider.YAxisSelectionValues, MassTableService.COLNAME_BC_ELUTION);
            Assert.Equal("pH - Loading", provider.XAxisLabel);
            // The Y axis holds a response, which has no levels to name.
            Assert.Empty(provider.GetQualitativeColumnValues(false));
            // Mean series are grouped by the held NaCl value, in level order.
            var means = provider.GetDataSeries().Where(s => s.IsGroupMeanSeries).ToArray();
            Assert.Equal(new[] { "NaCl - Loading 0", "NaCl - Loading 100" }, means.Select(s => s.SeriesName));
            Assert.All(means, s => Assert.Equal(new[] { 5f, 7f }, s.XValues));
            // At NaCl 0, pH 5 is condition 1, (100 + 200) / 2 / 10 = 15, and pH 7 is condition 3,
            // (300 + 300) / 2 / 10 = 30.
            Assert.Equal(new[] { 15f, 30f }, means[0].YValues);
            // At NaCl 100, conditions 2 and 4 give (150 + 250) / 2 / 10 = 20 and (350 + 450) / 2 /
            // 10 = 40.
            Assert.Equal(new[] { 20f, 40f }, means[1].YValues);
        }

        [Fact]
        public void ResponseSurfaceBandsCoverTheDataRange()
        {
            var provider = new ResponseSurfaceViewDataProvider(TwoFactors());
            provider.SelectedZ = Array.IndexOf(provider.ZAxisSelectionValues, MassTableService.COLNAME_BC_ELUTION);
            Assert.Equal(new[] { "pH - Loading", "NaCl - Loading" }, new[] { provider.XAxisLabel, provider.YAxisLabel });
            float[][] points = provider.GetDataPoints();
            // One point per well rather than per condition, hence eight.
            Assert.Equal(8, points.Length);
            using (var legend = new SurfacePlotLegendControl())
            {
                legend.SetupContourLevels(provider.PlotOptions.Minimum, provider.PlotOptions.Maximum, (int)provider.PlotOptions.Steps);
                // The first and last levels are the lowest and highest well values, 100 / 10 and
                // 450 / 10.
                Assert.Equal(new[] { 10.0, 45.0 }, new[] { legend.ContourZLevels.First(), legend.ContourZLevels.Last() });
                // Points become a 3D set (x pH, y NaCl, z capacity) and are cut into regions
                // between consecutive contour levels.
                List<Polygon2D>[] bands = Surface.GetInterContourRegions(new PointSet(points.Select(p => new Point3D(p[0], p[1], p[2]))), legend.ContourZLevels);
                Point2D[] corners = bands.SelectMany(b => b).SelectMany(r => r.ToArray()).ToArray();
                // Band corners together must reach pH 5 to 7 and NaCl 0 to 100, so the bands leave
                // no part of the data range uncovered.
                Assert.Equal(new[] { 5.0, 7.0, 0.0, 100.0 }, new[] { corners.Min(c => c.X), corners.Max(c => c.X), corners.Min(c => c.Y), corners.Max(c => c.Y) });
            }
        }
    }
}
