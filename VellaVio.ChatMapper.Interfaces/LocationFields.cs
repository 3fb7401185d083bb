/*
 * Field names for Location assets, the same set as ItemFields.
 */
namespace VellaVio.ChatMapper.Interfaces
{
    public enum LocationFields
    {
        Name,
        Pictures,
        Description
    }
}
