/*
 * Central singleton that persists across scenes and owns the player's saved data, the sound
 * controller and the ad and purchase components required on the same object. On init it keeps the
 * screen awake, caps the frame rate at 60, builds the data serializer, subscribes to bus messages
 * and announces app start. User data is loaded lazily on first access and saved on focus loss,
 * pause, quit and successful purchases. It also offers screenshot helpers and store or terms
 * links.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(MobileAdsMB))]
[RequireComponent(typeof(Purchases))]
public class GameApp : MonoSingleton<GameApp>
{
    private Purchases _purchases;
    private MobileAdsMB _ads;
    private UserData _userData;
    private IUserDataSerializer _userDataSerializer;
    private ISoundController _sounds;


    public MobileAdsMB Ads
    {
        get
        {
            // The negated component uses Unity's overloaded null check, so a destroyed component
            // is fetched again rather than returned stale.
            if (!_ads) _ads = GetComponent<MobileAdsMB>();
            return _ads;
        }
    }

    public Purchases Purchases
    {
        get
        {
            if (!_purchases) _purchases = GetComponent<Purchases>();
            return _purchases;
        }
    }

    /// <summary>
    /// The first read calls LoadUserData, which needs _userDataSerializer, so UserData must not be
    /// read before OnSingletonInit has run.
    /// </summary>
    public UserData UserData => _userData ?? (_userData = LoadUserData());

    public ISoundController Sounds => _sounds;

    protected override void OnSingletonInit()
    {
        DontDestroyOnLoad(gameObject);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = 60;
        _userDataSerializer = new UserDataJsonPrefsSerializer(new SimpleDataProtector());
        _sounds = SoundController.Instance;
        MessagesSystem.AddListener<ResourceChangedMessage>(OnResourceChanged);
        MessagesSystem.AddListener<LanguageChangedMessage>(OnLanguageChanged);
        MessagesSystem.AddListener<PurchasesEventMessage>(OnPurchasesEventMessage);
        MessagesSystem.Send(this, new GameAppEventMessage(GameAppEventMessage.EventType.AppStart));
    }

    private void Start()
    {
        // Usually the first read of UserData, so loading and its UserDataLoadMessage happen here.
        Localization.Language = UserData.Language;
    }

    /// <summary>
    /// With checkResourceOnly set, only a purchased RemoveAds count above zero counts; otherwise
    /// the global DisableAds setting also turns ads off.
    /// </summary>
    public bool NoAdsMode(bool checkResourceOnly = false)
    {
        if (checkResourceOnly)
        {
            return UserData.Get(Resource.RemoveAds) > 0;
        }

        return UserData.Get(Resource.RemoveAds) > 0 || ScriptableSingleton<GameSettings>.Instance.DisableAds;
    }

    private UserData LoadUserData()
    {
        Debug.Log($"[User Data Load]");
        var data = _userDataSerializer.Deserialize();
        var first = false;
        // A null result means nothing was saved yet, so a fresh UserData is created and flagged as
        // a first load in the message.
        if (data == null)
        {
            data = new UserData();
            first = true;
        }

        MessagesSystem.Send(this, new UserDataLoadMessage(data, first));
        return data;
    }

    public void SaveUserData()
    {
        Debug.Log($"[User Data Save]");
        _userDataSerializer.Serialize(UserData);
    }

    public void ResetUserData()
    {
        Debug.Log($"[User Data Reset]");
        // Replaces the cached data, writes it immediately and announces it as a first load so
        // listeners rebuild their state.
        _userData = new UserData();
        _userDataSerializer.Serialize(UserData);
        MessagesSystem.Send(this, new UserDataLoadMessage(_userData, true));
    }

    public void OpenRateUs()
    {
        MessagesSystem.Send(this, new GameAppEventMessage(GameAppEventMessage.EventType.AppLike));
        Application.OpenURL("market://details?id=" + Application.identifier);
    }

    public void OpenTermsLink()
    {
        Application.OpenURL("https://studio.example/2048guns/");
    }

    public Texture2D TakeRectScreen(Camera camera, RectTransform rect, int designWidth, int designHeight)
    {
        // Renders the camera offscreen at design size, then crops to the rect's screen area, e.g.
        // corners mapping to (100,200) and (300,500) give a 200x300 texture.
        RenderTexture renderTexture = new RenderTexture(designWidth, designHeight, 24, RenderTextureFormat.ARGB32);
        camera.targetTexture = renderTexture;        
        camera.Render();
        RenderTexture.active = renderTexture;
     
        var corners = new Vector3[4];
        rect.GetWorldCorners (corners);
        var bl = (Vector2)camera.WorldToScreenPoint(corners[0]);
        var tr = (Vector2)camera.WorldToScreenPoint(corners[2]);
        // GetWorldCorners returns bottom-left at index 0 and top-right at index 2, which bound the
        // crop.
        var rec = new Rect() { min = bl, max = tr};
        
        
        Texture2D screenShot = new Texture2D((int)rec.width, (int)rec.height, TextureFormat.ARGB32, false);
        // ReadPixels copies from RenderTexture.active, so the render texture must be active before
        // this call.
        screenShot.ReadPixels(rec, 0, 0);
        screenShot.Apply();
                
        // Release everything
        RenderTexture.active = null;
        // Clearing the target lets the camera render to the screen again before the texture is
        // released.
        camera.targetTexture = null;
        renderTexture.Release();
        Destroy(renderTexture);
        renderTexture = null;
        
        
        return screenShot;
    }

    public Coroutine TakeScreenshot(Texture2D texture, RectTransform cutoff)
    {
        return StartCoroutine(TakeScreenShotCoroutine(texture, cutoff));
    }

    private IEnumerator TakeScreenShotCoroutine(Texture2D texture, RectTransform cutoff)
    {
        // Reading the back buffer needs the frame to be fully rendered, hence the wait.
        yield return new WaitForEndOfFrame();
        
        var corners = new Vector3[4];
        cutoff.GetWorldCorners (corners);
        var bl = Camera.main.WorldToScreenPoint(corners[0]);
        var tr = Camera.main.WorldToScreenPoint(corners[2]);
        var rec = new Rect() { min = bl, max = tr};
        // The caller's texture is resized to the cutoff area and overwritten in place.
        texture.Resize((int)rec.width, (int)rec.height, TextureFormat.ARGB32, false);
        texture.ReadPixels(rec, 0, 0);
        texture.Apply();
    }

    private void OnApplicationFocus(bool focus)
    {
        if (!focus)
        {
            SaveUserData();
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            SaveUserData();
            MessagesSystem.Send(this, new GameAppEventMessage(GameAppEventMessage.EventType.AppPause));
        }
    }

    private void OnApplicationQuit()
    {
        SaveUserData();
    }

    private void OnPurchasesEventMessage(object sender, PurchasesEventMessage msg)
    {
        // Saving right after a purchase keeps bought resources even if the app ends before the
        // next pause.
        if (msg.Event == PurchasesEventMessage.EventType.SuccessBuy)
        {
            SaveUserData();
        }
    }

    private void OnResourceChanged(object sender, ResourceChangedMessage msg)
    {
    }

    private void OnLanguageChanged(object sender, LanguageChangedMessage msg)
    {
        // Only updates the in-memory data; it reaches storage at the next save.
        UserData.Language = msg.Language;
    }

}
