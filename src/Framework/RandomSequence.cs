/*
 * Sequence that shuffles its children in place each time it starts.
 */
namespace Framework
{
    public class RandomSequence<T> : Sequence<T>
    {
        public override void OnStart(T context)
        {
            base.OnStart(context);
            CommonUtil.Shuffle(_children);
        }
    }
}
