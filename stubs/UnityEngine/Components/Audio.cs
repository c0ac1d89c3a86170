// Stand-in for Unity 4.6's audio: AudioClip, AudioSource (play state, playOnAwake and time advancing with frames), AudioReverbZone, AudioSettings, AudioListener.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioSpeakerMode { Mono = 1, Stereo = 2, Quad = 3, Surround = 4, Mode5point1 = 5, Mode7point1 = 6, Prologic = 7 }

    public sealed class AudioClip : Object
    {
        float len;
        internal AudioClip(string name, float length) { this.name = name; len = length; }
        public float length { get { return len; } }
    }

    public sealed class AudioSource : Behaviour
    {
        bool playing, paused;
        float vol = 1f, pit = 1f;
        internal int oneShots;
        internal AudioClip lastOneShot;
        public float volume { get { return vol; } set { vol = Math.Max(0f, Math.Min(1f, value)); } }
        public float pitch { get { return pit; } set { pit = Math.Max(-3f, Math.Min(3f, value)); } }
        public float time { get; set; }
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float minDistance { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get { return playing && !paused && enabled && gameObject.activeInHierarchy; } }
        internal bool woken;
        // when it wakes (its scene loads, it is instantiated or activated) it plays its clip if playOnAwake is set
        internal void Wake() { woken = true; if (playOnAwake && enabled) Play(); }

        public void Play()
        {
            if (playing && !paused) time = 0f;
            paused = false;
            playing = clip != null;
        }
        public void Stop() { playing = paused = false; time = 0f; }
        public void Pause() { paused = playing; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        /// <summary>
        /// This stub only counts the call and keeps the clip, ignores volumeScale and plays
        /// nothing; Unity's AudioSource plays the clip over whatever it is already playing.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { oneShots++; lastOneShot = clip; }

        internal static void AdvanceAll(float dt)
        {
            foreach (AudioSource s in Engine.Components<AudioSource>())
            {
                if (!s.isPlaying) continue;
                float len = s.clip != null ? s.clip.length : 0f, t = s.time + dt * s.pitch;
                if (t >= len || t < 0f)
                {
                    if (!s.loop || len <= 0f) { s.Stop(); continue; }
                    t = (t % len + len) % len;
                }
                s.time = t;
            }
        }
    }

    /// <summary>
    /// The reverb values are only stored here; unlike Unity, this stub applies no reverb.
    /// </summary>
    public sealed class AudioReverbZone : Behaviour
    {
        public int room { get; set; } = -1000;
        public int roomHF { get; set; } = -100;
        public int roomLF { get; set; }
        public float decayTime { get; set; } = 1.49f;
        public float decayHFRatio { get; set; } = 0.83f;
        public int reflections { get; set; } = -2602;
        public float reflectionsDelay { get; set; } = 0.007f;
        public int reverb { get; set; } = 200;
        public float reverbDelay { get; set; } = 0.011f;
        public float HFReference { get; set; } = 5000f;
        public float LFReference { get; set; } = 250f;
        public float roomRolloffFactor { get; set; } = 10f;
        public float diffusion { get; set; } = 100f;
        public float density { get; set; } = 100f;
    }

    public static class AudioSettings
    {
        public static AudioSpeakerMode speakerMode { get; set; } = AudioSpeakerMode.Stereo;
        internal static void ResetState() { speakerMode = AudioSpeakerMode.Stereo; }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        internal static void ResetState() { volume = 1f; }
    }
}
