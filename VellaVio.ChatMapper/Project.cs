using System.IO;
using System.Linq;
using System.Xml.Serialization;
using VellaVio.ChatMapper.Interfaces;

namespace VellaVio.ChatMapper
{
	/// <summary>
	/// A dialogue project: its details, its assets, and the file it is saved in as XML.
	/// </summary>
	public class Project
	{
		public Project()
		{
			Assets = new Assets();
			Title = "New Project";
			Version = "1.0";
			ActiveLocalization = string.Empty;
			EmphasisColor1 = "#FF0000";
			EmphasisColor2 = "#00FF00";
			EmphasisColor3 = "#0000FF";
			EmphasisColor4 = "#FFFF00";
		}

		public string Title { get; set; }
		public string Version { get; set; }
		public string Author { get; set; }
		public string Description { get; set; }
		public string EmphasisColor1 { get; set; }
		public string EmphasisColor1Label { get; set; }
		public string EmphasisColor2 { get; set; }
		public string EmphasisColor2Label { get; set; }
		public string EmphasisColor3 { get; set; }
		public string EmphasisColor3Label { get; set; }
		public string EmphasisColor4 { get; set; }
		public string EmphasisColor4Label { get; set; }

		/// <summary>
		/// The language whose Localization fields the dialogue shows; empty for the dialogue text.
		/// </summary>
		public string ActiveLocalization { get; set; }

		public Assets Assets { get; set; }

		[XmlIgnore]
		public string Filename { get; set; }

		[XmlIgnore]
		public string FilenameShort { get { return string.IsNullOrEmpty(Filename) ? "Untitled" + ChatMapperProjectHandler.ProjectExtension : Path.GetFileName(Filename); } }

		/// <summary>
		/// The languages the project's dialogue is written in, the dialogue text's own first.
		/// </summary>
		[XmlIgnore]
		public string[] Localizations
		{
			get
			{
				return new[] {string.Empty}.Concat(Assets.Conversations.SelectMany(c => c.DialogNodes).SelectMany(n => n.Fields)
					.Where(f => f.Type == AssetFieldTypes.Localization).Select(f => f.Title)).Distinct().ToArray();
			}
		}

		[XmlIgnore]
		public int TotalDialogCount { get { return Assets.Conversations.Sum(c => c.DialogCount); } }

		/// <summary>
		/// Reads a project file; throws when it cannot be read as a project.
		/// </summary>
		public static Project Load(string filename)
		{
			using (var reader = new StreamReader(filename))
			{
				var project = (Project) new XmlSerializer(typeof (Project)).Deserialize(reader);
				project.Filename = filename;
				project.Link();
				return project;
			}
		}

		public void Save(string filename)
		{
			var folder = Path.GetDirectoryName(Path.GetFullPath(filename));
			if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
			using (var writer = new StreamWriter(filename))
				new XmlSerializer(typeof (Project)).Serialize(writer, this);
		}

		/// <summary>
		/// Points each conversation at this project and each node at its conversation.
		/// </summary>
		public void Link()
		{
			foreach (var conversation in Assets.Conversations)
			{
				conversation.Project = this;
				foreach (var node in conversation.DialogNodes)
				{
					node.Conversation = conversation;
					foreach (var link in node.OutgoingLinks) link.Origin = node;
				}
			}
		}
	}

	public class Assets
	{
		public Assets()
		{
			Actors = new AssetCollection<Asset, IAsset>();
			Items = new AssetCollection<Asset, IAsset>();
			Locations = new AssetCollection<Asset, IAsset>();
			UserVariables = new AssetCollection<Asset, IAsset>();
			Conversations = new AssetCollection<Conversation, IConversation>();
		}

		public AssetCollection<Asset, IAsset> Actors { get; set; }
		public AssetCollection<Asset, IAsset> Items { get; set; }
		public AssetCollection<Asset, IAsset> Locations { get; set; }
		public AssetCollection<Asset, IAsset> UserVariables { get; set; }
		public AssetCollection<Conversation, IConversation> Conversations { get; set; }
	}
}
