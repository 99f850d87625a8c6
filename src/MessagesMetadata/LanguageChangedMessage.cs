/*
 * Message carrying the GameLanguage that was selected, set once in the constructor.
 */
using UnityEngine;

public class LanguageChangedMessage : MessageBase
{
    #region  Properties
    public GameLanguage Language { get; private set; }
    #endregion
    
    public LanguageChangedMessage(GameLanguage language)
    {
        Language = language;
    }
}
