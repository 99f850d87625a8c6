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
        if (msg.Resource == _resource)
        {
            Refresh();
        }
    }
    private void Refresh( )
    {
        long Count = MonoSingleton<GameApp>.Instance.UserData.Get(_resource);
        _textCount.text = Count.ToString();

        var wasInteractable = _button.interactable;

        switch (_resource)
        { 
            case Resource.ClearBooster:
                _button.interactable = MonoSingleton<Game>.Instance.CheckForClear() || MonoSingleton<GameApp>.Instance.UserData.Get(_resource) <= 0;
                break;
            case Resource.UndoBooster:
                _button.interactable = MonoSingleton<Game>.Instance.CheckForUndo() || MonoSingleton<GameApp>.Instance.UserData.Get(_resource) <= 0;
                break;
            case Resource.UpgradeBooster:
                _button.interactable = MonoSingleton<Game>.Instance.CheckForUpgrade() || MonoSingleton<GameApp>.Instance.UserData.Get(_resource) <= 0;
                break;
            case Resource.HammerBooster:
                _button.interactable = MonoSingleton<Game>.Instance.CheckForHammer() || MonoSingleton<GameApp>.Instance.UserData.Get(_resource) <= 0;
                break;
        }

        if (wasInteractable && !_button.interactable)
        {
            if(!MonoSingleton<Game>.Instance.TutorialMode)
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

        if (MonoSingleton<GameApp>.Instance.UserData.Get(_resource) <= 0)
        {
            ShopMenuUI.Change(_shopOpen);
            return;
        }

        if (MonoSingleton<Game>.Instance.State == GameState.UpgradeBooster)
        {
            MonoSingleton<Game>.Instance.CancelUpgradeBooster();
            return;
        }

        if (MonoSingleton<Game>.Instance.State == GameState.HammerBooster)
        {
            MonoSingleton<Game>.Instance.CancelHammerBooster();
            return;
        }

        switch (_resource)
        {
            case Resource.UndoBooster:
                if (MonoSingleton<Game>.Instance.CanUndo )
                {
                    MonoSingleton<GameApp>.Instance.UserData.Consume(_resource , 1 );
                    MonoSingleton<Game>.Instance.UndoBooster();
                }
                break;

            case Resource.ClearBooster:
                if( MonoSingleton<Game>.Instance.CanClear )
                {
                    MonoSingleton<GameApp>.Instance.UserData.Consume(_resource , 1 );
                    MonoSingleton<Game>.Instance.ClearBooster();
                }
                break;

            case Resource.UpgradeBooster:
                if (MonoSingleton<Game>.Instance.CanUpgrade)
                {
                    MonoSingleton<Game>.Instance.UpgradeBooster((bool success) => {
                        if (success)
                            MonoSingleton<GameApp>.Instance.UserData.Consume(_resource, 1);
                    });

                }
                break;

            case Resource.HammerBooster:
                if (MonoSingleton<Game>.Instance.CanHammer)
                {
                    MonoSingleton<Game>.Instance.HammerBooster((bool success) => {
                        if (success)
                            MonoSingleton<GameApp>.Instance.UserData.Consume(_resource, 1);
                    });
                }
                break;
        }
    }
}
