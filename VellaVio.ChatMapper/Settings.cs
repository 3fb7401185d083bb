/*
 * Each property reads and writes its value by name through the ApplicationSettingsBase indexer.
 * When nothing is stored yet, the settings provider converts the DefaultSettingValue string to the
 * property's type. Callers share the single instance from Default, and stored values are written
 * back only when the base Save is called. The Point and Size aliases select the System.Drawing
 * types, because the System.Windows import also declares Point and Size and would make those names
 * ambiguous.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using System.Windows;

namespace VellaVio.ChatMapper
{
	/// <summary>
	/// The editor's user settings, kept between runs in the user's configuration file.
	/// </summary>
	public sealed class Settings : ApplicationSettingsBase
	{
		/// <summary>
		/// Synchronized wraps the one instance so that reads and writes from several threads go
		/// through a lock, and Default hands out only that wrapper.
		/// </summary>
		private static readonly Settings DefaultInstance = (Settings) Synchronized(new Settings());

		public static Settings Default { get { return DefaultInstance; } }

		[UserScopedSetting, DefaultSettingValue("False")]
		public bool DisableExtensions { get { return (bool) this["DisableExtensions"]; } set { this["DisableExtensions"] = value; } }

		/// <summary>
		/// Through the alias this is a System.Drawing.Point, so "-1, -1" converts to integer
		/// coordinates, while MainWindowState below is WPF's WindowState.
		/// </summary>
		[UserScopedSetting, DefaultSettingValue("-1, -1")]
		public Point MainWindowLocation { get { return (Point) this["MainWindowLocation"]; } set { this["MainWindowLocation"] = value; } }

		[UserScopedSetting, DefaultSettingValue("800, 600")]
		public Size MainWindowSize { get { return (Size) this["MainWindowSize"]; } set { this["MainWindowSize"] = value; } }

		[UserScopedSetting, DefaultSettingValue("Normal")]
		public WindowState MainWindowState { get { return (WindowState) this["MainWindowState"]; } set { this["MainWindowState"] = value; } }

		/// <summary>
		/// Minutes between autosaves.
		/// </summary>
		[UserScopedSetting, DefaultSettingValue("5")]
		public int AutosaveInterval { get { return (int) this["AutosaveInterval"]; } set { this["AutosaveInterval"] = value; } }

		/// <summary>
		/// The autosave folder; empty means Autosave in the user's data folder.
		/// </summary>
		[UserScopedSetting, DefaultSettingValue("")]
		public string PathAutosave
		{
			// The fallback is built on each read and never stored, so saving leaves the setting
			// empty, and assigning an empty string restores the default.
			get { var path = (string) this["PathAutosave"]; return path != "" ? path : Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\The Chat Mapper\Autosave"; }
			set { this["PathAutosave"] = value; }
		}

		/// <summary>
		/// The layouts folder, ending with a separator; empty means the Layouts folder shipped
		/// beside the program.
		/// </summary>
		[UserScopedSetting, DefaultSettingValue("")]
		public string PathLayouts
		{
			// BaseDirectory normally ends with a separator, so plain concatenation yields a folder
			// path that ends with one too, ready to have a file name appended.
			get { var path = (string) this["PathLayouts"]; return path != "" ? path : AppDomain.CurrentDomain.BaseDirectory + @"Layouts\"; }
			set { this["PathLayouts"] = value; }
		}

		[UserScopedSetting, DefaultSettingValue("True")]
		public bool TreeLayoutVertical { get { return (bool) this["TreeLayoutVertical"]; } set { this["TreeLayoutVertical"] = value; } }

		[UserScopedSetting, DefaultSettingValue("20")]
		public double SiblingDistance { get { return (double) this["SiblingDistance"]; } set { this["SiblingDistance"] = value; } }

		[UserScopedSetting, DefaultSettingValue("40")]
		public double ChildDistance { get { return (double) this["ChildDistance"]; } set { this["ChildDistance"] = value; } }

		[UserScopedSetting]
		public StringCollection RecentProjects { get { return (StringCollection) this["RecentProjects"]; } set { this["RecentProjects"] = value; } }

		[UserScopedSetting, DefaultSettingValue("True")]
		public bool ShowWelcomeScreen { get { return (bool) this["ShowWelcomeScreen"]; } set { this["ShowWelcomeScreen"] = value; } }
	}
}
