/*
 * Tests the workspace model's XML persistence and its data containers. The round-trip test builds
 * a workspace that touches plate properties, a study factor, a design with a plate layout, a
 * protocol with a repeated step and data collection, a measured matrix with a NaN and an
 * exclusion, and a calibration. It then saves the workspace, reads it back and saves it again.
 * Identical text from both saves shows nothing is lost or written differently, and spot checks
 * confirm the values land on the right objects. The other tests check step ordering in ExpData and
 * how exclusions hide points without erasing them.
 */
using System.IO;
using System.Linq;
using System.Xml;
using Mimera.Htpd.MLC;
using Mimera.Htpd.XSerializer;
using Xunit;

namespace Mimera.Htpd.Tests
{
    public class MLCTests
    {
        /// <summary>
        /// The writer is disposed after saving; the caller owns the returned file and deletes it.
        /// </summary>
        static string Save(Workspace ws)
        {
            string path = Path.GetTempFileName();
            using (var writer = new XSerializeWriter()) { ws.Serialize(writer); writer.Save(path); }
            return path;
        }

        [Fact]
        public void WorkspaceWrittenToFileReadsBackWhole()
        {
            // One field is a selection with choices A and B, and the other is numerical with a µL
            // unit; the selection's choices are checked again after the round trip.
            var resin = new PropertyType("Resin", "Resin in wells", new[] {
                new PropertyFieldType("name", PropertyDataType.Selection, "", new[] { "A", "B" }, "A", 0),
                new PropertyFieldType("volume", PropertyDataType.Numerical, "µL", new string[0], "2", 1) }, false);
            var plate = new PlateType("Plate 96", "P96", 8, 12, new[] { "Generic" }, PhysicalPlateTypes.Generic);
            var resinValue = new Property(resin);
            resinValue.SetValue("name", "B");
            resinValue.SetValue("volume", "2.5");
            plate.Properties.Add(resinValue);
            var study = new StudyType("Study", "A study", true, PhysicalPlateTypes.Generic);
            study.AddFactor(new StudyTypeFactor("Sample volume", ExpProtocolStepTypes.Loading));
            var layout = new XmlDocument();
            // Factor 1 sits at two wells, A1 at level 1 and A2 at level 2; placeholder id 1 links
            // this layout factor to the design's Factor through FactorPlaceholder(1, 2) and
            // PlaceholderId = 1.
            layout.LoadXml("<layout name='L1'><description/><factors><factor id='1'><well row='A' column='1' level='1'/><well row='A' column='2' level='2'/></factor></factors></layout>");
            var volume = PropertyType.CreateNumericalCustomType("Sample volume", "µL");
            var setup = new FactorLevelSetup(1);
            var level = new FactorLevel(1, 1);
            // Level 1 of the factor holds 100, which the test later reads back by looking the
            // factor up by name.
            level.FieldValues[0] = "100";
            setup.AddFactorValue(level);
            var design = new ExpDesign(new ExpDesignType("D1", "Design", PhysicalPlateTypes.Generic, "1", new[] { new FactorPlaceholder(1, 2) }, new[] { new PlateLayout(layout) }, true),
                0, new[] { new Factor(volume, ExpProtocolStepTypes.Loading, false) { PlaceholderId = 1 } }, new[] { setup });
            var ws = new Workspace { PlateType = plate, Study = study, ExperimentalDesign = design };
            var conc = new CollectionDataType(DataType.Concentration, "Product conc");
            ws.ExperimentalProtocol.AddCollectionDataType(conc);
            foreach (var type in new[] { ExpProtocolStepTypes.Equilibration, ExpProtocolStepTypes.Loading, ExpProtocolStepTypes.Elution })
                ws.ExperimentalProtocol.AddStep(new ExpProtocolStep(type) { Name = type.ToString() });
            // Index 1 is the loading step, the second of the three steps added.
            var load = ws.ExperimentalProtocol.Steps[1];
            load.Repeat = 2;
            load.Properties.Add(new Property(volume) { Value = "200" });
            load.EnableDataCollection(conc.Name);
            // This data is added as Loading 2 but read back as Loading 1, consistent with the
            // renumbering that the ordering test expects.
            var data = new ExpDataFromStep(ExpProtocolStepTypes.Loading, 2) { DataTypeForAnalysis = conc.Name };
            data.AddDataItem(conc.Name);
            // The matrix keeps a NaN point, so the round trip must preserve it; xUnit compares
            // floats with Equals, under which NaN equals NaN.
            data.DefaultDataItem.CollectionMatrix.SetDataPoints(new[] { new[] { 0.5f, float.NaN }, new[] { 1.25f, 3f } });
            // This index form of the call marks row 1, column 0, the 1.25 point, as excluded.
            data.DefaultDataItem.CollectionMatrix.SetExclusionState(1, 0, true);
            data.DefaultDataItem.BlankMatrix.FixedBlankLevel = 0.05f;
            ws.ExperimentalData.Add(data);
            ws.Calibrations.Add(new Calibration("IgG", conc.Name) { CalibrationFactor = 1.5, AbsorbanceSignal = new[] { new[] { 0.1f, 0.2f } } });

            string path = Save(ws);
            var back = new Workspace();
            using (var reader = new XSerializeReader(path)) back.Deserialize(reader);
            // Saving the read-back copy and comparing its text with the first file detects any
            // field that is dropped or written differently.
            string again = Save(back);

            Assert.Equal(File.ReadAllText(path), File.ReadAllText(again));
            // The property is looked up as "resin" though it is named "Resin", so the test expects
            // case-insensitive lookup; the same holds for "sample volume" below.
            Assert.Equal("2.5", back.PlateType.GetProperty("resin").GetValue("volume"));
            Assert.Equal(new[] { "A", "B" }, back.PlateType.Properties[0].Type.Fields[0].Choices);
            Assert.Equal("Study", back.Study.Name);
            Assert.Equal("100", back.ExperimentalDesign.GetFactorLevelSetup(back.ExperimentalDesign.GetFactor("Sample volume")).GetFactorLevel(1).FieldValues[0]);
            var step = back.ExperimentalProtocol.GetStep(ExpProtocolStepTypes.Loading, 2);
            Assert.Equal("200", step.GetProperty("sample volume").Value);
            // The literal has to be the name that EnableDataCollection received through conc.Name.
            Assert.True(step.IsDataCollectionEnabled("Product conc (µg/µL)"));
            Assert.Equal(2, back.ExperimentalProtocol.GetSteps(ExpProtocolStepTypes.EqLoad).Length);
            var matrix = back.ExperimentalData.Get(ExpProtocolStepTypes.Loading, 1).GetDataItem(conc.Name);
            Assert.Equal(new[] { new[] { 0.5f, float.NaN }, new[] { 1.25f, 3f } }, matrix.CollectionMatrix.GetDataPoints());
            Assert.True(matrix.CollectionMatrix.IsExcluded(1, 0));
            Assert.Equal(0.05f, matrix.BlankMatrix.FixedBlankLevel);
            Assert.Equal(1.5, back.Calibrations.Get("IgG", conc.Name).CalibrationFactor);
            File.Delete(path);
            File.Delete(again);
        }

        [Fact]
        public void ExpDataKeepsStepsInProtocolOrder()
        {
            var data = new ExpData();
            data.AddRange(new[] { new ExpDataFromStep(ExpProtocolStepTypes.Elution, 1), new ExpDataFromStep(ExpProtocolStepTypes.Loading, 5),
                new ExpDataFromStep(ExpProtocolStepTypes.Equilibration, 1), new ExpDataFromStep(ExpProtocolStepTypes.Loading, 2) });
            // The input is unordered and numbers its loading entries 5 and 2; the expected list is
            // in protocol order, with the loading numbers renumbered to 1 and 2.
            Assert.Equal(new[] { "Equilibration1", "Loading1", "Loading2", "Elution1" }, data.Cast<ExpDataFromStep>().Select(s => s.StepType + "" + s.Number));
            // Deleting steps that hold no data leaves the data of their neighbours.
            data.Delete(ExpProtocolStepTypes.Elution, 2, 1);
            data.Delete(ExpProtocolStepTypes.Loading, 3);
            Assert.Equal(4, data.Count);
        }

        [Fact]
        public void ExcludedPointsAreNaNWhileStoredDataStays()
        {
            var matrix = new CollectionDataMatrix();
            matrix.SetDataPoints(new[] { new[] { 1f, 2f }, new[] { 3f, 4f } });
            // Row letter B with 1-based column 2 addresses the same cell as indices (1, 1), the
            // value 4.
            matrix.SetExclusionState("B", 2, true);
            // Only the outlier-free view turns the excluded 4 into NaN; GetDataPoint below still
            // returns the stored value.
            Assert.Equal(new[] { new[] { 1f, 2f }, new[] { 3f, float.NaN } }, matrix.GetDataPointsWithOutliersRemoved());
            Assert.Equal(4f, matrix.GetDataPoint(1, 1));
        }
    }
}
