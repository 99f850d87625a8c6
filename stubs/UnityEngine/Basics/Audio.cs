// Stand-in for Unity's AudioSource and Animator (Unity can't run here): sounds are logged as "[audio] ...", animation states last one second.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        static string Name(AudioClip c) => c != null ? c.name : "<none>";

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Debug.Log("[audio] play " + Name(clip) + (loop ? " (loop)" : ""));
        }

        public void PlayOneShot(AudioClip oneShot) => PlayOneShot(oneShot, 1f);
        public void PlayOneShot(AudioClip oneShot, float volumeScale) =>
            Debug.Log("[audio] play " + Name(oneShot));

        public void Stop()
        {
            if (isPlaying) Debug.Log("[audio] stop " + Name(clip));
            isPlaying = false;
        }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
    }

    public class Animator : Behaviour
    {
        float _stateStart = float.NaN;

        // The state starts when it is first looked at (or played) and ends after one second of game time.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (float.IsNaN(_stateStart)) _stateStart = Time.time;
            return new AnimatorStateInfo { normalizedTime = Time.time - _stateStart };
        }

        // Starts the state over at normalizedTime (a state lasts one second).
        public void Play(string stateName, int layer, float normalizedTime) => _stateStart = Time.time - normalizedTime;
    }
}
