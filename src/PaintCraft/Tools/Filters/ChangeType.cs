namespace PaintCraft.Tools.Filters
{
    /// <summary>
    /// Enum that represents different change types of a change color filter.
    /// </summary>
    public enum ChangeType
    {
        /// <summary>
        /// RGBA channels take 0–3, then hue, saturation and value take 4–6.
        /// </summary>
        Red = 0,
        Green = 1,
        Blue = 2,
        Alpha = 3,
        Hue = 4,
        Saturation = 5,
        Value = 6
    }
}
