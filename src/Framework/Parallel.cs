/*
 * Ticks every child on each update and succeeds once all of them have succeeded in the same pass.
 */
namespace Framework
{
    public class Parallel<T> : Composite<T>
    {
        public override TaskStatus Update(T context)
        {
            var allSuccess = true;
            int count = _children.Count;
            for (var i = 0; i < count; ++i)
            {
                var child = _children[i];
                child.Tick(context);
                if (child.status == TaskStatus.Failure)
                {
                    // The first failure ends the pass, so children after it are not ticked this
                    // time.
                    return TaskStatus.Failure;
                }

                if (child.status != TaskStatus.Success)
                {
                    allSuccess = false;
                }
            }

            // With no children the flag stays true, and the node succeeds at once.
            if (allSuccess)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }
    }
}
