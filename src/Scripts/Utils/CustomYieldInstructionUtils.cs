/*
 * Coroutine yield instructions. WaitMessage ends when a matching message arrives through
 * MessagesSystem, WaitAll and WaitOne combine other instructions, and WaitForGameSeconds waits on
 * scaled time.
 */
using System;
using System.Linq;
using UnityEngine;

public class WaitMessage<TMessage> : CustomYieldInstruction where TMessage : MessageBase
{
    private readonly Func<TMessage, bool> _predicate;

    public WaitMessage() : this(null)
    {
    }

    bool _keepWaiting = true;

    public WaitMessage(Func<TMessage, bool> predicate)
    {
        _predicate = predicate;
        // Subscribes at construction, so a matching message sent before the coroutine yields still
        // ends the wait.
        MessagesSystem.AddListener<TMessage>(OnMessageIncoming);
    }

    private void OnMessageIncoming(object sender, TMessage msg)
    {
        // A null predicate accepts any message; the listener is removed only once a message
        // matches.
        if (_predicate != null && _predicate(msg) == false)
        {
            return;
        }
        MessagesSystem.RemoveListener<TMessage>(OnMessageIncoming);
        _keepWaiting = false;
    }

    public override bool keepWaiting
    {
        get
        {
            return _keepWaiting;
        }
    }
}

public class WaitAll : CustomYieldInstruction
{
    private readonly CustomYieldInstruction[] _yields;

    public WaitAll(params CustomYieldInstruction[] yields)
    {
        _yields = yields;
    }

    public override bool keepWaiting
    {
        get
        {
            return _yields.Any(y => y.keepWaiting);
        }
    }
}

public class WaitOne : CustomYieldInstruction
{
    private readonly CustomYieldInstruction[] _yields;

    public WaitOne(params CustomYieldInstruction[] yields)
    {
        _yields = yields;
    }

    public override bool keepWaiting
    {
        get
        {
            // Keeps waiting only while every inner instruction waits, so the first one to finish
            // ends it.
            return _yields.All(y => y.keepWaiting);
        }
    }
}

public class WaitForGameSeconds : CustomYieldInstruction
{
    private float _seconds;

    private readonly float _ts;

    public WaitForGameSeconds(float seconds)
    {
        _seconds = seconds;
        // The start time is taken at construction, and Time.time follows Time.timeScale, so at 0.1
        // a one-second wait takes about ten real seconds.
        _ts = Time.time;
    }

    public override bool keepWaiting
    {
        get
        {
            return Time.time - _ts < _seconds;
        }
    }
}
