/*
 * Plays a capture-and-share effect and then hands an image to the native share sheet. Share starts
 * a coroutine that shows the black and white overlays, places a copy of the texture over the given
 * RectTransform, flashes the white screen twice and pauses. It then writes the texture as a PNG to
 * the temporary cache and shares it with the text. The overlays and image are hidden in a finally
 * block, so the screen is restored whether sharing succeeds or throws.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ShareScreenController : MonoSingleton<ShareScreenController>
{
    [SerializeField] private AlphaGraphicUI _whiteScreen;
    [SerializeField] private GameObject _blackScreen;
    [SerializeField] private RawImage _image;
    
    public Coroutine Share(string text, Texture2D texture, RectTransform transform)
    {
        // Returns the coroutine so a caller can yield on it and resume after the overlays are
        // hidden.
        return StartCoroutine(ShareCoroutine(text, texture, transform)); 
    }

    private IEnumerator ShareCoroutine(string text, Texture2D texture, RectTransform transform)
    {
        _blackScreen.SetActive(true);
        _whiteScreen.gameObject.SetActive(true);

        _image.gameObject.SetActive(true);
        _image.texture = texture;
        _image.rectTransform.position = transform.position;
        _image.rectTransform.sizeDelta = transform.sizeDelta;
        
        _whiteScreen.Alpha = 1;
        // This first fade is not awaited; 0.15 s later alpha is reset to 1 and the second, awaited
        // fade makes a double flash.
        _whiteScreen.Hide(0.7f);
        
        yield return new WaitForSeconds(0.15f);
        
        _whiteScreen.Alpha = 1;
        yield return _whiteScreen.Hide(1);
        
        yield return new WaitForSeconds(0.5f);
        
        // A Guid without dashes gives 32 hex characters, so each share writes a new file name
        // instead of overwriting the last one.
        string name = Guid.NewGuid().ToString().Replace("-", "") + ".png";
        string path = Path.Combine(Application.temporaryCachePath, name);

        try
        {
            File.WriteAllBytes(path, texture.EncodeToPNG());
            new NativeShare()
                .AddFile(path)
                .SetText(text)
                .Share();
        }
        catch (Exception e)
        {
            // Encoding, writing or sharing errors are logged and not rethrown, so the coroutine
            // still reaches the cleanup.
            Debug.LogException(e);
        }
        finally
        {
            _image.gameObject.SetActive(false);
            _blackScreen.SetActive(false);
            _whiteScreen.gameObject.SetActive(false);
        }
    }
}
