namespace PaintCraft.Tools.Filters.MaterialFilter
{
    /// <summary>
    /// Enum that contains types of texture images.
    /// </summary>
    public enum TextureName
    {
        /// <summary>
        /// Main is 0 and so the default.
        /// </summary>
        Main = 0,
        Tile = 1
    }
}
