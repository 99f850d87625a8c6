/*
 * One toggle in a language list. Setup shows the language's name in that language's font, using a
 * localization key. Turning the toggle on switches Localization.Language. Awake puts the toggle in
 * the parent ToggleGroup so only one language can be on.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class LanguageElementUI : MonoBehaviour
{
    [SerializeField] Text   _label;

    Toggle          _toggle;
    GameLanguage    _language;
    
    public GameLanguage Language => _language;

    void Awake()
    {
        _toggle = GetComponent<Toggle>();
        var group = GetComponentInParent<ToggleGroup>();
        _toggle.group = group;

        _toggle.onValueChanged.AddListener(OnValueChanged);
    }

    public void Active(bool active)
    {
        _toggle.isOn = active;
    }
    
    public void Setup(GameLanguage language)
    {
        _language = language;
        _label.font = GameSettings.Instance.GetFontData(_language).Font;
        
        // For example, a value named English gives the key "lang_english".
        var key = $"lang_{language}".ToLower();
        _label.text = Localization.GetString(key);
    }

    void OnValueChanged(bool value)
    {
        // Toggles turning off, or turning on for the language already active, change nothing.
        if (value && Localization.Language != Language)
        {
            Localization.Language = Language;
        }
    }
}
