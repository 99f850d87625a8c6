/*
 * Reports a resource change with its value before and after as longs, so listeners can compute the
 * difference.
 */
using UnityEngine;

public class ResourceChangedMessage : MessageBase
{
    #region  Properties

    public Resource Resource { get; private set; }
    public long OldValue { get; private set; }
    public long Value { get; private set; }

#endregion
    
    public ResourceChangedMessage(Resource resource, long oldValue, long value)
        : base()
    {
        Resource = resource;
        OldValue = oldValue;
        Value = value;
    }
}
