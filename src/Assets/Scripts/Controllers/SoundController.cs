using UnityEngine;

/// <summary>
/// Uses two sources, so one-shot sounds never cut off the looping music.
/// </summary>
public class SoundController : MonoSingleton<SoundController>, ISoundController
{
    private AudioSource _soundSource;
    private AudioSource _musicSource;

    protected override void OnSingletonInit()
    {
        // Kept across scene loads, so the music plays on.
        DontDestroyOnLoad(gameObject);
        _soundSource = gameObject.AddComponent<AudioSource>();
        _musicSource = gameObject.AddComponent<AudioSource>();
        _musicSource.loop = true;
        MessagesSystem.AddListener<UserDataPropertyChanged>(OnUserDataPropertyChanged);
    }

    protected override void OnSingletonDestroy()
    {
        // Removes the listener added in OnSingletonInit.
        MessagesSystem.RemoveListener<UserDataPropertyChanged>(OnUserDataPropertyChanged);
    }

    private void Start()
    {
        UpdateMusic();
    }

    public void Play(SoundId id)
    {
        // The setting is read on every play, so turning sounds off takes effect at once.
        if (!GameApp.Instance.UserData.SoundsEnabled)
            return;
        _soundSource.PlayOneShot(GameSettings.Instance.GetSoundData(id).Clip);
    }

    private void OnUserDataPropertyChanged(object sender, UserDataPropertyChanged msg)
    {
        // Only a MusicEnabled change stops the track or restarts it from the beginning.
        if (msg.Name == nameof(UserData.MusicEnabled))
            UpdateMusic();
    }

    private void UpdateMusic()
    {
        if (!GameApp.Instance.UserData.MusicEnabled)
        {
            _musicSource.Stop();
            return;
        }
        MusicData music = GameSettings.Instance.GetMusicData(MusicId.Main);
        _musicSource.clip = music.Clip;
        _musicSource.volume = music.Volume;
        _musicSource.Play();
    }
}
