namespace RenderHeads.Media.AVProVideo
{
    /// <summary>
    /// Alpha packing format
    /// </summary>
    public enum AlphaPacking
    {
        /// <summary>
        /// None is 0 and so the default for an unset field.
        /// </summary>
        None,
        TopBottom,
        LeftRight
    }
}
