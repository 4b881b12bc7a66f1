/*
 * Exercises the services that work over the workspace model: file save and load, design
 * validation, the standard-curve fit, the AIModelService fit, the mass table, and reading a custom
 * layout file. SmallWorkspace builds one workspace shared by several tests. It has a two-level pH
 * factor, three protocol steps that each carry a volume, and concentration data only in well A1,
 * so the mass table's numbers can be worked out by hand. Prop gives every property it makes a
 * numerical custom type with a µL unit.
 */
using System.Data;
using System.IO;
using System.Xml;
using Mimera.Htpd.MLC;
using Mimera.Htpd.PDC;
using Xunit;

namespace Mimera.Htpd.Tests
{
    public class PDCTests
    {
        /// <summary>
        /// Collection is enabled and data items are keyed by this full text with its unit, while
        /// the collection type itself is created from the bare "Product conc".
        /// </summary>
        const string Conc = "Product conc (µg/µL)";

        static Property Prop(string name, string value)
        {
            return new Property(PropertyType.CreateNumericalCustomType(name, "µL")) { Value = value };
        }

        // pH varied in loading (A1: 5, A2: 7); loading, wash and elution collect concentration, A1 holds data.
        static Workspace SmallWorkspace()
        {
            var plate = new PlateType("Plate", "P", 8, 12, new[] { "Generic" }, PhysicalPlateTypes.Generic);
            plate.Properties.Add(Prop("Resin", "10"));
            var layout = new XmlDocument();
            // pH occupies wells A1 (level 1) and A2 (level 2) through factor id 1.
            layout.LoadXml("<layout name='L'><description/><factors><factor id='1'><well row='A' column='1' level='1'/><well row='A' column='2' level='2'/></factor></factors></layout>");
            var setup = new FactorLevelSetup(1);
            for (int i = 1; i <= 2; i++)
            {
                var level = new FactorLevel(i, 1);
                // 3 + 2 * i gives 5 for level 1 and 7 for level 2.
                level.FieldValues[0] = (3 + 2 * i).ToString();
                setup.AddFactorValue(level);
            }
            var pH = new Factor(PropertyType.CreateNumericalCustomType("pH", ""), ExpProtocolStepTypes.Loading, false) { PlaceholderId = 1 };
            var design = new ExpDesign(new ExpDesignType("D", "", PhysicalPlateTypes.Generic, "1", new[] { new FactorPlaceholder(1, 2) }, new[] { new PlateLayout(layout) }, true),
                0, new[] { pH }, new[] { setup });
            var ws = new Workspace { PlateType = plate, ExperimentalDesign = design };
            ws.ExperimentalProtocol.AddCollectionDataType(new CollectionDataType(DataType.Concentration, "Product conc"));
            var steps = new[] { ExpProtocolStepTypes.Loading, ExpProtocolStepTypes.Wash, ExpProtocolStepTypes.Elution };
            var props = new[] { Prop("Sample volume", "200"), Prop("Wash volume", "100"), Prop("Elution volume", "50") };
            // These are the A1 concentrations for loading, wash and elution, paired by index with
            // the steps and their volume properties.
            var concs = new[] { 0.5f, 0.1f, 4f };
            for (int i = 0; i < 3; i++)
            {
                var step = new ExpProtocolStep(steps[i]);
                step.Properties.Add(props[i]);
                step.EnableDataCollection(Conc);
                ws.ExperimentalProtocol.AddStep(step);
                var data = new ExpDataFromStep(steps[i], 1) { DataTypeForAnalysis = Conc };
                data.AddDataItem(Conc);
                // Only row 0, column 0 (well A1) gets a value; every other cell stays as
                // CreateEmptyMatrix leaves it.
                float[][] points = DataMatrix.CreateEmptyMatrix(8, 12);
                points[0][0] = concs[i];
                data.DefaultDataItem.CollectionMatrix.SetDataPoints(points);
                ws.ExperimentalData.Add(data);
            }
            // This is added to the loading step after the loop; the expected loaded total of 400
            // equals this 2 times the 200 sample volume.
            ws.ExperimentalProtocol.Steps[0].Properties.Add(Prop("Sample concentration", "2"));
            return ws;
        }

        [Fact]
        public void SavedWorkspaceLoadsWithDesignProtocolAndData()
        {
            var ws = SmallWorkspace();
            // SaveWorkspaceToFile writes to the workspace's own FilePath, so the path is set
            // first.
            ws.FilePath = Path.GetTempFileName();
            WorkspaceService.SaveWorkspaceToFile(ws);
            var back = WorkspaceService.LoadWorkspaceFromFile(ws.FilePath);
            // Level 2 of pH is 7, from 3 + 2 * 2.
            Assert.Equal("7", back.ExperimentalDesign.GetFactorLevelSetup(back.ExperimentalDesign.GetFactor("pH")).GetFactorLevel(2).FieldValues[0]);
            Assert.Equal("100", back.ExperimentalProtocol.GetStep(ExpProtocolStepTypes.Wash, 1).GetProperty("Wash volume").Value);
            Assert.Equal(4f, back.ExperimentalData.Get(ExpProtocolStepTypes.Elution, 1).GetDataItem(Conc).CollectionMatrix.GetDataPoint(0, 0));
            // Plain text that is not XML raises the same WorkspaceLoadingException as the
            // well-formed non-workspace file in the GUI test.
            File.WriteAllText(ws.FilePath, "not a workspace");
            Assert.Throws<WorkspaceLoadingException>(() => WorkspaceService.LoadWorkspaceFromFile(ws.FilePath));
            File.Delete(ws.FilePath);
        }

        [Fact]
        public void ValidationRejectsNewWorkspaceAndAcceptsSetOne()
        {
            Assert.False(new ValidationService(new Workspace()).CheckIfDesignIsValid());
            var ws = SmallWorkspace();
            var service = new ValidationService(ws);
            Assert.True(service.CheckIfDesignIsValid());
            Assert.True(service.CheckIfSomeMassDataExists());
            // Values[0] is the pH setup; a non-number in a numerical factor makes the design
            // invalid, and the service sees the change because it holds the same workspace object.
            ws.ExperimentalDesign.Values[0].GetFactorLevel(1).FieldValues[0] = "five";
            Assert.False(service.CheckIfDesignIsValid());
        }

        [Fact]
        public void StandardCurveFitRecoversLine()
        {
            // Points are paired cell by cell. The pair with a NaN concentration (absorbance 9) and
            // the pair with a NaN absorbance (concentration 3) drop out. That leaves (0, 0.1), (1,
            // 0.6), (2, 1.1) and (4, 2.1), all on absorbance = 0.5 × conc + 0.1, hence slope 0.5,
            // intercept 0.1, R2 of 1 and four flat points.
            var plotter = new PlotterService
            {
                ConcentrationSeries = new[] { new[] { 0f, 1f, float.NaN }, new[] { 2f, 4f, 3f } },
                AbsorbanceSignal = new[] { new[] { 0.1f, 0.6f, 9f }, new[] { 1.1f, 2.1f, float.NaN } }
            };
            plotter.PerformCalculations();
            Assert.Equal(0.5, plotter.Slope, 5);
            Assert.Equal(0.1, plotter.Intercept, 5);
            Assert.Equal(1.0, plotter.R2, 5);
            Assert.Equal(4, plotter.FlatDataPoints.Length);
        }

        [Fact]
        public void LangmuirFitRecoversParameters()
        {
            var service = new AIModelService(PreDictorPlate.AccessibleFilterLiquidVolume, PreDictorPlate.AccessibleGelVolumeFraction);
            var dataSet = new AIDataSet("C", AIDataSet.Type.Flowthrough, 200, 400);
            // Each measurement is generated by the service's own model with parameters 40 and 0.2,
            // so the fit is expected to return them to the stated decimals.
            foreach (double gel in new[] { 2.0, 5.0, 10.0, 20.0 })
                dataSet.AddMeasurement(gel, service.GetFlowthroughMass(400, 200, gel, new[] { 40.0, 0.2 }));
            double[] fit = service.FitModelParameters(dataSet);
            Assert.Equal(40.0, fit[0], 2);
            Assert.Equal(0.2, fit[1], 3);
            // Nothing bound on a fifth resin volume gives Q = 0; the estimate leaves that point out.
            dataSet.AddMeasurement(1.0, 400);
            double[] estimate = service.EstimateModelParameters(dataSet);
            Assert.Equal(40.0, estimate[0], 2);
            Assert.Equal(0.2, estimate[1], 3);
        }

        [Fact]
        public void MassTableGivesMassesOfWell()
        {
            Assert.True(ExpProtocolService.IsDataCollectionPossible(ExpProtocolStepTypes.Loading));
            Assert.False(ExpProtocolService.IsDataCollectionPossible(ExpProtocolStepTypes.Equilibration));
            // Row 0 is expected to be well A1, since its pH is level 1's 5.
            DataTable table = new MassTableService(SmallWorkspace()).CreateMassTable(false);
            DataRow a1 = table.Rows[0];
            Assert.Equal(5f, a1["pH - Loading"]);
            // Each expected total equals concentration times volume: 2 × 200 = 400 loaded, 0.5 ×
            // 200 = 100 flowthrough, 0.1 × 100 = 10 wash and 4 × 50 = 200 eluted, and 200 divided
            // by the resin's 10 gives the 20 in the BC elution column.
            Assert.Equal(400f, a1[MassTableService.COLNAME_LOADED_TOTAL]);
            Assert.Equal(100f, a1[MassTableService.COLNAME_FLOWTHROUGH_TOTAL]);
            Assert.Equal(10f, a1[MassTableService.COLNAME_WASH_TOTAL]);
            Assert.Equal(200f, a1[MassTableService.COLNAME_ELUTION_TOTAL]);
            Assert.Equal(20f, a1[MassTableService.COLNAME_BC_ELUTION]);
        }

        [Fact]
        public void CustomLayoutFileWithCrLfReadsClean()
        {
            string path = Path.GetTempFileName();
            // The file is tab-separated with CRLF endings, and Set and Well head the first two
            // columns, so only pH comes back as a factor; its value must also come back without a
            // trailing carriage return.
            File.WriteAllText(path, "Set\tWell\tpH\r\nA\t1\t7.5\r\n");
            CustomDesign design = CustomDesignService.ReadCustomPlateLayoutFile(path);
            Assert.Equal(new[] { "pH" }, design.FactorNames);
            Assert.Equal("7.5", design.DesignItems[0].Level);
            File.Delete(path);
        }
    }
}
