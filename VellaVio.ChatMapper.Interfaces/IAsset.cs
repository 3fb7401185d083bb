using System.Collections.Generic;

namespace VellaVio.ChatMapper.Interfaces
{
    /// <summary>
    /// Implementing classes define the Asset interface.
    /// </summary>
    public interface IAsset
    {
        /// <summary>
        /// Gets the asset's primary key value.
        /// </summary>
        /// <value>
        /// Returns an integer corresponding to the assets primary key value.
        /// </value>
        int ID { get; }

        /// <summary>
        /// Returns a list of the relevant Chat Mapper table fields and their values.
        /// </summary>
        /// <remarks>
        /// The contents of the list are dynamic and determined by ChatMapper.
        /// </remarks>
        /// <returns>
        /// Returns a list of the various fields designated by the Game designer and their values.
        /// </returns>
        List<IAssetField> GetAssetFieldList();

        /// <summary>
        /// Returns a specific Asset Field specified by its index.
        /// </summary>
        /// <param name="index">The index of the field to return.</param>
        /// <returns>Returns an IAssetField corresponding to the value at the index in the list of all asset fields.</returns>
        IAssetField GetAssetField(int index);
    }
}
