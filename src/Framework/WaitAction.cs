/*
 * Leaf node that reports Running until the given number of seconds have passed since its first
 * update, then reports Success.
 */
using UnityEngine;
namespace Framework {
    /// <summary>
    /// 等待一段时间后继续执行
    /// </summary>
    public class WaitAction<T> : Behavior<T> {

        private float _waitTime;
        private float _startTime;

        public WaitAction(float waitTime) {
            _waitTime = waitTime;
        }

        public override void OnStart(T context) {
            base.OnStart(context);
            _startTime = 0;
        }

        public override TaskStatus Update(T context) {
            // Zero means not yet started. OnStart resets it, so each run is timed in level time
            // from its first Update.
            if (_startTime == 0) {
                _startTime = Time.timeSinceLevelLoad;
            }
            if (Time.timeSinceLevelLoad - _startTime >= _waitTime) {
                return TaskStatus.Success;
            }
            return TaskStatus.Running;
        }
    }
}
