using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using VellaVio.ChatMapper.Interfaces;

namespace VellaVio.ChatMapper
{
	/// <summary>
	/// A dialog node: its fields in DialogFields order (3 and 4 are Actor and Conversant), its
	/// script, conditions, outgoing links and reviewer notes.
	/// </summary>
	public class DialogNode : Asset, IDialogNode
	{
		private NodeColors _nodeColor;

		public DialogNode()
		{
			OutgoingLinks = new List<DialogLink>();
			Notes = new ObservableCollection<AssetField>();
			ConditionPriority = ConditionPriority.Normal;
			ConditionsString = UserScript = string.Empty;
		}

		public bool IsRoot { get; set; }
		public bool IsGroup { get; set; }
		public string ConditionsString { get; set; }
		public string UserScript { get; set; }
		public bool DelaySimStatus { get; set; }
		public FalseConditionAction FalseConditionAction { get; set; }
		public ConditionPriority ConditionPriority { get; set; }
		public List<DialogLink> OutgoingLinks { get; set; }
		public ObservableCollection<AssetField> Notes { get; set; }

		public NodeColors NodeColor
		{
			get { return _nodeColor; }
			set { _nodeColor = value; OnPropertyChanged("NodeColor"); }
		}

		[XmlIgnore]
		public Conversation Conversation { get; set; }

		/// <summary>
		/// The dialogue text in the project's chosen localization: the Localization field titled
		/// with that language, else the dialogue text.
		/// </summary>
		[XmlIgnore]
		public string ActiveLocalizedText
		{
			get
			{
				var language = Conversation == null || Conversation.Project == null ? string.Empty : Conversation.Project.ActiveLocalization;
				var localized = Fields.FirstOrDefault(f => f.Type == AssetFieldTypes.Localization && f.Title == language);
				if (localized != null) return localized.SValue;
				var text = GetField(DialogFields.DialogText.ToString());
				return text == null ? string.Empty : text.SValue;
			}
		}

		public void UpdateActiveLocalization()
		{
			OnPropertyChanged("ActiveLocalizedText");
		}

		public List<IDialogLink> GetOutgoingLinks()
		{
			return OutgoingLinks.Cast<IDialogLink>().ToList();
		}

		public List<IDialogLink> GetIncomingLinks()
		{
			if (Conversation == null || Conversation.Project == null) return new List<IDialogLink>();
			return Conversation.Project.Assets.Conversations.SelectMany(c => c.DialogNodes).SelectMany(n => n.OutgoingLinks)
				.Where(l => l.DestinationConvoID == Conversation.ID && l.DestinationDialogID == ID).Cast<IDialogLink>().ToList();
		}

		public IConversation GetConversation()
		{
			return Conversation;
		}

		public IAsset GetActor()
		{
			return FindActor(Conversation == null ? null : Conversation.Project, "Actor");
		}

		public IAsset GetConversant()
		{
			return FindActor(Conversation == null ? null : Conversation.Project, "Conversant");
		}
	}

	/// <summary>
	/// A link from a node to a node of this or another conversation, stored on its origin.
	/// </summary>
	public class DialogLink : IDialogLink
	{
		public int OriginConvoID { get; set; }
		public int OriginDialogID { get; set; }
		public int DestinationConvoID { get; set; }
		public int DestinationDialogID { get; set; }
		public bool IsConnector { get; set; }

		[XmlIgnore]
		public DialogNode Origin { get; set; }

		public IDialogNode GetOrigin()
		{
			return Origin;
		}

		/// <summary>
		/// The destination node, or null when the project no longer holds it.
		/// </summary>
		public IDialogNode GetDestination()
		{
			var convo = Origin.Conversation.Project.Assets.Conversations.Find(DestinationConvoID);
			return convo == null ? null : convo.DialogNodes.Find(DestinationDialogID);
		}
	}
}
