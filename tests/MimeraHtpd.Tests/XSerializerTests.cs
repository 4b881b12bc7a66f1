/*
 * Round-trips typed values through XSerializeWriter and XSerializeReader. The writer adds
 * attributes to its current node, so the step element is made current before its attributes and
 * text are set, and SetPreviousNode steps back to the root. The reader starts on the root, and
 * SetCurrentNode moves into a named child, returning false when there is none; the typed reads
 * parse the stored text.
 */
using System.IO;
using Mimera.Htpd.XSerializer;
using Xunit;

namespace Mimera.Htpd.Tests
{
    public class XSerializerTests
    {
        [Fact]
        public void ValuesWrittenToFileReadBackTheSame()
        {
            string path = Path.GetTempFileName();
            using (var writer = new XSerializeWriter())
            {
                writer.CreateRootElement("workspace");
                writer.CreateAttribute("name").Value = "Study 1";
                writer.CurrentNode = writer.CreateElement("step");
                writer.CreateAttribute("repeat").Value = "3";
                writer.CreateAttribute("volume").Value = "2.5";
                writer.CreateAttribute("done").Value = "True";
                // The value is written in lower case, yet the enum read below still expects
                // DayOfWeek.Monday.
                writer.CreateAttribute("day").Value = "monday";
                writer.CurrentNode.InnerText = "42";
                writer.SetPreviousNode();
                writer.Save(path);
            }
            using (var reader = new XSerializeReader(path))
            {
                Assert.Equal("Study 1", reader.ReadAttributeString("name"));
                Assert.True(reader.SetCurrentNode("step"));
                Assert.Equal(3, reader.ReadAttributeInt32("repeat"));
                Assert.Equal(2.5f, reader.ReadAttributeSingle("volume"));
                Assert.True(reader.ReadAttributeBoolean("done"));
                Assert.Equal(System.DayOfWeek.Monday, reader.ReadAttributeEnum("day", typeof(System.DayOfWeek)));
                Assert.Equal(42, reader.ReadElementInt32());
                // A missing attribute reads as 0 rather than throwing.
                Assert.Equal(0, reader.ReadAttributeInt32("missing"));
                Assert.False(reader.SetCurrentNode("nothing"));
            }
            File.Delete(path);
        }
    }
}
