namespace VellaVio.ChatMapper.Interfaces
{
    /// <summary>
    /// Implement this interface to define an asset field in Chat Mapper.
    /// </summary>
    public interface IAssetField
    {
        /// <summary>
        /// Returns the title of the field from Chat Mapper.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Returns an enumeration value corresponding to the type of field.
        /// </summary>
        AssetFieldTypes Type { get; }

        /// <summary>
        /// Returns the value corresponding to the field.
        /// </summary>
        /// <returns>Returns a value corresponding to the field, depending on the type and is cast as an object.</returns>
        object GetValue();
    }
}
