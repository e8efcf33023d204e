// Stand-in for the engine's audio: sources that hold a clip and know whether they play.
namespace UnityEngine
{
    public enum AudioType { UNKNOWN, MPEG, WAV }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = clip != null;

        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.Audio
{
    internal static class AudioNamespace { }
}
