using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using VellaVio.ChatMapper.Interfaces;

namespace VellaVio.ChatMapper
{
	/// <summary>
	/// A conversation: its fields (Title, Pictures, Description, Actor, Conversant) and its dialog
	/// nodes.
	/// </summary>
	public class Conversation : Asset, IConversation
	{
		public Conversation()
		{
			DialogNodes = new AssetCollection<DialogNode, IDialogNode>();
			Notes = new ObservableCollection<NoteConvo>();
		}

		public AssetCollection<DialogNode, IDialogNode> DialogNodes { get; set; }
		public NodeColors NodeColor { get; set; }

		[XmlIgnore]
		public Project Project { get; set; }

		/// <summary>
		/// The reviewer notes of this conversation's nodes, as RefreshNotes last listed them.
		/// </summary>
		[XmlIgnore]
		public ObservableCollection<NoteConvo> Notes { get; private set; }

		[XmlIgnore]
		public DialogNode RootNode { get { return DialogNodes.FirstOrDefault(n => n.IsRoot); } }

		public int DialogCount { get { return DialogNodes.Count; } }
		public int DialogLinkCount { get { return DialogNodes.Sum(n => n.OutgoingLinks.Count); } }

		public List<IDialogNode> GetDialogNodes()
		{
			return DialogNodes.ToList();
		}

		public IDialogNode GetRootNode()
		{
			return RootNode;
		}

		public IAsset GetActor()
		{
			return FindActor(Project, "Actor");
		}

		public IAsset GetConversant()
		{
			return FindActor(Project, "Conversant");
		}

		public void RefreshNotes()
		{
			Notes.Clear();
			foreach (var node in DialogNodes)
				foreach (var note in node.Notes)
					Notes.Add(new NoteConvo {DialogNode = node, Note = note.SValue});
		}
	}

	/// <summary>
	/// One reviewer note in the notes list, naming the node it was written on.
	/// </summary>
	public class NoteConvo
	{
		public DialogNode DialogNode { get; set; }
		public string Note { get; set; }

		public override string ToString()
		{
			return DialogNode.ID + ": " + Note;
		}
	}
}
