namespace DragonBones
{
    /// <summary>
    /// None is -1 and real kinds count from 0, so default(DisplayType) is Image, not None.
    /// </summary>
    public enum DisplayType
    {
        /// <summary>
        /// None
        /// </summary>
        None = -1,
        /// <summary>
        /// Image(Texture)
        /// </summary>
        Image = 0,
        /// <summary>
        /// Armature
        /// </summary>
        Armature = 1,
        /// <summary>
        /// Mesh
        /// </summary>
        Mesh = 2,
        /// <summary>
        /// BoundingBox
        /// </summary>
        BoundingBox = 3,
        /// <summary>
        /// Path
        /// </summary>
        Path = 4
    }
}
