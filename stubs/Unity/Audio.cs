// Stand-in for Unity's audio (stubs/Unity): AudioClip, AudioSource and AudioListener play on the host clock; no sound device.
// A clip's length comes from a WAV header, or from MP3 frames and OGG streams read by the NuGet packages NLayer and NVorbis.
using System;
using System.IO;
using System.Text;
using NLayer;
using NVorbis;

namespace UnityEngine
{
    public enum AudioType
    {
        UNKNOWN,
        MPEG,
        WAV
    }

    public sealed class AudioClip : Object
    {
        /// <summary>Seconds of sound; from a WAV file's header (data size / byte rate), MP3 frames or an OGG stream, 0 for other data.</summary>
        public float length { get; private set; }

        internal static AudioClip FromBytes(string name, byte[] data)
        {
            var clip = new AudioClip { name = name };
            if (data.Length >= 12 && Encoding.ASCII.GetString(data, 0, 4) == "RIFF" && Encoding.ASCII.GetString(data, 8, 4) == "WAVE")
            {
                int byteRate = 0, dataSize = 0;
                for (var at = 12; at + 8 <= data.Length; at += 8 + BitConverter.ToInt32(data, at + 4))
                {
                    var id = Encoding.ASCII.GetString(data, at, 4);
                    if (id == "fmt " && at + 20 <= data.Length)
                    {
                        byteRate = BitConverter.ToInt32(data, at + 16);
                    }
                    else if (id == "data")
                    {
                        dataSize = BitConverter.ToInt32(data, at + 4);
                        break;
                    }
                }
                clip.length = byteRate > 0 ? dataSize / (float)byteRate : 0f;
            }
            else if (data.Length >= 4 && Encoding.ASCII.GetString(data, 0, 4) == "OggS")
            {
                using (var ogg = new VorbisReader(new MemoryStream(data), true))
                {
                    clip.length = (float)ogg.TotalTime.TotalSeconds;
                }
            }
            else
            {
                try
                {
                    using (var mp3 = new MpegFile(new MemoryStream(data)))
                    {
                        clip.length = (float)mp3.Duration.TotalSeconds;
                    }
                }
                catch (InvalidDataException)
                {
                    // Not MPEG audio: no length, as for other data.
                }
            }
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool mute;
        public bool loop;

        private bool _playing;
        private float _time;

        public bool isPlaying => _playing;

        /// <summary>Starts the clip from its beginning; a disabled source or one with no clip does not play.</summary>
        public void Play()
        {
            if (clip != null && isActiveAndEnabled)
            {
                _playing = true;
                _time = 0f;
            }
        }

        public void Stop()
        {
            _playing = false;
            _time = 0f;
        }

        private void Update()
        {
            if (!_playing || AudioListener.pause)
            {
                return;
            }
            _time += Time.deltaTime;
            if (clip == null || _time >= clip.length)
            {
                if (loop && clip != null && clip.length > 0f)
                {
                    _time %= clip.length;
                }
                else
                {
                    Stop();
                }
            }
        }

        private void OnDisable() => Stop();
    }

    public class AudioListener : Behaviour
    {
        /// <summary>Holds every source where it is while true.</summary>
        public static bool pause { get; set; }
    }
}
