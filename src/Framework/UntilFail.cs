/*
 * Reports Running until the child's Update returns Failure, then succeeds.
 */
namespace Framework
{
    public class UntilFail<T> : Decorator<T>
    {
        public override TaskStatus Update(T context)
        {
            var status = child.Update(context);
            if (status != TaskStatus.Failure)
            {
                return TaskStatus.Running;
            }

            return TaskStatus.Success;
        }
    }
}
