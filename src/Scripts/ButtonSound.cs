/*
 * Plays the configured sound through the shared SoundController whenever the sibling Button is
 * clicked; the listener is attached once, in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public sealed class ButtonSound : MonoBehaviour
{
    [SerializeField]
    private SoundId _soundId;
    private Button _button;

    private void Awake()
    {
        if (_button == null)
        {
            _button = GetComponent<Button>();
        }

        if (_button != null)
        {
            _button.onClick.AddListener(() => { SoundController.Instance.Play(_soundId); });
        }
    }
}
