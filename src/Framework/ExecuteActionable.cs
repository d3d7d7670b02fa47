/*
 * Leaf node that forwards start, update and end to an IBTreeActionable, so one object can keep its
 * own state across a run.
 */
namespace Framework {
    /// <summary>
    /// 执行Actionable行为，可以不满足条件
    /// </summary>
    public class ExecuteActionable<T> : Behavior<T> {
        private IBTreeActionable<T> _actionable;

        public ExecuteActionable(IBTreeActionable<T> actionable) {
            _actionable = actionable;
        }
        
        public override void OnStart(T context) {
            base.OnStart(context);
            // In both hooks the base runs before the actionable.
            _actionable.OnStart(context);
        }

        public override void OnEnd(T context) {
            base.OnEnd(context);
            _actionable.OnEnd(context);
        }

        public override TaskStatus Update(T context) {
            return _actionable.Update(context);
        }
    }
}
