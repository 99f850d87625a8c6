/*
 * Bubble hint with a localized title and text and either one action button or a Yes/No pair,
 * placed and skinned by BubbleType. The static Show helpers route through HintsManagerUI and pass
 * data in a fixed order: type, position or null, title key, then text and button keys.
 * ShowCoroutine plays "open" and waits until the bubble is closed by a button or, for non-Yes/No
 * types, by any gesture. It then plays "close". The static IsCancel holds the outcome of the last
 * bubble closed by a button or gesture.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BubbleHintUI : HintBaseUI
{
    /// <summary>
    /// This position is used when data[1] is null.
    /// </summary>
    [SerializeField] Vector2        _defaultPos = new Vector2(30f, -500f);
    [SerializeField] GameObject     _actionContainer;
    [SerializeField] GameObject     _yesNoContainer;
    
    [SerializeField] Text           _textTitle;
    [SerializeField] Text           _textMainAction;
    [SerializeField] Text           _textMainYesNo;
    [SerializeField] Text           _textButton;
    [SerializeField] Text           _textButtonYes;
    [SerializeField] Text           _textButtonNo;

    BubbleType  _type;
    
    public override HintType Type => HintType.BubbleHint;
    /// <summary>
    /// The value is static and shared by all bubbles; callers read it after the Show coroutine
    /// finishes.
    /// </summary>
    public static bool IsCancel { get; private set; }

    public static Coroutine ShowYesNoBig(string keyTitle, string keyText, string keyButtonYes, string keyButtonNo)
    {
        // This bubble is always modal and always uses the default position.
        return HintsManagerUI.Instance
            .Show(HintType.BubbleHint, true, BubbleType.YesNoBig, null, keyTitle, keyText, keyButtonYes, keyButtonNo);    
    }
    
    public static Coroutine Show(string keyTitle, string keyText, string keyButton, BubbleType type = BubbleType.Default, bool modal = false)
    {
        return HintsManagerUI.Instance
            .Show(HintType.BubbleHint, modal, type, null, keyTitle, keyText, keyButton);    
    }
    
    public static Coroutine Show(Vector2 pos, string keyTitle, string keyText, string keyButton, BubbleType type = BubbleType.Default, bool modal = false)
    {
        return HintsManagerUI.Instance
            .Show(HintType.BubbleHint, modal, type, pos, keyTitle, keyText, keyButton);    
    }

    public void SetTitleKey(string key, params object[] data)
    {
        Localization.LocalizeTextFormat(_textTitle, key, data);
    }

    public void YesPressed()
    {
        StartCoroutine(YesButtonCoroutine());
    }
    
    public void NoPressed()
    {
        StartCoroutine(NoButtonCoroutine());
    }
    
    protected override IEnumerator ShowCoroutine(params object[] data)
    {
        // For example, Show("t", "x", "b") yields data = [Default, null, "t", "x", "b"], so the
        // title is data[2], the text data[3] and the button data[4].
        _type = (BubbleType)data[0];
        transform.position = data[1] != null ? (Vector2)data[1] : _defaultPos;
    
        switch (_type)
        {
            case BubbleType.YesNo:
            case BubbleType.YesNoBig:
                // Yes/No types read the text, Yes and No keys from data[3], data[4] and data[5],
                // which only ShowYesNoBig fills with six entries.
                Localization.LocalizeText(_textMainYesNo, (string)data[3]); 
                Localization.LocalizeText(_textButtonYes, (string)data[4]); 
                Localization.LocalizeText(_textButtonNo, (string)data[5]); 
                _actionContainer.SetActive(false);
                _yesNoContainer.SetActive(true);
                break;
            
            default:
                Localization.LocalizeText(_textMainAction, (string)data[3]); 
                _actionContainer.SetActive(true);
                _yesNoContainer.SetActive(false);
                break;
        }

        
        Localization.LocalizeText(_textTitle, (string)data[2]); 
        // For Yes/No types, data[4] is the Yes key, written into the action button text inside the
        // hidden container.
        Localization.LocalizeText(_textButton, (string)data[4]); 

        switch (_type)
        {
            case BubbleType.Default:
                SetSkin("default");
                break;
            
            case BubbleType.Arrow1:
                SetSkin("m1");
                break;
            
            case BubbleType.Arrow2:
                SetSkin("m2");
                break;
                
            case BubbleType.Arrow3:
                SetSkin("m3");
                break;
                
            case BubbleType.Arrow4:
                SetSkin("m4");
                break;
            
            case BubbleType.YesNo:
                SetSkin("promocode");
                break;
            
            case BubbleType.YesNoBig:
                SetSkin("deadlock");
                break;
        }

        yield return PlayAnimation("open");
        
        // Any gesture under way is cancelled before subscribing, so it is not handled as a reply
        // to this bubble.
        InputWrapper.CancelGesture();
        if (_type != BubbleType.YesNo && _type != BubbleType.YesNoBig) 
        {
            // Yes/No bubbles close only through their buttons.
            InputWrapper.Gesture += OnGesture;    
        }
        
        // IsOpened is checked every frame; YesPressed, NoPressed, OnGesture or
        // HintsManagerUI.HideAll end the wait through Close.
        while (IsOpened)
        {
            yield return null;
        }
        
        if (_type != BubbleType.YesNo && _type != BubbleType.YesNoBig) 
        {
            InputWrapper.Gesture -= OnGesture;
        }
        
        yield return InternalClose();
    }
    
    protected override IEnumerator CloseCoroutine()
    {
        yield return PlayAnimation("close");
    }
    
    protected IEnumerator YesButtonCoroutine()
    {
        yield return PlayAnimation("yes"); 
        // IsCancel is set only after the "yes" animation, just before Close ends the wait loop.
        IsCancel = false;
        Close();
    }
    
    protected IEnumerator NoButtonCoroutine()
    {
        yield return PlayAnimation("skip");
        IsCancel = true;
        Close();
    }
    
    void OnDisable()
    {
        // The handler is also removed here in case the object is disabled before the loop ends;
        // removing a handler that is not attached has no effect.
        InputWrapper.Gesture -= OnGesture;
    }

    void OnGesture(Gesture gesture)
    {
        Debug.Log(gesture.Type);
        // A swipe counts as cancel; any other gesture type counts as confirm.
        IsCancel = gesture.Type == GestureType.Swipe;
        Close();
    }
}
