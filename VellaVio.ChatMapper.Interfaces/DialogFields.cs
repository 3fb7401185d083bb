namespace VellaVio.ChatMapper.Interfaces
{
    /// <summary>
    /// Enumerates the dialog fields that may be set by the game designer.
    /// </summary>
    /// <remarks>
    /// Contains the names of fields that are assigned values to assets.
    /// </remarks>
    public enum DialogFields
    {
        /// <summary>
        /// Title, Pictures and Description keep 0 to 2, matching the other field enums.
        /// </summary>
        Title,
        Pictures,
        Description,
        /// <summary>
        /// Values 3 and 4 are skipped, so MenuText is 5, not 3.
        /// </summary>
        MenuText = 5,
        DialogText = 6,
        Parenthetical = 7,
        AudioFiles = 8,
        VideoFile = 9
    }
}
