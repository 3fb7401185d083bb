/*
 * Field names for Item assets, matching ActorFields minus IsPlayer.
 */
namespace VellaVio.ChatMapper.Interfaces
{
    public enum ItemFields
    {
        Name,
        Pictures,
        Description
    }
}
