namespace VellaVio.ChatMapper.Interfaces
{
	/// <summary>
	/// Defines the names of the Conversation table fields that can be set by the game designer.
	/// </summary>
    public enum ConversationFields
    {
        /// <summary>
        /// Values run 0 to 2; inserting members shifts them.
        /// </summary>
        Title,
        Pictures,
        Description
    }
}
