/*
 * Starts the application and chooses between a command-line export and the normal windowed
 * session. It first configures logging and records system details, then, unless extensions are
 * disabled in settings, Compose loads exporter plugins from the Exporters folder into the
 * Exporters property. If the command line has more than three entries, the exporters go to a
 * console run and startup ends there. Otherwise it installs app-domain handlers, copies preset
 * folders on first run, adds exporter menus for licensed users and shows the main window. The
 * container built by Compose is released through Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using log4net;
using VellaVio.ChatMapper;
using VellaVio.ChatMapper.Controls;
using VellaVio.ChatMapper.Enums;
using VellaVio.ChatMapper.Interfaces;
using VellaVio.ChatMapper.Util;
using VellaVio.Utilities;

namespace Chat_Mapper
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : IDisposable
	{
		/// <summary>
		/// One static logger, shared by startup, the assembly resolver and the crash handler.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(typeof(App));

		/// <summary>
		/// Set only by Compose, so it stays null when extensions are disabled; Dispose(bool) checks
		/// for that before disposing it.
		/// </summary>
		private CompositionContainer _container;

		/// <summary>
		/// Filled by Compose with each IChatMapperExporter exported under the "/App/Exporters"
		/// contract name; it stays null if Compose never runs.
		/// </summary>
		[ImportMany("/App/Exporters", typeof(IChatMapperExporter))]
		public IEnumerable<IChatMapperExporter> Exporters { get; set; }

		public void Dispose()
		{
		    Dispose(true);
		}

		/// <summary>
		/// The disposing flag is not read; the container is disposed whenever it exists.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (_container != null)
			{
				_container.Dispose();
			}
		}

	    protected override void OnStartup(StartupEventArgs e)
		{
			// Element 0 is the program path, so the console check below needs at least three real
			// arguments.
			var cmd = Environment.GetCommandLineArgs();

			// Logging must be configured before the first log call below.
			log4net.Config.XmlConfigurator.Configure();
			// A failure while gathering system details is only logged and does not stop startup.
			try
			{
				log.Info(Environment.OSVersion.VersionString);
				log.Info((OSHelper.Is64BitOperatingSystem ? "x64" : "x86"));
				log.Info(SystemInfoHelper.GetVideoCardInfo());
			}
			catch (Exception ex)
			{
				log.Error(ex.ToString());
			}

			// let's load the extensions
			log.Info("Loading extensions...");
			if (!VellaVio.ChatMapper.Settings.Default.DisableExtensions)
			{
				if (Compose())
				{
					log.Info("Extensions tyvm!");
				}
			}
			else
			{
				log.Info("Extensions disabled.");
			}

			// check the command line.
			if (cmd.Length > 3)
			{
				// The export runs in a console window, and every outcome returns before the main
				// window is created or the handlers below are registered.
				var cout = new ConsoleOutput();
				cout.Show();

				try
				{
					// Exporters is null here when extensions are disabled.
					CommandLine.ProcessCommand(cmd, cout, Exporters);
				}
				catch (Exception ex)
				{
					cout.Print("Something horrible happened while trying to execute the exporter!");
					log.Fatal(ex.ToString());
					// no nice shutdown for you!
					log.Logger.Repository.Shutdown();
					// The log repository is shut down first so that the fatal entry is written
					// before the application exits.
					Current.Shutdown();
					return;
				}
				return;
			}

			// These handlers are attached only for a windowed session.
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
			AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;


			SplashScreen splashScreen = null;

			// A missing Documents\The Chat Mapper folder marks a first run. Only then are the
			// presets copied from common application data.
			if (!System.IO.Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\The Chat Mapper"))
			{
				log.Info("We don't have a user data folder therefor we must create it!");
				// show first timers screen.
				splashScreen = new SplashScreen("Resources/chatmapperfirstimer.png");
				splashScreen.Show(false);

				string sourceFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\The Chat Mapper";
				string destFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\The Chat Mapper";
				if (!System.IO.Directory.Exists(destFolder))
				{
					System.IO.Directory.CreateDirectory(destFolder);
				}

				// Exporters
				FileHelper.CopyAllFiles(sourceFolder + "\\Exporters", destFolder + "\\Exporters");

				// Scripts
				FileHelper.CopyAllFiles(sourceFolder + "\\Scripts", destFolder + "\\Scripts");

				// Actor Presets
				FileHelper.CopyAllFiles(sourceFolder + "\\Actor Presets", destFolder + "\\Actor Presets");

				// User Variable Presets
				FileHelper.CopyAllFiles(sourceFolder + "\\User Variable Presets", destFolder + "\\User Variable Presets");

				// Conversation Templates
				FileHelper.CopyAllFiles(sourceFolder + "\\Conversation Templates", destFolder + "\\Conversation Templates");

				// Item Presets
				FileHelper.CopyAllFiles(sourceFolder + "\\Item Presets", destFolder + "\\Item Presets");

				// Location Presets
				FileHelper.CopyAllFiles(sourceFolder + "\\Location Presets", destFolder + "\\Location Presets");

				// Video Presets
				FileHelper.CopyAllFiles(sourceFolder + "\\Video Presets", destFolder + "\\Video Presets");

				// The remaining folders are copied in the same way, from the same source root to
				// the same destination root.
				FileHelper.CopyAllFiles(sourceFolder + "\\Preview Templates", destFolder + "\\Preview Templates");

				FileHelper.CopyAllFiles(sourceFolder + "\\[folder 10]", destFolder + "\\[folder 10]");

				FileHelper.CopyAllFiles(sourceFolder + "\\[folder 11]", destFolder + "\\[folder 11]");

				FileHelper.CopyAllFiles(sourceFolder + "\\[folder 12]", destFolder + "\\[folder 12]");

				FileHelper.CopyAllFiles(sourceFolder + "\\[folder 13]", destFolder + "\\[folder 13]");
			}
			else
			{
				log.Info("We have a user data folder. Splash time!");
				// show first timers screen.
				splashScreen = new SplashScreen("Resources/chatmapperfirstimer.png");
				splashScreen.Show(false);
				
			}

			// always initialize the main window
			var mainWindow = new MainWindow();

			// Menus are built only when composition has filled Exporters.
			if (!VellaVio.ChatMapper.Settings.Default.DisableExtensions && Exporters != null)
			{
				// Loop through the exporters to setup the menus.
				if (License.CheckLicenseKey() == LicenceType.Standard || License.CheckLicenseKey() == LicenceType.Pro )
				{
					// Only a Standard or Pro license gets one menu item per exporter. All items
					// share the main window's click handler.
					foreach (var exporter in Exporters)
					{
						// Tag keeps the exporter instance that belongs to this menu item.
						var menu = new MenuItem() { Header = exporter.Title, Tag = exporter };
						menu.Click += mainWindow.MenuExporter_Click;
						mainWindow.MenuExporters.Items.Add(menu);
					}

					// WindowLinker gets the exporters only in the licensed case.
					WindowLinker.Exporters = Exporters;
				}
			}

			log.Info("Loading main window...");
			// The saved window settings are loaded before the window is shown, and the log line
			// below reports them.
			mainWindow.LoadWindowSettings();

			try
			{
				// The splash screen fades out over one second. If that throws, it is closed at
				// once, and a second failure is only logged as a warning.
				splashScreen.Close(new TimeSpan(0, 0, 1));
			}
				// make sure in case closing animation fails that the window will still close.
			catch
			{
				try
				{
					splashScreen.Close(new TimeSpan(0));
				}
				catch (Exception ex)
				{
					log.Warn(ex.Message);
				}
			}
			
			log.Info("Loaded, window location: " + VellaVio.ChatMapper.Settings.Default.MainWindowLocation + ", size: " + VellaVio.ChatMapper.Settings.Default.MainWindowSize + ", state: " + VellaVio.ChatMapper.Settings.Default.MainWindowState);

			mainWindow.Show();
		}

		/// <summary>
		/// Runs when the runtime cannot find an assembly. Names starting with either of two
		/// prefixes are loaded from a fixed DLL file in the base directory. Any other name, or a
		/// failed load, returns null and leaves resolution to fail as usual.
		/// </summary>
		private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			try
			{
				if (args.Name.StartsWith("CodeBoxControl"))
				{
					Assembly assembly = Assembly.LoadFrom(AppDomain.CurrentDomain.BaseDirectory + "CodeBoxControl.dll");
					if (assembly != null)
						return assembly;
				}
				else if (args.Name.StartsWith("ActiproSoftware.Docking.Wpf"))
				{
					Assembly assembly = Assembly.LoadFrom(AppDomain.CurrentDomain.BaseDirectory + "ActiproSoftware.Docking.Wpf351.dll");
					if (assembly != null)
						return assembly;
				}
			}
			catch (Exception ex)
			{
				log.Error(ex.ToString());
			}
			return null;
		}

		/// <summary>
		/// A XAML parse error only shows a message. Any other exception is logged as fatal before
		/// the crash dialog opens. In every case, including the early return, the finally block
		/// shuts the application down.
		/// </summary>
		void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			try
			{
				var ex = e.ExceptionObject as Exception;
				if (ex != null)
				{
					if (ex is System.Windows.Markup.XamlParseException)
					{
						MessageBox.Show("Theme Editor thinks it can load. It can't. =(");
						return;
					}

					log.Fatal(ex.ToString());
					// no nice shutdown for you!
					log.Logger.Repository.Shutdown();
					new CrashDialog() { Owner = WindowLinker.MainWindow }.ShowDialog();
				}
			}
			finally
			{
				Current.Shutdown();
			}
		}

		/// <summary>
		/// Composition errors are shown in a message box and return false, which leaves Exporters
		/// unset while the container is still kept for disposal.
		/// </summary>
		private bool Compose()
		{
			var catalog = new AggregateCatalog();

			catalog.Catalogs.Add(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory + "Exporters"));
   
			_container = new CompositionContainer(catalog);
			
			try
			{
				// This fills the ImportMany Exporters property on this App instance.
				_container.ComposeParts(this);
			}
			catch (CompositionException compositionException)
			{
				MessageBox.Show(compositionException.ToString());
				return false;
			}
   
			return true;
		}
	}
}
