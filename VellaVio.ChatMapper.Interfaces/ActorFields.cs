namespace VellaVio.ChatMapper.Interfaces
{
    /// <summary>
    /// Contains the names of fields that are assigned values to assets.
    /// </summary>
    /// <remarks>
    /// This enumeration contains the names of Actor assets appointed in Chat Mapper by the game designer.
    /// </remarks>
    public enum ActorFields
    {
        /// <summary>
        /// Member order fixes the integer values; reordering changes how stored field indices map.
        /// </summary>
        Name,
        Pictures,
        Description,
        IsPlayer
    }
}
