/*
 * Internal tween state with three values: None 0, Once 1, Always 2.
 */
namespace DragonBones
{
    /// <summary>
    /// 补间状态。
    /// </summary>
    internal enum TweenState
    {
        None = 0,
        Once = 1,
        Always = 2
    }
}
