/*
 * A MEF-exported exporter that writes the open project's conversations as XML by reading them
 * through the static ChatMapperAPI. Run takes its target and option from its arguments or, when
 * there are none, from the options window and a save dialog. It then builds one XDocument for each
 * output file. Document wraps the conversations in a Project element; Node and Fields turn dialog
 * nodes and asset fields into elements, and links are written as destination conversation and node
 * IDs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Win32;
using VellaVio.ChatMapper.Interfaces;
using API = ChatMapperAPI.ChatMapperAPI;

namespace XmlExporter
{
	public enum XmlExportOptions
	{
		All,
		Split,
		Selected
	}

	/// <summary>
	/// Writes the project's conversations as XML: all into one file, one file each into a folder,
	/// or only the selected one.
	/// </summary>
	[Export("/App/Exporters", typeof (IChatMapperExporter))]
	public class XmlExporterPlugin : IChatMapperExporter
	{
		public string Author { get { return "Northwind Software"; } }
		public string Description { get { return "Export conversations, their nodes and links as XML."; } }
		public string Title { get { return "XML Export"; } }
		public string Version { get { return "1.0"; } }

		/// <summary>
		/// With arguments, the first is the output file (a folder for Split) and the second, if any,
		/// the option's name; without them the options window and a save dialog ask.
		/// </summary>
		public bool Run(params object[] args)
		{
			string target;
			XmlExportOptions option;
			if (args.Length > 0)
			{
				target = (string) args[0];
				// Parsing ignores case, so "split" gives Split; an unknown name throws
				// ArgumentException, and a non-string argument throws InvalidCastException.
				option = args.Length > 1 ? (XmlExportOptions) Enum.Parse(typeof (XmlExportOptions), (string) args[1], true) : XmlExportOptions.All;
			}
			else if (!Ask(out target, out option)) return false;

			if (option == XmlExportOptions.Split)
			{
				// A target with an extension is treated as a file and its folder is used, so
				// "out/all.xml" writes into "out".
				var folder = Path.HasExtension(target) ? Path.GetDirectoryName(Path.GetFullPath(target)) : target;
				Directory.CreateDirectory(folder);
				foreach (var conversation in API.GetConversationList())
					Document(new[] {conversation}).Save(Path.Combine(folder, "Conversation_" + conversation.ID + ".xml"));
			}
			else
			{
				var conversations = option == XmlExportOptions.All ? API.GetConversationList() : new List<IConversation> {API.GetSelectedConversation()};
				// With no conversation selected, the null is filtered out and the file holds a
				// Project element with no conversations.
				Document(conversations.Where(c => c != null)).Save(target);
			}
			return true;
		}

		private static bool Ask(out string target, out XmlExportOptions option)
		{
			target = null;
			var window = new MainWindow {Owner = Application.Current.MainWindow};
			option = XmlExportOptions.All;
			// Cancelling either dialog returns false and nothing is written.
			if (window.ShowDialog() != true) return false;
			option = window.XmlExportOption;
			var dialog = new SaveFileDialog {Filter = "XML files (*.xml)|*.xml", FileName = API.ProjectTitle + ".xml"};
			if (dialog.ShowDialog() != true) return false;
			target = dialog.FileName;
			return true;
		}

		private static XDocument Document(IEnumerable<IConversation> conversations)
		{
			return new XDocument(new XElement("Project",
				new XAttribute("Title", API.ProjectTitle ?? string.Empty), new XAttribute("Author", API.ProjectAuthor ?? string.Empty), new XAttribute("Version", API.ProjectVersion ?? string.Empty),
				conversations.Select(c => new XElement("Conversation", new XAttribute("ID", c.ID), new XAttribute("NodeColor", c.NodeColor), Fields(c), c.GetDialogNodes().Select(Node)))));
		}

		private static XElement Node(IDialogNode node)
		{
			return new XElement("DialogNode", new XAttribute("ID", node.ID), new XAttribute("IsRoot", node.IsRoot), new XAttribute("IsGroup", node.IsGroup),
				new XAttribute("NodeColor", node.NodeColor), new XAttribute("FalseConditionAction", node.FalseConditionAction), new XAttribute("ConditionPriority", node.ConditionPriority),
				Fields(node), new XElement("Conditions", node.ConditionsString), new XElement("Script", node.UserScript),
				node.GetOutgoingLinks().Select(l => l.GetDestination()).Select(d => new XElement("Link",
					new XAttribute("DestinationConvoID", d == null ? -1 : d.GetConversation().ID), new XAttribute("DestinationDialogID", d == null ? -1 : d.ID))));
		}

		private static IEnumerable<XElement> Fields(IAsset asset)
		{
			return asset.GetAssetFieldList().Select(f =>
			{
				var value = f.GetValue();
				// A plain string is not an IEnumerable<string>, so it goes through Convert. Lists
				// of strings are joined with "|", other values use the invariant culture (1.5
				// writes "1.5" in any locale), and a null value writes an empty string.
				var files = value as IEnumerable<string>;
				return new XElement("Field", new XAttribute("Title", f.Title), new XAttribute("Type", f.Type),
					files == null ? Convert.ToString(value, CultureInfo.InvariantCulture) : string.Join("|", files));
			});
		}
	}
}
