using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Strings come from a tab-separated resource. The first row lists language names from column 1
/// onward. Each later row holds a key in column 0 and one value per language.
/// </summary>
public static class Localization
{
    public const string StringsAssetName = "Local";

    private struct LocalStrings
    {
        public Dictionary<string, string> Keys;

        public string GetString(string key)
        {
            // A missing key yields null.
            Keys.TryGetValue(key, out var result);
            return result;
        }
    }

    private static Dictionary<GameLanguage, LocalStrings> _strings;
    private static GameLanguage _language;
    private static Font _font;

    public static GameLanguage Language
    {
        get => _language;
        set
        {
            // The font and the change message are only updated when the language actually changes.
            if (_language != value)
            {
                _language = value;
                _font = GameSettings.Instance.GetFontData(_language).Font;
                MessagesSystem.Send(default(object), new LanguageChangedMessage(value));
            }
        }
    }

    static Localization()
    {
        _language = GameLanguage.English;
        _font = GameSettings.Instance.GetFontData(_language).Font;
        // Runs on first use of the class, so GameSettings must be available by then.
        LoadData();
    }

    public static string GetString(string key)
    {
        if (string.IsNullOrEmpty(key)) return "";
        // Throws if the current language had no column in the asset.
        var result = _strings[Language].GetString(key);
        if (string.IsNullOrEmpty(result)) Debug.LogErrorFormat("Key [{0}] not found!", key);
        return result;
    }

    public static void LocalizeText(Text text, string key)
    {
        if (text.font != _font)
        {
            text.font = _font;
        }

        text.text = GetString(key);
    }

    public static void LocalizeTextFormat(Text text, string key, params object[] data)
    {
        if (text.font != _font)
        {
            text.font = _font;
        }

        // A missing key formats as an empty string, because string.Format throws on a null format.
        text.text = string.Format(GetString(key) ?? "", data);
    }

    public static IEnumerable<string> GetKeys()
    {
        return _strings[Language].Keys.Keys;
    }

    public static void LoadData(bool debugMode = false)
    {
        // Replaced first, so a missing asset leaves no languages at all.
        _strings = new Dictionary<GameLanguage, LocalStrings>();
        var asset = Resources.Load<TextAsset>(StringsAssetName);
        if (asset == null)
        {
            Debug.LogError("Strings asset not found!");
            return;
        }

        var rows = asset.text.Split('\n');
        if (!rows.Any())
        {
            Debug.LogError("Strings asset is empty!");
            return;
        }

        var languages = new List<GameLanguage>();
        var columns = new List<int>();
        var langRow = rows.First().Split('\t');
        for (var col = 1; col < langRow.Length; col++)
        {
            var lang = langRow[col].Trim();
            if (string.IsNullOrEmpty(lang)) continue;
            GameLanguage gameLanguage;
            // Matching is case-insensitive. Unknown headers are skipped together with their
            // column.
            if (EnumUtils.TryParse(lang, out gameLanguage, true))
            {
                languages.Add(gameLanguage);
                columns.Add(col);
                _strings[gameLanguage] = new LocalStrings {Keys = new Dictionary<string, string>()};
            }
            else
            {
                Debug.LogWarningFormat("Language [{0}] not found!", lang);
            }
        }

        for (var row = 1; row < rows.Length; row++)
        {
            // Every row needs a cell for each language column. A duplicate key throws on Add.
            var text = rows[row].Split('\t');
            var key = text[0].Trim();

            if (string.IsNullOrEmpty(key)) continue;

            for (int j = 0; j < languages.Count; j++)
            {
                var language = languages[j];
                // Debug mode shows the key in brackets instead, which makes unlocalized text easy
                // to spot.
                var val = !debugMode ? text[columns[j]].Trim() : $"[{key}]";
                // Literal backslash-n sequences in the file become real line breaks.
                val = val.Replace("\\n", "\n");
                _strings[language].Keys.Add(key, val);
            }
        }

        // Lets UI refresh after a reload even when the language did not change.
        MessagesSystem.Send(default(object), new LanguageChangedMessage(_language));
    }
}
