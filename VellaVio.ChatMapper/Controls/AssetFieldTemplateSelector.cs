using System.Windows;
using System.Windows.Controls;
using VellaVio.ChatMapper.Interfaces;

namespace VellaVio.ChatMapper.Controls
{
	/// <summary>
	/// Picks the property editor's template of a field from the main window's resources.
	/// </summary>
	public class AssetFieldTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			var field = (AssetField) item;
			string key;
			if (field.Type == AssetFieldTypes.Files) key = "FilesFieldTemplate";
			else if (field.Title == DialogFields.VideoFile.ToString()) key = "FileFieldTemplate";
			else if (field.Title == DialogFields.DialogText.ToString() || field.Type == AssetFieldTypes.Localization) key = "DialogueTextFieldTemplate";
			else key = "TextFieldTemplate";
			return (DataTemplate) ((FrameworkElement) container).FindResource(key);
		}
	}
}
