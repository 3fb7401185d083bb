/*
 * Main editor window: it wires list, diagram, docking and text-box events to the shared project
 * handler, and fills WindowLinker with the window's controls and resources so other code can reach
 * them. Window_Loaded starts things up in a fixed order: the autosave timer and video worker,
 * WindowLinker, the project handler, the tree layout, recent projects, code-template menus and the
 * saved docking layout. It then opens a project or package, creates a new project, or shows the
 * welcome screen, depending on the command line and settings. Most selection handlers keep the
 * field editor, script panel and conditions panel pointed at the same asset, conversation or
 * dialog node. A background worker scans a folder for deployment MP4 clips and hands each one to
 * the UI thread, which builds its thumbnail and lists it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Reflection;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using System.Timers;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using LogicNP.FolderViewControl;
using MindFusion.Diagramming.Wpf;
using MindFusion.Diagramming.Wpf.Layout;
using Microsoft.Expression.Encoder;
using log4net;
using Ookii.Dialogs.Wpf;
using System.Drawing.Imaging;
using VellaVio.Utilities;
using VellaVio.ChatMapper;
using VellaVio.ChatMapper.Controls;
using VellaVio.ChatMapper.Enums;
using VellaVio.ChatMapper.Interfaces;
using VellaVio.ChatMapper.PackageSystem;
using VellaVio.ChatMapper.Util;
using Application = System.Windows.Application;
using License = VellaVio.ChatMapper.Util.License;

namespace Chat_Mapper
{
	public partial class MainWindow : Window, IDisposable
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(MainWindow));
		/// <summary>
		/// Created stopped in Window_Loaded and handed to WindowLinker; Elapsed is raised on a
		/// thread-pool thread, so the handler queues its work on the dispatcher. Null until the
		/// window has loaded, which is why Dispose checks it.
		/// </summary>
		private Timer _autosaveTimer;
		/// <summary>
		/// Scans a video folder off the UI thread; ProgressChanged and RunWorkerCompleted run on
		/// the UI thread because the worker is started from a click handler.
		/// </summary>
		private BackgroundWorker _videoLoader;

		public MainWindow()
		{
			InitializeComponent();
			string rootFolder = "ROOT_FOLDER";
			string startFolder = rootFolder + "START_FOLDER";
			// Selects a starting folder in the file browser without expanding it;
			// fileBrowser_Loaded later moves the selection to the project or documents folder.
			fileBrowser.SelectNode(startFolder, false, false);
			// Drops from the asset and clip lists are handled centrally by
			// DragDropHelper_ItemDropped.
			DragDropHelper.ItemDropped += DragDropHelper_ItemDropped;
			DiagramHost.PrimaryWindowChanged += DiagramPane_SelectionChanged;
			DiagramHost.PreviewMouseDown += DiagramPane_PreviewMouseDown;
			DiagramHost.IsCloseButtonOnTab = true;
			DocumentPane.BorderThickness = new Thickness(2);
			// The field editor and all five asset lists share one wheel handler, so scrolling over
			// any of them scrolls the enclosing container instead.
			AssetFieldEditor.PreviewMouseWheel += AssetFieldEditor_PreviewMouseWheel;
			ConvoList.PreviewMouseWheel += AssetFieldEditor_PreviewMouseWheel;
			ActorList.PreviewMouseWheel += AssetFieldEditor_PreviewMouseWheel;
			ItemList.PreviewMouseWheel += AssetFieldEditor_PreviewMouseWheel;
			LocationList.PreviewMouseWheel += AssetFieldEditor_PreviewMouseWheel;
			UserVariableList.PreviewMouseWheel += AssetFieldEditor_PreviewMouseWheel;
		}

		public void Dispose()
		{
			// The disposing flag is passed as true; Dispose(bool) releases the timer and worker
			// either way.
			Dispose(true);
		}

		/// <summary>
		/// An actor, item or location dropped on a field of its type sets it; a clip sets a node's
		/// VideoFile; a user variable puts its tag into the text box it was dropped on.
		/// </summary>
		private void DragDropHelper_ItemDropped(object sender, DragDropEventArgs e)
		{
			// The drop must land on an asset field; anything else returns before the project is
			// marked dirty.
			var field = AssetFieldEventHandlers.FindField(e.Target);
			if (field == null) return;
			// Clips are checked first and only go into the VideoFile field. The stored value is a
			// path relative to the project file plus an optional marker suffix, e.g. marker index
			// "2" gives "clips\a_deploy.mp4&marker=2".
			if (e.Item is VideoClipListItem && field.Title == DialogFields.VideoFile.ToString())
			{
				var clip = (VideoClipListItem) e.Item;
				field.SValue = FileHelper.GetRelativePath(ChatMapperProjectHandler.Project.Filename, clip.FileName) + (clip.MarkerIndex == String.Empty ? String.Empty : "&marker=" + clip.MarkerIndex);
			}
			else if (e.Source == UserVariableList)
			{
				// Walks up the visual tree from the drop target to the enclosing TextBox, so a
				// drop on any inner part of the box still counts; no TextBox means no change and
				// no dirty flag.
				DependencyObject textBox = e.Target;
				while (textBox != null && !(textBox is TextBox)) textBox = System.Windows.Media.VisualTreeHelper.GetParent(textBox);
				if (textBox == null) return;
				// The variable is inserted as a [var=...] tag at the caret, replacing any selected
				// text.
				GeneralUtils.TextBoxReplaceSelection((TextBox) textBox, "[var=" + e.Item + "]");
			}
			else if ((e.Source == ActorList && field.Type == AssetFieldTypes.Actor) || (e.Source == ItemList && field.Type == AssetFieldTypes.Item)
			         || (e.Source == LocationList && field.Type == AssetFieldTypes.Location))
				field.SValue = ((Asset) e.Item).ID.ToString();
			else return;
			// Reached only when one of the branches above changed something; the final else
			// returns first.
			ChatMapperProjectHandler.IsDirty = true;
		}
		
		/// <summary>
		/// Listbox does not support mouse wheel scrolling if its last element is focused and contains an edit field.
		/// This dirty fix will redirect mouse wheel events to the parent when the focused element has a scroll viewer,
		/// but has already scrolled its contents to top or bottom.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AssetFieldEditor_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			// Every wheel event that is not already handled is redirected; no scroll position is
			// checked. Marking the preview handled also suppresses the matching bubbling event
			// inside the control, so the control itself never scrolls.
			if (!e.Handled)
			{
				e.Handled = true;
				// A fresh bubbling MouseWheel event with the sender as source starts at the
				// logical parent; with no parent the wheel movement is simply swallowed.
				var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) { RoutedEvent = MouseWheelEvent, Source = sender };
				var parent = ((Control) sender).Parent as UIElement;
				if (parent != null) parent.RaiseEvent(eventArg);
			}
		}

		private void UpdateSummary(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Only Add and Remove refresh the status bar summary; Replace, Move and Reset changes
			// leave it as it was.
			if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Remove)
				StatusBarSummary.Content = ChatMapperProjectHandler.Summary;
		}
		
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			log.Info("--- STARTING UP ---");
			// The interval setting is in minutes and converted to milliseconds, e.g. 5 gives
			// 300000 ms. The timer is not started here.
			_autosaveTimer = new Timer(Settings.Default.AutosaveInterval * 60 * 1000);
			_autosaveTimer.Elapsed += _autosaveTimer_Elapsed;
			_videoLoader = new BackgroundWorker {WorkerReportsProgress = true};
			_videoLoader.DoWork += _videoLoader_DoWork;
			_videoLoader.ProgressChanged += _videoLoader_ProgressChanged;
			_videoLoader.RunWorkerCompleted += _videoLoader_RunWorkerCompleted;

			TextBoxScripts.DecorationScheme = CodeBoxControl.Decorations.DecorationSchemes.Lua;
			TextBoxConditions.DecorationScheme = CodeBoxControl.Decorations.DecorationSchemes.Lua;
			// Nothing is selected at startup, so all three panels begin with no data context.
			AssetFieldEditor.DataContext = null;
			ScriptPanel.DataContext = ConditionsPanel.DataContext = AssetFieldEditor.DataContext;
			
			// Have to set up WindowLinker because some of this code uses its variables
			log.Info("Loading Resources");
			// Default background for actors without a portrait. If the file exists but loads as
			// null, the embedded MissingActor_Portrait resource is used instead; if the file is
			// absent, only a warning is logged and the value stays null.
			var missingActorImagePath = AppDomain.CurrentDomain.BaseDirectory + @"\default_portrait.png";
			BitmapImage missingActorImage = null;
			if (File.Exists(missingActorImagePath)) {
				missingActorImage = ImageHelper.LoadImage(missingActorImagePath);
				// Jump to resource image if default_portrait not found
				if (missingActorImage == null) missingActorImage = (BitmapImage)Resources["MissingActor_Portrait"];
			} else log.Warn("Missing Actor image file [default_portrait] not found");
			

			// Every WindowLinker slot must be set before InitProjectHandler runs, since the
			// project handler reads these controls.
			WindowLinker.ActorList = ActorList;
			WindowLinker.AssetFieldEditor = AssetFieldEditor;
			WindowLinker.ReviewerNotesEditor = ReviewerNotesEditor;
			// The project handler attaches this to its collections so adding or removing assets
			// refreshes the status bar summary.
			WindowLinker.CollectionChangedEventHandler = UpdateSummary;
			WindowLinker.ConvoList = ConvoList;
			WindowLinker.DataHolder = MainPanel;
			WindowLinker.DebugOutput = StatusBarDebug;
			WindowLinker.StatusBar = StatusBarSummary;
			WindowLinker.DefaultBackground = missingActorImage;
			WindowLinker.ErrorList = ErrorList;
			WindowLinker.NotesList = NotesList;
			WindowLinker.VideoClipList = ListBoxVideoClips;
			WindowLinker.AutosaveTimer = _autosaveTimer;
			WindowLinker.FileBrowser = fileBrowser;
			WindowLinker.GrabbingCursor = ((TextBlock)Resources["GrabbingCursor"]).Cursor;
			WindowLinker.InterfaceHolder = MainGrid;
			WindowLinker.ItemList = ItemList;
			WindowLinker.LocationList = LocationList;
			WindowLinker.MainDockSite = dockSite;
			WindowLinker.MainWindow = this;
			WindowLinker.MenuRecentProjects = MenuRecentProjects;
			WindowLinker.MissingActorImage = (BitmapSource) Resources["MissingActor_Portrait"];
			WindowLinker.MissingItemImage = (BitmapSource)Resources["MissingItem_Icon"];
			WindowLinker.MissingLocationImage = (BitmapSource)Resources["MissingLocation_Picture"];
			WindowLinker.UserVariableList = UserVariableList;
			WindowLinker.ScriptPanel = ScriptPanel;
			WindowLinker.ConditionsPanel = ConditionsPanel;
			WindowLinker.PriorityHigh1 = (BitmapSource) Resources["PriorityHigh1"];
			WindowLinker.PriorityHigh2 = (BitmapSource) Resources["PriorityHigh2"];
			WindowLinker.PriorityLow1 = (BitmapSource) Resources["PriorityLow1"];
			WindowLinker.PriorityLow2 = (BitmapSource) Resources["PriorityLow2"];
			WindowLinker.DiagramOverview = DiagramOverview;
			WindowLinker.VideoPlayer = VideoPlayer;
			WindowLinker.EmphasisLegendHolder = EmphasisLegendHolder;
			WindowLinker.LocalizationSettingHolder = LocalizationSettingHolder;
			// The version comes from the executing assembly's metadata, so it changes with the
			// build, not with any setting.
			WindowLinker.ChatMapperVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			
			// Set up project handler (requires WindowLinker to be ready)
			ChatMapperProjectHandler.InitProjectHandler();

			// Output some info:
			log.Info("ChatMapper Version is " + WindowLinker.ChatMapperVersion);
			log.Info("License is " + License.CheckLicenseKey());
			log.Info("Licensed to: " + License.Default.Name);
			log.Info("E-mail is: " + License.Default.Email);
			log.Info("Layout loaded");
			
			// Initialize any Layout Stuff. Create a TreeLayout, set its parameters, and set it in ChatMapper's internals.
			var treeLayout = new TreeLayout();
			// The same layout instance is stored before its properties are set; later changes made
			// here also apply to what the project handler holds.
			ChatMapperProjectHandler.TreeLayout = treeLayout;
			// Keep anchoring leaves the tree's anchor node where it is when the layout is
			// arranged.
			treeLayout.Anchoring = Anchoring.Keep;
			treeLayout.Direction = Settings.Default.TreeLayoutVertical
					? TreeLayoutDirections.TopToBottom
					: TreeLayoutDirections.LeftToRight;
			treeLayout.Type = TreeLayoutType.Complex;
			treeLayout.LinkStyle = TreeLayoutLinkType.Bended;
			// Sibling spacing and parent-to-child spacing come from user settings.
			treeLayout.NodeDistance = Settings.Default.SiblingDistance;
			treeLayout.LevelDistance = Settings.Default.ChildDistance;

			// A null settings entry keeps whatever list the project handler started with; the menu
			// is rebuilt either way.
			if (Settings.Default.RecentProjects != null) ChatMapperProjectHandler.RecentProjects = Settings.Default.RecentProjects;
			Core.RefreshRecentProjectsMenu();

			 // Init Code Templates:
			try {
				// Templates come from CodeTemplates.xml next to the executable. Any exception,
				// such as a missing file or malformed XML, is only logged, and the menus keep
				// whatever items were added before the failure.
				var serializer = new XmlSerializer(typeof (CodeTemplates));
				CodeTemplates codeTemplates;
				using (TextReader textReader = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + @"\CodeTemplates.xml"))
					codeTemplates = (CodeTemplates) serializer.Deserialize(textReader);

				// First: add a disabled item as title
				var conditionsItem = new MenuItem {Header = "Conditions", Tag = "SEPARATOR", IsEnabled = false};
				conditionsItem.Click += ContextMenuConditions_Click;
				ContextMenuConditions.Items.Add(conditionsItem);

				foreach (CodeTemplate template in codeTemplates.ConditionTemplates)
				{
					// A template titled "-" with no code is a separator marker; a "-" with code
					// becomes a normal item.
					if (template.Title == "-" && String.IsNullOrEmpty(template.Code)) 
						ContextMenuConditions.Items.Add(new Separator());
					else
					{
						// The template code travels in Tag and is inserted by the click handler.
						var item = new MenuItem {Header = template.Title, Tag = template.Code};
                        item.Click += ContextMenuConditions_Click;
                        ContextMenuConditions.Items.Add(item);
					}
				}
                // Init Script Templates:
                foreach (CodeTemplate template in codeTemplates.ScriptTemplates)
                {
					if (template.Title == "-" && String.IsNullOrEmpty(template.Code))
						ContextMenuScripts.Items.Add(new Separator());
					else
					{
						var item = new MenuItem { Header = template.Title, Tag = template.Code };
                        item.Click += ContextMenuScripts_Click;
                        ContextMenuScripts.Items.Add(item);
					}
                }
                // Init Shared Templates:
                ContextMenuConditions.Items.Add(new Separator());
                ContextMenuScripts.Items.Add(new Separator());
                foreach (CodeTemplate template in codeTemplates.SharedTemplates)
                {
					if (template.Title == "-" && String.IsNullOrEmpty(template.Code))
					{
						ContextMenuConditions.Items.Add(new Separator());
						ContextMenuScripts.Items.Add(new Separator());
					}
					else
					{
						// Two separate MenuItems are built because a WPF element can have only one
						// parent, so one item cannot sit in both menus.
						var conditionItem = new MenuItem { Header = template.Title, Tag = template.Code };
						conditionItem.Click += ContextMenuConditions_Click;
						ContextMenuConditions.Items.Add(conditionItem);

						var scriptItem = new MenuItem { Header = template.Title, Tag = template.Code };
						scriptItem.Click += ContextMenuScripts_Click;
						ContextMenuScripts.Items.Add(scriptItem);
					}
				}
			}
			catch (Exception ex)
			{
				log.Warn(ex.Message);
			}

			// Set up Combo Box Sources
			comboBoxFalseAction.ItemsSource = Enum.GetValues(typeof(FalseConditionAction));
			comboBoxConditionPriority.ItemsSource = Enum.GetValues(typeof(ConditionPriority));
			
			// Load user Layout
			log.Info("Loading User Settings");
			// Holding Left Shift skips loading any saved layout: the docking layout defined in the
			// window's markup stays and a message says so.
			if (!Keyboard.IsKeyDown(Key.LeftShift)) LoadLayout(WindowLayouts.User); else MessageBox.Show("Shift pressed, Default Layouts loaded");
			Activate();
			// Reset first, so WindowLinker only refers to a welcome screen when this run shows
			// one.
			WindowLinker.WelcomeScreen = null;
			// Initial Flow. Different cases:
			// - An argument was passed from command line, try loading it as a project.
			// - The portable mode key was passed, then create a new project.
			// - The settings specified the Welcome Screen. Then show it unless it's in startup.
			if (Environment.GetCommandLineArgs().Length > 1
			    && (Environment.GetCommandLineArgs()[1].EndsWith(ChatMapperProjectHandler.ProjectExtension, StringComparison.OrdinalIgnoreCase)
			        || Environment.GetCommandLineArgs()[1].EndsWith(ChatMapperProjectHandler.PackageExtension, StringComparison.OrdinalIgnoreCase)))
			{
				// Argument 0 is the executable path, so index 1 is the first user argument.
				// Extension checks ignore case.
				var args = Environment.GetCommandLineArgs()[1];
				log.Info("Loading project file from cmdline: " + args);
				if (args.EndsWith(ChatMapperProjectHandler.ProjectExtension, StringComparison.OrdinalIgnoreCase))
				{
					// An optional numeric third argument is converted and passed to OpenProject;
					// without one, -1 is passed.
					if (Environment.GetCommandLineArgs().Length > 2 && GeneralUtils.IsNumeric(Environment.GetCommandLineArgs()[2]))
						ChatMapperProjectHandler.OpenProject(args, string.Empty, false, false, Convert.ToInt32(Environment.GetCommandLineArgs()[2]));
					else
						ChatMapperProjectHandler.OpenProject(args, string.Empty, false, false, -1);
				}
				else if (args.EndsWith(ChatMapperProjectHandler.PackageExtension, StringComparison.OrdinalIgnoreCase))
					ChatMapperProjectHandler.ImportPackage(args, string.Empty);
			}
			else if (Environment.GetCommandLineArgs().Length > 1 && Environment.GetCommandLineArgs()[1] == "-portable")
				ChatMapperProjectHandler.NewProject();
			else if (Settings.Default.ShowWelcomeScreen)
			{
				log.Info("Loading Welcome Screen");
				// The welcome dialog is modeless, owned by this window, and starts fully
				// transparent.
				var welcome = new WelcomeDialog {Owner = this, Opacity = 0};
				welcome.Show();
				WindowLinker.WelcomeScreen = welcome;
			}
			// Command bindings are attached last, after the project handler and layout exist.
			ChatMapperAppCommands.BindCommandsToWindow(this);
		}
		
		private void _autosaveTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// This check runs on the timer thread, before anything is queued to the dispatcher.
			if (ChatMapperProjectHandler.SimWindow != null) return; // Do not autosave if VSO is active
			Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate {
				// The autosave name swaps the project extension in the short file name for
				// "-autosave.cmp", e.g. "Story" plus the extension becomes "Story-autosave.cmp".
				// Replace changes every occurrence, not just the ending, and the file goes in the
				// PathAutosave folder.
				string filePath = Settings.Default.PathAutosave + @"\" + ChatMapperProjectHandler.Project.FilenameShort.Replace(ChatMapperProjectHandler.ProjectExtension, "-autosave.cmp");
				// Runs on the UI thread inside the queued delegate, so it can touch the project
				// and the status bar.
				ChatMapperProjectHandler.SaveProject(filePath, ChatMapperProjectHandler.Project.FilenameShort, true, string.Empty);
				StatusBarSummary.Content = "Autosaved at " + DateTime.Now.ToShortTimeString();
			}));
		}
		
		public void VideoPlayer_MediaEnded(object sender, RoutedEventArgs e)
		{
			// The player is shown by ListBoxVideoClips_MouseDoubleClick and hidden again when
			// playback ends.
			VideoPlayer.Visibility = Visibility.Collapsed;
		}

		private void VideoPlayer_MediaOpened(object sender, RoutedEventArgs e)
		{
			// Playback setup is completed by Core once the media has actually opened.
			Core.FinishPlayVideo();
		}

		private void _videoLoader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Swaps the loading indicator back for the folder picker, whether the scan succeeded
			// or failed.
			VideoLoadingPanel.Visibility = Visibility.Collapsed;
			VideoDirPanel.Visibility = Visibility.Visible;
		}

		private void _videoLoader_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// Unboxing the struct gives a local copy; the thumbnail is set on that copy and the
			// copy is what gets added to the list.
			var clip = (VideoClipListItem) e.UserState;
			if (clip.Bitmap == null)
			{
				clip.Thumbnail = (BitmapImage) Resources["MissingVideoThumb"];
				// The warning visibility is rewritten for each clip, so it reflects the most
				// recently reported clip only.
				ExpressionEncoderWarning.Visibility = Visibility.Visible;
			}
			else
			{
				// The worker produces a System.Drawing bitmap, which WPF cannot show, so it is
				// written to memory as BMP and read back as a BitmapImage. The stream is left open
				// because with the default cache option the image may read from it later.
				var stream = new System.IO.MemoryStream();
				clip.Bitmap.Save(stream, ImageFormat.Bmp);
				stream.Position = 0;
				var image = new BitmapImage();
				image.BeginInit();
				image.StreamSource = stream;
				image.EndInit();
				clip.Thumbnail = image;
				ExpressionEncoderWarning.Visibility = Visibility.Collapsed;
			}
			// Clips appear one by one as they are reported, in the order the worker finds them.
			ListBoxVideoClips.Items.Add(clip);
		}
		
		private void _videoLoader_DoWork(object sender, DoWorkEventArgs e)
		{
			var path = (string) e.Argument;
			// Only files ending in "_deploy.mp4" are scanned. A sibling ".cmarkers" file decides
			// whether markers come from that text file or from the media file itself.
			foreach (var file in Directory.GetFiles(path, "*_deploy.mp4"))
			{
				if (File.Exists(file.Replace("_deploy.mp4", "_deploy.cmarkers"))) // Deployment
				{
					// With markers, one list entry is made per marker, sharing the file name and
					// numbered from 0 by MarkerIndex.
					var markers = Core.GetMarkers(file.Replace("_deploy.mp4", "_deploy.cmarkers"));
					if (markers.Count > 0)
					{
						int markerIndex = 0;
						foreach (var marker in markers)
						{
							var clip = new VideoClipListItem();
							try {
								var mItem = new MediaItem(file);
								// The thumbnail is taken 100 ms after the marker, e.g. a marker at
								// 00:00:05 uses the frame at 5.1 s. A failure leaves Bitmap null,
								// which the UI shows as a missing thumbnail.
								clip.Bitmap = mItem.MainMediaFile.GetThumbnail(marker.Time + TimeSpan.FromMilliseconds(100), new System.Drawing.Size(100, 100));
							} catch {
								clip.Bitmap = null; // Not thumbnailable. Maybe the file is corrupted?
							}
							clip.FileName = file;
							clip.Title = marker.Value;
							clip.Time = marker.Time.ToString();
							clip.MarkerIndex = markerIndex.ToString();
							((BackgroundWorker) sender).ReportProgress(0, clip);
							markerIndex++;
						}
					}
					else
					{
						// A markers file with no markers gives one entry for the whole clip; Time
						// stays empty if the media cannot be opened.
						var clip = new VideoClipListItem {Time = String.Empty};
						try {
							var mItem = new MediaItem(file);
							clip.Time = mItem.PlaybackDuration.ToString();
							// The thumbnail is taken at half the playback duration, e.g. 30 s into
							// a 60 s clip.
							clip.Bitmap = mItem.MainMediaFile.GetThumbnail(TimeSpan.FromTicks(mItem.PlaybackDuration.Ticks / 2), new System.Drawing.Size(100, 100));
						} catch {
							clip.Bitmap = null; // Not thumbnailable. Maybe the file is corrupted?
						}
						clip.FileName = file;
						clip.Title = file;
						clip.MarkerIndex = String.Empty;
						((BackgroundWorker) sender).ReportProgress(0, clip);
					}
				}
				else // Not deployment.
				{
					// Without a markers file, markers embedded in the media are used. Any
					// exception in this block reports a bare entry instead, so every scanned file
					// still appears in the list.
					try  { // Some files are not encodable
						var item = new MediaItem(file);
						if (item.Markers.Count > 0) {
							int markerIndex = 0;
							foreach (Microsoft.Expression.Encoder.Marker marker in item.Markers)
							{
								var clip = new VideoClipListItem();
								// Unlike .cmarkers entries, the frame here is taken exactly at the
								// marker time.
								clip.Bitmap = item.MainMediaFile.GetThumbnail(marker.Time, new System.Drawing.Size(100, 100));
								clip.FileName = file;
								clip.Title = marker.Value;
								clip.Time = marker.Time.ToString();
								clip.MarkerIndex = markerIndex.ToString();
								((BackgroundWorker) sender).ReportProgress(0, clip);
								markerIndex++;
							}
						} else { // No markers, thumb at 0... may be useful to know which clips have none anyway.
							var clip = new VideoClipListItem();
							// With no markers, the first frame is used and the title is the media
							// item's name.
							clip.Bitmap = item.MainMediaFile.GetThumbnail(TimeSpan.Zero, new System.Drawing.Size(100, 100));
							clip.FileName = file;
							clip.Title = item.Name;
							clip.Time = item.PlaybackDuration.ToString();
							clip.MarkerIndex = String.Empty;
							((BackgroundWorker) sender).ReportProgress(0, clip);
						}
					} catch {
						var clip = new VideoClipListItem {Bitmap = null, FileName = file, Title = file, Time = String.Empty, MarkerIndex = String.Empty};
						((BackgroundWorker) sender).ReportProgress(0, clip);
					}
				}

				
			}
		}

		/// <summary>
		/// One row of the video clip list. Bitmap is filled on the worker thread and Thumbnail on
		/// the UI thread. MarkerIndex is empty for whole-clip entries and otherwise a zero-based
		/// index as text. Being a struct, it is copied on every read, so changing an entry already
		/// in the list does not change the list's copy.
		/// </summary>
		private struct VideoClipListItem
		{
			public BitmapImage Thumbnail { get; set; }
			public string Title { get; set; }
			public string Time { get; set; }
			public string MarkerIndex { get; set; }
			public string FileName { get; set; }
			public System.Drawing.Bitmap Bitmap { get; set; }
		}

		private void ContextMenuConditions_Click(object sender, RoutedEventArgs e)
		{
			// With a dialog node selected, a template's "<%ID%>" tokens are replaced with its ID.
			// Without one, templates are inserted verbatim.
			if (ChatMapperProjectHandler.SelectedDialog != null)
			{
				var id = ChatMapperProjectHandler.SelectedDialog.ID;
				GeneralUtils.TextBoxReplaceSelection(TextBoxConditions, ((MenuItem)sender).Tag.ToString().Replace("<%ID%>", id.ToString()));
			}
			else
				GeneralUtils.TextBoxReplaceSelection(TextBoxConditions, ((MenuItem)sender).Tag.ToString());
		}

		private void ContextMenuScripts_Click(object sender, RoutedEventArgs e)
		{
			// Script templates are inserted verbatim; no ID substitution is done here.
			GeneralUtils.TextBoxReplaceSelection(TextBoxScripts, ((MenuItem)sender).Tag.ToString());
		}

		public void LoadWindowSettings()
		{
			// The saved placement is kept only if its top-left corner lies on the primary screen
			// and its size is between 100 pixels and the primary screen's size in each direction;
			// a window saved on another monitor fails this check.
			if ((Settings.Default.MainWindowLocation.X >= 0)
				&& (Settings.Default.MainWindowLocation.X <= SystemParameters.PrimaryScreenWidth)
				&& (Settings.Default.MainWindowLocation.Y >= 0)
				&& (Settings.Default.MainWindowLocation.Y <= SystemParameters.PrimaryScreenHeight)
				&& (Settings.Default.MainWindowSize.Width >= 100)
				&& (Settings.Default.MainWindowSize.Width <= SystemParameters.PrimaryScreenWidth)
				&& (Settings.Default.MainWindowSize.Height >= 100)
				&& (Settings.Default.MainWindowSize.Height <= SystemParameters.PrimaryScreenHeight))
			{
				// fit inside primary screen
			}
			else
			{
				// Fallback centres an 800x600 window, e.g. on a 1920x1080 screen the corner is at
				// (560, 240), and resets the state to Normal.
				Settings.Default.MainWindowLocation = new System.Drawing.Point((int)((SystemParameters.PrimaryScreenWidth - 800) * .5), (int)((SystemParameters.PrimaryScreenHeight - 600) * .5));
				Settings.Default.MainWindowSize = new System.Drawing.Size(800, 600);
				Settings.Default.MainWindowState = WindowState.Normal;
			}
			System.Drawing.Point point = Settings.Default.MainWindowLocation;
			Left = point.X;
			Top = point.Y;
			System.Drawing.Size size = Settings.Default.MainWindowSize;
			Width = size.Width;
			Height = size.Height;
			// Restoring the state after the bounds means a maximized window still keeps its saved
			// normal size for when it is restored.
			WindowState = Settings.Default.MainWindowState;
		}

		private void ActorList_Click(object sender, MouseButtonEventArgs e)
		{
			if (ActorList.SelectedItem != null)
			{
				// Clearing the diagram selection stops a dialog node and an asset from both
				// looking selected.
				if (ChatMapperProjectHandler.Diagram != null) ChatMapperProjectHandler.Diagram.Selection.Clear();
				AssetFieldEditor.DataContext = ActorList.SelectedItem;
				// Actors have no scripts or conditions, so those panels are unbound while an actor
				// is edited.
				ScriptPanel.DataContext = ConditionsPanel.DataContext = null;
			}
		}
		
		private void ActorList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The editor is cleared only when the list becomes empty; other selection changes wait
			// for a click.
			if (ActorList.Items.Count == 0)
			{
				AssetFieldEditor.DataContext = null;
				ScriptPanel.DataContext = ConditionsPanel.DataContext = AssetFieldEditor.DataContext;
			}
		}

		private void ItemList_Click(object sender, MouseButtonEventArgs e)
		{
			if (ItemList.SelectedItem != null)
			{
				if (ChatMapperProjectHandler.Diagram != null) ChatMapperProjectHandler.Diagram.Selection.Clear();
				AssetFieldEditor.DataContext = ItemList.SelectedItem;
				ScriptPanel.DataContext = ConditionsPanel.DataContext = null;
			}
		}

		private void ItemList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (ItemList.Items.Count == 0)
			{
				AssetFieldEditor.DataContext = null;
				ScriptPanel.DataContext = ConditionsPanel.DataContext = AssetFieldEditor.DataContext;
			}
		}

		private void LocationList_Click(object sender, MouseButtonEventArgs e)
		{
			if (LocationList.SelectedItem != null)
			{
				if (ChatMapperProjectHandler.Diagram != null) ChatMapperProjectHandler.Diagram.Selection.Clear();
				AssetFieldEditor.DataContext = LocationList.SelectedItem;
				ScriptPanel.DataContext = ConditionsPanel.DataContext = null;
			}
		}

		private void LocationList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (LocationList.Items.Count == 0)
			{
				AssetFieldEditor.DataContext = null;
				ScriptPanel.DataContext = ConditionsPanel.DataContext = AssetFieldEditor.DataContext;
			}
		}

		private void UserVariableList_Click(object sender, MouseButtonEventArgs e)
		{
			if (UserVariableList.SelectedItem != null)
			{
				if (ChatMapperProjectHandler.Diagram != null) ChatMapperProjectHandler.Diagram.Selection.Clear();
				AssetFieldEditor.DataContext = UserVariableList.SelectedItem;
				ScriptPanel.DataContext = ConditionsPanel.DataContext = null;
			}
		}

		private void UserVariableList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (UserVariableList.Items.Count == 0)
			{
				AssetFieldEditor.DataContext = null;
				ScriptPanel.DataContext = ConditionsPanel.DataContext = AssetFieldEditor.DataContext;
			}
		}

		private void ConvoList_Click(object sender, MouseButtonEventArgs e)
		{
			if (ConvoList.SelectedItem != null)
			{
				if (ChatMapperProjectHandler.Diagram != null) ChatMapperProjectHandler.Diagram.Selection.Clear();
				AssetFieldEditor.DataContext = ConvoList.SelectedItem;
				// Script and condition panels edit the conversation's root node, while the field
				// editor edits the conversation itself.
				ScriptPanel.DataContext = ConditionsPanel.DataContext = ((Conversation) ConvoList.SelectedItem).RootNode;
				ScriptPanel.Visibility = ConditionsPanel.Visibility = Visibility.Visible;
				ReviewerNotesEditor.Visibility = Visibility.Hidden;
			}
		}

		private void ConvoList_DoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (ConvoList.SelectedItem != null)
			{
				// A double click makes the conversation current, and the panels follow it instead
				// of its root node.
				ChatMapperProjectHandler.SetSelectedConversation((Conversation) ConvoList.SelectedItem);
				ScriptPanel.DataContext = ChatMapperProjectHandler.SelectedConversation;
				ConditionsPanel.DataContext = ChatMapperProjectHandler.SelectedConversation;
			}
			// The project is marked dirty even when nothing was selected.
			ChatMapperProjectHandler.IsDirty = true;
		}

		private void ErrorList_Click(object sender, MouseButtonEventArgs e)
		{
			if (ErrorList.SelectedItem != null)
			{
				// Click and SelectionChanged do the same thing, so both mouse and keyboard
				// navigation jump to the warning's node.
				Core.SelectDialogNode(((WarningMessage) ErrorList.SelectedItem).DialogNode, true);
				// After selecting the node, the editor and both panels are bound to the handler's
				// selected dialog, which may be null.
				AssetFieldEditor.DataContext = ChatMapperProjectHandler.SelectedDialog;
				ScriptPanel.DataContext = ConditionsPanel.DataContext = AssetFieldEditor.DataContext;
			}
		}

		private void ErrorList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (ErrorList.SelectedItem != null)
			{
				Core.SelectDialogNode(((WarningMessage) ErrorList.SelectedItem).DialogNode, true);
				AssetFieldEditor.DataContext = ChatMapperProjectHandler.SelectedDialog;
				ScriptPanel.DataContext = ConditionsPanel.DataContext = AssetFieldEditor.DataContext;
			}
		}
		
		private void NotesList_Click(object sender, MouseButtonEventArgs e)
		{
			if (NotesList.SelectedItem != null)
			{
				Core.SelectDialogNode(((NoteConvo)NotesList.SelectedItem).DialogNode, true);
				AssetFieldEditor.DataContext = ChatMapperProjectHandler.SelectedDialog;
				ScriptPanel.DataContext = ConditionsPanel.DataContext = AssetFieldEditor.DataContext;
			}
		}

		private void NotesList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (NotesList.SelectedItem != null)
			{
				Core.SelectDialogNode(((NoteConvo) NotesList.SelectedItem).DialogNode, true);
				AssetFieldEditor.DataContext = ChatMapperProjectHandler.SelectedDialog;
				ScriptPanel.DataContext = ConditionsPanel.DataContext = AssetFieldEditor.DataContext;
			}
		}
		
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// CloseProject decides whether the window may close; the simulator window is closed
			// and settings and layout are saved even when closing is cancelled.
			e.Cancel = (!ChatMapperProjectHandler.CloseProject(false));
			if (ChatMapperProjectHandler.SimWindow != null) ChatMapperProjectHandler.SimWindow.Close();
			Settings.Default.MainWindowLocation = new System.Drawing.Point((int) Left, (int) Top);
			Settings.Default.MainWindowState = WindowState;
			// When maximized or minimized, RestoreBounds supplies the normal-state size, so the
			// window does not reopen at the maximized size.
			if (WindowState == WindowState.Normal) Settings.Default.MainWindowSize = new System.Drawing.Size((int)Width, (int)Height);
			else Settings.Default.MainWindowSize = new System.Drawing.Size((int)RestoreBounds.Width, (int)RestoreBounds.Height);
			Settings.Default.RecentProjects = ChatMapperProjectHandler.RecentProjects;
			Settings.Default.Save();

			// Saving the docking layout last records the panes as they are at close.
			SaveLayout();
		}

		private void MenuLicense_Click(object sender, RoutedEventArgs e)
		{
			var license = new LicenseDialog {Owner = this};
			license.ShowDialog();
		}

		private void NodeColorButton_Click(object sender, RoutedEventArgs e)
		{
			// Colours apply to the selected nodes of the last active diagram document, whose Tag
			// holds its Diagram.
			if (dockSite.HasDocuments && dockSite.LastActiveDocument.Tag != null)
			{
				var diagram = (Diagram) dockSite.LastActiveDocument.Tag;

				if (diagram.Selection.Nodes.Count > 0)
				{
					foreach (DiagramNode node in diagram.Selection.Nodes)
					{
						if (node.Tag is DialogNode)
						{
							var dialogNode = (DialogNode) node.Tag;
							// The clicked element's Tag names the colour; "blue" maps to DarkBlue
							// and any unknown tag resets the node to White. A root node passes its
							// colour on to its conversation.
							switch (((FrameworkElement) e.Source).Tag.ToString())
							{
								case "yellow":
									dialogNode.NodeColor = NodeColors.Yellow; 
									if (dialogNode.IsRoot) dialogNode.Conversation.NodeColor = NodeColors.Yellow;
									break;
								case "orange": 
									dialogNode.NodeColor = NodeColors.Orange;
									if (dialogNode.IsRoot) dialogNode.Conversation.NodeColor = NodeColors.Orange;
									break;
								case "red":
									dialogNode.NodeColor = NodeColors.Red;
									if (dialogNode.IsRoot) dialogNode.Conversation.NodeColor = NodeColors.Red;
									break;
								case "green":
									dialogNode.NodeColor = NodeColors.Green;
									if (dialogNode.IsRoot) dialogNode.Conversation.NodeColor = NodeColors.Green;
									break;
								case "blue":
									dialogNode.NodeColor = NodeColors.DarkBlue;
									if (dialogNode.IsRoot) dialogNode.Conversation.NodeColor = NodeColors.DarkBlue;
									break;
								case "purple":
									dialogNode.NodeColor = NodeColors.Purple;
									if (dialogNode.IsRoot) dialogNode.Conversation.NodeColor = NodeColors.Purple;
									break;
								default:
									dialogNode.NodeColor = NodeColors.White;
									if (dialogNode.IsRoot) dialogNode.Conversation.NodeColor = NodeColors.White;
									break;
							}
						}
					}
				}
			}
		}

		private void MenuViewShowOverview_Click(object sender, RoutedEventArgs e)
		{
			ToolWindowOverview.Open();
		}

		private void MenuViewShowFileBrowser_Click(object sender, RoutedEventArgs e)
		{
			ToolWindowFileBrowser.Open();
		}

		private void MenuViewShowReviewerTools_Click(object sender, RoutedEventArgs e)
		{
            ToolWindowReviewer.Open();
		}

		private void MenuViewShowNotesList_Click(object sender, RoutedEventArgs e)
		{
			ToolWindowNotesList.Open();
		}
		
		private void MenuViewShowVideoBrowser_Click(object sender, RoutedEventArgs e)
		{
			ToolWindowVideoBrowser.Open();
		}
		
		public void MenuExporter_Click(object sender, RoutedEventArgs e)
		{
			((IExecutableCommand) ((MenuItem) e.Source).Tag).Run(new object[0]);
		}

		public void MenuItemDML_Click(object sender, RoutedEventArgs e)
		{
			// The target text box is carried in the menu item's Tag, and the header picks the
			// markup.
			var textbox = (TextBox) ((MenuItem) sender).Tag;
			switch (((MenuItem) sender).Header.ToString())
			{
				// "br" and any unrecognized header insert "{0}" at the caret.
				case "br":
				default:
					GeneralUtils.TextBoxReplaceSelection(textbox, "{0}");
					break;
				case "n":
					GeneralUtils.TextBoxReplaceSelection(textbox, "{n}");
					break;
				case "Condition":
					GeneralUtils.TextBoxReplaceSelection(textbox, "{c:{0}}");
					break;
				case "Variable":
					GeneralUtils.TextBoxReplaceSelection(textbox, "{v:{0}}");
					break;
				case "Wait":
					GeneralUtils.TextBoxReplaceSelection(textbox, "{w:{0}}");
					break;
				// These cases wrap the selected text in opening and closing tags instead of
				// replacing it.
				case "b":
					GeneralUtils.TextBoxSurroundSelection(textbox, "{b}", "{/b}");
					break;
				case "i":
					GeneralUtils.TextBoxSurroundSelection(textbox, "{i}", "{/i}");
					break;
				case "u":
					GeneralUtils.TextBoxSurroundSelection(textbox, "{u}", "{/u}");
					break;
				case "pitch":
					GeneralUtils.TextBoxSurroundSelection(textbox, "{pitch(0)}", "{/pitch}");
					break;
				case "speed":
					GeneralUtils.TextBoxSurroundSelection(textbox, "{speed(0)}", "{/speed}");
					break;
			}
		}
		
		public void MenuSort_Click(object sender, RoutedEventArgs e)
		{
			if (ChatMapperProjectHandler.Project != null)
			{
				// Header gives the sort key and Tag names the asset collection; an unknown tag, or
				// no open project, does nothing.
				var sortby = ((MenuItem)sender).Header.ToString();
				var type = ((MenuItem) sender).Tag.ToString();
				switch (type)
				{
					case "Actor":
						ChatMapperProjectHandler.Project.Assets.Actors.Sort(sortby);
						break;
					case "Item":
						ChatMapperProjectHandler.Project.Assets.Items.Sort(sortby);
						break;
					case "Location":
						ChatMapperProjectHandler.Project.Assets.Locations.Sort(sortby);
						break;
					case "User Variable":
						ChatMapperProjectHandler.Project.Assets.UserVariables.Sort(sortby);
						break;
					case "Conversation":
						ChatMapperProjectHandler.Project.Assets.Conversations.Sort(sortby);
						break;
				}
			}
		}

        public void MenuClearSort_Click(object sender, RoutedEventArgs e)
        {
            if (ChatMapperProjectHandler.Project != null)
            {
                var type = ((MenuItem)sender).Tag.ToString();
                switch (type)
                {
                    case "Actor":
                        // Clearing a sort restores ID order.
                        ChatMapperProjectHandler.Project.Assets.Actors.SortByID();
                        break;
                    case "Item":
                        ChatMapperProjectHandler.Project.Assets.Items.SortByID();
                        break;
                    case "Location":
                        ChatMapperProjectHandler.Project.Assets.Locations.SortByID();
                        break;
                    case "User Variable":
                        ChatMapperProjectHandler.Project.Assets.UserVariables.SortByID();
                        break;
                    case "Conversation":
                        ChatMapperProjectHandler.Project.Assets.Conversations.SortByID();
                        break;
                }
            }
        }
		
		private void TextBoxFilter_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (ChatMapperProjectHandler.Project != null)
			{
				// The text box Tag chooses which asset collection is filtered, and the whole text
				// is the filter.
				var filter = ((TextBox) sender).Text;
				var type = ((TextBox) sender).Tag.ToString();
				switch (type)
				{
					case "Actor":
						ChatMapperProjectHandler.Project.Assets.Actors.Filter(filter);
						break;
					case "Item":
						ChatMapperProjectHandler.Project.Assets.Items.Filter(filter);
						break;
					case "Location":
						ChatMapperProjectHandler.Project.Assets.Locations.Filter(filter);
						break;
					case "User Variable":
						ChatMapperProjectHandler.Project.Assets.UserVariables.Filter(filter);
						break;
					case "Conversation":
						ChatMapperProjectHandler.Project.Assets.Conversations.Filter(filter);
						break;
				}
			}
		}
		
		private void ButtonClearFilter_Click(object sender, RoutedEventArgs e)
		{
			// Only the text box is cleared; any refiltering comes through that box's TextChanged
			// event.
			var type = ((Button) sender).Tag.ToString();
			switch (type)
			{
				case "Actor":
					TextBoxFilterActor.Clear();
					break;
				case "Item":
					TextBoxFilterItem.Clear();
					break;
				case "Location":
					TextBoxFilterLocation.Clear();
					break;
				case "User Variable":
					TextBoxFilterUserVariable.Clear();
					break;
				case "Conversation":
					TextBoxFilterConversation.Clear();
					break;
			}
		}

		private void DiagramPane_SelectionChanged(object sender, DockingWindowPropertyChangedRoutedEventArgs e)
		{
			// Any link being drawn is dropped when the active document changes.
			Core.CancelLinking();
			if (DiagramOverview != null)
			{
				if (dockSite.LastActiveDocument != null && dockSite.LastActiveDocument.Tag != null)
				{
					// The overview follows the active document's Diagram from its Tag; with no
					// active diagram it shows nothing.
					DiagramOverview.Document = (Diagram)dockSite.LastActiveDocument.Tag;
					ScriptPanel.DataContext = ChatMapperProjectHandler.SelectedConversation;
					ConditionsPanel.DataContext = ChatMapperProjectHandler.SelectedConversation;
				}
				else DiagramOverview.Document = null; // no document selected
			}
		}
		
		/// <summary>
		/// Focusing the diagram on mouse down sends later keyboard input to it.
		/// </summary>
		private void DiagramPane_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (dockSite.LastActiveDocument != null)
				if (dockSite.LastActiveDocument.Tag != null)
					((Diagram) dockSite.LastActiveDocument.Tag).Focus();
		}

		private void fileBrowser_Loaded(object sender, RoutedEventArgs e)
		{
			// Shows the open project's folder; otherwise a ChatMapper folder under the user's
			// Documents.
			if (ChatMapperProjectHandler.Project != null && !String.IsNullOrEmpty(ChatMapperProjectHandler.ProjectFilename))
				fileBrowser.SelectNode(Path.GetDirectoryName(ChatMapperProjectHandler.ProjectFilename), true, true);
			else fileBrowser.SelectNode(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\ChatMapper", true, true);
		}

		private void TextBox_DragEnter(object sender, DragEventArgs e) {
			AssetFieldEventHandlers.TextBox_DragEnter(sender, e);
		}
		
		private void TextBoxFile_Drop(object sender, DragEventArgs e)
		{
			AssetFieldEventHandlers.TextBoxFile_Drop(sender, e);
		}

		private void ButtonFilePicker_Click(object sender, RoutedEventArgs e)
		{
			AssetFieldEventHandlers.ButtonFilePicker_Click(sender, e);
		}

		private void ButtonFileAdd_Drop(object sender, DragEventArgs e)
		{
			AssetFieldEventHandlers.ButtonFileAdd_Drop(sender, e);
		}

		private void ButtonFileAdd_Click(object sender, RoutedEventArgs e)
		{
			AssetFieldEventHandlers.ButtonFileAdd_Click(sender, e);
		}

		private void ButtonNoteAdd_Click(object sender, RoutedEventArgs e)
		{
			AssetFieldEventHandlers.ButtonNoteAdd_Click(sender, e);
			// After any note change, the current conversation's notes are rebuilt so the notes
			// list matches.
			ChatMapperProjectHandler.CurrentConversation.RefreshNotes();
		}

		private void ButtonNoteRemove_Click(object sender, RoutedEventArgs e)
		{
			AssetFieldEventHandlers.ButtonNoteRemove_Click(sender, e);
			ChatMapperProjectHandler.CurrentConversation.RefreshNotes();
		}
		
		private void ButtonNoteMoveUp_Click(object sender, RoutedEventArgs e)
		{
			AssetFieldEventHandlers.ButtonNoteMoveUp_Click(sender, e);
			ChatMapperProjectHandler.CurrentConversation.RefreshNotes();
		}
		
		private void ButtonNoteMoveDown_Click(object sender, RoutedEventArgs e)
		{
			AssetFieldEventHandlers.ButtonNoteMoveDown_Click(sender, e);
			ChatMapperProjectHandler.CurrentConversation.RefreshNotes();
		}
		
		private void ButtonFileRemove_Click(object sender, RoutedEventArgs e)
		{
			AssetFieldEventHandlers.ButtonFileRemove_Click(sender, e);
		}

		private void ButtonFileMoveUp_Click(object sender, RoutedEventArgs e)
		{
			AssetFieldEventHandlers.ButtonFileMoveUp_Click(sender, e);
		}

		private void ButtonFileMoveDown_Click(object sender, RoutedEventArgs e)
		{
			AssetFieldEventHandlers.ButtonFileMoveDown_Click(sender, e);
		}

		private void MenuViewLoadLayout_Click(object sender, RoutedEventArgs e)
		{
			// Headers must match exactly, including the underscore access keys; any other header
			// does nothing.
			if (((MenuItem) sender).Header.ToString() == "_Default Layout")
				LoadLayout(WindowLayouts.Default);
			else if (((MenuItem) sender).Header.ToString() == "_Vertical Document Layout")
				LoadLayout(WindowLayouts.Vertical);
			else if (((MenuItem) sender).Header.ToString() == "_Split List Layout")
				LoadLayout(WindowLayouts.Split);
		}
		
		private void SaveLayout()
		{
			try {
				var serializer = new DockSiteLayoutSerializer();
				string xmlDockSiteLayout = serializer.SaveToString(dockSite);
				// PathLayouts is joined by plain concatenation, so it must end with a separator.
				// The file is overwritten.
				TextWriter textWriter = new StreamWriter(Settings.Default.PathLayouts + "User.layout", false);
				textWriter.Write(xmlDockSiteLayout);
				textWriter.Close();
			} catch(Exception ex) {
				// A failed save is reported but does not stop the window from closing.
				MessageBox.Show("Unable to save to " + Settings.Default.PathLayouts + "User.layout");
				log.Error(ex.ToString());
			}
		}

		private void LoadLayout(WindowLayouts layout)
		{
			try {
				var serializer = new DockSiteLayoutSerializer();
				TextReader textReader;
				switch (layout)
				{
					case WindowLayouts.Default:
						textReader = new StreamReader(Settings.Default.PathLayouts + "Default.layout");
						break;
					case WindowLayouts.Vertical:
						textReader = new StreamReader(Settings.Default.PathLayouts + "Vertical.layout");
						break;
					case WindowLayouts.Split:
						textReader = new StreamReader(Settings.Default.PathLayouts + "Split.layout");
						break;
                    case WindowLayouts.User:
                    default:
                        // The user layout falls back to Vertical.layout when no User.layout has
                        // been saved yet.
                        textReader = File.Exists(Settings.Default.PathLayouts + "User.layout") 
                            ? new StreamReader(Settings.Default.PathLayouts + "User.layout")
                            : new StreamReader(Settings.Default.PathLayouts + "Vertical.layout");
                        break;
                }
				// The file is read in full before any prompt, so a missing file fails before
				// documents are touched.
				string xmlDockSiteLayout = textReader.ReadToEnd();
				textReader.Close();
                
				if (dockSite.HasDocuments)
				{
					// Loading a layout closes open documents; answering No leaves the layout
					// unchanged, Yes closes the container of the last active document first.
					if (MessageBox.Show("Documents will be closed!" + "\n\n" +
					                    "You will have to open all document windows manually after this operation is finished." + "\n\n" +
					                    "Are you sure you wish to proceed?", "Warning!", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;
					else dockSite.LastActiveDocument.ParentContainer.Close(); // run the actual code only when the dialog returns "yes"
				}
				serializer.LoadFromString(xmlDockSiteLayout, dockSite);
			} catch(Exception ex) {
				// When reading or applying fails, the message is shown and the error logged.
				MessageBox.Show("Unable to open Layout File. Using layout defaults");
				log.Error(ex.ToString());
			}
		}
		
		private void ButtonScriptingHelp_Click(object sender, RoutedEventArgs e) {
			// Starts an external browser process on the local help page, at the named anchor.
			Process.Start("iexplore", AppDomain.CurrentDomain.BaseDirectory + @"\UserDocs\Chat_Mapper.htm#Scripting");
		}
		
		private void ButtonTagsHelp_Click(object sender, RoutedEventArgs e) {
			Process.Start("iexplore", AppDomain.CurrentDomain.BaseDirectory + @"\UserDocs\Chat_Mapper.htm#Talking_Text");
		}
		
		private void ButtonPickVideoDir_Click(object sender, RoutedEventArgs e)
		{
			// Clicks are ignored while a scan is running, since a busy BackgroundWorker cannot be
			// started again.
			if (!_videoLoader.IsBusy)
			{
				// The dialog starts at the folder in the text box, or at the project file when the
				// box is empty; with no project that start path is null.
				var pickDirectory = new VistaFolderBrowserDialog
				                    	{
				                    		Description = "Select directory containing MP4 files. \n" +
				                    		              "Explanatory Description with Markers:\n" +
				                    		              "a) Create your video file. \n" +
				                    		              "b) Give it an unique name ending with \"_deploy.mp4\". \n" +
				                    		              "c) Create an unique text file with the same name ending with \"_deploy.cmarkers\" \n" +
				                    		              "d) Inside the markers file, enter the marker timecode in hh:mm:ss:msmsms format \n" +
				                    		              "followed by markers title or comments, at least one per line, as much markers you need.",
				                    		UseDescriptionForTitle = true,
				                    		SelectedPath = string.IsNullOrEmpty(TextBoxVideoDir.Text) ? ChatMapperProjectHandler.Project?.Filename : TextBoxVideoDir.Text
				                    	};
				if (pickDirectory.ShowDialog(this) == true)
				{
					TextBoxVideoDir.Text = pickDirectory.SelectedPath;
					ProcessClips(pickDirectory.SelectedPath);
				}
			}
		}

		private void ProcessClips(string path)
		{
			// The old clips are cleared and the loading panel shown before the worker starts;
			// RunWorkerCompleted switches the panels back.
			ListBoxVideoClips.Items.Clear();
			VideoDirPanel.Visibility = Visibility.Collapsed;
			VideoLoadingPanel.Visibility = Visibility.Visible;
			_videoLoader.RunWorkerAsync(path);
		}
		
		private void ListBoxVideoClips_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (ListBoxVideoClips.SelectedItems.Count == 1) {
				VideoPlayer.Visibility = Visibility.Visible;
				string markerIndex = string.Empty;
				var selected = (VideoClipListItem) ListBoxVideoClips.SelectedItems[0];
				// The marker suffix matches the one DragDropHelper_ItemDropped writes into
				// VideoFile fields.
				if (selected.MarkerIndex != String.Empty) markerIndex = @"&marker=" + selected.MarkerIndex;
				// The path passed is relative to the project file, like the stored VideoFile
				// values.
				Core.PlayVideo(VideoPlayer, FileHelper.GetRelativePath(ChatMapperProjectHandler.Project.Filename, selected.FileName) + markerIndex, false);
			}
		}

		private void ComboBoxLocalization_SourceUpdated(object sender, DataTransferEventArgs e)
		{
			// Every node of every conversation refreshes its active localization after the
			// localization choice changes.
			foreach (Conversation item in ChatMapperProjectHandler.Project.Assets.Conversations) {
				foreach (DialogNode node in item.DialogNodes) {
					node.UpdateActiveLocalization();
				}
			}
		}

		private void AssetFieldEditor_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// If the list box itself holds focus, focus moves to the next element, e.g. into the
			// selected item's editing controls.
			if (((ListBox) sender).IsFocused) {
				var tRequest = new TraversalRequest(FocusNavigationDirection.Next);
				var focusedElement = Keyboard.FocusedElement as UIElement;
				if (focusedElement != null) focusedElement.MoveFocus(tRequest);
			}
		}
		
		protected virtual void Dispose(bool disposing)
		{
			// Both objects are created in Window_Loaded, so either may still be null here.
			if (_autosaveTimer != null) _autosaveTimer.Dispose();
			if (_videoLoader != null) _videoLoader.Dispose();
		}
	}
}
