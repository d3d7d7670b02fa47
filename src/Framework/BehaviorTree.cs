/*
 * Wraps a root behavior and a context so BTreeScheduler can tick it, optionally only every Nth
 * call, and forwards the root's start and end events. Dispose unhooks those events, ends a running
 * root, invalidates the whole tree and disposes the context if it is IDisposable.
 */
using System;

namespace Framework
{
    public class BehaviorTree<T> : IBehaviorTree, IDisposable
    {
        private int _updatePeriod = 1;

        private int _updateCounter;

        private TaskStatus _status;

        private T _context;

        private Behavior<T> _root;

        public event Action startEvent, endEvent;

        public BehaviorTree(T context, Behavior<T> root, int updatePeriod = 1)
        {
            _context = context;
            _root = root;
            _updatePeriod = updatePeriod;
            _root.startEvent += OnTaskStart;
            _root.endEvent += OnTaskEnd;
        }

        public void Dispose()
        {
            _root.startEvent -= OnTaskStart;
            _root.endEvent -= OnTaskEnd;
            if (_root.status == TaskStatus.Running)
            {
                _root.OnEnd(_context);
            }

            _root.Invalidate();
            if (_context is IDisposable)
            {
                (_context as IDisposable).Dispose();
            }
        }

        public TaskStatus Tick()
        {
            // With a period above 1, the calls that skip the root therefore report Running rather
            // than Invalid, and BTreeScheduler would treat Invalid as finished.
            if (_status == TaskStatus.Invalid)
            {
                _status = TaskStatus.Running;
            }

            _updateCounter++;
            if (_updateCounter >= _updatePeriod)
            {
                _status = _root.Tick(_context);
                // Subtracting keeps the count in step: with a period of 3, calls 1 and 2 return
                // the previous status, and call 3 ticks the root and brings the counter back to 0.
                _updateCounter -= _updatePeriod;
            }

            return _status;
        }

        private void OnTaskStart()
        {
            CommonUtil.SafeInvoke(startEvent);
        }

        private void OnTaskEnd()
        {
            CommonUtil.SafeInvoke(endEvent);
        }
    }
}
