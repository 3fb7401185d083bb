namespace VellaVio.ChatMapper.Interfaces
{
    /// <summary>
    /// The asset field types that appear in Chat Mapper.
    /// </summary>
    /// <remarks>
    /// Used for describing the types of asset variables in Chat Mapper. 
    /// </remarks>
    public enum AssetFieldTypes
    {
        /// <summary>
        /// Order fixes the integer values, so new types belong at the end.
        /// </summary>
        Number,
        Text,
        Boolean,
        Files,
        Actor,
        Item,
        Location,
        Multiline,
        Localization

    }
}
