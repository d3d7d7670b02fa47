namespace RenderHeads.Media.AVProVideo
{
    public enum FileFormat
    {
        /// <summary>
        /// Unknown is 0 and so the default for an unset field.
        /// </summary>
        Unknown = 0,
        HLS = 1,				// HTTP Live Streaming
        DASH = 2,				// Dynamic Adaptive Streaming over HTTP
        SmoothStreaming = 3,	// Microsoft Smooth Streaming
    };
}
