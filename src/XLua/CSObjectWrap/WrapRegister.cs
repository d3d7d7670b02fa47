using XLua.CSObjectWrap;

namespace XLua
{
    public partial class LuaEnv
    {
        /// <summary>
        /// Registers every generated wrap for its type when a LuaEnv is made.
        /// </summary>
        partial void RegisterWraps(RealStatePtr L)
        {
            FrameworkShaderUtilWrap.__Register(L);
            GameAVProUIVideoPlayerWrap.__Register(L);
        }
    }
}
