namespace VellaVio.ChatMapper.Interfaces
{
    /// <summary>
    /// Denote the advisory priority of conditions in Chat Mapper.
    /// </summary>
    public enum ConditionPriority
    {
        /// <summary>
        /// Lower numbers mean higher priority, from 1 for High up to 5 for Low.
        /// </summary>
        High = 1,
        AboveNormal = 2,
        Normal = 3,
        BelowNormal = 4,
        Low = 5
    }
}
