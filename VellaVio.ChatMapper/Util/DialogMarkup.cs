using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using VellaVio.ChatMapper.Interfaces;

namespace VellaVio.ChatMapper.Util
{
	/// <summary>
	/// The dialogue markup: "|" breaks the text into segments; [pic=N], [pica=N] and [picc=N] show
	/// a picture, [var=Name] shows a variable and [var=?Name] asks for its value.
	/// </summary>
	public static class DialogMarkup
	{
		private static readonly Regex TagPattern = new Regex(@"\[(pic|pica|picc|var)=([^\]]*)\]", RegexOptions.IgnoreCase);

		/// <summary>
		/// The position of the first tag of this kind in text, -1 if none.
		/// </summary>
		public static int GetTagIndex(DialogMarkupTags tag, string text)
		{
			if (tag == DialogMarkupTags.Break) return text.IndexOf('|');
			return text.IndexOf("[" + tag + "=", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Splits the node's active text into segments of steps. Plain text is a Text step with the
		/// Break tag, the one tag that never stands inside a segment; a variable is a Text step with
		/// the Var tag and the variable's name; input is an Input step with the Var tag.
		/// </summary>
		public static List<DialogSegment> ParseDialogText(DialogNode node)
		{
			var segments = new List<DialogSegment>();
			foreach (var part in node.ActiveLocalizedText.Split('|'))
			{
				var segment = new DialogSegment();
				int position = 0;
				foreach (Match match in TagPattern.Matches(part))
				{
					AddText(segment, part.Substring(position, match.Index - position));
					var tag = (DialogMarkupTags) Enum.Parse(typeof (DialogMarkupTags), match.Groups[1].Value, true);
					var data = match.Groups[2].Value;
					if (tag != DialogMarkupTags.Var)
						segment.Steps.Add(new DialogStep(DialogStepType.Picture, tag, data));
					else if (data.StartsWith("?"))
						segment.Steps.Add(new DialogStep(DialogStepType.Input, tag, data.Substring(1)));
					else
						segment.Steps.Add(new DialogStep(DialogStepType.Text, tag, data));
					position = match.Index + match.Length;
				}
				AddText(segment, part.Substring(position));
				segments.Add(segment);
			}
			return segments;
		}

		private static void AddText(DialogSegment segment, string text)
		{
			if (text.Length > 0) segment.Steps.Add(new DialogStep(DialogStepType.Text, DialogMarkupTags.Break, text));
		}
	}
}
