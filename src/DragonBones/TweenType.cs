namespace DragonBones
{
    /// <summary>
    /// 动画补间类型。
    /// </summary>
    public enum TweenType
    {
        /// <summary>
        /// 无补间。
        /// </summary>
        None = 0,

        /// <summary>
        /// 线性补间。
        /// </summary>
        Line = 1,

        /// <summary>
        /// 曲线补间。
        /// </summary>
        Curve = 2,

        /// <summary>
        /// QuadIn 补间。
        /// </summary>
        QuadIn = 3,

        /// <summary>
        /// QuadOut 补间。
        /// </summary>
        QuadOut = 4,

        /// <summary>
        /// QuadInOut 补间。
        /// </summary>
        QuadInOut = 5
    }
}
