/*
 * Joins an origin dialog node to a destination node and can be flagged as a connector.
 */
namespace VellaVio.ChatMapper.Interfaces
{
    public interface IDialogLink {

        bool IsConnector { get; }

        IDialogNode GetOrigin();
        IDialogNode GetDestination();
    }
}
