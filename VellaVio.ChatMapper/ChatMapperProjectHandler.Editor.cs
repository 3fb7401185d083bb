using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Docking;
using log4net;
using MindFusion.Diagramming.Wpf;
using MindFusion.Diagramming.Wpf.Layout;
using VellaVio.ChatMapper.Controls;
using VellaVio.ChatMapper.Interfaces;

namespace VellaVio.ChatMapper
{
	public static partial class ChatMapperProjectHandler
	{
		private static readonly ILog log = LogManager.GetLogger(typeof (ChatMapperProjectHandler));
		private static StringCollection _recentProjects = new StringCollection();

		public static bool IsDirty { get; set; }
		public static TreeLayout TreeLayout { get; set; }
		public static Conversation CurrentConversation { get; private set; }

		public static StringCollection RecentProjects
		{
			get { return _recentProjects; }
			set { _recentProjects = value; }
		}

		/// <summary>
		/// The simulation window; nothing opens one, so it stays null.
		/// </summary>
		public static Window SimWindow { get { return WpfState.SimWindow; } }

		public static string ProjectFilename { get { return Project == null ? null : Project.Filename; } }

		/// <summary>
		/// The diagram of the active document, or null.
		/// </summary>
		public static Diagram Diagram
		{
			get
			{
				var document = WindowLinker.MainDockSite.LastActiveDocument;
				return document == null ? null : document.Tag as Diagram;
			}
		}

		public static string Summary
		{
			get
			{
				if (Project == null) return string.Empty;
				var assets = Project.Assets;
				return "Actors: " + assets.Actors.Count + "  Items: " + assets.Items.Count + "  Locations: " + assets.Locations.Count +
				       "  Variables: " + assets.UserVariables.Count + "  Conversations: " + assets.Conversations.Count + "  Dialogs: " + Project.TotalDialogCount;
			}
		}

		public static void InitProjectHandler()
		{
			WindowLinker.AssetFieldEditor.ItemTemplateSelector = new AssetFieldTemplateSelector();
			WindowLinker.ActorList.SelectionChanged += (s, e) => SelectedActor = WindowLinker.ActorList.SelectedItem as Asset;
			WindowLinker.ItemList.SelectionChanged += (s, e) => SelectedItem = WindowLinker.ItemList.SelectedItem as Asset;
			WindowLinker.LocationList.SelectionChanged += (s, e) => SelectedLocation = WindowLinker.LocationList.SelectedItem as Asset;
			WindowLinker.UserVariableList.SelectionChanged += (s, e) => SelectedUserVariable = WindowLinker.UserVariableList.SelectedItem as Asset;
			WindowLinker.ConvoList.SelectionChanged += (s, e) => SelectedConversation = WindowLinker.ConvoList.SelectedItem as Conversation ?? SelectedConversation;
			// Typing in an editor marks the project changed; text set by a binding does not.
			foreach (var editor in new[] {WindowLinker.AssetFieldEditor, WindowLinker.ScriptPanel, WindowLinker.ConditionsPanel, WindowLinker.ReviewerNotesEditor})
				editor.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler((s, e) => { if (((UIElement) e.OriginalSource).IsKeyboardFocusWithin) IsDirty = true; }));
		}

		/// <summary>
		/// A project with a player, one other actor and a conversation holding its START node.
		/// </summary>
		public static void NewProject()
		{
			if (!CloseProject(false)) return;
			var project = new Project();
			project.Assets.Actors.Add(NewAsset<Asset>(1, typeof (ActorFields), "Player"));
			project.Assets.Actors[0].Fields[(int) ActorFields.IsPlayer].SValue = "True";
			project.Assets.Actors.Add(NewAsset<Asset>(2, typeof (ActorFields), "NPC"));
			var conversation = NewAsset<Conversation>(1, typeof (ConversationFields), "New Conversation", "Actor", "Conversant");
			var root = NewAsset<DialogNode>(0, typeof (DialogFields), "START", "Actor", "Conversant");
			root.IsRoot = true;
			conversation.DialogNodes.Add(root);
			project.Assets.Conversations.Add(conversation);
			project.Link();
			ShowProject(project);
		}

		/// <summary>
		/// An asset with the fields of fieldsEnum in order, then the extra Actor fields; the first
		/// field holds name.
		/// </summary>
		private static T NewAsset<T>(int id, Type fieldsEnum, string name, params string[] actorFields) where T : Asset, new()
		{
			var asset = new T {ID = id};
			var titles = Enum.GetNames(fieldsEnum).ToList();
			titles.InsertRange(3, actorFields);
			foreach (var title in titles)
			{
				var type = title == "Pictures" || title == "AudioFiles" ? AssetFieldTypes.Files
					: title == "IsPlayer" ? AssetFieldTypes.Boolean
					: actorFields.Contains(title) ? AssetFieldTypes.Actor
					: title == "Description" || title == "DialogText" ? AssetFieldTypes.Multiline : AssetFieldTypes.Text;
				asset.Fields.Add(new AssetField(title, type, type == AssetFieldTypes.Actor ? "1" : string.Empty));
			}
			asset.Fields[0].SValue = name;
			return asset;
		}

		/// <summary>
		/// Opens a project file, after closing the open one. Silent reports a failure only to the
		/// log; skipRecent leaves the recent projects list alone; a conversationId of 0 or more
		/// opens that conversation's diagram.
		/// </summary>
		public static bool OpenProject(string filename, string packageFilename, bool silent, bool skipRecent, int conversationId)
		{
			if (!CloseProject(false)) return false;
			Project project;
			try
			{
				project = Project.Load(filename);
			}
			catch (Exception ex)
			{
				log.Error(ex.ToString());
				if (!silent) MessageBox.Show("Unable to open " + filename + "\n\n" + ex.Message, "Chat Mapper");
				return false;
			}
			log.Info("Opened " + filename + (string.IsNullOrEmpty(packageFilename) ? string.Empty : " from package " + packageFilename));
			if (!skipRecent) AddRecentProject(filename);
			ShowProject(project);
			var conversation = project.Assets.Conversations.Find(conversationId);
			if (conversation != null) SetSelectedConversation(conversation);
			return true;
		}

		/// <summary>
		/// Unpacks a package (beside itself when destinationFolder is empty) and opens the project
		/// inside.
		/// </summary>
		public static bool ImportPackage(string packageFilename, string destinationFolder)
		{
			string projectFile;
			try
			{
				projectFile = PackageSystem.Package.Import(packageFilename, destinationFolder);
			}
			catch (Exception ex)
			{
				log.Error(ex.ToString());
				projectFile = null;
			}
			if (projectFile == null)
			{
				MessageBox.Show("No project could be read from " + packageFilename, "Chat Mapper");
				return false;
			}
			return OpenProject(projectFile, packageFilename, false, false, -1);
		}

		/// <summary>
		/// Writes the project to filename. An autosave leaves the project's own file name and
		/// changed state alone.
		/// </summary>
		public static bool SaveProject(string filename, string displayName, bool autosave, string statusText)
		{
			try
			{
				Project.Save(filename);
			}
			catch (Exception ex)
			{
				log.Error(ex.ToString());
				MessageBox.Show("Unable to save to " + filename, "Chat Mapper");
				return false;
			}
			if (!autosave)
			{
				Project.Filename = filename;
				IsDirty = false;
				AddRecentProject(filename);
			}
			WindowLinker.StatusBar.Content = string.IsNullOrEmpty(statusText) ? "Saved " + displayName : statusText;
			return true;
		}

		/// <summary>
		/// Closes the project, first asking to save it when changed unless discardChanges; false when
		/// the user cancels.
		/// </summary>
		public static bool CloseProject(bool discardChanges)
		{
			if (Project == null) return true;
			if (IsDirty && !discardChanges)
			{
				var answer = MessageBox.Show("Save changes to " + Project.FilenameShort + "?", "Chat Mapper", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
				if (answer == MessageBoxResult.Cancel || (answer == MessageBoxResult.Yes && !ChatMapperAppCommands.Save())) return false;
			}
			WindowLinker.AutosaveTimer.Stop();
			if (WindowLinker.MainDockSite.HasDocuments) WindowLinker.MainDockSite.MdiHost.Close();
			foreach (var list in new[] {WindowLinker.ActorList, WindowLinker.ItemList, WindowLinker.LocationList, WindowLinker.UserVariableList, WindowLinker.ConvoList, WindowLinker.ErrorList, WindowLinker.NotesList})
				list.ItemsSource = null;
			WindowLinker.AssetFieldEditor.DataContext = WindowLinker.ScriptPanel.DataContext = WindowLinker.ConditionsPanel.DataContext = null;
			WindowLinker.ReviewerNotesEditor.DataContext = WindowLinker.LocalizationSettingHolder.DataContext = null;
			WindowLinker.EmphasisLegendHolder.Children.Clear();
			Project = null;
			CurrentConversation = SelectedConversation = null;
			SelectedDialog = null;
			SelectedActor = SelectedItem = SelectedLocation = SelectedUserVariable = null;
			IsDirty = false;
			WindowLinker.StatusBar.Content = string.Empty;
			return true;
		}

		private static void AddRecentProject(string filename)
		{
			RecentProjects.Remove(filename);
			RecentProjects.Insert(0, filename);
			while (RecentProjects.Count > 10) RecentProjects.RemoveAt(10);
			Core.RefreshRecentProjectsMenu();
		}

		private static void ShowProject(Project project)
		{
			Project = project;
			IsDirty = false;
			var assets = project.Assets;
			Show(WindowLinker.ActorList, assets.Actors, assets.Actors.Visible);
			Show(WindowLinker.ItemList, assets.Items, assets.Items.Visible);
			Show(WindowLinker.LocationList, assets.Locations, assets.Locations.Visible);
			Show(WindowLinker.UserVariableList, assets.UserVariables, assets.UserVariables.Visible);
			Show(WindowLinker.ConvoList, assets.Conversations, assets.Conversations.Visible);
			WindowLinker.LocalizationSettingHolder.DataContext = project;
			var colors = new[] {project.EmphasisColor1, project.EmphasisColor2, project.EmphasisColor3, project.EmphasisColor4};
			var labels = new[] {project.EmphasisColor1Label, project.EmphasisColor2Label, project.EmphasisColor3Label, project.EmphasisColor4Label};
			for (int i = 0; i < 4; i++)
			{
				WindowLinker.EmphasisLegendHolder.Children.Add(new Border {Width = 12, Height = 12, Margin = new Thickness(6, 0, 2, 0), Background = (Brush) new BrushConverter().ConvertFromString(colors[i])});
				WindowLinker.EmphasisLegendHolder.Children.Add(new TextBlock {Text = labels[i] ?? "Emphasis " + (i + 1), VerticalAlignment = VerticalAlignment.Center});
			}
			WindowLinker.StatusBar.Content = Summary;
			if (!string.IsNullOrEmpty(project.Filename)) WindowLinker.FileBrowser.SelectNode(System.IO.Path.GetDirectoryName(project.Filename), true, true);
			if (WindowLinker.WelcomeScreen != null)
			{
				WindowLinker.WelcomeScreen.Close();
				WindowLinker.WelcomeScreen = null;
			}
			WindowLinker.AutosaveTimer.Start();
		}

		private static void Show(ListBox list, INotifyCollectionChanged collection, System.Collections.IEnumerable visible)
		{
			list.ItemsSource = visible;
			collection.CollectionChanged += WindowLinker.CollectionChangedEventHandler;
		}

		/// <summary>
		/// Makes the conversation current and opens its diagram document, or brings it forward.
		/// </summary>
		public static void SetSelectedConversation(Conversation conversation)
		{
			SelectedConversation = CurrentConversation = conversation;
			var dockSite = WindowLinker.MainDockSite;
			var document = dockSite.Find<DocumentWindow>().FirstOrDefault(d => ((Diagram) d.Tag).Tag == conversation);
			if (document == null)
			{
				var diagram = Core.BuildDiagram(conversation);
				document = new DocumentWindow(dockSite) {Title = conversation.ToString(), Tag = diagram, Content = new ScrollViewer {Content = diagram, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto}};
			}
			document.Open();
			WindowLinker.DiagramOverview.Document = (Diagram) document.Tag;
			WindowLinker.ErrorList.ItemsSource = Core.GetWarnings(conversation);
			conversation.RefreshNotes();
			WindowLinker.NotesList.ItemsSource = conversation.Notes;
		}

		/// <summary>
		/// WPF-typed state, in a class of its own so the model half loads without WPF.
		/// </summary>
		private static class WpfState
		{
#pragma warning disable 649
			public static Window SimWindow;
#pragma warning restore 649
		}
	}
}
