/*
 * Counts Update calls for Scheduler and calls the listener every frameCount calls, passing the
 * real seconds since the previous call or Reset. Update returns true once invokeCount calls have
 * happened; an invokeCount of 0 means no limit.
 */
using System;
using UnityEngine;

namespace Framework
{
    public class FrameCounter : ReferenceCountable
    {
        protected int _frameCount;
        protected int _invokeCount;
        protected Action<float> _listener;
        protected int _frameCounter;
        protected int _invokeCounter;
        protected float _lastStartTime;

        public FrameCounter(int frameCount, int invokeCount, Action<float> listener)
        {
            _frameCount = frameCount;
            _invokeCount = invokeCount;
            _listener = listener;
        }

        public bool Update()
        {
            ++_frameCounter;
            // With frameCount 3 and invokeCount 2, the listener fires on the 3rd and 6th Update,
            // and the 6th returns true. A frameCount of 1 or less fires on every Update.
            if (_frameCounter >= _frameCount)
            {
                var time = Time.realtimeSinceStartup;
                var interval = time - _lastStartTime;
                _listener(interval);
                _frameCounter = 0;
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
            // Equality is tested against a listener delegate, not another counter; Scheduler
            // relies on this to find a counter by its listener.
            return _listener == obj as Action<float>;
        }

        /// <summary>
        /// Without a Reset, _lastStartTime is 0 and the first reported interval spans all the time
        /// since startup.
        /// </summary>
        public void Reset()
        {
            _frameCounter = 0;
            _invokeCounter = 0;
            _lastStartTime = Time.realtimeSinceStartup;
        }
    }
}
