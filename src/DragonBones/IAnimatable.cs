namespace DragonBones
{
    /// <summary>
    /// 动画接口。
    /// </summary>
    public interface IAnimatable
    {
        /// <summary>
        /// 更新时间。
        /// </summary>
        void AdvanceTime(float passedTime);
        /// <summary>
        /// 所属的时钟。
        /// </summary>
		WorldClock clock { get; set; }
    }
}
