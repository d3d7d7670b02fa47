using System;

namespace PaintCraft.Tools
{
    /// <summary>
    /// Flag enum that represents a point type.
    /// </summary>
    [Flags]
    public enum PointType
    {
        /// <summary>
        /// No member is zero, so default(PointType) names neither type.
        /// </summary>
        BasePoint = 0x01,
        InterpolatedPoint = 0x02
    }
}
