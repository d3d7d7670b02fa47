/*
 * Action kinds with fixed numeric values: Play 0, Frame 10, Sound 11.
 */
namespace DragonBones
{
    /// <summary>
    /// 动作类型。
    /// </summary>
    public enum ActionType
    {
        Play = 0,
        Frame = 10,
        Sound = 11
    }
}
