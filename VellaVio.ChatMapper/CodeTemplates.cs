using System.Collections.Generic;

namespace VellaVio.ChatMapper
{
	/// <summary>
	/// The script and condition snippets of CodeTemplates.xml; a "-" title with no code is a
	/// separator.
	/// </summary>
	public class CodeTemplates
	{
		public List<CodeTemplate> ConditionTemplates { get; set; }
		public List<CodeTemplate> ScriptTemplates { get; set; }
		public List<CodeTemplate> SharedTemplates { get; set; }
	}

	public class CodeTemplate
	{
		public string Title { get; set; }
		public string Code { get; set; }
	}

	/// <summary>
	/// A problem found in a conversation, shown in the error list.
	/// </summary>
	public class WarningMessage
	{
		public DialogNode DialogNode { get; set; }
		public string Message { get; set; }

		public override string ToString()
		{
			return DialogNode.ID + ": " + Message;
		}
	}
}
