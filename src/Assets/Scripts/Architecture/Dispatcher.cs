/*
 * Runs callbacks on Unity's main thread from a singleton that survives scene loads. Invoke queues
 * an action to run once on the next Update; StartTick registers an action to run on every Update
 * until StopTick removes it. Both lists are locked so other threads can add to them. Each Update
 * runs a copy of each list, so callbacks may queue, start or stop actions while they run. One-shot
 * actions run before tick actions in each frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Dispatcher : MonoSingleton<Dispatcher> {
    private List<Action> _invokeActions = new List<Action>();
    private List<Action> _tickActions = new List<Action>();

    protected override void OnSingletonInit() {
        // Keeps the dispatcher across scene loads so queued and ticking actions keep running.
        DontDestroyOnLoad(gameObject);
    }
    
    public void Invoke(Action action) {
        lock (_invokeActions) {
            _invokeActions.Add(action);
        }
    }

    public void StartTick(Action action) {
        lock (_tickActions) {
            if(!_tickActions.Contains(action))
                _tickActions.Add(action);
        }
    }
    public void StopTick(Action action) {
        lock (_tickActions) {
            _tickActions.RemoveAll(a => a == action);
        }
    }

    void Update() {
        UpdateInvokeActions();
        UpdateTickActions();
    }

    void UpdateInvokeActions() {
        Action[] actions = null;
        lock (_invokeActions) {
            actions = _invokeActions.ToArray();
            _invokeActions.Clear();
        }

        if (actions.Any()) {
            foreach (Action action in actions)
                try {
                    action();
                } catch (System.Exception e) {
                    // Logging here lets the remaining actions in the batch still run after one
                    // throws.
                    Debug.LogException(e);
                }
            
        }
    }

    void UpdateTickActions() {
        Action[] actions = null;
        lock (_tickActions) {
            actions = _tickActions.ToArray();
        }

        if (actions.Any()) {
            foreach (Action action in actions)
                try {
                    action();
                } catch (Exception e) {
                    Debug.LogException(e);
                }
            
        }

    }
    

}
