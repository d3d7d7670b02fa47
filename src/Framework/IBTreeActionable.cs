namespace Framework
{
    /// <summary>
    /// 行为树节点类型
    /// </summary>
    public interface IBTreeActionable<T>
    {
        /// <summary>
        /// 执行开始
        /// </summary>
        void OnStart(T context);
        /// <summary>
        /// 执行结束
        /// </summary>
        void OnEnd(T context);
        /// <summary>
        /// 更新
        /// </summary>
        TaskStatus Update(T context);
    }
}
