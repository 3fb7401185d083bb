using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VellaVio.ChatMapper.Controls;
using VellaVio.ChatMapper.Enums;
using VellaVio.ChatMapper.Interfaces;

namespace VellaVio.ChatMapper.Util
{
	/// <summary>
	/// Console export: "exe project exporter-title exporter-arguments...".
	/// </summary>
	public static class CommandLine
	{
		public static void ProcessCommand(string[] cmd, ConsoleOutput cout, IEnumerable<IChatMapperExporter> exporters)
		{
			Execute(cmd, exporters, cout.Print);
		}

		/// <summary>
		/// Opens the project and runs the named exporter with the remaining arguments, printing
		/// what happens; false when the project, the exporter or the licence is missing, or the
		/// export fails.
		/// </summary>
		public static bool Execute(string[] cmd, IEnumerable<IChatMapperExporter> exporters, Action<string> print)
		{
			var projectFile = cmd[1];
			var title = cmd[2];
			if (!File.Exists(projectFile))
			{
				print("Project file not found: " + projectFile);
				return false;
			}
			var exporter = (exporters ?? Enumerable.Empty<IChatMapperExporter>()).FirstOrDefault(e => e.Title == title);
			if (exporter == null)
			{
				print("Unknown exporter: " + title);
				return false;
			}
			if (License.CheckLicenseKey() == LicenceType.Invalid)
			{
				print("Console export needs a Standard or Pro licence.");
				return false;
			}
			print("Opening " + projectFile);
			ChatMapperProjectHandler.Project = Project.Load(projectFile);
			print("Running " + exporter.Title + " " + exporter.Version);
			var done = exporter.Run(cmd.Skip(3).Cast<object>().ToArray());
			print(done ? "Export finished." : "Export failed.");
			return done;
		}
	}
}
