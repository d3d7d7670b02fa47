using System;

namespace Framework
{
    public class ConditionalDecorator<T> : Decorator<T>
    {
        private Func<T, TaskStatus> _conditional;

        private bool _shouldReEvaluate;

        private TaskStatus _conditionStatus;

        public ConditionalDecorator(Func<T, TaskStatus> conditional, bool shouldReEvaluate)
        {
            _conditional = conditional;
            _shouldReEvaluate = shouldReEvaluate;
        }

        public override void OnStart(T context)
        {
            base.OnStart(context);
            _conditionStatus = TaskStatus.Invalid;
        }

        public override TaskStatus Update(T context)
        {
            // Without re-evaluation the condition is asked only until it first succeeds in this
            // run; with it, on every update.
            if (_shouldReEvaluate || _conditionStatus != TaskStatus.Success)
            {
                _conditionStatus = _conditional(context);
            }

            // A Running condition keeps the node Running without ticking the child; any other
            // answer but Success ends the node as Failure.
            if (_conditionStatus == TaskStatus.Running)
            {
                return TaskStatus.Running;
            }

            if (_conditionStatus != TaskStatus.Success)
            {
                return TaskStatus.Failure;
            }

            return child.Tick(context);
        }

        public override void OnEnd(T context)
        {
            base.OnEnd(context);
            // Invalidating the child makes it fire OnStart again the next time this node runs it,
            // also when a failed condition stopped it mid-run.
            child.Invalidate();
        }
    }
}
