/*
 * Runs repeating callbacks from one MonoBehaviour: frame counters in Update and LateUpdate, and
 * real-time counters in Update. Each Add call finds the counter for the same delegate or creates
 * one, resets it when it is unused, and retains it; each Remove call only releases it. A counter
 * leaves its list on the next pass once it reports unused or its Update reports the invoke limit
 * reached, so a listener added twice needs two removes. WaitForEndOfFrame runs a one-shot callback
 * through a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Framework
{
    public class Scheduler : MonoSingleton<Scheduler>
    {
        /// <summary>
        /// Shared yield instructions, reused by every wait instead of being allocated per call.
        /// </summary>
        public static UnityEngine.WaitForEndOfFrame WaitEndOfFrameInstruction = new UnityEngine.WaitForEndOfFrame();
        public static UnityEngine.WaitForSeconds WaitForHalfSecondInstruction = new UnityEngine.WaitForSeconds(0.5f);
        public static UnityEngine.WaitForSeconds WaitForOneSecondInstruction = new UnityEngine.WaitForSeconds(1);

        /// <summary>
        /// Within each list, counters are unique by listener delegate, because every Add searches
        /// its list with FindListener first.
        /// </summary>
        private LinkedList<TimeCounter> _timeCounterList = new LinkedList<TimeCounter>();
        private LinkedList<FrameCounter> _frameCounterList = new LinkedList<FrameCounter>();
        private LinkedList<FrameCounter> _lateFrameCounterList = new LinkedList<FrameCounter>();

        public void Update()
        {
            {
                // Frame counters are ticked before time counters in the same Update.
                var it = _frameCounterList.First;
                while (it != null)
                {
                    // Next is captured before a possible removal, so deleting the current node
                    // does not break the walk.
                    var next = it.Next;
                    var counter = it.Value;
                    // Short-circuit: an unused counter is dropped without being ticked, so a
                    // released listener is not called again.
                    if (counter.IsUnused() || counter.Update())
                    {
                        _frameCounterList.Remove(it);
                    }
                    it = next;
                }
            }
            {
                var it = _timeCounterList.First;
                while (it != null)
                {
                    var next = it.Next;
                    var counter = it.Value;
                    if (counter.IsUnused() || counter.Update())
                    {
                        _timeCounterList.Remove(it);
                    }
                    it = next;
                }
            }
        }

        public void LateUpdate()
        {
            {
                var it = _lateFrameCounterList.First;
                while (it != null)
                {
                    var next = it.Next;
                    var counter = it.Value;
                    if (counter.IsUnused() || counter.Update())
                    {
                        _lateFrameCounterList.Remove(it);
                    }
                    it = next;
                }
            }
        }

        /// <summary>
        /// frame is the number of Update calls between callbacks, and a count of 0 means no limit.
        /// For example, frame 3 with count 2 calls the listener on the 3rd and 6th Update and then
        /// drops it.
        /// </summary>
        public void AddFrameListener(int frame, Action<float> listener, int count = 0)
        {
            var counter = this.FindListener(_frameCounterList, listener);
            if (counter == null)
            {
                counter = new FrameCounter(frame, count, listener);
                _frameCounterList.AddLast(counter);
            }
            // Reset restarts the invoke tally and the time base, so a counter revived after
            // release does not carry old counts.
            if (counter.IsUnused())
            {
                counter.Reset();
            }
            // Each Add adds one reference, so the counter stays until Remove has been called the
            // same number of times.
            counter.Retain();
        }

        public void RemoveFrameListener(Action<float> listener)
        {
            var counter = this.FindListener(_frameCounterList, listener);
            if (counter != null)
            {
                // Release only lowers the count; the counter leaves the list on the next Update
                // pass.
                counter.Release();
            }
        }

        /// <summary>
        /// Same as AddFrameListener but kept in its own list and ticked in LateUpdate, so one
        /// delegate can be registered in both lists independently.
        /// </summary>
        public void AddLateFrameListener(int frame, Action<float> listener, int count = 0)
        {
            var counter = this.FindListener(_lateFrameCounterList, listener);
            if (counter == null)
            {
                counter = new FrameCounter(frame, count, listener);
                _lateFrameCounterList.AddLast(counter);
            }
            if (counter.IsUnused())
            {
                counter.Reset();
            }
            counter.Retain();
        }

        public void RemoveLateFrameListener(Action<float> listener)
        {
            var counter = this.FindListener(_lateFrameCounterList, listener);
            if (counter != null)
            {
                counter.Release();
            }
        }

        /// <summary>
        /// interval is in real seconds; with a count of 0 the listener fires until it is removed.
        /// </summary>
        public void AddTimeListener(float interval, Action<float> listener, int count = 0)
        {
            var counter = this.FindListener(_timeCounterList, listener);
            if (counter == null)
            {
                counter = new TimeCounter(interval, count, listener);
                _timeCounterList.AddLast(counter);
            }
            if (counter.IsUnused())
            {
                counter.Reset();
            }
            counter.Retain();
        }

        public void RemoveTimeListener(Action<float> listener)
        {
            var counter = this.FindListener(_timeCounterList, listener);
            if (counter != null)
            {
                counter.Release();
            }
        }

        public void WaitForEndOfFrame(Action listener)
        {
            this.StartCoroutine(InternalWaitForEndOfFrame(listener));
        }

        private IEnumerator InternalWaitForEndOfFrame(Action listener)
        {
            // Resumes after the frame has rendered, then calls the listener exactly once.
            yield return WaitEndOfFrameInstruction;
            listener();
        }

        /// <summary>
        /// Matches through the counters' Equals override, which compares the stored delegate.
        /// Returns default(T), which is null for these counter classes, when nothing matches.
        /// </summary>
        private T FindListener<T>(LinkedList<T> listListener, Action<float> listener)
        {
            for (var it = listListener.First; it != null; it = it.Next)
            {
                var value = it.Value;
                if (value.Equals(listener))
                {
                    return it.Value;
                }
            }
            return default(T);
        }
    }
}
