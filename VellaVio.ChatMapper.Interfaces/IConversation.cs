/*
 * A conversation asset exposing its node color, dialog and link counts, dialog nodes, root node,
 * actor and conversant.
 */
using System.Collections.Generic;

namespace VellaVio.ChatMapper.Interfaces
{
    public interface IConversation : IAsset
    {
        NodeColors NodeColor { get; }
        int DialogLinkCount { get; }
        int DialogCount { get; }

        List<IDialogNode> GetDialogNodes();

        IDialogNode GetRootNode();

        IAsset GetActor();
        IAsset GetConversant();
    }
}
