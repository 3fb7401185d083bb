/*
 * Static properties hand the main window's controls, images and shared services to other code.
 * Core, for example, rebuilds the recent projects menu, points the editor panels at the selected
 * node and seeks the video player through them. Nothing here checks that a property is set, so any
 * read before the window assigns it returns null.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ActiproSoftware.Windows.Controls.Docking;
using LogicNP.FolderViewControl;
using MindFusion.Diagramming.Wpf;
using VellaVio.ChatMapper.Interfaces;

namespace VellaVio.ChatMapper
{
	/// <summary>
	/// The main window's parts, set when it loads, for the code outside it.
	/// </summary>
	public static class WindowLinker
	{
		public static string ChatMapperVersion { get; set; }
		public static IEnumerable<IChatMapperExporter> Exporters { get; set; }
		public static Window MainWindow { get; set; }
		public static Window WelcomeScreen { get; set; }
		/// <summary>
		/// This is a System.Timers.Timer, whose Elapsed runs on a pool thread, so handlers that
		/// touch these WPF controls must go through the dispatcher.
		/// </summary>
		public static Timer AutosaveTimer { get; set; }
		public static NotifyCollectionChangedEventHandler CollectionChangedEventHandler { get; set; }

		public static ListBox ActorList { get; set; }
		public static ListBox ItemList { get; set; }
		public static ListBox LocationList { get; set; }
		public static ListBox UserVariableList { get; set; }
		public static ListBox ConvoList { get; set; }
		/// <summary>
		/// Core.ShowDialogNode gives this, ScriptPanel and ConditionsPanel the same DataContext, so
		/// all three bind to one node.
		/// </summary>
		public static ListBox AssetFieldEditor { get; set; }
		public static ListBox ErrorList { get; set; }
		public static ListBox NotesList { get; set; }
		public static ListBox VideoClipList { get; set; }
		public static FrameworkElement ReviewerNotesEditor { get; set; }
		public static FrameworkElement ScriptPanel { get; set; }
		public static FrameworkElement ConditionsPanel { get; set; }
		public static FrameworkElement DataHolder { get; set; }
		public static Panel InterfaceHolder { get; set; }
		public static Panel EmphasisLegendHolder { get; set; }
		public static Panel LocalizationSettingHolder { get; set; }
		public static StatusBarItem DebugOutput { get; set; }
		public static StatusBarItem StatusBar { get; set; }
		/// <summary>
		/// Core.RefreshRecentProjectsMenu clears and refills this menu and disables it when it is
		/// empty.
		/// </summary>
		public static MenuItem MenuRecentProjects { get; set; }
		public static DockSite MainDockSite { get; set; }
		public static Overview DiagramOverview { get; set; }
		public static FolderViewWPF FileBrowser { get; set; }
		/// <summary>
		/// Core.FinishPlayVideo applies a pending marker seek to this player.
		/// </summary>
		public static MediaElement VideoPlayer { get; set; }
		public static Cursor GrabbingCursor { get; set; }

		public static BitmapImage DefaultBackground { get; set; }
		public static BitmapSource MissingActorImage { get; set; }
		public static BitmapSource MissingItemImage { get; set; }
		public static BitmapSource MissingLocationImage { get; set; }
		public static BitmapSource PriorityHigh1 { get; set; }
		public static BitmapSource PriorityHigh2 { get; set; }
		public static BitmapSource PriorityLow1 { get; set; }
		public static BitmapSource PriorityLow2 { get; set; }
	}
}
