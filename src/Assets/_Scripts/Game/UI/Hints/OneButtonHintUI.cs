/*
 * Hint with one localized text and a button that starts non-interactable. ShowButton enables the
 * button and plays "show_button", and pressing the button closes the hint. The static Show helper
 * opens it non-modally through HintsManagerUI.
 */
using System.Collections;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class OneButtonHintUI : HintBaseUI
{
    [SerializeField] Text       _textMain;
    [SerializeField] Button     _button;

    public override HintType  Type => HintType.OneButtonHint;
    /// <summary>
    /// Button interactability stands for visibility.
    /// </summary>
    public bool               IsButtonVisible => _button.interactable;

    public static Coroutine Show(string keyText)
    {
        return HintsManagerUI.Instance
            .Show(HintType.OneButtonHint, false, keyText);    
    }
    
    public void ButtonPressed()
    {
        Close();
    }
    
    public void ShowButton()
    {
        // This guard keeps "show_button" from replaying once the button is enabled.
        if (IsButtonVisible) return;
        
        _button.interactable = true;
        StartCoroutine(ShowButtonAnimation());
    }
    
    protected override IEnumerator ShowCoroutine(params object[] data)
    {
        Localization.LocalizeText(_textMain, (string)data[0]); 
        // The base Show enables every button before this coroutine runs, so this button is
        // switched back off here.
        _button.interactable = false;
        
        yield return PlayAnimation("open");
        
        while (IsOpened)
        {
            yield return null;
        }
        
        yield return InternalClose();
    }
    
    protected override IEnumerator CloseCoroutine()
    {
        yield return PlayAnimation("close");
    }
    
    protected IEnumerator ShowButtonAnimation()
    {
        yield return PlayAnimation("show_button");
    }
}
