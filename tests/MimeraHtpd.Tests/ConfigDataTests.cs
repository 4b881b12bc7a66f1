/*
 * Checks the configuration data shipped beside the test binaries. The study, plate, property and
 * design-type repositories must return the expected entries. For each study, a default design and
 * protocol must pass validation once every empty field is filled. The constructor sets the data
 * location before any repository call, NewWorkspace builds a workspace from the repositories, and
 * Fill completes the design between the two validation checks.
 */
using System.Linq;
using Mimera.Htpd.MLC;
using Mimera.Htpd.PDC;
using Xunit;

namespace Mimera.Htpd.Tests
{
    public class ConfigDataTests
    {
        public ConfigDataTests()
        {
            // xUnit creates a new instance for each test, so every test starts with the base path
            // at the output directory.
            ConfigDataLocation.BasePath = System.AppDomain.CurrentDomain.BaseDirectory;
        }

        private static Workspace NewWorkspace(string study)
        {
            var ws = new Workspace();
            // First throws if no shipped study has this name, so a renamed study fails here.
            ws.Study = StudyTypeRepository.StudyTypes().First(s => s.Name == study);
            // Each study has exactly one plate type, as asserted below, so index 0 is the only
            // choice.
            ws.PlateType = PlateTypeRepository.GetPlateTypes(ws.Study)[0];
            return ws;
        }

        private static void Fill(FactorLevelSetup setup)
        {
            foreach (FactorLevel level in setup.FactorValues)
            {
                for (int i = 0; i < level.FieldValues.Length; i++)
                    if (string.IsNullOrEmpty(level.FieldValues[i])) level.FieldValues[i] = level.Level.ToString();
                foreach (FactorLevelSetup dependent in level.DependentFactors) Fill(dependent);
            }
        }

        [Fact]
        public void RepositoriesListShippedTypes()
        {
            StudyType[] studies = StudyTypeRepository.StudyTypes();
            Assert.Equal(new[] { "Adsorption isotherm study", "Generic study", "Resin screening study" }, studies.Select(s => s.Name));
            // The single plate category must list the same studies in the same order.
            Assert.Equal(studies.Select(s => s.Name), StudyTypeRepository.GetPlateCategoryStudyType().PlateCategories.Single().PlateStudyTypes.Select(s => s.Name));
            Assert.Equal(3, PlateTypeRepository.Count);
            Assert.All(studies, s => Assert.Single(PlateTypeRepository.GetPlateTypes(s)));
            Assert.Equal(9, PropertyTypeRepository.GetPropertyTypes().Length);
            Assert.Equal("20", PlateTypeRepository.GetPlateTypeByCode("G96").GetProperty(FactorNames.Resin).Value);
            Assert.Equal("12", PlateTypeRepository.GetPlateTypeByCode("AI96").Factor.GetValue("", 5));
            Assert.Single(ExpDesignTypeRepository.GetDesignTypes(NewWorkspace("Generic study"), 1));
            Assert.Single(ExpDesignTypeRepository.GetDesignTypes(NewWorkspace("Generic study"), 2));
        }

        [Theory]
        [InlineData("Generic study")]
        [InlineData("Adsorption isotherm study")]
        [InlineData("Resin screening study")]
        public void DefaultDesignAndProtocolValidate(string study)
        {
            Workspace ws = NewWorkspace(study);
            ws.ExperimentalDesign = ExpDesignService.CreateDefaultExpDesign(ws);
            ExpProtocolService.CreateDefaultExpProtocol(ws);
            using (var validation = new ValidationService(ws))
            {
                // This check must fail before Fill, which only fills empty fields, and pass after
                // it.
                Assert.False(validation.CheckIfDesignIsValid());
                foreach (FactorLevelSetup setup in ws.ExperimentalDesign.Values) Fill(setup);
                Assert.True(validation.CheckIfDesignIsValid());
                Assert.True(validation.CheckIfPlateLayoutExists());
                Assert.True(validation.CheckIfProtocolIsValid());
                // Each of these three checks holds for exactly one study type.
                Assert.Equal(study == "Generic study", validation.CheckIfAtLeastTwoUserSelectedFactorsExist());
                Assert.Equal(study == "Adsorption isotherm study", validation.CheckIfAIEnabled());
                Assert.Equal(study == "Resin screening study", ExpConditionMap.HasRootFactorInDesign(ws.ExperimentalDesign));
            }
        }
    }
}
