/*
 * Each test gets its own saved copy of the sample project, which Dispose deletes. Tests either
 * load that copy with Project.Load or overwrite it first. They check loading, ID-order sorting,
 * filtering, typed field values and localized dialog text.
 */
using System;
using System.IO;
using System.Linq;
using VellaVio.ChatMapper;
using VellaVio.ChatMapper.Interfaces;
using Xunit;

namespace ChatMapper.Tests
{
    public class ProjectTests : IDisposable
    {
        private readonly string _file = SampleProject.Write();

        public void Dispose()
        {
            File.Delete(_file);
        }

        [Fact]
        public void ProjectFileWrittenByHandLoads()
        {
            // The minimal XML holds only a title and one actor, ID 4, whose Name field is Kim. The
            // actor's ToString is expected to return that name, and FilenameShort the file name
            // without its folder.
            File.WriteAllText(_file, "<Project><Title>Hand</Title><Assets><Actors><Asset><ID>4</ID><Fields>" +
                "<AssetField><Title>Name</Title><Type>Text</Type><SValue>Kim</SValue></AssetField>" +
                "</Fields></Asset></Actors></Assets></Project>");
            var project = Project.Load(_file);
            Assert.Equal("Hand", project.Title);
            Assert.Equal(Path.GetFileName(_file), project.FilenameShort);
            Assert.Equal("Kim", project.Assets.Actors.Find(4).ToString());
        }

        [Fact]
        public void UnreadableProjectFileThrows()
        {
            File.WriteAllText(_file, "not a project");
            // Content that is not XML is expected to raise InvalidOperationException, and a path
            // that does not exist FileNotFoundException.
            Assert.Throws<InvalidOperationException>(() => Project.Load(_file));
            Assert.Throws<FileNotFoundException>(() => Project.Load(_file + ".gone"));
        }

        [Fact]
        public void SortThenClearSortRestoresIdOrder()
        {
            var actors = Project.Load(_file).Assets.Actors;
            // The sample saves Zed (ID 2) before Amy (ID 1). Sorting on Name therefore gives Amy,
            // Zed, and SortByID then gives IDs 1, 2.
            actors.Sort("Name");
            Assert.Equal(new[] { "Amy", "Zed" }, actors.Select(a => a.ToString()));
            actors.SortByID();
            Assert.Equal(new[] { 1, 2 }, actors.Select(a => a.ID));
        }

        [Fact]
        public void FilterShowsMatchesAndKeepsEveryItem()
        {
            var actors = Project.Load(_file).Assets.Actors;
            // Filtering only narrows Visible; Count still includes hidden items. After Sam is
            // added, Visible is expected to hold two items. An empty filter shows all three again.
            actors.Filter("am");
            Assert.Equal("Amy", actors.Visible.Single().ToString());
            Assert.Equal(2, actors.Count);
            actors.Add(SampleProject.Actor(3, "Sam"));
            Assert.Equal(2, actors.Visible.Count);
            actors.Filter("");
            Assert.Equal(3, actors.Visible.Count);
        }

        [Fact]
        public void FieldValuesFollowTheirType()
        {
            var actor = Project.Load(_file).Assets.Actors.Find(1);
            // Index 1 is Pictures, because Actor adds Name first. Its Files value "a.png|b.png"
            // reads back as a two-item list, and assigning a one-item list writes SValue back as
            // "c.png".
            var pictures = actor.Fields[1];
            Assert.Equal(new[] { "a.png", "b.png" }, (System.Collections.Generic.List<string>)pictures.Value);
            pictures.Value = new[] { "c.png" }.ToList();
            Assert.Equal("c.png", pictures.SValue);
            // Expected conversions: Number "2.5" gives 2.5, Boolean "True" gives true, and an
            // Actor field with an empty string gives -1.
            Assert.Equal(2.5, new AssetField("N", AssetFieldTypes.Number, "2.5").GetValue());
            Assert.Equal(true, new AssetField("B", AssetFieldTypes.Boolean, "True").GetValue());
            Assert.Equal(-1, new AssetField("A", AssetFieldTypes.Actor, "").GetValue());
        }

        [Fact]
        public void ActiveLocalizedTextFollowsTheChosenLanguage()
        {
            var project = Project.Load(_file);
            // Node 2 has no active localization at first, so its plain DialogText is returned.
            // Localizations is expected to list "" and the French field's title. After French is
            // chosen, that field's "Bonjour " + text is returned.
            var node = project.Assets.Conversations.Find(1).DialogNodes.Find(2);
            Assert.Equal("Name? [var=?Name]", node.ActiveLocalizedText);
            Assert.Equal(new[] { "", "French" }, project.Localizations);
            project.ActiveLocalization = "French";
            Assert.Equal("Bonjour Name? [var=?Name]", node.ActiveLocalizedText);
        }
    }
}
