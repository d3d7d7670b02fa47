/*
 * Leaf node whose Update returns whatever status the wrapped function gives for the context, with
 * no start or end work.
 */
using System;
namespace Framework {
    /// <summary>
    /// 执行行为，可以不满足条件
    /// </summary>
    public class ExecuteAction<T> : Behavior<T> {
        private Func<T, TaskStatus> _action;

        public ExecuteAction(Func<T, TaskStatus> action) {
            _action = action;
        }

        public override TaskStatus Update(T context) {
            return _action(context);
        }
    }
}
