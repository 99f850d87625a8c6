/// <summary>
/// Implemented by SoundController, which stays silent while sounds are off.
/// </summary>
public interface ISoundController
{
    void Play(SoundId id);
}
