// Stand-in for the LogicNP folder view: lists the entries of the selected folder.
using System.IO;
using System.Linq;
using System.Windows.Controls;

namespace LogicNP.FolderViewControl
{
	public class FolderViewWPF : ListBox
	{
		/// <summary>
		/// Shows that folder's folders and files; an unknown path changes nothing.
		/// </summary>
		public void SelectNode(string path, bool expand, bool ensureVisible)
		{
			if (!Directory.Exists(path)) return;
			ItemsSource = Directory.GetFileSystemEntries(path).Select(Path.GetFileName).ToList();
		}
	}
}
