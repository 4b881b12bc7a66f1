/*
 * Writes small files to the temp folder and feeds them to the data-import parsers and the template
 * broker. A SoftMax export, a Tecan export and a plain tab-separated matrix must each give the
 * expected float matrices. A cell that is no number must raise FormatException. A template with a
 * wrong factor id is rejected when asked for directly and skipped when its folder is listed.
 */
using System;
using System.IO;
using System.Linq;
using Mimera.Htpd.DMC;
using Xunit;

namespace Mimera.Htpd.Tests
{
    public class DMCTests
    {
        static string Write(string text, string ext = ".txt")
        {
            // Appending ext gives a new path that ends in that extension, and WriteAllText creates
            // the file.
            string path = Path.GetTempFileName() + ext;
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Gives row r of a grid numbered row by row, so Cells(1, 3) gives "3\t4\t5".
        /// </summary>
        static string Cells(int row, int columns) => string.Join("\t", Enumerable.Range(0, columns).Select(c => (row * columns + c).ToString()));

        [Fact]
        public void SoftMaxExportGivesNameWellsAndMatrixUnderWavelength()
        {
            string text = "##BLOCKS= 1\r\nPlate:\tP1\t1.3\tPlateFormat\tEndpoint\tAbsorbance\tRaw\tFALSE\t1\t\t\t\t\t\t1\t280\t1\t12\t96\t1\t8\r\n\tTemperature(C)\t"
                + string.Join("\t", Enumerable.Range(1, 12)) + "\r\n"
                + string.Concat(Enumerable.Range(0, 8).Select(r => "\t" + (r == 0 ? "23.5" : "") + "\t" + Cells(r, 12) + "\r\n"));
            string path = Write(text);
            Assert.True(ParserText.IsSoftMaxFile(path));
            var data = ParserSoftMax.Parse(path);
            Assert.Equal("P1", data.Name);
            Assert.Equal(96, data.NumberOfWells);
            Assert.Equal(new[] { "280" }, data.Wavelengths);
            // Row r, column c must hold r * 12 + c, as written by Cells. The matrix is keyed by
            // the wavelength from the plate line.
            Assert.Equal(Enumerable.Range(0, 8).Select(r => Enumerable.Range(0, 12).Select(c => (float)(r * 12 + c)).ToArray()).ToArray(), data["280"]);
        }

        [Fact]
        public void TecanExportGivesMatrix()
        {
            // The "<>" cell heads a row of column numbers, and each data row starts with its row
            // letter. The expected 1.5 shows that "1,5" is read with a comma as the decimal
            // separator.
            string path = Write("<>\t1\t2\t3\nA\t0.5\t1,5\t2\nB\t3\tNaN\t4\n");
            Assert.True(ParserText.IsTecanFile(path));
            var data = ParserTecan.Parse(path);
            Assert.Equal(6, data.NumberOfWells);
            Assert.Equal(new[] { new[] { 0.5f, 1.5f, 2f }, new[] { 3f, float.NaN, 4f } }, data[""]);
        }

        [Fact]
        public void PlainTextWithCrlfGivesMatrixWithSafeWordsAsNaN()
        {
            // The empty line between rows is skipped. "#VALUE!", "Blank" and the empty last cell
            // all give NaN, and two rows of three give six wells.
            var data = ParserText.ParseFromFile(Write("1\t#VALUE!\t2.5\r\n\r\n3\tBlank\t\r\n"));
            Assert.Equal(new[] { new[] { 1f, float.NaN, 2.5f }, new[] { 3f, float.NaN, float.NaN } }, data[""]);
            Assert.Equal(6, data.NumberOfWells);
        }

        [Fact]
        public void CellThatIsNoNumberRaisesFormatException()
        {
            // "A" is neither a number nor a word read as NaN, so parsing this text throws.
            Assert.Throws<FormatException>(() => ParserText.ParseFromText("A\t1\t2\n"));
        }

        [Fact]
        public void TemplateWithFactorIdsOutOfOrderIsRejectedAndSkipped()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            string template = "<template><design name='{0}' replicates='1' type='Generic' preferred='True'><description>d</description><factors><factor id='{1}' levels='2'/></factors></design>"
                + "<layouts><layout name='L1'><description/><factors><factor id='1'><well row='A' column='1' level='1'/></factor></factors></layout></layouts></template>";
            // Good declares factor id 1, which the layout's well uses. Bad declares id 2 with the
            // same layout.
            File.WriteAllText(Path.Combine(dir, "good.tmpl"), string.Format(template, "Good", 1));
            File.WriteAllText(Path.Combine(dir, "bad.tmpl"), string.Format(template, "Bad", 2));
            Assert.Throws<InvalidConfigurationException>(() => TemplateBroker.GetExpDesignType(Path.Combine(dir, "bad.tmpl")));
            // Listing the folder skips the bad template instead of throwing, so only Good is
            // named.
            Assert.Equal(new[] { "Good" }, TemplateBroker.GetExpDesignTypes(dir).Select(d => d.Name));
            Directory.Delete(dir, true);
        }
    }
}
