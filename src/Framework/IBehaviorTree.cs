namespace Framework
{
    /// <summary>
    /// 行为树接口
    /// </summary>
    public interface IBehaviorTree : IDisposable
    {
        /// <summary>
        /// 执行
        /// </summary>
        TaskStatus Tick();
    }
}
