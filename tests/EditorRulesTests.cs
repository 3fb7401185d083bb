/*
 * Tests of editor rules that are not part of the plugin API: console export, licence keys, marker
 * files, relative paths, folder copying, package import and conversation warnings. The constructor
 * makes a random folder under the temp path and Dispose deletes it with everything inside. Tests
 * that call SampleProject.Write delete that file themselves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using VellaVio.ChatMapper;
using VellaVio.ChatMapper.Interfaces;
using VellaVio.ChatMapper.PackageSystem;
using VellaVio.ChatMapper.Util;
using Xunit;

namespace ChatMapper.Tests
{
    public class EditorRulesTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public EditorRulesTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Counts its Run calls so that a test can check that no export ran.
        /// </summary>
        private class CountingExporter : IChatMapperExporter
        {
            public int Runs;
            public string Author { get { return "Test"; } }
            public string Description { get { return "Counts its runs."; } }
            public string Title { get { return "Count"; } }
            public string Version { get { return "1"; } }
            public bool Run(params object[] args) { Runs++; return true; }
        }

        [Fact]
        public void ConsoleExportReportsEachRefusal()
        {
            var project = SampleProject.Write();
            var exporter = new CountingExporter();
            var printed = new List<string>();
            try
            {
                // Every message goes to printed.Add; here the project file does not exist.
                Assert.False(CommandLine.Execute(new[] { "exe", project + ".gone", "Count" }, new[] { exporter }, printed.Add));
                Assert.False(CommandLine.Execute(new[] { "exe", project, "Other" }, new[] { exporter }, printed.Add));
                // With a null exporter list, even a name that exists elsewhere is reported as
                // unknown.
                Assert.False(CommandLine.Execute(new[] { "exe", project, "Count", "out.xml" }, null, printed.Add));
                // The file and the exporter are both valid, so the licence check refuses this
                // call.
                Assert.False(CommandLine.Execute(new[] { "exe", project, "Count", "out.xml" }, new[] { exporter }, printed.Add));
            }
            finally { File.Delete(project); }
            Assert.Equal(new[] { "Project file not found: " + project + ".gone", "Unknown exporter: Other", "Unknown exporter: Count",
                "Console export needs a Standard or Pro licence." }, printed);
            // None of the four refusals reached Run.
            Assert.Equal(0, exporter.Runs);
        }

        [Fact]
        public void LicenceWithoutAPublisherSignatureIsInvalid()
        {
            Assert.Equal(VellaVio.ChatMapper.Enums.LicenceType.Invalid, License.CheckLicenseKey());
            // A key with the Pro prefix whose signature does not verify is Invalid, as is one
            // whose part after the colon is not Base64; each finally resets the key so that other
            // tests see the default.
            License.Default.Key = "Pro:" + Convert.ToBase64String(new byte[256]);
            try { Assert.Equal(VellaVio.ChatMapper.Enums.LicenceType.Invalid, License.CheckLicenseKey()); }
            finally { License.Default.Key = ""; }
            License.Default.Key = "Pro:not base64";
            try { Assert.Equal(VellaVio.ChatMapper.Enums.LicenceType.Invalid, License.CheckLicenseKey()); }
            finally { License.Default.Key = ""; }
        }

        [Fact]
        public void MarkerFileLinesGiveTimeAndTitle()
        {
            var file = Path.Combine(_folder, "a_deploy.cmarkers");
            // Only lines in hh:mm:ss:fff form count, with a space or tab before the title.
            // "00:01:02:500" is 1 minute 2.5 seconds; the malformed line and the blank line are
            // skipped.
            File.WriteAllLines(file, new[] { "00:01:02:500 Door opens", "not a marker", "", "01:00:00:000\tEnd" });
            var markers = Core.GetMarkers(file);
            Assert.Equal(new[] { new TimeSpan(0, 0, 1, 2, 500), TimeSpan.FromHours(1) }, markers.Select(m => m.Time));
            Assert.Equal(new[] { "Door opens", "End" }, markers.Select(m => m.Value));
        }

        [Fact]
        public void RelativePathsStartAtTheProjectFolder()
        {
            var project = Path.Combine(_folder, "quest", "quest.cmp");
            // A file under the project's folder gets a path relative to it, a file beside that
            // folder gets a ".." step, and with no project the path comes back unchanged.
            Assert.Equal(Path.Combine("clips", "a b.mp4"), FileHelper.GetRelativePath(project, Path.Combine(_folder, "quest", "clips", "a b.mp4")));
            Assert.Equal(Path.Combine("..", "x.png"), FileHelper.GetRelativePath(project, Path.Combine(_folder, "x.png")));
            Assert.Equal(Path.Combine(_folder, "x.png"), FileHelper.GetRelativePath(null, Path.Combine(_folder, "x.png")));
        }

        [Fact]
        public void CopyAllFilesCopiesSubfoldersAndSkipsAMissingSource()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "src", "sub"));
            File.WriteAllText(Path.Combine(_folder, "src", "sub", "a.txt"), "new");
            Directory.CreateDirectory(Path.Combine(_folder, "dest", "sub"));
            File.WriteAllText(Path.Combine(_folder, "dest", "sub", "a.txt"), "kept");
            // An existing destination file keeps its content, and copying from a missing source
            // creates nothing, not even the destination folder.
            FileHelper.CopyAllFiles(Path.Combine(_folder, "src"), Path.Combine(_folder, "dest"));
            FileHelper.CopyAllFiles(Path.Combine(_folder, "gone"), Path.Combine(_folder, "dest2"));
            Assert.Equal("kept", File.ReadAllText(Path.Combine(_folder, "dest", "sub", "a.txt")));
            Assert.False(Directory.Exists(Path.Combine(_folder, "dest2")));
        }

        [Fact]
        public void ImportedPackageOpensTheProjectInside()
        {
            var project = SampleProject.Write();
            var package = Path.Combine(_folder, "quest" + ChatMapperProjectHandler.PackageExtension);
            using (var zip = ZipFile.Open(package, ZipArchiveMode.Create))
            {
                zip.CreateEntryFromFile(project, "game/quest.cmp");
                // The zip holds the project under a game folder, plus a second file in a subfolder
                // so the test can check that subfolders are extracted.
                zip.CreateEntryFromFile(project, "game/clips/readme.txt");
            }
            // The source file is deleted so that the loaded project can only come from the
            // extracted copy.
            File.Delete(project);
            var inside = Package.Import(package, "");
            // The package is extracted into a folder named after it, beside it, and Import returns
            // the path of the project inside.
            Assert.Equal(Path.Combine(_folder, "quest", "game", "quest.cmp"), inside);
            Assert.Equal("Quest", Project.Load(inside).Title);
            Assert.True(File.Exists(Path.Combine(_folder, "quest", "game", "clips", "readme.txt")));
        }

        [Fact]
        public void ErrorListNamesBrokenLinksAndUnreachedNodes()
        {
            var project = SampleProject.Write();
            var conversation = Project.Load(project).Assets.Conversations.Find(1);
            File.Delete(project);
            conversation.DialogNodes.Find(0).OutgoingLinks.RemoveAt(0);
            conversation.DialogNodes.Find(2).OutgoingLinks[0].DestinationDialogID = 7;
            // Each warning reads as node ID, colon, message; a broken link names its target as
            // conversation:node, here 1:7.
            Assert.Equal(new[] { "1: No link leads here", "2: Link to missing node 1:7" }, Core.GetWarnings(conversation).Select(w => w.ToString()));
        }
    }
}
