namespace DragonBones
{
    /// <summary>
    /// 偏移模式。
    /// </summary>
    public enum OffsetMode
    {
        /// <summary>
        /// 不继承属性。
        /// </summary>
        None = 0,

        /// <summary>
        /// 叠加属性。
        /// </summary>
        Additive = 1,

        /// <summary>
        /// 覆盖属性。
        /// </summary>
        Override = 2,
    }
}
