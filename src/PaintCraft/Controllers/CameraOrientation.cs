namespace PaintCraft.Controllers
{
    /// <summary>
    /// Enum that represents camera orientations.
    /// </summary>
    public enum CameraOrientation
    {
        /// <summary>
        /// Horizontal is 0 and so the default.
        /// </summary>
        Horizontal = 0,
        Horizontal180 = 1,
        Vertical90 = 2,
        VerticalMinus90 = 3,
    }
}
