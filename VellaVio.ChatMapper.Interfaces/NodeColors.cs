namespace VellaVio.ChatMapper.Interfaces
{
	/// <summary>
	/// Enumerates the possible colors that game designers can assign to dialog and conversation nodes in Chat Mapper.
	/// </summary>
    public enum NodeColors
    {
        /// <summary>
        /// Red is 0 and White is 8; the default value of this type is Red.
        /// </summary>
        Red,
        Orange,
        Yellow,
        Green,
        LightBlue,
        DarkBlue,
        Pink,
        Purple,
        White
    }
}
