// Stand-in for the engine's audio: AudioClip, AudioSource (prints what it plays), AudioLowPassFilter.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name };
    }

    public sealed class AudioSource : Behaviour
    {
        public bool mute { get; set; }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (!mute && enabled && gameObject.activeInHierarchy && clip != null) Engine.Print("sound: " + clip.name);
        }
    }

    public sealed class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
    }
}
