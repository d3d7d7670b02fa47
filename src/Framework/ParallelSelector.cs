/*
 * Ticks every child on each update and fails once all of them have failed in the same pass.
 */
namespace Framework
{
    public class ParallelSelector<T> : Composite<T>
    {
        public override TaskStatus Update(T context)
        {
            var allFailure = true;
            int count = _children.Count;
            for (var i = 0; i < count; ++i)
            {
                var child = _children[i];
                child.Tick(context);
                if (child.status == TaskStatus.Success)
                {
                    // The first success ends the pass, so children after it are not ticked this
                    // time.
                    return TaskStatus.Success;
                }

                if (child.status != TaskStatus.Failure)
                {
                    allFailure = false;
                }
            }

            // With no children the flag stays true, and the node fails at once.
            if (allFailure)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Running;
        }
    }
}
