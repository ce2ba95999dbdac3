// Stands in for UnityEngine.AudioSource, AudioClip and AudioListener (playback state and time only, no sound).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip lasts one second here, whereas Unity reports the clip's real duration.
        /// </summary>
        public float length { get; } = 1f;
    }

    public static class AudioListener
    {
        public static bool pause { get; set; }
        public static float volume { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> playing = new List<AudioSource>();
        bool paused;
        float played;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;

        // True from Play until the clip's length has played (unless looping), Stop, Pause or the source is disabled.
        public bool isPlaying => !paused && playing.Contains(this);

        public void Play()
        {
            Stop();
            if (clip == null || !isActiveAndEnabled) return;
            playing.Add(this);
            EngineLoop.Ticked -= Advance;
            EngineLoop.Ticked += Advance;
        }

        public void Stop()
        {
            paused = false;
            played = 0f;
            playing.Remove(this);
        }

        public void Pause() => paused = playing.Contains(this);
        public void UnPause() => paused = false;

        static void Advance()
        {
            foreach (var s in playing.ToArray())
            {
                if (s == null || !s.isActiveAndEnabled || s.clip == null) s.Stop();
                else if (!s.paused && !AudioListener.pause && (s.played += Time.unscaledDeltaTime) >= s.clip.length && !s.loop) s.Stop();
            }
        }
    }
}
