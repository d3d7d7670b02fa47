namespace DragonBones
{
    /// <summary>
    /// 排序模式。
    /// </summary>
    public enum SortingMode
    {
        /// <summary>
        /// 按照进入渲染模块的顺序进行渲染。
        /// </summary>
        SortByZ = 0,

        /// <summary>
        /// 按照 DragonBonesData 实例 armature 数据的 sortedSlots 数组渲染。
        /// </summary>
        SortByOrder = 1
    }
}
