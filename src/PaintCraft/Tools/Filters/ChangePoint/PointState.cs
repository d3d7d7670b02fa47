using System;

namespace PaintCraft.Tools.Filters.ChangePoint
{
    /// <summary>
    /// Flag enum that represents different points states in a change color filter.
    /// </summary>
    [Flags]
    public enum PointState
    {
        /// <summary>
        /// Separate bits that can combine; FirstPoint | LastPoint is 5.
        /// </summary>
        FirstPoint = 0x01,
        MiddlePoints = 0x02,
        LastPoint = 0x04
    }
}
