/*
 * Shows or hides a target GameObject or Behaviour according to certain menu types: at Start it
 * applies the show value if any listed type is in the menu stack, then sets the show value when a
 * listed menu enters and its opposite when one finishes exiting. A false show flag inverts this
 * and hides the target while those menus are up.
 */
using System.Linq;
using UnityEngine;

public class MenuStackHiderUI : MonoBehaviour
{
    [SerializeField] private Object _target;
    [SerializeField] private MenuType[] _types;
    [SerializeField] private bool _show;

    void Start()
    {
        MessagesSystem.AddListener<MenuApperanceMessage>(OnMenuApperance);
        var inStack = _types.Any(t => MenuManagerUI.Instance.InStack(t));
        ActiveTarget(inStack ? _show : !_show);
    }

    private void OnDestroy()
    {
        MessagesSystem.RemoveListener<MenuApperanceMessage>(OnMenuApperance);
    }

    private void OnMenuApperance(object sender, MenuApperanceMessage msg)
    {
        // Events for menus not in the list are ignored, and an empty list ignores every event.
        if (_types.All(t => t != msg.Menu))
        {
            return;
        }
        if (msg.Event == MenuApperanceMessage.EventType.Enter)
        {
            ActiveTarget(_show);
            return;
        }
        if (msg.Event == MenuApperanceMessage.EventType.ExitComplete)
        {
            ActiveTarget(!_show);
            return;
        }
    }

    private void ActiveTarget(bool active)
    {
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
