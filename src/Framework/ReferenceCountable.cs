/*
 * Counts references: Retain increments, Release decrements but never below zero, and IsUnused is
 * true at zero.
 */
namespace Framework
{
    public class ReferenceCountable
    {
        protected int _counter;

        public int counter => _counter;

        public virtual void Retain()
        {
            _counter++;
        }

        public virtual void Release()
        {
            if (_counter > 0)
            {
                _counter--;
            }
        }

        public bool IsUnused()
        {
            return _counter <= 0;
        }
    }
}
