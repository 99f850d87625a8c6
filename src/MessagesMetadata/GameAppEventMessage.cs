/*
 * Message naming one app-level event, which is start, pause or like, fixed at construction.
 */
using UnityEngine;

public class GameAppEventMessage : MessageBase
{
    public enum EventType
    {
        AppStart,
        AppPause,
        AppLike,
    }

    #region  Properties
    public EventType Event { get; private set; }
#endregion
    
    public GameAppEventMessage(EventType eventType)
    {
        Event = eventType;
    }
}
