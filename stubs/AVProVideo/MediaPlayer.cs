// Stand-in for AVPro Video's MediaPlayer (stubs/AVProVideo): reads an MP4's length from its movie header ('mvhd')
// and plays on the host clock with pause, seek and loop; decodes and renders no picture or sound.
using System;
using System.IO;
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    /// <summary>
    /// A plain delegate list here, whereas AVPro's MediaPlayerEvent is a UnityEvent with the same
    /// three arguments.
    /// </summary>
    public class MediaPlayerEvent
    {
        /// <summary>
        /// Only three event types here; AVPro's own EventType has more, such as ReadyToPlay and
        /// FirstFrameReady, which this stub never raises.
        /// </summary>
        public enum EventType
        {
            Started,
            FinishedPlaying,
            Error
        }

        private Action<MediaPlayer, EventType, ErrorCode> _listeners;

        public void AddListener(Action<MediaPlayer, EventType, ErrorCode> listener) => _listeners += listener;

        public void RemoveListener(Action<MediaPlayer, EventType, ErrorCode> listener) => _listeners -= listener;

        public void Invoke(MediaPlayer player, EventType type, ErrorCode code) => _listeners?.Invoke(player, type, code);
    }

    public class MediaPlayer : MonoBehaviour
    {
        public bool m_Loop;
        public readonly MediaPlayerEvent Events = new MediaPlayerEvent();

        /// <summary>
        /// In AVPro these states and the duration are read through the player's Control and Info
        /// interfaces, not from MediaPlayer itself.
        /// </summary>
        public bool HasMedia { get; private set; }
        public double DurationMs { get; private set; }
        public double CurrentTimeMs { get; private set; }
        public bool IsPlaying { get; private set; }
        public bool IsPaused { get; private set; }
        public bool IsFinished { get; private set; }

        /// <summary>Opens a file for playback from its start; a failure closes any earlier media and raises Error.</summary>
        public bool OpenVideoFromFile(string path)
        {
            // Unlike AVPro, which also takes a file location and opens the media asynchronously,
            // this stub reads the file at once and raises any Error before returning. It never
            // starts playback on its own, whereas AVPro's autoPlay argument defaults to playing
            // once the media is ready.
            HasMedia = IsPlaying = IsPaused = IsFinished = false;
            CurrentTimeMs = DurationMs = 0;
            if (!File.Exists(path))
            {
                Events.Invoke(this, MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed);
                return false;
            }
            double duration;
            try
            {
                using (var stream = File.OpenRead(path))
                {
                    duration = ReadDurationMs(stream, stream.Length);
                }
            }
            catch (IOException)
            {
                duration = -1;
            }
            if (duration < 0)
            {
                Events.Invoke(this, MediaPlayerEvent.EventType.Error, ErrorCode.DecodeFailed);
                return false;
            }
            DurationMs = duration;
            HasMedia = true;
            return true;
        }

        /// <summary>Starts playback, or resumes it after Pause; Started is raised only when playback starts anew.</summary>
        public void Play()
        {
            if (!HasMedia || IsPlaying)
            {
                return;
            }
            var resumed = IsPaused;
            if (IsFinished)
            {
                CurrentTimeMs = 0;
            }
            IsPlaying = true;
            IsPaused = IsFinished = false;
            if (!resumed)
            {
                Events.Invoke(this, MediaPlayerEvent.EventType.Started, ErrorCode.None);
            }
        }

        public void Pause()
        {
            if (IsPlaying)
            {
                IsPlaying = false;
                IsPaused = true;
            }
        }

        /// <summary>Halts playback and rewinds to the start.</summary>
        public void Stop()
        {
            IsPlaying = IsPaused = IsFinished = false;
            CurrentTimeMs = 0;
        }

        public void Seek(double timeMs)
        {
            if (HasMedia)
            {
                CurrentTimeMs = Math.Max(0, Math.Min(timeMs, DurationMs));
                IsFinished = false;
            }
        }

        private void Update()
        {
            if (!IsPlaying)
            {
                return;
            }
            CurrentTimeMs += Time.deltaTime * 1000.0;
            if (CurrentTimeMs < DurationMs)
            {
                return;
            }
            if (m_Loop && DurationMs > 0)
            {
                CurrentTimeMs %= DurationMs;
                return;
            }
            CurrentTimeMs = DurationMs;
            IsPlaying = false;
            IsFinished = true;
            Events.Invoke(this, MediaPlayerEvent.EventType.FinishedPlaying, ErrorCode.None);
        }

        /// <summary>Walks the boxes up to end (into 'moov') for 'mvhd'; its duration in milliseconds, or -1 if none.</summary>
        private static double ReadDurationMs(Stream s, long end)
        {
            while (s.Position + 8 <= end)
            {
                var start = s.Position;
                var size = (long)ReadUInt(s, 4);
                var type = ReadUInt(s, 4);
                size = size == 1 ? (long)ReadUInt(s, 8) : size == 0 ? end - start : size;
                if (size < 8 || start + size > end)
                {
                    return -1;
                }
                if (type == 0x6D6F6F76) // moov
                {
                    return ReadDurationMs(s, start + size);
                }
                if (type == 0x6D766864) // mvhd
                {
                    var longFields = ReadUInt(s, 1) == 1;
                    ReadUInt(s, 3);
                    ReadUInt(s, longFields ? 8 : 4);
                    ReadUInt(s, longFields ? 8 : 4);
                    var timescale = ReadUInt(s, 4);
                    var duration = ReadUInt(s, longFields ? 8 : 4);
                    return timescale == 0 ? -1 : duration * 1000.0 / timescale;
                }
                s.Position = start + size;
            }
            return -1;
        }

        private static ulong ReadUInt(Stream s, int bytes)
        {
            ulong value = 0;
            for (var i = 0; i < bytes; i++)
            {
                var b = s.ReadByte();
                if (b < 0)
                {
                    throw new EndOfStreamException();
                }
                value = value << 8 | (uint)b;
            }
            return value;
        }
    }
}
