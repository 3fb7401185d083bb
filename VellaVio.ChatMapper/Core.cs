using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Expression.Encoder;
using MindFusion.Diagramming.Wpf;

namespace VellaVio.ChatMapper
{
	/// <summary>
	/// The editor's work on diagrams, selections, the recent projects menu and video.
	/// </summary>
	public static class Core
	{
		private static TimeSpan? _seekTo;

		public static void RefreshRecentProjectsMenu()
		{
			var menu = WindowLinker.MenuRecentProjects;
			menu.Items.Clear();
			foreach (string file in ChatMapperProjectHandler.RecentProjects)
			{
				var item = new MenuItem {Header = file.Replace("_", "__")};
				item.Click += (s, e) => ChatMapperProjectHandler.OpenProject(file, string.Empty, false, false, -1);
				menu.Items.Add(item);
			}
			menu.IsEnabled = menu.Items.Count > 0;
		}

		/// <summary>
		/// A diagram of the conversation's nodes and its links between them, laid out as a tree.
		/// Selecting a node shows it in the editors; a node's changes show at once.
		/// </summary>
		public static Diagram BuildDiagram(Conversation conversation)
		{
			var diagram = new Diagram {Tag = conversation};
			foreach (var node in conversation.DialogNodes)
			{
				var diagramNode = new DiagramNode {Tag = node};
				Paint(diagramNode);
				node.PropertyChanged += (s, e) => { Paint(diagramNode); diagram.Refresh(); };
				diagram.Nodes.Add(diagramNode);
			}
			foreach (var node in conversation.DialogNodes)
				foreach (var link in node.OutgoingLinks.Where(l => l.DestinationConvoID == conversation.ID))
				{
					var destination = diagram.Nodes.FirstOrDefault(n => ((DialogNode) n.Tag).ID == link.DestinationDialogID);
					if (destination != null) diagram.Links.Add(new DiagramLink {Origin = diagram.Nodes.First(n => n.Tag == node), Destination = destination});
				}
			diagram.SelectionChanged += (s, e) =>
			{
				var selected = diagram.Selection.Nodes.Select(n => n.Tag).OfType<DialogNode>().FirstOrDefault();
				if (selected != null) ShowDialogNode(selected);
			};
			ChatMapperProjectHandler.TreeLayout.Arrange(diagram);
			return diagram;
		}

		private static void Paint(DiagramNode diagramNode)
		{
			var node = (DialogNode) diagramNode.Tag;
			diagramNode.Text = node.ID + ": " + (string.IsNullOrEmpty(node.ActiveLocalizedText) ? node.ToString() : node.ActiveLocalizedText);
			diagramNode.Brush = (Brush) new BrushConverter().ConvertFromString(node.NodeColor.ToString());
		}

		private static void ShowDialogNode(DialogNode node)
		{
			ChatMapperProjectHandler.SelectedDialog = node;
			WindowLinker.AssetFieldEditor.DataContext = WindowLinker.ScriptPanel.DataContext = WindowLinker.ConditionsPanel.DataContext = node;
			WindowLinker.ReviewerNotesEditor.DataContext = node;
			WindowLinker.ReviewerNotesEditor.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Selects the node in its diagram, opening its conversation first when openConversation.
		/// </summary>
		public static void SelectDialogNode(DialogNode node, bool openConversation)
		{
			if (openConversation) ChatMapperProjectHandler.SetSelectedConversation(node.Conversation);
			var diagram = ChatMapperProjectHandler.Diagram;
			if (diagram != null)
			{
				diagram.Selection.Nodes.Clear();
				diagram.Selection.Nodes.AddRange(diagram.Nodes.Where(n => n.Tag == node));
				diagram.Refresh();
			}
			ShowDialogNode(node);
		}

		/// <summary>
		/// Drops a link being drawn, which holds the mouse while it follows it.
		/// </summary>
		public static void CancelLinking()
		{
			Mouse.Capture(null);
		}

		/// <summary>
		/// The problems of a conversation: links to nodes that are gone, and nodes no link reaches.
		/// </summary>
		public static List<WarningMessage> GetWarnings(Conversation conversation)
		{
			var warnings = new List<WarningMessage>();
			foreach (var node in conversation.DialogNodes)
			{
				foreach (var link in node.OutgoingLinks.Where(l => l.GetDestination() == null))
					warnings.Add(new WarningMessage {DialogNode = node, Message = "Link to missing node " + link.DestinationConvoID + ":" + link.DestinationDialogID});
				if (!node.IsRoot && node.GetIncomingLinks().Count == 0)
					warnings.Add(new WarningMessage {DialogNode = node, Message = "No link leads here"});
			}
			return warnings;
		}

		/// <summary>
		/// The markers of a .cmarkers file, one a line: "hh:mm:ss:mmm title". Other lines are skipped.
		/// </summary>
		public static List<Marker> GetMarkers(string file)
		{
			var markers = new List<Marker>();
			foreach (var line in File.ReadAllLines(file))
			{
				var parts = line.Trim().Split(new[] {' ', '\t'}, 2);
				var time = parts[0].Split(':');
				int hours, minutes, seconds, milliseconds;
				if (time.Length == 4 && int.TryParse(time[0], out hours) && int.TryParse(time[1], out minutes) && int.TryParse(time[2], out seconds) && int.TryParse(time[3], out milliseconds))
					markers.Add(new Marker {Time = new TimeSpan(0, hours, minutes, seconds, milliseconds), Value = parts.Length > 1 ? parts[1].Trim() : string.Empty});
			}
			return markers;
		}

		/// <summary>
		/// Plays a clip given by its path relative to the project, with "&amp;marker=N" to start at
		/// its Nth marker once the media opens.
		/// </summary>
		public static void PlayVideo(MediaElement player, string path, bool muted)
		{
			var parts = path.Split(new[] {"&marker="}, StringSplitOptions.None);
			var file = Path.Combine(Path.GetDirectoryName(ChatMapperProjectHandler.Project.Filename) ?? String.Empty, parts[0]);
			_seekTo = null;
			if (parts.Length > 1)
			{
				var markerFile = file.Replace("_deploy.mp4", "_deploy.cmarkers");
				var markers = File.Exists(markerFile) ? GetMarkers(markerFile) : new MediaItem(file).Markers;
				int index = int.Parse(parts[1]);
				if (index < markers.Count) _seekTo = markers[index].Time;
			}
			player.IsMuted = muted;
			player.LoadedBehavior = MediaState.Manual;
			player.Source = new Uri(file);
			player.Play();
		}

		public static void FinishPlayVideo()
		{
			if (_seekTo.HasValue) WindowLinker.VideoPlayer.Position = _seekTo.Value;
			_seekTo = null;
		}
	}
}
