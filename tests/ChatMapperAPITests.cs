/*
 * xUnit tests of the static ChatMapperAPI that plugins use, run against a sample project. Each
 * test gets a fresh instance: the constructor writes the sample to a file and makes it the open
 * project through ChatMapperProjectHandler.Project, and Dispose deletes the file. The Collection
 * attribute keeps these tests from running in parallel with others in the same collection, which
 * matters because the open project is shared static state.
 */
using System;
using System.IO;
using System.Linq;
using ChatMapperAPI;
using VellaVio.ChatMapper;
using VellaVio.ChatMapper.Interfaces;
using Xunit;
using API = ChatMapperAPI.ChatMapperAPI;

namespace ChatMapper.Tests
{
    [Collection("Open project")]
    public class ChatMapperAPITests : IDisposable
    {
        private readonly string _file = SampleProject.Write();

        public ChatMapperAPITests()
        {
            ChatMapperProjectHandler.Project = Project.Load(_file);
        }

        public void Dispose()
        {
            File.Delete(_file);
        }

        [Fact]
        public void PluginReadsTheOpenProject()
        {
            Assert.Equal("Quest", API.ProjectTitle);
            Assert.Equal("Ann", API.ProjectAuthor);
            Assert.Equal("Anger", API.EmphasisColor2Label);
            Assert.Equal(3, API.TotalDialogCount);
            // Field 0 of actor 1 reads "Amy".
            Assert.Equal("Amy", API.FindAssetByID(AssetTypes.Actor, 1).GetAssetField(0).GetValue());
            Assert.Equal(2, API.FindAssetByName(AssetTypes.Actor, "Zed").ID);
            var convo = API.GetConversationList().Single();
            Assert.Equal(3, convo.DialogCount);
            Assert.Equal(3, convo.DialogLinkCount);
            Assert.Equal(0, convo.GetRootNode().ID);
            Assert.Equal("Amy", convo.GetActor().ToString());
            var node = API.FindDialogNodeByID(1, 1);
            Assert.Equal("Zed", node.GetActor().ToString());
            Assert.Equal("Amy", node.GetConversant().ToString());
            // Incoming links come back in the order of their origins, node 0 and then node 2.
            Assert.Equal(new[] { 0, 2 }, node.GetIncomingLinks().Select(l => l.GetOrigin().ID));
            Assert.Equal(2, API.FindDialogNodeByID(1, 0).GetOutgoingLinks()[1].GetDestination().ID);
            // Parsing node 1's text gives two entries.
            Assert.Equal(2, API.ParseDialogText(node).Count);
        }

        [Fact]
        public void AssetListIsANewListEachCall()
        {
            var list = API.GetAssetList(AssetTypes.Actor);
            // Clearing the returned list must not touch the project's actors.
            list.Clear();
            Assert.Equal(2, API.GetAssetList(AssetTypes.Actor).Count);
            Assert.Empty(API.GetAssetList(AssetTypes.Item));
        }

        [Fact]
        public void MissingIdsFindNothing()
        {
            Assert.Null(API.FindAssetByID(AssetTypes.Location, 1));
            Assert.Null(API.FindConversationByID(9));
            Assert.Null(API.FindDialogNodeByID(1, 9));
            Assert.Null(API.FindAssetByName(AssetTypes.Actor, "Nobody"));
            // An unknown conversation gives null rather than throwing.
            Assert.Null(API.FindDialogNodeByID(9, 1));
        }
    }
}
