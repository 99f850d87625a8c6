/*
 * Puts a random background sprite from GameSettings on a serialized Image when the singleton
 * initializes, and returns the integer paired with that sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackgroundUI : MonoSingleton<BackgroundUI>
{

    [SerializeField]
    private Image _image;

    protected override void OnSingletonInit()
    {
        ChangeBackground();
    }

    public int ChangeBackground()
    {
        var backgroundSetting = GameSettings.Instance.GetRandomBackground();
        _image.sprite = backgroundSetting.Item1;
        // Resizes the Image to the new sprite's own size.
        _image.SetNativeSize();
        return backgroundSetting.Item2;
    }
}
