using VellaVio.ChatMapper.Interfaces;

namespace VellaVio.ChatMapper
{
	/// <summary>
	/// The open project and what is selected in it. The editor's half, in
	/// ChatMapperProjectHandler.Editor.cs, keeps its WPF state in WindowLinker so this half loads
	/// without WPF.
	/// </summary>
	public static partial class ChatMapperProjectHandler
	{
		public const string ProjectExtension = ".cmp";
		public const string PackageExtension = ".cmpkg";

		public static Project Project { get; set; }

		public static Asset SelectedActor { get; set; }
		public static Asset SelectedItem { get; set; }
		public static Asset SelectedLocation { get; set; }
		public static Asset SelectedUserVariable { get; set; }
		public static Conversation SelectedConversation { get; set; }
		public static DialogNode SelectedDialog { get; set; }
	}
}
