using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;

namespace VellaVio.ChatMapper
{
	/// <summary>
	/// New, Open, Save, Save As and Close, with their usual keys.
	/// </summary>
	public static class ChatMapperAppCommands
	{
		public static void BindCommandsToWindow(Window window)
		{
			CanExecuteRoutedEventHandler projectOpen = (s, e) => e.CanExecute = ChatMapperProjectHandler.Project != null;
			window.CommandBindings.Add(new CommandBinding(ApplicationCommands.New, (s, e) => ChatMapperProjectHandler.NewProject()));
			window.CommandBindings.Add(new CommandBinding(ApplicationCommands.Open, (s, e) => Open()));
			window.CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, (s, e) => Save(), projectOpen));
			window.CommandBindings.Add(new CommandBinding(ApplicationCommands.SaveAs, (s, e) => SaveAs(), projectOpen));
			window.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, (s, e) => ChatMapperProjectHandler.CloseProject(false), projectOpen));
		}

		private static void Open()
		{
			var dialog = new OpenFileDialog {Filter = "Chat Mapper projects (*" + ChatMapperProjectHandler.ProjectExtension + ", *" + ChatMapperProjectHandler.PackageExtension + ")|*" + ChatMapperProjectHandler.ProjectExtension + ";*" + ChatMapperProjectHandler.PackageExtension};
			if (dialog.ShowDialog() != true) return;
			if (dialog.FileName.EndsWith(ChatMapperProjectHandler.PackageExtension, System.StringComparison.OrdinalIgnoreCase))
				ChatMapperProjectHandler.ImportPackage(dialog.FileName, string.Empty);
			else
				ChatMapperProjectHandler.OpenProject(dialog.FileName, string.Empty, false, false, -1);
		}

		/// <summary>
		/// Saves to the project's file, asking for one when it has none; false when not saved.
		/// </summary>
		public static bool Save()
		{
			if (string.IsNullOrEmpty(ChatMapperProjectHandler.ProjectFilename)) return SaveAs();
			return ChatMapperProjectHandler.SaveProject(ChatMapperProjectHandler.ProjectFilename, ChatMapperProjectHandler.Project.FilenameShort, false, string.Empty);
		}

		private static bool SaveAs()
		{
			var dialog = new SaveFileDialog {Filter = "Chat Mapper projects (*" + ChatMapperProjectHandler.ProjectExtension + ")|*" + ChatMapperProjectHandler.ProjectExtension, FileName = ChatMapperProjectHandler.Project.FilenameShort};
			return dialog.ShowDialog() == true && ChatMapperProjectHandler.SaveProject(dialog.FileName, System.IO.Path.GetFileName(dialog.FileName), false, string.Empty);
		}
	}
}
