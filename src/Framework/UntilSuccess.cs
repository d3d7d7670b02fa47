/*
 * Reports Running until the child's Update returns Success, then succeeds.
 */
namespace Framework
{
    public class UntilSuccess<T> : Decorator<T>
    {
        public override TaskStatus Update(T context)
        {
            var status = child.Update(context);
            if (status != TaskStatus.Success)
            {
                return TaskStatus.Running;
            }

            return TaskStatus.Success;
        }
    }
}
