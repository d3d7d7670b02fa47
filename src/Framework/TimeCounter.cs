/*
 * Measures real time for Scheduler. Update calls the listener once at least the interval has
 * passed since the last call or Reset, and returns true once the invoke limit is reached.
 */
using System;
using UnityEngine;

namespace Framework
{
    public class TimeCounter : ReferenceCountable
    {
        protected float _interval;
        protected int _invokeCount;
        protected Action<float> _listener;
        protected int _invokeCounter;
        protected float _lastStartTime;

        public TimeCounter(float interval, int invokeCount, Action<float> listener)
        {
            _interval = interval;
            _invokeCount = invokeCount;
            _listener = listener;
        }

        public bool Update()
        {
            var time = Time.realtimeSinceStartup;
            var interval = time - _lastStartTime;
            // At most one call per Update, with the measured gap: an interval of 0.5 and a 1.3 s
            // stall give one call with 1.3, not two calls.
            if (interval >= _interval)
            {
                _listener(interval);
                // The base moves to now rather than advancing by the interval, so lateness is not
                // carried over to the next call.
                _lastStartTime = time;
                ++_invokeCounter;
                if (_invokeCount > 0 && _invokeCounter >= _invokeCount)
                {
                    return true;
                }
            }
            return false;
        }

        public override bool Equals(object obj)
        {
            return _listener == obj as Action<float>;
        }

        public void Reset()
        {
            _invokeCounter = 0;
            _lastStartTime = Time.realtimeSinceStartup;
        }
    }
}
