using System.Windows.Controls;

namespace VellaVio.ChatMapper.Util
{
	public static class GeneralUtils
	{
		public static bool IsNumeric(string text)
		{
			double number;
			return double.TryParse(text, out number);
		}

		/// <summary>
		/// Puts text in place of the selection, or at the caret.
		/// </summary>
		public static void TextBoxReplaceSelection(TextBox textBox, string text)
		{
			textBox.SelectedText = text;
			textBox.CaretIndex = textBox.SelectionStart + text.Length;
			textBox.Focus();
		}

		public static void TextBoxSurroundSelection(TextBox textBox, string before, string after)
		{
			TextBoxReplaceSelection(textBox, before + textBox.SelectedText + after);
		}
	}
}
