// Stand-in for Unity: audio keeps its state only. AudioSource tracks clip, volume, mute, loop and whether it plays
// (a non-looping clip stops after its length of game time); no sound is produced, and OnAudioFilterRead is never
// called. AudioClip holds sample data given to SetData or Create.
using System;

namespace UnityEngine
{
    public partial class AudioClip : Object
    {
        private float[] _data = new float[0];

        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            var c = new AudioClip { samples = lengthSamples, channels = Math.Max(1, channels), frequency = frequency };
            c.name = name;
            c._data = new float[lengthSamples * c.channels];
            return c;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            if (data == null) return false;
            for (int i = 0; i < data.Length; i++)
            {
                int j = offsetSamples * channels + i;
                data[i] = j < _data.Length ? _data[j] : 0f;
            }
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (data == null) return false;
            for (int i = 0; i < data.Length; i++)
            {
                int j = offsetSamples * channels + i;
                if (j < _data.Length) _data[j] = data[i];
            }
            return true;
        }
    }

    public partial class AudioSource : Behaviour
    {
        private bool _playing;
        private float _startTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;

        public bool isPlaying
        {
            get
            {
                if (!_playing) return false;
                if (!loop && clip != null && (Time.time - _startTime) * Math.Abs(pitch) >= clip.length) _playing = false;
                return _playing;
            }
        }

        public float time
        {
            get
            {
                if (!_playing || clip == null || clip.length <= 0f) return 0f;
                float t = (Time.time - _startTime) * Math.Abs(pitch);
                return loop ? t % clip.length : Math.Min(t, clip.length);
            }
            set => _startTime = Time.time - value;
        }

        public void Play() { _playing = true; _startTime = Time.time; }
        /// <summary>
        /// The delay is ignored and playback starts at once. Unity delays the start by that many
        /// samples.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void Stop() => _playing = false;
        /// <summary>
        /// Pause here is the same as Stop, so the position is lost: time reads 0 and Play restarts
        /// from the beginning. In Unity, Pause keeps the position for UnPause.
        /// </summary>
        public void Pause() => _playing = false;
    }

    public partial class AudioListener : Behaviour
    {
        static AudioListener() { EngineHost.ResetHooks += () => { volume = 1f; pause = false; }; }

        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
