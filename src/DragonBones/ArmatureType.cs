namespace DragonBones
{
    /// <summary>
    /// 骨架类型。
    /// </summary>
    public enum ArmatureType
    {
        /// <summary>
        /// None is -1, so default(ArmatureType) is Armature, not None.
        /// </summary>
        None = -1,
        /// <summary>
        /// 骨架。
        /// </summary>
        Armature = 0,

        /// <summary>
        /// 影片剪辑。
        /// </summary>
        MovieClip = 1,

        /// <summary>
        /// 节点动画。
        /// </summary>
        Stage = 2
    }
}
