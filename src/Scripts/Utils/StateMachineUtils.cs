/*
 * Enum-keyed state machine set up by chained calls. In registers or returns a state, Goto on that
 * state registers or returns the transition to a target, and Execute and IfGuard on that
 * transition set its action and guard. A Transition also passes Goto and the enter/leave setters
 * back to its source state, so one chain can set up a whole state. SwitchState checks that the
 * current state has a transition to the target and that its guard passes, then runs the begin
 * event, leave, the transition action, the state change, the end event and enter, in that order.
 */
using System;
using System.Collections.Generic;

public class StateMachine<TStateEnum> where TStateEnum : struct
{
    public delegate void StateChageHandler(TStateEnum fromState, TStateEnum toState);
    internal class State : IInSyntax<TStateEnum>
    {
        private readonly StateMachine<TStateEnum> _machine;

        public TStateEnum Id { get; private set; }

        private Action _enter;
        private Action<TStateEnum> _enterTo;
        private Action _leave;
        private Action<TStateEnum> _leaveFrom;

        public State(StateMachine<TStateEnum> machine, TStateEnum id)
        {
            _machine = machine;
            Id = id;
        }

        /// <summary>
        /// Holds one transition per target. Calling Goto again for the same target returns the
        /// existing one, so later Execute or IfGuard calls replace its callbacks.
        /// </summary>
        private readonly Dictionary<TStateEnum, Transition> _transDict = new Dictionary<TStateEnum, Transition>();

        public IGotoSyntax<TStateEnum> Goto(TStateEnum stateId)
        {
            if (!_transDict.TryGetValue(stateId, out Transition trans))
            {
                // Also registers the target state in the machine, so it exists even if In was
                // never called for it.
                var toStateSyntax = _machine.In(stateId);
                trans = new Transition(this, toStateSyntax.Id);
                _transDict[stateId] = trans;
            }
            return trans;
        }
        public IInSyntax<TStateEnum> ExecuteEnter(Action action) 
        {
            // The two overloads clear each other, so a state holds at most one enter callback.
            _enter = action;
            _enterTo = null;
            return this;
        }
        public IInSyntax<TStateEnum> ExecuteEnter(Action<TStateEnum> action)
        {
            _enter = null;
            _enterTo = action;
            return this;
        }

        public IInSyntax<TStateEnum> ExecuteLeave(Action action)
        {
            _leave = action;
            _leaveFrom = null;
            return this;
        }
        public IInSyntax<TStateEnum> ExecuteLeave(Action<TStateEnum> action)
        {
            _leave = null;
            _leaveFrom = action;
            return this;
        }

        public Transition GetTransition(TStateEnum stateId)
        {
            _transDict.TryGetValue(stateId, out Transition result);
            return result;
        }

        /// <summary>
        /// Returns whether a callback ran; SwitchState ignores the result.
        /// </summary>
        public bool InvokeEnter()
        {
            if (_enter != null)
            {
                _enter();
                return true;
            }
            else if (_enterTo != null)
            {
                _enterTo(Id);
                return true;
            }
            return false;
        }

        public bool InvokeLeave()
        {
            if (_leave != null)
            {
                _leave();
                return true;
            }
            else if (_leaveFrom != null)
            {
                _leaveFrom(Id);
                return true;
            }
            return false;
        }
    }
    
    internal class Transition : IGotoSyntax<TStateEnum>, IInSyntax<TStateEnum>
    {
        readonly State _state;

        private Func<bool> _guard;
        private Func<TStateEnum, TStateEnum, bool> _guardFromTo;

        private Action _trans;
        private Action<TStateEnum, TStateEnum> _transFromTo;


        public Transition(State state, TStateEnum toId)
        {
            _state = state;
            ToId = toId;
        }

        public TStateEnum ToId { get; private set; }
        public TStateEnum Id => _state.Id;

        public IGotoSyntax<TStateEnum> Goto(TStateEnum stateId)
        {
            return _state.Goto(stateId);
        }
        public IInSyntax<TStateEnum> ExecuteEnter(Action action)
        {
            return _state.ExecuteEnter(action);
        }
        public IInSyntax<TStateEnum> ExecuteEnter(Action<TStateEnum> action)
        {
            return _state.ExecuteEnter(action);
        }
        public IInSyntax<TStateEnum> ExecuteLeave(Action action)
        {
            return _state.ExecuteLeave(action);
        }
        public IInSyntax<TStateEnum> ExecuteLeave(Action<TStateEnum> action)
        {
            return _state.ExecuteLeave(action);
        }
        public IGotoSyntax<TStateEnum> Execute(Action action)
        {
            _trans = action;
            _transFromTo = null;
            return this;
        }
        public IGotoSyntax<TStateEnum> Execute(Action<TStateEnum, TStateEnum> action)
        {
            _trans = null;
            _transFromTo = action;
            return this;
        }

        public IGotoSyntax<TStateEnum> IfGuard(Func<bool> action)
        {
            _guard = action;
            _guardFromTo = null;
            return this;
        }
        public IGotoSyntax<TStateEnum> IfGuard(Func<TStateEnum, TStateEnum, bool> action)
        {
            _guard = null;
            _guardFromTo = action;
            return this;
        }

        public bool Invoke(TStateEnum from)
        {
            if (_trans != null)
            {
                _trans();
                return true;
            }
            else if (_transFromTo != null)
            {
                _transFromTo(from, ToId);
                return true;
            }
            return false;
        }

        public bool InvokeGuard(TStateEnum from)
        {
            if (_guard != null)
            {
                return _guard();
            }
            else if (_guardFromTo != null)
            {
                return _guardFromTo(from, ToId);
            }
            // With no guard set, the transition is always allowed.
            return true;
        }
    }
    
    private readonly Dictionary<TStateEnum, State> _statesDict = new Dictionary<TStateEnum, State>();
    private State _currentState;

    
    public event StateChageHandler StateChangeBegin;
    public event StateChageHandler StateChangeEnd;

    public TStateEnum? CurrentStateId 
    { 
        // Null until Start or the first successful switch.
        get => _currentState?.Id;
        set 
        {
            // Assigning null does nothing; otherwise the SwitchStateResult is discarded.
            if (value != null)
                SwitchState(value.Value);
        }
    }

    public void Start(TStateEnum stateId)
    {
        // With no current state, the first switch skips the transition and guard checks and goes
        // straight to enter.
        CurrentStateId = stateId;
    }

    public IInSyntax<TStateEnum> In(TStateEnum stateId)
    {
        if (!_statesDict.TryGetValue(stateId, out State state))
        {
            state = new State(this, stateId);
            _statesDict[stateId] = state;
        }
        return state;
    }

    public SwitchStateResult SwitchState(TStateEnum stateId)
    {
        Transition trans = null;
        // With no current state, the events receive default(TStateEnum), the enum's zero value, as
        // the source.
        TStateEnum from = CurrentStateId ?? default;
        TStateEnum target = stateId;

        // Rejects a switch started from the begin event, the leave callback or the transition
        // action. If one of those throws, the flag stays set and every later switch returns
        // AlreadyInTransition.
        if (_switchGuard)
            return SwitchStateResult.AlreadyInTransition;

        _switchGuard = true;

        if (_currentState != null)
        {
            trans = _currentState.GetTransition(stateId);
            // Even a switch to the current state needs a Goto to itself; leave and enter then both
            // run again.
            if (trans == null)
            {
                _switchGuard = false;
                return SwitchStateResult.TransitionNotExist;
            }

            if (!trans.InvokeGuard(_currentState.Id))
            {
                _switchGuard = false;
                return SwitchStateResult.TransitionIsLocked;
            }
        }

        OnStateChangeBegin(from, target);
        _currentState?.InvokeLeave();

        // The null-conditional call skips evaluating _currentState.Id when there is no transition,
        // which happens only on the first switch.
        trans?.Invoke(_currentState.Id);
        _currentState = In(stateId) as State;
        
        // Cleared before the end event and the enter callback, so those handlers may start another
        // switch. That nested switch runs to completion before this call returns Success.
        _switchGuard = false;
        OnStateChangeEnd(from, target);
        _currentState.InvokeEnter();

        return SwitchStateResult.Success;
    }

    bool _switchGuard;

    /// <summary>
    /// Overridable hook raised before the leave callback; the base version raises StateChangeBegin.
    /// </summary>
    protected virtual void OnStateChangeBegin(TStateEnum fromState, TStateEnum toState)
    {
        if (StateChangeBegin != null)
            StateChangeBegin(fromState, toState);
    }
    protected virtual void OnStateChangeEnd(TStateEnum fromState, TStateEnum toState)
    {
        if (StateChangeEnd != null)
            StateChangeEnd(fromState, toState);
    }
}
public class StateMachineException : Exception
{
    public StateMachineException(string message) : base(message)
    {
    }
}
