namespace RenderHeads.Media.AVProVideo
{
    public static class Android
    {
        /// <summary>
        /// No member is 0, so an unset field holds a value that matches no member.
        /// </summary>
        public enum VideoApi
        {
            /// <summary>
            /// Android MediaPlayer (default , fast)
            /// </summary>
            MediaPlayer = 1,  // 1st to match index in AndroidVideoApi enum of native plugin

            /// <summary>
            /// Google Exoplayer (for Movie Textures, slow, preview)
            /// </summary>
            ExoPlayer = 2,    // 2nd to match index in AndroidVideoApi enum of native plugin
        }
    }
}
