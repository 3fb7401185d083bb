namespace VellaVio.ChatMapper.Interfaces
{
    /// <summary>
    /// Designates the markup tags within dialog.
    /// </summary>
    public enum DialogMarkupTags
    {
        /// <summary>
        /// Each tag's integer value follows its declaration order.
        /// </summary>
        Pic,
        Pica,
        Picc,
        Var,
        Break
    }
}
