/*
 * Reuses objects through a stack. Retain pops one, or constructs a new one, and passes it the
 * arguments. Release resets an object and pushes it back. Clear disposes only the objects
 * currently in the pool, not those handed out.
 */
using System;
using System.Collections.Generic;

namespace Framework
{
    public class ObjectPool<T> where T : IPoolable, IDisposable, new()
    {
        private Stack<T> _objectStack = new Stack<T>();

        public T Retain(params object[] args)
        {
            T item;
            if (_objectStack.Count > 0)
            {
                item = _objectStack.Pop();
            }
            else
            {
                item = new T();
            }

            item.Retain(args);
            return item;
        }

        public void Release(T poolable)
        {
            poolable.Release();
            _objectStack.Push(poolable);
        }

        public void Clear()
        {
            while (_objectStack.Count > 0)
            {
                _objectStack.Pop().Dispose();
            }
        }
    }
}
