/*
 * Builds a Project in memory, saves it to a uniquely named .cmp file in the temp folder and
 * returns the path, which the caller must delete. The Actor and Node helpers create assets with
 * fixed field lists and are also called directly by tests.
 */
using System.IO;
using VellaVio.ChatMapper;
using VellaVio.ChatMapper.Interfaces;

namespace ChatMapper.Tests
{
    /// <summary>
    /// A small project written to a temporary file: two actors, one conversation of three nodes.
    /// </summary>
    public static class SampleProject
    {
        /// <summary>
        /// Fields are added in a fixed order, Name then Pictures, which tests rely on when indexing
        /// Fields[1]. Pictures holds two file names joined by "|".
        /// </summary>
        public static Asset Actor(int id, string name)
        {
            var actor = new Asset { ID = id };
            actor.Fields.Add(new AssetField("Name", AssetFieldTypes.Text, name));
            actor.Fields.Add(new AssetField("Pictures", AssetFieldTypes.Files, "a.png|b.png"));
            return actor;
        }

        public static DialogNode Node(int id, string text, params int[] linksTo)
        {
            // Only ID 0 becomes the root. Every node gets the same field order, with Actor 2 and
            // Conversant 1, plus a French Localization field that prefixes "Bonjour " to the
            // dialog text.
            var node = new DialogNode { ID = id, IsRoot = id == 0 };
            foreach (var title in new[] { "Title", "Pictures", "Description" })
                node.Fields.Add(new AssetField(title, AssetFieldTypes.Text, ""));
            node.Fields.Add(new AssetField("Actor", AssetFieldTypes.Actor, "2"));
            node.Fields.Add(new AssetField("Conversant", AssetFieldTypes.Actor, "1"));
            node.Fields.Add(new AssetField("MenuText", AssetFieldTypes.Text, ""));
            node.Fields.Add(new AssetField("DialogText", AssetFieldTypes.Text, text));
            node.Fields.Add(new AssetField("French", AssetFieldTypes.Localization, "Bonjour " + text));
            // Each ID in linksTo becomes a link from this node to that node, both in conversation
            // 1. For example, Node(0, "", 1, 2) links the root to nodes 1 and 2.
            foreach (var to in linksTo)
                node.OutgoingLinks.Add(new DialogLink { OriginConvoID = 1, OriginDialogID = id, DestinationConvoID = 1, DestinationDialogID = to });
            return node;
        }

        public static string Write()
        {
            var project = new Project { Title = "Quest", Author = "Ann", EmphasisColor2Label = "Anger" };
            // Actors are added out of ID order, 2 before 1, so sorting tests have something to
            // reorder.
            project.Assets.Actors.Add(Actor(2, "Zed"));
            project.Assets.Actors.Add(Actor(1, "Amy"));
            var convo = new Conversation { ID = 1 };
            convo.Fields.Add(new AssetField("Title", AssetFieldTypes.Text, "Greeting"));
            convo.Fields.Add(new AssetField("Actor", AssetFieldTypes.Actor, "1"));
            convo.DialogNodes.Add(Node(0, "", 1, 2));
            convo.DialogNodes.Add(Node(1, "Hello there|[pic=2]Bye [var=Gold] now"));
            // Node 2 links back to node 1. Its text is stored exactly as given, markup included.
            convo.DialogNodes.Add(Node(2, "Name? [var=?Name]", 1));
            project.Assets.Conversations.Add(convo);
            // GetRandomFileName gives a unique name, so tests can run side by side without sharing
            // a file.
            var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".cmp");
            project.Save(file);
            return file;
        }
    }
}
