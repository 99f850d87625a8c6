/// <summary>
/// SoundController plays Main as the looping track.
/// </summary>
public enum MusicId
{
    Main,
}
