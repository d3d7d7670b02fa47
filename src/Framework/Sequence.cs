/*
 * Runs children in order, one per update, and returns the first result that is not Success.
 */
namespace Framework
{
    public class Sequence<T> : Composite<T>
    {
        public override TaskStatus Update(T context)
        {
            var child = _children[_currentChildIndex];
            var status = child.Tick(context);
            if (status != TaskStatus.Success)
            {
                return status;
            }

            _currentChildIndex++;
            // After the last child succeeds, the cursor goes back to 0 and the node succeeds;
            // before that it reports Running and moves to the next child on the next update.
            if (_currentChildIndex == _children.Count)
            {
                _currentChildIndex = 0;
                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }
    }
}
