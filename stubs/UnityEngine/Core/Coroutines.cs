// Stand-in for Unity's coroutines and yield instructions (Unity can't run here): run by EngineHost.Step after Update and at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Runs coroutines by polling: each Coroutine keeps a stack of nested enumerators and records
    /// what its last yield waits on, and RunPhase resumes every running one whose wait is over and
    /// stops those whose owner is destroyed. A coroutine that completes resumes the coroutines
    /// waiting on it.
    /// </summary>
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => _predicate();
    }

    /// <summary>
    /// Only isDone, set from inside the engine, unlike Unity's AsyncOperation, which also has
    /// progress, allowSceneActivation and a completed event.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> Running = new List<Coroutine>();

        enum Wait { Frame, Seconds, EndOfFrame, Custom, Async, Coroutine }

        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Root;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        readonly List<Coroutine> _waiters = new List<Coroutine>();
        internal bool Done;
        Wait _wait;
        object _on;
        int _frame;
        float _until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Root = routine;
            _stack.Push(routine);
        }

        // Runs the routine until its next yield that has to wait.
        internal void Advance()
        {
            while (!Done)
            {
                var top = _stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(true); return; }
                if (Done) return;
                if (!moved)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) { Finish(true); return; }
                    continue;
                }
                var y = top.Current;
                _on = y;
                _frame = Time.frameCount;
                switch (y)
                {
                    case WaitForSeconds w:
                        _wait = Wait.Seconds; _until = Time.time + w.Seconds; return;
                    case WaitForEndOfFrame _:
                        _wait = Wait.EndOfFrame;
                        _frame = EngineHost.InFrame && !EngineHost.PastEndOfFrame ? Time.frameCount : Time.frameCount + 1;
                        return;
                    case CustomYieldInstruction _:
                        _wait = Wait.Custom; return;   // keepWaiting is first asked on the next frame, as in Unity
                    case AsyncOperation a:
                        if (a.isDone) continue;
                        _wait = Wait.Async; return;
                    case Coroutine c:
                        if (c.Done || c == this) continue;
                        _wait = Wait.Coroutine; c._waiters.Add(this); return;
                    case IEnumerator e:
                        _stack.Push(e); continue;
                    default:
                        _wait = Wait.Frame; return;   // null and anything else: the next frame
                }
            }
        }

        bool Ready(bool endOfFrame)
        {
            if (endOfFrame) return _wait == Wait.EndOfFrame && Time.frameCount >= _frame;
            switch (_wait)
            {
                case Wait.Frame: return Time.frameCount > _frame;
                case Wait.Seconds: return Time.frameCount > _frame && Time.time >= _until;
                case Wait.Custom:
                    if (Time.frameCount <= _frame) return false;
                    try { return !((CustomYieldInstruction)_on).keepWaiting; }
                    catch (Exception e) { Debug.LogException(e); Finish(true); return false; }
                case Wait.Async: return ((AsyncOperation)_on).isDone;
                default: return false;
            }
        }

        internal static void RunPhase(bool endOfFrame)
        {
            foreach (var co in Running.ToArray())
            {
                if (co.Owner._destroyed) co.Stop();
                else if (!co.Done && co.Ready(endOfFrame)) co.Advance();
            }
        }

        internal void Stop() => Finish(false);

        void Finish(bool completed)
        {
            if (Done) return;
            Done = true;
            Running.Remove(this);
            if (!completed) return;   // a stopped coroutine: its waiters never go on, as in Unity
            foreach (var w in _waiters)
                if (!w.Done && w._on == this) w.Advance();
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in Running.Where(c => c.Owner == owner).ToArray()) co.Stop();
        }
    }
}
