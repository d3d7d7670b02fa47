namespace RenderHeads.Media.AVProVideo
{
    /// <summary>
    /// Error code
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// Spaced values; None is 0 and so the default.
        /// </summary>
        None = 0,
        LoadFailed = 100,
        DecodeFailed = 200
    }
}
