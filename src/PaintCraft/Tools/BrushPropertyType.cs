namespace PaintCraft.Tools
{
    /// <summary>
    /// Enum that specifies allowed types of brushes.
    /// </summary>
    public enum BrushPropertyType
    {
        /// <summary>
        /// Fixed is 0 and so the default.
        /// </summary>
        Fixed = 0,
        Adjustable = 1
    }
}
