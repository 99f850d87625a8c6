/*
 * Reports that a hint of a given HintType was shown or closed; the event and the type are fixed at
 * construction.
 */
using UnityEngine;

public class HintApperanceMessage : MessageBase
{
    public enum EventType
    {
        Show = 0,
        Close = 2
    }

    #region  Properties
    public EventType Event { get; private set; }
    public HintType Type { get; private set; }
    #endregion
    
    public HintApperanceMessage(HintType type, EventType eventType)
    {
        Type = type;
        Event = eventType;
    }
}
