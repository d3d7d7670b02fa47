/*
 * Base for nodes with an ordered child list and a cursor into it. Starting resets the cursor to
 * the first child, and ending or invalidating resets every child to Invalid so each is started
 * afresh next time.
 */
using System.Collections.Generic;

namespace Framework
{
    public abstract class Composite<T> : Behavior<T>
    {
        protected List<Behavior<T>> _children = new List<Behavior<T>>();

        protected int _currentChildIndex;

        public override void Invalidate()
        {
            base.Invalidate();
            for (int count = _children.Count, i = 0; i < count; i++)
            {
                _children[i].Invalidate();
            }
        }

        public override void OnStart(T context)
        {
            base.OnStart(context);
            _currentChildIndex = 0;
        }

        public override void OnEnd(T context)
        {
            base.OnEnd(context);
            for (int count = _children.Count, i = 0; i < count; i++)
            {
                _children[i].Invalidate();
            }
        }

        /// <summary>
        /// Children keep the order in which they were added unless a subclass reorders them.
        /// </summary>
        public void AddChild(Behavior<T> child)
        {
            _children.Add(child);
        }
    }
}
