/*
 * Drives one booster button. It shows the player's count of the configured resource and keeps the
 * button's interactable state and Spine skin in step with the board and that count. On press it
 * opens a shop, cancels an active booster mode or spends one unit on the booster. Refresh runs on
 * Start and again on every board change or change to this button's resource, through listeners
 * that OnDestroy removes.
 */
using UnityEngine;

using UnityEngine.UI;
using Spine.Unity;

public class BoosterButtonUI : MonoBehaviour
{
    [SerializeField] SkeletonGraphic _animation;

    [SerializeField] Text _textCount;
    [SerializeField] Button _button;

    [SerializeField] Resource _resource;
    [SerializeField] ShopType _shopOpen;

    [SpineAnimation(dataField:"_animation")]
    [SerializeField] string _pressAnimName;

    private void Start()
    {
        MessagesSystem.AddListener<ResourceChangedMessage>(OnResourcesChanged);
        MessagesSystem.AddListener<BoardChangedMessage>(OnBoardChanged);
        Refresh();
    }

    private void OnDestroy()
    {
        MessagesSystem.RemoveListener<ResourceChangedMessage>(OnResourcesChanged);
        MessagesSystem.RemoveListener<BoardChangedMessage>(OnBoardChanged);
    }
    private void OnBoardChanged( object sender , BoardChangedMessage msg)
    {
        Refresh();
    }

    private void OnResourcesChanged(object sender, ResourceChangedMessage msg)
    {
        // Changes to other resources are ignored, while board changes always refresh because they
        // can change the Check results.
        if (msg.Resource == _resource)
        {
            Refresh();
        }
    }
    private void Refresh( )
    {
        long Count = GameApp.Instance.UserData.Get(_resource);
        _textCount.text = Count.ToString();

        // The earlier state is kept so the skin changes only on a transition: off when the button
        // becomes non-interactable, on when it becomes interactable. A resource outside the four
        // cases leaves both the state and the skin unchanged.
        var wasInteractable = _button.interactable;

        switch (_resource)
        { 
            case Resource.ClearBooster:
                // With a count of zero or less the button stays interactable whatever the check
                // returns, so Press can still open the shop.
                _button.interactable = Game.Instance.CheckForClear() || GameApp.Instance.UserData.Get(_resource) <= 0;
                break;
            case Resource.UndoBooster:
                _button.interactable = Game.Instance.CheckForUndo() || GameApp.Instance.UserData.Get(_resource) <= 0;
                break;
            case Resource.UpgradeBooster:
                _button.interactable = Game.Instance.CheckForUpgrade() || GameApp.Instance.UserData.Get(_resource) <= 0;
                break;
            case Resource.HammerBooster:
                _button.interactable = Game.Instance.CheckForHammer() || GameApp.Instance.UserData.Get(_resource) <= 0;
                break;
        }

        if (wasInteractable && !_button.interactable)
        {
            // In tutorial mode the button can become disabled without showing the off skin.
            if(!Game.Instance.TutorialMode)
                _animation.Skeleton.SetSkin("off");
        }
        else if (!wasInteractable && _button.interactable)
        { 
            _animation.Skeleton.SetSkin("on");
        }
    }

    public void Press()
    {
        _animation.AnimationState.SetAnimation(0, _pressAnimName, false);

        // An empty stock sends the press to the configured shop, before any mode cancel or booster
        // use.
        if (GameApp.Instance.UserData.Get(_resource) <= 0)
        {
            ShopMenuUI.Change(_shopOpen);
            return;
        }

        // While upgrade or hammer mode is active, a press on any booster button with stock cancels
        // that mode and spends nothing.
        if (Game.Instance.State == GameState.UpgradeBooster)
        {
            Game.Instance.CancelUpgradeBooster();
            return;
        }

        if (Game.Instance.State == GameState.HammerBooster)
        {
            Game.Instance.CancelHammerBooster();
            return;
        }

        switch (_resource)
        {
            case Resource.UndoBooster:
                if (Game.Instance.CanUndo )
                {
                    // Undo and clear spend one unit right away, but only once their Can check
                    // passes.
                    GameApp.Instance.UserData.Consume(_resource , 1 );
                    Game.Instance.UndoBooster();
                }
                break;

            case Resource.ClearBooster:
                if( Game.Instance.CanClear )
                {
                    GameApp.Instance.UserData.Consume(_resource , 1 );
                    Game.Instance.ClearBooster();
                }
                break;

            case Resource.UpgradeBooster:
                if (Game.Instance.CanUpgrade)
                {
                    // Upgrade and hammer spend a unit only inside the callback when it reports
                    // success, so a use reported as failed costs nothing.
                    Game.Instance.UpgradeBooster((bool success) => {
                        if (success)
                            GameApp.Instance.UserData.Consume(_resource, 1);
                    });

                }
                break;

            case Resource.HammerBooster:
                if (Game.Instance.CanHammer)
                {
                    Game.Instance.HammerBooster((bool success) => {
                        if (success)
                            GameApp.Instance.UserData.Consume(_resource, 1);
                    });
                }
                break;
        }
    }
}
