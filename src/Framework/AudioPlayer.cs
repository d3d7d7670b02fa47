/*
 * Wraps one AudioSource whose clip is loaded by path through ResManager, and serves as the pooled
 * item for AudioManager. Retain attaches or re-enables the source and sets the id; Release
 * disables it and resets the id to -1; Dispose destroys the component. Play starts a load,
 * OnAudioLoaded installs the clip and starts it if enabled, and Stop undoes both. Completion
 * callbacks, C# and Lua, are only stored here and run when the owner calls InvokeCompleteCallback.
 */
using System;
using UnityEngine;
using Game;
using XLua;


namespace Framework {
    /// <summary>
    /// Audio播放器
    /// </summary>
    public class AudioPlayer : IPoolable, IDisposable {
        /// <summary>
        /// Id
        /// </summary>
        public int id { get; private set; }

        /// <summary>
        /// AudioSource
        /// </summary>
        private AudioSource _audioSource;

        /// <summary>
        /// Audio path
        /// </summary>
        private string _pathAudio;

        /// <summary>
        /// audio资源和对象池
        /// </summary>
        private Resource _resource;

        /// <summary>
        /// 播放的回调事件
        /// </summary>
        private event Action<int> _completeCallbackEvent;

        /// lua端对复回调列表
        private LuaActionList _luaActionList = new LuaActionList();

        /// <summary>
        /// 是否可用
        /// </summary>
        private bool _enable;

        /// <summary>
        /// 是否加载中
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// Expects args[0] to be a GameObject and args[1] an int id. The component is created on
        /// first use only; later retains from the pool reuse and re-enable it. _enable is reset to
        /// true each time, so a SetEnable from an earlier use does not carry over.
        /// </summary>
        public void Retain(params object[] args) {
            _enable = true;
            if (_audioSource == null) {
                var go = (GameObject)args[0];
                _audioSource = go.AddComponent<AudioSource>();
            }
            else {
                _audioSource.enabled = true;
            }
            this.id = (int)args[1];
        }

        public void Release() {
            _enable = false;
            _audioSource.enabled = false;
            this.id = -1;
        }

        public void Dispose() {
            UnityEngine.Object.Destroy(_audioSource);
        }

        public void Play(string pathAudio) {
            // A repeat of the current path is ignored, even while its load is pending. Any other
            // path first stops and releases the previous clip.
            if (!pathAudio.Equals(_pathAudio)) {
                Stop();
                _isLoading = true;
                _pathAudio = pathAudio;
                // OnAudioLoaded receives the result. Until it arrives, _isLoading keeps IsPlaying
                // true.
                ResManager.Instance.Load(_pathAudio, OnAudioLoaded);
            }            
        }

        public void Stop() {
            _audioSource.Stop();
            _audioSource.clip = null;
            if (!string.IsNullOrEmpty(_pathAudio)) {
                // A pending load for the old path is cancelled by path and callback together.
                ResManager.Instance.Cancel(_pathAudio, OnAudioLoaded);
                _pathAudio = null;
            }            
            _isLoading = false;
            if (_resource != null) {
                // The resource retained in OnAudioLoaded is released and the field cleared, so
                // each successful load is paired with one release.
                _resource.Release();
                _resource = null;
            }
        }

        public string GetAudioPath() {
            return _pathAudio;
        }
        
        public bool IsPlaying() {
            // Loading counts as playing, so the owner does not treat the player as finished before
            // its clip arrives.
            return _isLoading || _audioSource.isPlaying;
        }

        public void SetVolume(float volume) {
            _audioSource.volume = volume;
        }

        public void SetMute(bool mute) {
            _audioSource.mute = mute;
        }
        
        public void SetLoop(bool loop) {
            _audioSource.loop = loop;
        }

        public void SetEnable(bool enable) {
            if (_enable != enable) {
                _enable = enable;
                UpdateSourceEnable();
            }
        }

        public void AddCompleteCallback(Action<int> callback) {
            _completeCallbackEvent += callback;
        }

        public void AddCompleteCallback(LuaFunction callback, LuaTable callObject) {
            _luaActionList.Add(callback, callObject);
        }

        public void RemoveCompleteCallback(Action<int> callback) {
            _completeCallbackEvent -= callback;
        }

        public void RemoveCompleteCallback(LuaFunction callback, LuaTable callObject) {
            _luaActionList.Remove(callback, callObject);
        }

        public bool HasCompleteCallback() {
            return _completeCallbackEvent != null || _luaActionList.GetCount() > 0;
        }

        /// <summary>
        /// 清除所有的完成回调
        /// </summary>
        public void RemoveAllCompleteCallback() {
            _completeCallbackEvent = null;
            _luaActionList.Dispose();
        }

        /// <summary>
        /// 调用所有的回调
        /// </summary>
        public void InvokeCompleteCallback() {
            // Both kinds of callback receive the current id, so this must run before Release
            // resets it to -1.
            CommonUtil.SafeInvoke(_completeCallbackEvent, id);
            _luaActionList.Invoke(id);
        }

        private void OnAudioLoaded(Resource resource) {
            _isLoading = false;
            // On success the resource is retained and its clip attached, and playback starts only
            // if the player is enabled. On error, Stop clears the path, IsPlaying becomes false,
            // and the owner sees the player as finished.
            if (string.IsNullOrEmpty(resource.error)) {
                _resource = resource;
                _resource.Retain();                
                var clip = _resource.GetAsset<AudioClip>();
                _audioSource.clip = clip;
                UpdateSourceEnable();
            }
            else {
                Stop();
            }
        }

        private void UpdateSourceEnable() {            
            if (_enable) {
                if (!_audioSource.isPlaying) {
                    _audioSource.Play();
                }            
            } else if (_audioSource.isPlaying) {
                _audioSource.Stop();
            }
        }
    }
}
