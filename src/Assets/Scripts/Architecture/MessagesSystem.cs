/*
 * Publish/subscribe bus for MessageBase messages, keyed by message type. AddListener wraps each
 * typed handler in an untyped delegate that casts the message back to T. It records the
 * handler-to-wrapper pair in _lookup so RemoveListener can find the wrapper again. _delegatesDict
 * groups the wrappers by message type. Send looks up only the message's exact runtime type, so a
 * listener for a base class does not receive derived messages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class MessageBase {

    protected MessageBase() {
    }
}

public static class MessagesSystem {
    private delegate void EventDelegate(object sender, MessageBase msg);
    public delegate void EventDelegate<in T>(object sender, T msg) where T : MessageBase;

    private static Dictionary<Delegate, EventDelegate> _lookup = new Dictionary<Delegate, EventDelegate>();
    private static Dictionary<Type, List<EventDelegate>> _delegatesDict = new Dictionary<Type, List<EventDelegate>>();
        
    public static void AddListener<T>(EventDelegate<T> d) where T : MessageBase {
        // A handler that is already registered is ignored, so adding it twice still delivers each
        // message once.
        if (_lookup.ContainsKey(d))
            return;
        EventDelegate internalDelegate = (object sender, MessageBase message) => { d(sender, (T) message); };
        _lookup[d] = internalDelegate;

        Type type = typeof(T);
        if (!_delegatesDict.ContainsKey(type)) 
            _delegatesDict[type] = new List<EventDelegate>();
        _delegatesDict[type].Add(internalDelegate);
    }

    public static void RemoveListener<T>(EventDelegate<T> d) where T : MessageBase  {
        if (!_lookup.TryGetValue(d, out EventDelegate internalDelegate)) 
            return;
            
        _lookup.Remove(d);

        Type type = typeof(T);
        List<EventDelegate> delegates = _delegatesDict[type];
        delegates.Remove(internalDelegate);
        // When a type's last wrapper goes, its key goes too, and Send returns early for that type.
        if (delegates.Count == 0)
            _delegatesDict.Remove(type);
    }
        
    public static void RemoveAllListeners() {
        _lookup.Clear();
        _delegatesDict.Clear();
    }

    public static bool HasListener<T>(EventDelegate<T> d) where T : MessageBase {
        return _lookup.ContainsKey(d);
    }

    public static void Send(object sender, MessageBase msg) {
        if (!_delegatesDict.ContainsKey(msg.GetType())) 
            return;
        // Iterating a copy lets handlers add or remove listeners while Send is running.
        foreach (EventDelegate d in _delegatesDict[msg.GetType()].ToArray())
            d(sender, msg);
    }
}
