/*
 * Wraps one child node, and Invalidate resets the child along with itself.
 */
namespace Framework
{
    public abstract class Decorator<T> : Behavior<T>
    {
        public Behavior<T> child;

        public override void Invalidate()
        {
            base.Invalidate();
            child.Invalidate();
        }
    }
}
