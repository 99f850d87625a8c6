/*
 * Shows or hides a target according to the game state. When the state equals the configured one,
 * the target gets _show; otherwise it gets the opposite. An unset target falls back to this
 * GameObject.
 */
using UnityEngine;

public class GameStateHiderUI : MonoBehaviour
{
    [SerializeField]
    Object _target;

    [SerializeField]
    GameState _state;

    [SerializeField]
    bool _show;

    private void Start()
    {
        if (_target == null)
        {
            _target = gameObject;
        }
        MessagesSystem.AddListener<GameStateMessage>(OnGameStateChanged);
        // Applies the current state at once, because messages only report later changes.
        UpdateState(Game.Instance.State);
    }

    private void OnDestroy()
    {
        MessagesSystem.RemoveListener<GameStateMessage>(OnGameStateChanged);
    }

    private void OnGameStateChanged(object sender, GameStateMessage msg)
    {
        UpdateState(msg.State);
    }

    void UpdateState(GameState state)
    {
        if (state == _state)
        {
            ActiveTarget(_show);
        }
        else
        {
            ActiveTarget(!_show);
        }
    }

    void ActiveTarget(bool active)
    {
        // GameObjects are activated and Behaviours are enabled; any other object type is left
        // alone.
        if (_target is GameObject)
        {
            (_target as GameObject).SetActive(active);
        }
        else if (_target is Behaviour)
        {
            (_target as Behaviour).enabled = active;
        }
    }
}
