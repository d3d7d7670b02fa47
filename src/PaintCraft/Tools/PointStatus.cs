using System;

namespace PaintCraft.Tools
{
    /// <summary>
    /// Flag enum that represents statuses that the point can be.
    /// </summary>
    [Flags]
    public enum PointStatus
    {
        /// <summary>
        /// Only Points, that are waiting to be drawn on the canvas, can be NotSet. This status is checked with the PointStatus.PositionSet.
        /// </summary>
        NotSet = 0,

        /// <summary>
        /// PointStatus.PositionSet is a last thing that the generator makes when preparing the points for the draw.
        /// </summary>
        PositionSet = 0x0002,

        /// <summary>
        /// PointStatus.Temporary is a status that is set to a special point that was changed between two mouse clicks.
        /// It can be applied only when the special point is NOT PointStatus.CopiedToCanvas.
        /// </summary>
        Temporary = 0x0004,
        /// <summary>
        /// Each status is its own bit, so a point can hold several at once.
        /// </summary>
        ReadyToApply = 0x0008,
        /// <summary>
        /// 0x00010 is 16, the bit above ReadyToApply.
        /// </summary>
        CopiedToCanvas = 0x00010,
        /// <summary>
        /// 0x0E is PositionSet | Temporary | ReadyToApply (2+4+8): every other status bit except
        /// CopiedToCanvas.
        /// </summary>
        NotCopiedToCanvas = 0x0E
    }
}
