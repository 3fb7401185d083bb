using System.IO;
using System.IO.Compression;
using System.Linq;

namespace VellaVio.ChatMapper.PackageSystem
{
	/// <summary>
	/// A package is a zip of a project file and the files it uses.
	/// </summary>
	public static class Package
	{
		/// <summary>
		/// Unpacks the package into destinationFolder, or when that is empty into a folder named
		/// after it beside it, and returns the project file inside; null when it holds none.
		/// </summary>
		public static string Import(string packageFile, string destinationFolder)
		{
			if (string.IsNullOrEmpty(destinationFolder))
				destinationFolder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(packageFile)), Path.GetFileNameWithoutExtension(packageFile));
			using (var zip = ZipFile.OpenRead(packageFile))
				foreach (var entry in zip.Entries.Where(e => e.Name != ""))
				{
					var target = Path.Combine(destinationFolder, entry.FullName);
					Directory.CreateDirectory(Path.GetDirectoryName(target));
					entry.ExtractToFile(target, true);
				}
			return Directory.GetFiles(destinationFolder, "*" + ChatMapperProjectHandler.ProjectExtension, SearchOption.AllDirectories).FirstOrDefault();
		}
	}
}
