// Stand-in for the CodeBox code editor: a plain text box that keeps its decoration scheme.
using System.Windows.Controls;
using CodeBoxControl.Decorations;

namespace CodeBoxControl
{
	public class CodeBox : TextBox
	{
		public DecorationScheme DecorationScheme { get; set; }
	}
}

namespace CodeBoxControl.Decorations
{
	public class DecorationScheme
	{
		public string Name { get; set; }
	}

	public static class DecorationSchemes
	{
		private static readonly DecorationScheme LuaScheme = new DecorationScheme { Name = "Lua" };

		public static DecorationScheme Lua { get { return LuaScheme; } }
	}
}
