/*
 * Keeps a Text localized by its key: it localizes on each enable and again on every language
 * change message while enabled, and it stops listening on disable.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextLocalization : MonoBehaviour
{
    [SerializeField, LocalizationKey]
    private string _key;

    private void OnEnable()
    {
        MessagesSystem.AddListener<LanguageChangedMessage>(OnLanguageChanged);
        Localization.LocalizeText(GetComponent<Text>(), _key);
    }

    private void OnDisable()
    {
        MessagesSystem.RemoveListener<LanguageChangedMessage>(OnLanguageChanged);
    }

    private void OnLanguageChanged(object sender, LanguageChangedMessage msg)
    {
        Localization.LocalizeText(GetComponent<Text>(), _key);
    }
}
