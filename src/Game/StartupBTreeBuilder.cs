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
            BTreeBuilder<T> btreeBuilder = new BTreeBuilder<T>(context);
            return btreeBuilder.Build(1);
        }
    }
}
