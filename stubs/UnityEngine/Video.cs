// Stand-in for the engine's video player: a clock of frames that runs while it plays.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        double time;

        // The clip's figures; the scene sets them (0 frames: the clip never ends).
        public float frameRate = 30;
        public ulong frameCount;

        public bool isLooping;
        bool playing;

        public long frame
        {
            get => (long)(time * frameRate + 1e-6);
            set => time = value / (double)frameRate;
        }

        public void Play() => playing = true;

        public void Stop()
        {
            playing = false;
            time = 0;
        }

        internal void Advance(float dt)
        {
            if (!playing || !enabled) return;
            time += dt;
            if (frameCount == 0 || frame < (long)frameCount) return;
            if (isLooping) time %= frameCount / (double)frameRate;
            else Stop();
        }
    }
}
