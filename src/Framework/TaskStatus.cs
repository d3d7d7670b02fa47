namespace Framework
{
    /// <summary>
    /// Invalid is 0, so an unset status reads as Invalid.
    /// </summary>
    public enum TaskStatus
    {
        /// <summary>
        /// 无效状态
        /// </summary>
        Invalid,
        /// <summary>
        /// 成功状态
        /// </summary>
        Success,
        /// <summary>
        /// 失败状态
        /// </summary>
        Failure,
        /// <summary>
        /// 运行状态
        /// </summary>
        Running
    }
}
