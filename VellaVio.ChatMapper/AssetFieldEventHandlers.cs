using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using VellaVio.ChatMapper.Util;

namespace VellaVio.ChatMapper
{
	/// <summary>
	/// The property editor's file fields and the reviewer notes. A single file field keeps its path
	/// as text; a Files field keeps a list, whose entries each have their own buttons. Paths are
	/// kept relative to a saved project.
	/// </summary>
	public static class AssetFieldEventHandlers
	{
		/// <summary>
		/// The field an element of the property editor belongs to.
		/// </summary>
		public static AssetField FindField(DependencyObject element)
		{
			while (element != null && !(element is FrameworkElement && ((FrameworkElement) element).DataContext is AssetField))
				element = VisualTreeHelper.GetParent(element);
			return element == null ? null : (AssetField) ((FrameworkElement) element).DataContext;
		}

		/// <summary>
		/// The position of a Files field's entry that element belongs to, -1 outside any entry.
		/// </summary>
		private static int EntryIndex(DependencyObject element)
		{
			for (var current = element; current != null; current = VisualTreeHelper.GetParent(current))
			{
				var owner = ItemsControl.ItemsControlFromItemContainer(current);
				if (owner != null && !(owner is ListBox)) return owner.ItemContainerGenerator.IndexFromContainer(current);
			}
			return -1;
		}

		private static string StoredPath(string file)
		{
			return FileHelper.GetRelativePath(ChatMapperProjectHandler.ProjectFilename, file);
		}

		/// <summary>
		/// Puts a path in the field: in place of the entry at index, else at the end of a Files
		/// field, else as a single file field's text.
		/// </summary>
		private static void SetPath(AssetField field, int index, string file)
		{
			if (field.Type != Interfaces.AssetFieldTypes.Files) field.SValue = StoredPath(file);
			else ChangeFiles(field, files => { if (index >= 0) files[index] = StoredPath(file); else files.Add(StoredPath(file)); });
		}

		private static void ChangeFiles(AssetField field, System.Action<List<string>> change)
		{
			var files = field.Files;
			change(files);
			field.Files = files;
			ChatMapperProjectHandler.IsDirty = true;
		}

		private static string[] PickFiles(bool multiple)
		{
			var dialog = new OpenFileDialog {Multiselect = multiple};
			return dialog.ShowDialog() == true ? dialog.FileNames : new string[0];
		}

		public static void TextBox_DragEnter(object sender, DragEventArgs e)
		{
			e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
			e.Handled = true;
		}

		public static void TextBoxFile_Drop(object sender, DragEventArgs e)
		{
			if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return;
			SetPath(FindField((DependencyObject) sender), EntryIndex((DependencyObject) sender), ((string[]) e.Data.GetData(DataFormats.FileDrop))[0]);
			e.Handled = true;
		}

		public static void ButtonFilePicker_Click(object sender, RoutedEventArgs e)
		{
			foreach (var file in PickFiles(false)) SetPath(FindField((DependencyObject) sender), EntryIndex((DependencyObject) sender), file);
		}

		public static void ButtonFileAdd_Drop(object sender, DragEventArgs e)
		{
			if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return;
			foreach (var file in (string[]) e.Data.GetData(DataFormats.FileDrop)) SetPath(FindField((DependencyObject) sender), -1, file);
			e.Handled = true;
		}

		public static void ButtonFileAdd_Click(object sender, RoutedEventArgs e)
		{
			foreach (var file in PickFiles(true)) SetPath(FindField((DependencyObject) sender), -1, file);
		}

		public static void ButtonFileRemove_Click(object sender, RoutedEventArgs e)
		{
			var field = FindField((DependencyObject) sender);
			var index = EntryIndex((DependencyObject) sender);
			if (index < 0) field.SValue = string.Empty;
			else ChangeFiles(field, files => files.RemoveAt(index));
		}

		public static void ButtonFileMoveUp_Click(object sender, RoutedEventArgs e)
		{
			MoveFile(sender, -1);
		}

		public static void ButtonFileMoveDown_Click(object sender, RoutedEventArgs e)
		{
			MoveFile(sender, 1);
		}

		private static void MoveFile(object sender, int step)
		{
			var index = EntryIndex((DependencyObject) sender);
			ChangeFiles(FindField((DependencyObject) sender), files =>
			{
				if (index < 0 || index + step < 0 || index + step >= files.Count) return;
				var file = files[index];
				files.RemoveAt(index);
				files.Insert(index + step, file);
			});
		}

		private static DialogNode NotesNode { get { return (DialogNode) WindowLinker.ReviewerNotesEditor.DataContext; } }

		public static void ButtonNoteAdd_Click(object sender, RoutedEventArgs e)
		{
			NotesNode.Notes.Add(new AssetField("Note", Interfaces.AssetFieldTypes.Multiline, string.Empty));
			ChatMapperProjectHandler.IsDirty = true;
		}

		public static void ButtonNoteRemove_Click(object sender, RoutedEventArgs e)
		{
			NotesNode.Notes.Remove((AssetField) ((FrameworkElement) sender).DataContext);
			ChatMapperProjectHandler.IsDirty = true;
		}

		public static void ButtonNoteMoveUp_Click(object sender, RoutedEventArgs e)
		{
			MoveNote(sender, -1);
		}

		public static void ButtonNoteMoveDown_Click(object sender, RoutedEventArgs e)
		{
			MoveNote(sender, 1);
		}

		private static void MoveNote(object sender, int step)
		{
			var notes = NotesNode.Notes;
			var index = notes.IndexOf((AssetField) ((FrameworkElement) sender).DataContext);
			if (index + step < 0 || index + step >= notes.Count) return;
			notes.Move(index, index + step);
			ChatMapperProjectHandler.IsDirty = true;
		}
	}
}
