using UnityEngine;
using RenderHeads.Media.AVProVideo;

namespace Game
{
    /// <summary>
    /// Plays a video file through AVPro Video's MediaPlayer and reports its start and end to Lua.
    /// </summary>
    public class AVProUIVideoPlayer : MonoBehaviour, IAVProVideoPlayer
    {
        public LuaActionList onStarted = new LuaActionList();
        public LuaActionList onPlayFinished = new LuaActionList();

        private MediaPlayer _mediaPlayer;
        private GameObject _ownObject;

        public void Awake()
        {
            // A player made with new (as the Lua wrap's constructor does) has no GameObject, so the
            // MediaPlayer gets one of its own, destroyed with the player.
            if (gameObject == null)
            {
                _ownObject = new GameObject("AVProUIVideoPlayer");
            }
            _mediaPlayer = (_ownObject != null ? _ownObject : gameObject).AddComponent<MediaPlayer>();
            _mediaPlayer.Events.AddListener(OnMediaPlayerEvent);
        }

        public void OnDestroy()
        {
            _mediaPlayer.Events.RemoveListener(OnMediaPlayerEvent);
            Destroy(_ownObject != null ? (Object)_ownObject : _mediaPlayer);
            onStarted.Dispose();
            onPlayFinished.Dispose();
        }

        public void Update()
        {
            // Playback advances in the MediaPlayer's own Update; its events arrive in OnMediaPlayerEvent.
        }

        public void OpenFile(string path)
        {
            _mediaPlayer.OpenVideoFromFile(path);
        }

        public void Seek(float percent)
        {
            _mediaPlayer.Seek(_mediaPlayer.DurationMs * percent / 100.0);
        }

        public void SetIsLoop(bool isLoop)
        {
            _mediaPlayer.m_Loop = isLoop;
        }

        public void Play()
        {
            _mediaPlayer.Play();
        }

        public void Stop()
        {
            _mediaPlayer.Stop();
        }

        public void Pause()
        {
            _mediaPlayer.Pause();
        }

        public void Resume()
        {
            // Only a paused video resumes; a stopped one waits for Play.
            if (_mediaPlayer.IsPaused)
            {
                _mediaPlayer.Play();
            }
        }

        private void OnMediaPlayerEvent(MediaPlayer player, MediaPlayerEvent.EventType type, ErrorCode code)
        {
            switch (type)
            {
                case MediaPlayerEvent.EventType.Started:
                    onStarted.Invoke(this);
                    break;
                case MediaPlayerEvent.EventType.FinishedPlaying:
                    // The MediaPlayer raises this once per run to the end, and never while it loops.
                    onPlayFinished.Invoke(this);
                    break;
                case MediaPlayerEvent.EventType.Error:
                    Debug.LogError("AVProUIVideoPlayer: cannot open the video (" + code + ")");
                    break;
            }
        }
    }
}
