/*
 * Builds a BehaviorTree through chained calls, keeping a stack of open parent nodes. Composites
 * and decorators are pushed and become the parent of what follows; leaf actions attach to the top
 * of the stack. A decorator is popped as soon as it receives its one child, while a composite
 * stays open until EndComposite. For example,
 * Sequence().Inverter().Action(a).Action(b).EndComposite() gives a Sequence with children
 * Inverter(a) and b. The first node pushed becomes the root passed to the tree in Build, together
 * with the context.
 */
using System;
using System.Collections.Generic;

namespace Framework {

    /// <summary>
    /// BTree构造器
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class BTreeBuilder<T> {

        private T _context;
        private Behavior<T> _currentNode;
        private Stack<Behavior<T>> _parentNodeStack = new Stack<Behavior<T>>();

        public BTreeBuilder(T context) {
            _context = context;
        }

        public static BTreeBuilder<S> Begin<S>(S context) {
            return new BTreeBuilder<S>(context);
        }

        public BTreeBuilder<T> Action(Func<T, TaskStatus> action) {
            return SetChildOnParent(new ExecuteAction<T>(action));
        }
        
        /// <summary>
        /// The Inverter is pushed, and the action then fills it, which pops the Inverter at once.
        /// The result is the action with its status inverted.
        /// </summary>
        public BTreeBuilder<T> ActionR(Func<T, TaskStatus> action) {
            Inverter();
            return Action(action);
        }

        public BTreeBuilder<T> Actionable(IBTreeActionable<T> actionable) {
            return SetChildOnParent(new ExecuteActionable<T>(actionable));
        }

        public BTreeBuilder<T> LogAction(string text) {
            return SetChildOnParent(new LogAction<T>(text));
        }

        public BTreeBuilder<T> WaitAction(float waitTime) {
            return SetChildOnParent(new WaitAction<T>(waitTime));
        }

        public BTreeBuilder<T> SubTree(BehaviorTree<T> subTree) {
            return SetChildOnParent(new ExecuteTree<T>(subTree));
        }

        public BTreeBuilder<T> ConditionalDecorator(Func<T, TaskStatus> conditional, bool shouldReEvaluate = true) {
            return PushParentNode(new ConditionalDecorator<T>(conditional, shouldReEvaluate));
        }

        /// <summary>
        /// The Inverter is pushed, then the conditional decorator becomes its child and pops it.
        /// The conditional decorator is left open to take the next node.
        /// </summary>
        public BTreeBuilder<T> ConditionalDecoratorR(Func<T, TaskStatus> conditional, bool shouldReEvaluate = true) {
            Inverter();
            return ConditionalDecorator(conditional, shouldReEvaluate);
        }

        public BTreeBuilder<T> AlwaysFail() {
            return PushParentNode(new AlwaysFail<T>());
        }

        public BTreeBuilder<T> AlwaysSucceed() {
            return PushParentNode(new AlwaysSucceed<T>());
        }

        public BTreeBuilder<T> Inverter() {
            return PushParentNode(new Inverter<T>());
        }

        public BTreeBuilder<T> Repeater(int repeatCount) {
            return PushParentNode(new Repeater<T>(repeatCount, false));
        }

        public BTreeBuilder<T> UntilFail() {
            return PushParentNode(new UntilFail<T>());
        }

        public BTreeBuilder<T> UntilSuccess() {
            return PushParentNode(new UntilSuccess<T>());
        }

        public BTreeBuilder<T> Parallel() {
            return PushParentNode(new Parallel<T>());
        }

        public BTreeBuilder<T> ParallelSelector() {
            return PushParentNode(new ParallelSelector<T>());
        }

        public BTreeBuilder<T> Selector() {
            return PushParentNode(new Selector<T>());
        }

        public BTreeBuilder<T> RandomSelector() {
            return PushParentNode(new RandomSelector<T>());
        }

        public BTreeBuilder<T> Sequence() {
            return PushParentNode(new Sequence<T>());
        }

        public BTreeBuilder<T> RandomSequence() {
            return PushParentNode(new RandomSequence<T>());
        }

        public BTreeBuilder<T> EndComposite() {
            // Composites must be closed explicitly; the root that Build uses is the first node pushed.
            _parentNodeStack.Pop();
            return this;
        }

        /// <summary>
        /// 构建一个BehaviorTree
        /// </summary>
        /// <param name="updatePeriod">多少帧更新一次，1表示每帧更新，值越大，BehaviourTree占用CPU的时间越少，在游戏中建议使用1~2之间</param>
        public BehaviorTree<T> Build(int updatePeriod = 1) {
            // The root is the first node pushed; the outermost composite should be closed before
            // Build.
            return new BehaviorTree<T>(_context, _currentNode, updatePeriod);
        }

        private BTreeBuilder<T> SetChildOnParent(Behavior<T> child) {
            // A tree must begin with a composite or decorator, because with nothing open
            // Stack.Peek throws InvalidOperationException.
            var parent = _parentNodeStack.Peek();
            if (parent is Composite<T>) {
                (parent as Composite<T>).AddChild(child);
            }
            else if (parent is Decorator<T>) {

                (parent as Decorator<T>).child = child;

                // bouble back up the chain ending the decorator
                EndDecorator();
            }
            return this;
        }

        private BTreeBuilder<T> EndDecorator() {
            // Popping the filled decorator returns the stack top to its enclosing parent.
            _parentNodeStack.Pop();
            return this;
        }

        private BTreeBuilder<T> PushParentNode(Behavior<T> composite) {
            // A node pushed while a parent is open is first attached to that parent. If the parent
            // is a decorator, this pops it before the new node is pushed.
            if (_parentNodeStack.Count > 0) {
                SetChildOnParent(composite);
            }
            else if (_currentNode == null) {
                // Only the first node pushed onto an empty builder becomes the root.
                _currentNode = composite;
            }
            _parentNodeStack.Push(composite);
            return this;
        }
    }
}
