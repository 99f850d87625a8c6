/*
 * Singleton holding the hint instances and a locker object. Show finds a hint by type, shows the
 * locker if the hint is modal, activates the hint, and waits for the hint's whole Show coroutine.
 * It then deactivates both the hint and the locker.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class HintsManagerUI : MonoSingleton<HintsManagerUI>
{
    [SerializeField] HintBaseUI[]   _hintsArray;
    [SerializeField] GameObject     _locker;

    public bool IsModalOpen()
    {
        return _locker.activeSelf;
    }
    
    public bool IsAnyOpen()
    {
        // A hint counts as open while its GameObject is active, which spans the whole
        // ShowHintCoroutine.
        return _hintsArray.Any(h => h.gameObject.activeSelf);
    }

    public Coroutine Show(HintType type, bool modal, params object[] data)
    {
        var hint = GetHint(type);
        return StartCoroutine(ShowHintCoroutine(hint, modal, data));
    }

    public void HideAll()
    {
        foreach (var hint in _hintsArray)
        {
            if (hint.IsVisible)
            {
                hint.Close();
            }
        }
    }

    public T GetHint<T>() where T : HintBaseUI
    {
        // Returns the first hint assignable to T, or null when none is.
        return (T)_hintsArray.FirstOrDefault(m => m is T);
    }

    HintBaseUI GetHint(HintType type)
    {
        // FirstOrDefault gives null when no hint has this type.
        return _hintsArray.FirstOrDefault(m => m.Type == type);
    }
    
    IEnumerator ShowHintCoroutine(HintBaseUI hint, bool modal, params object[] data)
    {
        _locker.SetActive(modal);
        hint.gameObject.SetActive(true);
        // This waits for the full show, user wait and close sequence before hiding.
        yield return hint.Show(data);
        hint.gameObject.SetActive(false);
        _locker.SetActive(false);
    }
}
