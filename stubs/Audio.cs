// Stands in for UnityEngine.AudioSource and AudioListener: records of what was asked; no sound.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1;

        public void Play() { isPlaying = true; }

        public void Pause() { isPlaying = false; }

        internal override void Enabled() { if (playOnAwake && clip != null) isPlaying = true; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
    }
}
