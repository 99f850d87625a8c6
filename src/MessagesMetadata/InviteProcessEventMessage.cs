/*
 * Message marking the start or end of submitting an invite or of requesting a code, as one event
 * value.
 */
using UnityEngine;

public class InviteProcessEventMessage : MessageBase
{
    public enum EventType
    {
        SubmitInviteStart,
        SubmitInviteEnd,
        RequestCodeStart,
        RequestCodeEnd,
    }

    #region  Properties
    public EventType Event { get; private set; }
#endregion
    
    public InviteProcessEventMessage(EventType eventType)
    {
        Event = eventType;
    }
}
