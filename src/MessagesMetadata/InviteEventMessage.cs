/*
 * Message naming one stage of an invite (requested, sent, activated or rewarded), set at
 * construction.
 */
using UnityEngine;

public class InviteEventMessage : MessageBase
{
    public enum EventType
    {
        Requested,
        Sent,
        Activated,
        Rewarded,
    }

    #region  Properties
    public EventType Event { get; private set; }
#endregion
    
    public InviteEventMessage(EventType eventType)
    {
        Event = eventType;
    }
}
