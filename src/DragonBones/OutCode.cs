/*
 * Bit flags for line clipping regions, so they combine; e.g. Left|Top is 5.
 */
namespace DragonBones
{
    /// <summary>
    /// 线段裁剪区域编码。
    /// </summary>
    internal enum OutCode
    {
        InSide = 0,
        Left = 1,
        Right = 2,
        Top = 4,
        Bottom = 8
    }
}
