/*
 * Base class for behavior-tree nodes: Tick runs the start hooks only when the node's status is
 * Invalid, then runs Update, and runs the end hooks whenever the result is not Running.
 */
using System;

namespace Framework
{
    public abstract class Behavior<T>
    {
        public TaskStatus status;

        public event Action startEvent, endEvent;

        public abstract TaskStatus Update(T context);

        public virtual void Invalidate()
        {
            status = TaskStatus.Invalid;
        }

        public virtual void OnStart(T context)
        {
        }

        public virtual void OnEnd(T context)
        {
        }

        public TaskStatus Tick(T context)
        {
            // A finished node keeps its Success or Failure status, so it starts again only after
            // Invalidate resets it.
            if (status == TaskStatus.Invalid)
            {
                OnStart(context);
                CommonUtil.SafeInvoke(startEvent);
            }

            status = Update(context);
            if (status != TaskStatus.Running)
            {
                OnEnd(context);
                CommonUtil.SafeInvoke(endEvent);
            }

            return status;
        }
    }
}
