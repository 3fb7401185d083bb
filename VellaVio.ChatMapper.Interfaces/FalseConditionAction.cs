namespace VellaVio.ChatMapper.Interfaces
{
    /// <summary>
    /// Designates what to do when a condition is set to false.
    /// </summary>
    /// <remarks>
    /// This enumeration reflects the true/false settings of certain Dialog options in Chat Mapper.
    /// </remarks>
    public enum FalseConditionAction
    {
        /// <summary>
        /// Block is the default value 0 for an unset field of this type.
        /// </summary>
        Block,
        Passthrough
    }
}
