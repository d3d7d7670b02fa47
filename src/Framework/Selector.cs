/*
 * Tries children in order, one per update, and returns the first result that is not Failure.
 */
namespace Framework
{
    public class Selector<T> : Composite<T>
    {
        public override TaskStatus Update(T context)
        {
            var child = _children[_currentChildIndex];
            var status = child.Tick(context);
            if (status != TaskStatus.Failure)
            {
                return status;
            }

            _currentChildIndex++;
            // After the last child fails, the cursor goes back to 0 and the node fails; before
            // that it reports Running and tries the next child on the next update.
            if (_currentChildIndex == _children.Count)
            {
                _currentChildIndex = 0;
                return TaskStatus.Failure;
            }

            return TaskStatus.Running;
        }
    }
}
