/*
 * Before each test, the sample project is loaded into the static ChatMapperProjectHandler.Project.
 * XmlExporterPlugin is then run with an output path and an optional mode argument, and the XML it
 * writes is read back. Because this static project is shared state, the class sits in the "Open
 * project" collection, and xUnit does not run tests of one collection in parallel.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using VellaVio.ChatMapper;
using Xunit;
using XmlExporter;

namespace ChatMapper.Tests
{
    [Collection("Open project")]
    public class XmlExporterTests : IDisposable
    {
        private readonly string _file = SampleProject.Write();
        /// <summary>
        /// Serves as the folder for split and selected output, or with ".xml" appended as a single
        /// file. Dispose removes only the folder, so the single-file test deletes its own output.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public XmlExporterTests()
        {
            ChatMapperProjectHandler.Project = Project.Load(_file);
        }

        public void Dispose()
        {
            File.Delete(_file);
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        [Fact]
        public void ConsoleArgumentsWriteEveryConversation()
        {
            var output = _folder + ".xml";
            try
            {
                Assert.True(new XmlExporterPlugin().Run(output));
                // The sample has one conversation. Its first Field is expected to be the Title
                // "Greeting", and its first DialogNode, the root, to link to nodes 1 and 2.
                var convo = XDocument.Load(output).Root.Elements("Conversation").Single();
                Assert.Equal("Greeting", convo.Elements("Field").First().Value);
                Assert.Equal(new[] { "1", "2" }, convo.Elements("DialogNode").First().Elements("Link").Select(l => l.Attribute("DestinationDialogID").Value));
            }
            finally { File.Delete(output); }
        }

        [Fact]
        public void SplitWritesAFilePerConversationAndSelectedOnlyTheSelectedOne()
        {
            // "split" is expected to write one Conversation_<ID>.xml per conversation into the
            // folder. With SelectedConversation cleared, "Selected" should still succeed but write
            // no Conversation element.
            Assert.True(new XmlExporterPlugin().Run(_folder, "split"));
            Assert.True(File.Exists(Path.Combine(_folder, "Conversation_1.xml")));
            ChatMapperProjectHandler.SelectedConversation = null;
            Assert.True(new XmlExporterPlugin().Run(Path.Combine(_folder, "selected.xml"), "Selected"));
            Assert.Empty(XDocument.Load(Path.Combine(_folder, "selected.xml")).Root.Elements("Conversation"));
        }
    }
}
