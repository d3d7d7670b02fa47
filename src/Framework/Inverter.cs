/*
 * Ticks the child and swaps Success with Failure; any other child status, including Running, is
 * reported as Running.
 */
namespace Framework
{
    public class Inverter<T> : Decorator<T>
    {
        public override TaskStatus Update(T context)
        {
            var status = child.Tick(context);
            if (status == TaskStatus.Success)
            {
                return TaskStatus.Failure;
            }

            if (status == TaskStatus.Failure)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }
    }
}
