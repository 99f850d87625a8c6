/*
 * Sets a Behaviour's enabled flag from the HeaderUI type: it gets _show when the type equals the
 * configured one and the opposite otherwise. It syncs at Start and on each HeaderTypeChanged
 * event.
 */
using UnityEngine;

public class HeaderTypeHiderUI : MonoBehaviour
{
    [SerializeField]
    HeaderUI _header;

    [SerializeField]
    Behaviour _target;

    [SerializeField]
    HeaderType _type;

    [SerializeField]
    bool _show;

    void Start()
    {
        _header.HeaderTypeChanged += OnHeaderTypeChanged;
        UpdateState(_header.CurrentHeaderType);
    }

    private void OnDestroy()
    {
        _header.HeaderTypeChanged -= OnHeaderTypeChanged;
    }

    private void OnHeaderTypeChanged(HeaderType type)
    {
        UpdateState(type);
    }

    private void UpdateState(HeaderType type)
    {
        if (type == _type)
        {
            _target.enabled = _show;
        }
        else
        {
            _target.enabled = !_show;
        }
    }
}
