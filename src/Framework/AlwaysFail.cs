/*
 * Decorator that passes the child's Running status through and turns every other result into
 * Failure.
 */
namespace Framework
{
    public class AlwaysFail<T> : Decorator<T>
    {
        public override TaskStatus Update(T context)
        {
            var status = child.Update(context);
            if (status == TaskStatus.Running)
            {
                return status;
            }

            return TaskStatus.Failure;
        }
    }
}
