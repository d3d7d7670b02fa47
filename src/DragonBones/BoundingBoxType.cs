namespace DragonBones
{
    /// <summary>
    /// 边界框类型。
    /// </summary>
    public enum BoundingBoxType
    {
        /// <summary>
        /// None is -1, so default(BoundingBoxType) is Rectangle, not None.
        /// </summary>
        None = -1,
        /// <summary>
        /// 矩形。
        /// </summary>
        Rectangle = 0,
        /// <summary>
        /// 椭圆。
        /// </summary>
        Ellipse = 1,
        /// <summary>
        /// 多边形。
        /// </summary>
        Polygon = 2
    }
}
