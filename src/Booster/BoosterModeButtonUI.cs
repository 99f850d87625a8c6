/*
 * Switches a Spine button's skin with the game state. The skin becomes "active" while the game is
 * in the configured state, and goes back to "on" only if it was "active". Any other skin is left
 * untouched.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoosterModeButtonUI : MonoBehaviour
{
    [SerializeField]
    Spine.Unity.SkeletonGraphic _animation;

    [SerializeField]
    GameState _gameState;

    void Start()
    {
        MessagesSystem.AddListener<GameStateMessage>(OnGameStateChanged);
    }

    private void OnDestroy()
    {
        MessagesSystem.RemoveListener<GameStateMessage>(OnGameStateChanged);
    }

    private void OnGameStateChanged(object sender, GameStateMessage msg)
    {
        if (msg.State == _gameState)
        {
            _animation.Skeleton.SetSkin("active");
        }
        else if (_animation.Skeleton.Skin.Name == "active")
        {
            _animation.Skeleton.SetSkin("on");
        }
    }
}
