/*
 * A dialog node asset carrying its condition and script strings, color, priority and
 * false-condition action, along with its incoming and outgoing links, its conversation, actor and
 * conversant.
 */
using System.Collections.Generic;

namespace VellaVio.ChatMapper.Interfaces
{
    public interface IDialogNode : IAsset
    {
	    bool IsRoot { get; }
	    bool IsGroup { get; }
	    string ConditionsString { get; }
	    string UserScript { get; }
	    NodeColors NodeColor { get; }
	    bool DelaySimStatus { get; }
	    FalseConditionAction FalseConditionAction { get; }
	    ConditionPriority ConditionPriority { get; }
	    List<IDialogLink> GetOutgoingLinks();
	    List<IDialogLink> GetIncomingLinks();
	    IConversation GetConversation();
	    IAsset GetActor();
	    IAsset GetConversant();
    }
}
