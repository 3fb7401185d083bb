using System;
using System.IO;

namespace VellaVio.ChatMapper.Util
{
	public static class FileHelper
	{
		/// <summary>
		/// Copies a folder with its subfolders, overwriting nothing; a missing source copies nothing.
		/// </summary>
		public static void CopyAllFiles(string sourceFolder, string destFolder)
		{
			if (!Directory.Exists(sourceFolder)) return;
			Directory.CreateDirectory(destFolder);
			foreach (var file in Directory.GetFiles(sourceFolder))
			{
				var target = Path.Combine(destFolder, Path.GetFileName(file));
				if (!File.Exists(target)) File.Copy(file, target);
			}
			foreach (var folder in Directory.GetDirectories(sourceFolder))
				CopyAllFiles(folder, Path.Combine(destFolder, Path.GetFileName(folder)));
		}

		/// <summary>
		/// The path of file relative to the folder of fromFile; a file on another drive, or with no
		/// fromFile (a project not saved yet), keeps its full path.
		/// </summary>
		public static string GetRelativePath(string fromFile, string file)
		{
			if (string.IsNullOrEmpty(fromFile)) return file;
			var folder = new Uri(Path.GetFullPath(Path.GetDirectoryName(Path.GetFullPath(fromFile))) + Path.DirectorySeparatorChar);
			var relative = Uri.UnescapeDataString(folder.MakeRelativeUri(new Uri(Path.GetFullPath(file))).ToString());
			return relative.Replace('/', Path.DirectorySeparatorChar);
		}
	}
}
