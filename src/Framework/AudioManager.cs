/*
 * Plays background music, short sounds and warning sounds through AudioPlayer objects that all
 * live on this singleton's GameObject. Music uses one long-lived looping player. Sounds and
 * warnings each take players from their own pool and stay in a playing list until OnTick sees that
 * they have finished. Each player gets an id from a counter, and callers use that id to change
 * volume or stop it; -1 means no player was obtained. Mute and volume changes go to players
 * already playing, and new players read the current values when they start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XLua;


namespace Framework {
    /// <summary>
    /// Audio管理类
    /// </summary>
    public class AudioManager : MonoSingleton<AudioManager> {

        /// <summary>
        /// 音频唯一id
        /// </summary>
        private int _audioIdCounter = 1;

        /// <summary>
        /// 是否暂停所有背景音乐与音效
        /// </summary>
        private bool _isPause;

        /// <summary>
        /// 背景音量
        /// </summary>
        private float _bgmVolume;

        /// <summary>
        /// 音效音量
        /// </summary>
        private float _soundVolume;

        /// <summary>
        /// 是否静音
        /// </summary>
        private bool _mute;

        /// <summary>
        /// bgm播放器
        /// </summary>
        private AudioPlayer _audioBGM;

        /// <summary>
        /// 音效对象池
        /// </summary>
        private ObjectPool<AudioPlayer> _audioSoundPool;

        /// <summary>
        /// 音效播放中的列表
        /// </summary>
        private List<AudioPlayer> _playingAudioSoundList;

        /// <summary>
        /// 警报对象池
        /// </summary>        
        private ObjectPool<AudioPlayer> _audioWarnPool;

        /// <summary>
        /// 警报播放中的列表
        /// </summary>
        private List<AudioPlayer> _playingAudioWarnList;

        /// <summary>
        /// 警报音量
        /// </summary>
        private float _warnVolume;

        /// <summary>
        /// Builds all audio state before anything can play: the listener, the music player, both
        /// pools and lists, and the tick registration. Every public method assumes these exist.
        /// </summary>
        public override void Awake() {
            base.Awake();
            // The listener goes on the same object that will hold every AudioSource created by the
            // players.
            GameObjectUtil.AddComponent(gameObject, typeof(AudioListener));
            // Defaults: music starts at half volume, sounds and warnings at full volume, unmuted
            // and unpaused.
            _bgmVolume = 0.5f;
            _soundVolume = 1f;
            _warnVolume = 1f;
            _mute = false;
            _isPause = false;
            _audioBGM = new AudioPlayer();
            // The music player takes the first id from the counter, 1, so sound and warning ids
            // start at 2.
            _audioBGM.Retain(gameObject, CreateAudioId());
            _audioBGM.SetMute(_mute);
            // Loop is set only here and never changed, so every track played through PlayBGM
            // repeats until it is stopped.
            _audioBGM.SetLoop(true);
            _audioBGM.SetVolume(_bgmVolume);
            _audioSoundPool = new ObjectPool<AudioPlayer>();
            _playingAudioSoundList = new List<AudioPlayer>();
            _audioWarnPool = new ObjectPool<AudioPlayer>();
            _playingAudioWarnList = new List<AudioPlayer>();
            // OnTick is where finished sounds and warnings leave their lists and fire their
            // callbacks, so this registration is what makes players return to the pools.
            Scheduler.Instance.AddFrameListener(1, OnTick);
        }

        /// <summary>
        /// 清理
        /// </summary>
        public void Clear() {
            // Clear stops the music player but keeps it. Playing sounds and warnings go back to
            // their pools without their completion callbacks being called.
            _audioBGM.Stop();
            // Walking from the end lets RemoveAt drop each entry without shifting the entries
            // still to be visited.
            for (var i = _playingAudioSoundList.Count - 1; i >= 0; i--) {
                var audio = _playingAudioSoundList[i];
                ReleaseAudioSound(audio);
                _playingAudioSoundList.RemoveAt(i);
            }
            for (var i = _playingAudioWarnList.Count - 1; i >= 0; i--) {
                var audio = _playingAudioWarnList[i];
                ReleaseAudioWarn(audio);
                _playingAudioWarnList.RemoveAt(i);
            }
        }

        /// <summary>
        /// 设置是否暂停所有的音频
        /// </summary>
        public void SetIsPause(bool isPause) {
            if (_isPause != isPause) {
                _isPause = isPause;
                // AudioListener.pause is Unity's global pause, so this halts AudioSources across
                // the scene, music included. It leaves the lists and callbacks as they are.
                AudioListener.pause = _isPause;
            }
        }

        /// <summary>
        /// 设置BGM音量
        /// </summary>
        public void SetBGMVolume(float volume) {
            // float.Epsilon is the smallest positive float, so in effect any change passes and
            // only an equal value is skipped.
            if (Mathf.Abs(_bgmVolume - volume) > float.Epsilon) {
                _bgmVolume = volume;
                _audioBGM.SetVolume(_bgmVolume);
            }
        }

        /// <summary>
        /// 设置警报音量
        /// </summary>
        public void SetWarnVolume(float volume) {
            if (Mathf.Abs(_warnVolume - volume) > float.Epsilon) {
                _warnVolume = volume;
                // Only warnings already playing are updated here. Warnings started later read
                // _warnVolume in PlayWarn.
                for (var i = 0; i < _playingAudioWarnList.Count; ++i) {
                    _playingAudioWarnList[i].SetVolume(_warnVolume);
                }
            }
        }

        /// <summary>
        /// 设置音效音量
        /// </summary>
        public void SetSoundVolume(float volume) {
            if (Mathf.Abs(_soundVolume - volume) > float.Epsilon) {
                _soundVolume = volume;
                // Sounds started later read _soundVolume in InternalPlaySound.
                for (var i = 0; i < _playingAudioSoundList.Count; ++i) {
                    _playingAudioSoundList[i].SetVolume(_soundVolume);
                }
            }
        }

        /// <summary>
        /// 设置静音
        /// </summary>
        public void SetMute(bool mute) {
            if (_mute != mute) {
                _mute = mute;
                // The flag goes to the music player and to every playing sound and warning. Idle
                // pooled players get it when they next start.
                _audioBGM.SetMute(_mute);
                for (var i = 0; i < _playingAudioSoundList.Count; ++i) {
                    _playingAudioSoundList[i].SetMute(_mute);
                }
                for (var i = 0; i < _playingAudioWarnList.Count; ++i) {
                    _playingAudioWarnList[i].SetMute(_mute);
                }
            }
        }

        /// <summary>
        /// 设置背景音乐是否激活
        /// </summary>
        public void SetBGMEnalbe(bool enable) {
            // Disabling stops the music source but keeps its path and clip. Enabling again calls
            // AudioSource.Play through UpdateSourceEnable, which restarts the track.
            _audioBGM.SetEnable(enable);
        }

        /// <summary>
        /// 设置警报是否激活
        /// </summary>
        public void SetWranEnable(bool enable) {
            // Disabling stops the source of each warning in the list. Its IsPlaying then becomes
            // false, so the next OnTick fires its callbacks and returns it to the pool, and it
            // does not resume on a later enable. Warnings started afterwards are enabled no matter
            // what was passed here.
            for (var i = 0; i < _playingAudioWarnList.Count; ++i) {
                _playingAudioWarnList[i].SetEnable(enable);
            }
        }

        /// <summary>
        /// 设置音效是否激活
        /// </summary>
        public void SetSoundEnable(bool enable) {
            // The same holds for sounds: a disabled sound counts as finished at the next OnTick.
            for (var i = 0; i < _playingAudioSoundList.Count; ++i) {
                _playingAudioSoundList[i].SetEnable(enable);
            }
        }

        /// <summary>
        /// 播放背景音乐
        /// </summary>
        public void PlayBGM(string path) {
            // Playing the path already set does nothing, so calling this again with the current
            // track does not restart it.
            _audioBGM.Play(path);            
        }

        /// <summary>
        /// 停止背景音乐
        /// </summary>
        public void StopBGM(string path) {
            // Stops only when the given path is the one currently set. A stop request for a
            // previous track leaves the new one playing.
            if (_audioBGM.GetAudioPath() != null && _audioBGM.GetAudioPath().Equals(path)) {
                _audioBGM.Stop();
            }
        }

        /// <summary>
        /// 设置音频音量
        /// </summary>
        public void SetAudioVolumeById(int id, float volume) {
            // Sounds are searched first, then warnings. The first matching id wins, and an unknown
            // id does nothing. The volume holds until RevertAudioVolumeById or a volume change for
            // the whole category.
            for (var i = 0; i < _playingAudioSoundList.Count; ++i) {
                var audio = _playingAudioSoundList[i];
                if (audio.id == id) {
                    audio.SetVolume(volume);
                    return;
                }
            }
            for (var i = _playingAudioWarnList.Count - 1; i >= 0; i--) {
                var audio = _playingAudioWarnList[i];
                if (audio.id == id) {
                    audio.SetVolume(volume);
                    return;
                }
            }
        }

        /// <summary>
        /// 还原音频音量
        /// </summary>
        /// <param name="id"></param>
        public void RevertAudioVolumeById(int id) {
            for (var i = 0; i < _playingAudioSoundList.Count; ++i) {
                var audio = _playingAudioSoundList[i];
                if (audio.id == id) {
                    // Reverting sets the current category volume, not the value the player had
                    // before SetAudioVolumeById.
                    audio.SetVolume(_soundVolume);
                    return;
                }
            }
            for (var i = _playingAudioWarnList.Count - 1; i >= 0; i--) {
                var audio = _playingAudioWarnList[i];
                if (audio.id == id) {
                    audio.SetVolume(_warnVolume);
                    return;
                }
            }
        }
        /// <summary>
        /// 播放警报音频
        /// </summary>
        public AudioPlayer PlayWarn(string path, bool isLoop = false) {
            // Retain gets the manager's GameObject and a fresh id, so every warning's AudioSource
            // is added to this same object.
            AudioPlayer audio = _audioWarnPool.Retain(gameObject, CreateAudioId());
            audio.SetMute(_mute);
            audio.SetVolume(_warnVolume);            
            audio.SetLoop(isLoop);
            // Settings are applied before Play. The clip arrives later through the resource load,
            // and IsPlaying already reports true while it loads.
            audio.Play(path);
            // The warning is listed at once, so OnTick tracks it from the moment loading starts.
            _playingAudioWarnList.Add(audio);            
            return audio;
        }

        /// <summary>
        /// 播放警报音频
        /// </summary>       
        public int PlayWarn(string path, Action<int> callback, bool isLoop = false) {
            // The callback is attached before this method returns, so it is in place before the
            // next OnTick can report completion. It receives the warning's id.
            var audio = PlayWarn(path, isLoop);
            if (audio == null) {
                callback(-1);
                return -1;
            }
            audio.AddCompleteCallback(callback);
            return audio.id;
        }

        /// <summary>
        /// 播放警报音频
        /// </summary>       
        public int PlayWarn(string path, LuaFunction callback, LuaTable callObject, bool isLoop = false) {
            var audio = PlayWarn(path, isLoop);
            if (audio == null) {
                // The Lua callback gets its table as first argument and -1, matching the returned
                // value.
                callback.Action(callObject, -1);
                return -1;
            }
            audio.AddCompleteCallback(callback, callObject);
            return audio.id;
        }

        /// <summary>
        /// 播放音效
        /// </summary>
        public int PlaySound(string path, Action<int> callback, bool isLoop = false) {
            // Completion callbacks receive the sound's id, which callers can match against this
            // return value.
            var audio = InternalPlaySound(path, isLoop);
            if (audio == null) {
                callback(-1);
                return -1;
            }
            audio.AddCompleteCallback(callback);
            return audio.id;
        }

        /// <summary>
        /// 播放音效 lua调用
        /// </summary>
        /// <returns>音效ID</returns>
        public int PlaySound(string path, LuaFunction callback, LuaTable callObject, bool isLoop = false) {
            // Lua callbacks are stored with their table in the player's LuaActionList, so a later
            // StopAudio must pass the same function and table pair.
            var audio = InternalPlaySound(path, isLoop);
            if (audio == null) {
                callback.Action(callObject, -1);
                return -1;
            }
            audio.AddCompleteCallback(callback, callObject);
            return audio.id;
        }

        /// <summary>
        /// 播放音效
        /// </summary>
        /// <returns>音效ID</returns>
        public int PlaySound(string path, bool isLoop = false) {
            var audio = InternalPlaySound(path, isLoop);
            // Without a callback, a non-looping sound is released by OnTick once it ends. A
            // looping one plays until StopAudio or Clear.
            return audio != null ? audio.id : -1;
        }

        /// <summary>
        /// 停止音效
        /// </summary>
        public void StopAudio(int id, LuaFunction callback, LuaTable callObject) {
            // Only the given callback is detached. The player is then stopped if no other callback
            // remains, so a player still holding callbacks keeps playing. The stopped player is
            // not removed here: OnTick sees it is no longer playing and releases it.
            for (var i = 0; i < _playingAudioSoundList.Count; ++i) {
                var audio = _playingAudioSoundList[i];
                if (audio.id == id) {
                    audio.RemoveCompleteCallback(callback, callObject);
                    CheckStopSound(audio);
                    return;
                }
            }
            for (var i = _playingAudioWarnList.Count - 1; i >= 0; i--) {
                var audio = _playingAudioWarnList[i];
                if (audio.id == id) {
                    audio.RemoveCompleteCallback(callback, callObject);
                    CheckStopSound(audio);                    
                    return;
                }
            }
        }

        /// <summary>
        /// 停止音效
        /// </summary>
        public void StopAudio(int id, Action<int> callback) {
            // Delegate removal matches on target and method, so the callback must be the same
            // delegate that was added.
            for (var i = 0; i < _playingAudioSoundList.Count; ++i) {
                var audio = _playingAudioSoundList[i];
                if (audio.id == id) {                    
                    audio.RemoveCompleteCallback(callback);
                    CheckStopSound(audio);
                    return;
                }
            }
            for (var i = _playingAudioWarnList.Count - 1; i >= 0; i--) {
                var audio = _playingAudioWarnList[i];
                if (audio.id == id) {
                    audio.RemoveCompleteCallback(callback);
                    CheckStopSound(audio);
                }
            }
        }

        /// <summary>
        /// 停止音效
        /// </summary>
        public void StopAudio(int id) {
            // With no callback to remove, a player that has any callback attached is left playing.
            for (var i = 0; i < _playingAudioSoundList.Count; ++i) {
                var audio = _playingAudioSoundList[i];
                if (audio.id == id) {
                    CheckStopSound(audio);
                    return;
                }
            }
            for (var i = _playingAudioWarnList.Count - 1; i >= 0; i--) {
                var audio = _playingAudioWarnList[i];
                if (audio.id == id) {
                    CheckStopSound(audio);
                    break;
                }
            }
        }

        /// <summary>
        /// Shared by the three PlaySound overloads. The steps mirror PlayWarn but use the sound
        /// pool, list and volume.
        /// </summary>
        private AudioPlayer InternalPlaySound(string path, bool isLoop = false) {
            AudioPlayer audio = _audioSoundPool.Retain(gameObject, CreateAudioId());
            audio.SetMute(_mute);
            audio.SetVolume(_soundVolume);            
            audio.SetLoop(isLoop);
            audio.Play(path);
            _playingAudioSoundList.Add(audio);            
            return audio;
        }

        /// <summary>
        /// A player counts as done once it is neither loading nor playing: it ended, failed to
        /// load, was stopped or was disabled. Its callbacks run first while its id is still set,
        /// then it is cleared and pooled.
        /// </summary>
        private void OnTick(float deltaTime) {
            for (var i = _playingAudioSoundList.Count - 1; i >= 0; i--) {
                var audio = _playingAudioSoundList[i];
                if (!audio.IsPlaying()) {
                    audio.InvokeCompleteCallback();
                    ReleaseAudioSound(audio);
                    _playingAudioSoundList.RemoveAt(i);
                }
            }
            for (var i = _playingAudioWarnList.Count - 1; i >= 0; i--) {
                var audio = _playingAudioWarnList[i];
                if (!audio.IsPlaying()) {
                    audio.InvokeCompleteCallback();
                    ReleaseAudioWarn(audio);
                    _playingAudioWarnList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Callbacks are dropped before Stop so that reuse from the pool starts with none. Stop is
        /// skipped when the path is already null, as after an earlier Stop, because Stop clears it.
        /// </summary>
        private void ReleaseAudioSound(AudioPlayer audioSound) {
            audioSound.RemoveAllCompleteCallback();
            if (audioSound.GetAudioPath() != null) {
                audioSound.Stop();
            }
            _audioSoundPool.Release(audioSound);
        }

        private void ReleaseAudioWarn(AudioPlayer audioWarn) {
            audioWarn.RemoveAllCompleteCallback();
            if (audioWarn.GetAudioPath() != null) {
                audioWarn.Stop();
            }
            _audioWarnPool.Release(audioWarn);
        }

        /// <summary>
        /// A player stops only when nothing waits for its completion, so several listeners can
        /// share one sound until the last one leaves.
        /// </summary>
        private void CheckStopSound(AudioPlayer audioPlayer) {
            if (!audioPlayer.HasCompleteCallback()) {
                audioPlayer.Stop();
            }
        }

        /// <summary>
        /// Post-increment hands out the current value, so ids go 1, 2, 3 in call order.
        /// </summary>
        private int CreateAudioId() {
            return _audioIdCounter++;
        }
    }
}
