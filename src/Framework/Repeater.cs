/*
 * Ticks its child once per update and reports Running until it has done so repeatCount times, then
 * succeeds; a count of 0 or less repeats forever.
 */
namespace Framework
{
    public class Repeater<T> : Decorator<T>
    {
        private int _repeatCount;

        private bool _endOnFailure;

        private int _iterationCount;

        public Repeater(int repeatCount, bool endOnFailure = false)
        {
            _repeatCount = repeatCount;
            _endOnFailure = endOnFailure;
        }

        public override void OnStart(T context)
        {
            base.OnStart(context);
            _iterationCount = 0;
        }

        public override TaskStatus Update(T context)
        {
            // With repeatCount 3, updates one to three tick the child, and the fourth returns
            // Success without ticking it.
            if (_repeatCount > 0 && _iterationCount == _repeatCount)
            {
                return TaskStatus.Success;
            }

            var status = child.Tick(context);
            _iterationCount++;
            // With endOnFailure set, a failing child ends the loop as Success rather than Failure.
            if (_endOnFailure && status == TaskStatus.Failure)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }
    }
}
