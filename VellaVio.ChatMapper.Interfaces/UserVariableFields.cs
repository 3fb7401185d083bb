namespace VellaVio.ChatMapper.Interfaces
{
    /// <summary>
    /// Names of possible user variable fields in Chat Mapper.
    /// </summary>
    public enum UserVariableFields
    {
        /// <summary>
        /// Values run 0 to 2; adding members at the end keeps existing ones.
        /// </summary>
        Name,
        InitialValue,
        Description
    }
}
