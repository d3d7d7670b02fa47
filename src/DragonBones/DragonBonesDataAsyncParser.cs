using System;
using System.Collections.Generic;
using System.Threading;
using Framework;
using UnityEngine;

namespace DragonBones
{
    public static class LogHelper
    {
        internal static void LogWarning(object message)
        {
            Debug.LogWarning("[DragonBones]" + message);
        }
    }

    public class DragonBonesDataAsyncParser : DragonBonesDataSyncParser
    {
        private DragonBonesData _dragonBonesData;
        private Thread _thread;

        public bool isDone { get; private set; }
        
        /// <summary>
        /// Returns null at once; the parsed data arrives through completeEvent on a later frame,
        /// after the worker thread finishes.
        /// </summary>
        protected override DragonBonesData StartParse()
        {
            isDone = false;
            _thread = new Thread(StartParseInThread);
            _thread.Start();
            
            // Polls from the main loop so that Complete and its listeners run there, not on the
            // worker thread.
            MonoSingleton<Scheduler>.Instance.AddFrameListener(1, Update);

            return null;
        }
        
        private void Update(float deltaTime)
        {
            if (isDone)
            {
                MonoSingleton<Scheduler>.Instance.RemoveFrameListener(Update);
                Complete(_dragonBonesData);
            }
        }

        /// <summary>
        /// Aborts the worker only while parsing is still running. The frame listener is removed
        /// either way, so a result not yet handed on by Update never fires.
        /// </summary>
        protected override void StopParse()
        {
            if (!isDone)
            {
                _thread.Abort();
            }
            MonoSingleton<Scheduler>.Instance.RemoveFrameListener(Update);
        }
        
        private void StartParseInThread()
        {
            // Empty text marks a binary asset, so the bytes are parsed instead.
            if (String.IsNullOrEmpty(_text))
            {
                _dragonBonesData = ParseDragonBonesData(_bytes, _scale);
            }
            else
            {
                _dragonBonesData = ParseDragonBonesData((Dictionary<string, object>)MiniJSON.Json.Deserialize(_text), _scale);
            }
            
            _dragonBonesData.name = dataName;
            
            isDone = true;
        }
    }
}
