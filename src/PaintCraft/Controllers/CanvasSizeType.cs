namespace PaintCraft.Controllers
{
    /// <summary>
    /// Enum that indicates the size type of the texture that is used as a drawing board.
    /// </summary>
    public enum CanvasSizeType
    {
        /// <summary>
        /// ScreenSize is 0 and so the default for an unset field.
        /// </summary>
        ScreenSize = 0,
        FixedSize = 1,

        /// <summary>
        /// Texture that is used as an outline should be saved in the drawing one to keep a high quality of the result texture.
        /// </summary>
        OutlineImageSize = 2
    }
}
