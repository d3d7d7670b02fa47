using Framework;

namespace Game
{
    /// <summary>
    /// 游戏启动行为树
    /// </summary>
    public class StartupBTreeBuilder
    {
        /// <summary>
        /// Each call makes a new builder for the given context.
        /// </summary>
        public static BehaviorTree<T> BuildStartupBTree<T>(T context)
        {
            // An empty Parallel is the root: it succeeds on its first tick, so the tree completes.
            BTreeBuilder<T> btreeBuilder = new BTreeBuilder<T>(context);
            return btreeBuilder.Parallel().EndComposite().Build(1);
        }
    }
}
