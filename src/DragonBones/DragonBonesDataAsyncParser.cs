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
            Scheduler.Instance.AddFrameListener(1, Update);

            return null;
        }
        
        private void Update(float deltaTime)
        {
            if (isDone)
            {
                Scheduler.Instance.RemoveFrameListener(Update);
                // The worker has set isDone as its last step; joining it makes its data visible here.
                _thread.Join();
                Complete(_dragonBonesData);
            }
        }

        /// <summary>
        /// Removes the frame listener, so a result not yet handed on by Update never fires. The
        /// worker is not aborted (Thread.Abort crashes Mono on arm64); it finishes unseen.
        /// </summary>
        protected override void StopParse()
        {
            Scheduler.Instance.RemoveFrameListener(Update);
        }
        
        private void StartParseInThread()
        {
            // Data that fails to parse completes with null, after a warning.
            try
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
            }
            catch (Exception e)
            {
                _dragonBonesData = null;
                LogHelper.LogWarning(e);
            }
            
            isDone = true;
        }
    }
}
