/*
 * Exercises C# types reached from Lua through XLua: LuaActionList calling Lua functions with their
 * self table, and the ShaderUtil and AVProUIVideoPlayer wraps turning bad calls into Lua errors.
 * It also covers Scheduler listeners removed by function, enum equality across the bridge, and
 * error messages surfacing through pcall. Text runs a chunk on a bare LuaEnv, while tests that
 * need the running game use TestGame.Lua.
 */
using System;
using System.IO;
using Framework;
using Game;
using UnityEngine;
using XLua;
using Xunit;

[Collection("Game")]
public class LuaBridgeTests
{
    static string Text(LuaEnv env, string code)
    {
        // DoString returns all of the chunk's results; only the first is converted to a string.
        return Convert.ToString(env.DoString(code)[0]);
    }

    [Fact]
    public void LuaActionListCallsLuaFunctionsWithTheirTableUntilRemoved()
    {
        var env = new LuaEnv();
        // a.on is declared with colon syntax, so the table given to Add becomes self. The second
        // entry therefore runs a's function with b as self and logs 'b'.
        env.DoString(@"
            list = CS.Game.LuaActionList()
            log = {}
            a = {name = 'a'}
            b = {name = 'b'}
            function a:on(x, y) log[#log + 1] = self.name .. ':' .. tostring(x) .. ',' .. tostring(y) end
            list:Add(a.on, a)
            list:Add(a.on, b)");
        var list = env.Global.Get<LuaActionList>("list");
        // With one argument y is nil, which logs 'a:1,nil' and 'b:1,nil'.
        list.Invoke(1);
        list.Invoke("x", 2.5f);
        // Only the entry with the same function and the same table goes.
        env.DoString("list:Remove(a.on, b) list:Remove(a.on, {})");
        Assert.Equal(1, list.GetCount());
        // Only a's entry remains, so this logs just 'a:3,4'.
        list.Invoke<int, int>(3, 4);
        list.Dispose();
        Assert.Equal(0, list.GetCount());
        // After Dispose the list is empty, so this call logs nothing; the final string shows no
        // '5'.
        list.Invoke(5);
        Assert.Equal("a:1,nil b:1,nil a:x,2.5 b:x,2.5 a:3,4", Text(env, "return table.concat(log, ' ')"));
    }

    [Fact]
    public void ShaderUtilRunsThroughItsWrapAndItsErrorsAreLuaErrors()
    {
        var env = new LuaEnv();
        // Shader.builtin is a shared static list, which is why the finally block empties it.
        Shader.builtin.Add(new Shader { name = "12" });
        try
        {
            // lua_tostring turns the number into the name "12".
            Assert.Equal("12", Text(env, "return CS.Framework.ShaderUtil.Find(12).name"));
            // Clear empties what ShaderUtil holds. Each call is wrapped in pcall, so a C#
            // exception comes back as false plus a message instead of ending the chunk.
            var r = env.DoString(@"
                local ShaderUtil = CS.Framework.ShaderUtil
                ShaderUtil.Clear()
                local ok1, e1 = pcall(ShaderUtil.Find, 'none')
                local ok2, e2 = pcall(ShaderUtil.SetResource, 5)
                local ok3, e3 = pcall(function() return ShaderUtil() end)
                return tostring(ok1 or ok2 or ok3), e1, e2, e3");
            // "false" means none of the three calls succeeded.
            Assert.Equal("false", r[0]);
            Assert.StartsWith("c# exception:System.NullReferenceException", (string)r[1]);
            Assert.StartsWith("c# exception:System.InvalidCastException", (string)r[2]);
            Assert.EndsWith("Framework.ShaderUtil does not have a constructor!", (string)r[3]);
        }
        finally
        {
            Shader.builtin.Clear();
        }
    }

    [Fact]
    public void AVProUIVideoPlayerWrapSetsItsListsAndLoopAndRaisesLuaErrors()
    {
        TestGame.Start();
        // pcall(p.Play, 'no player') passes a string as self, and AVProUIVideoPlayer(1) matches no
        // constructor. loop() reads m_Loop from the MediaPlayer on the GameObject named
        // AVProUIVideoPlayer.
        var r = TestGame.Lua(@"
            local p = CS.Game.AVProUIVideoPlayer()
            p:Awake()
            local function loop()
                local go = CS.UnityEngine.GameObject.Find('AVProUIVideoPlayer')
                return go:GetComponent(typeof(CS.RenderHeads.Media.AVProVideo.MediaPlayer)).m_Loop
            end
            list = CS.Game.LuaActionList()
            p.onStarted = list
            local ok1, e1 = pcall(function() p.onStarted = 5 end)
            local ok2, e2 = pcall(function() return CS.Game.AVProUIVideoPlayer(1) end)
            local ok3, e3 = pcall(p.Play, 'no player')
            p:SetIsLoop(0)
            local loop0 = loop()
            p:SetIsLoop()
            return tostring(ok1 or ok2 or ok3), e1, e2, e3, p.onStarted == list, loop0, loop()");
        Assert.Equal("false", r[0]);
        Assert.Contains("c# exception:System.InvalidCastException", (string)r[1]);
        Assert.EndsWith("invalid arguments to Game.AVProUIVideoPlayer constructor!", (string)r[2]);
        Assert.StartsWith("c# exception:System.NullReferenceException", (string)r[3]);
        // A wrong value leaves the earlier list in place.
        Assert.Equal(true, r[4]);
        // Lua truth: 0 is true, a missing argument (nil) false.
        Assert.Equal(true, r[5]);
        Assert.Equal(false, r[6]);
    }

    [Fact]
    public void ASchedulerListenerAddedWithALuaFunctionFiresUntilRemovedWithIt()
    {
        TestGame.Start();
        // f is both the listener and the key later used to remove it. With first argument 2, four
        // frames bring n to 2.
        TestGame.Lua("n = 0 f = function(dt) n = n + 1 end CS.Framework.Scheduler.Instance:AddFrameListener(2, f)");
        TestGame.Frames(4);
        TestGame.Lua("CS.Framework.Scheduler.Instance:RemoveFrameListener(f)");
        // Four more frames after the removal leave n unchanged.
        TestGame.Frames(4);
        Assert.Equal("2", Convert.ToString(TestGame.Lua("return n")[0]));
    }

    [Fact]
    public void AnEnumValueFromCSharpEqualsItsMemberReadThroughCS()
    {
        TestGame.Start();
        // The value returned by a C# method must equal the matching member read through CS and
        // differ from another member.
        var r = TestGame.Lua(@"
            local AssetType, t = CS.Framework.AssetType, CS.Framework.AssetTypeUtil.GetAssetType('a.wav')
            return t == AssetType.AudioClip, t == AssetType.Text");
        Assert.Equal(new object[] { true, false }, r);
    }

    [Fact]
    public void PcallCatchesErrorsOfARequireOrACalledBackFunctionWhenItsResultsArePassedOn()
    {
        TestGame.Start();
        Directory.CreateDirectory(PathConfig.LocalShareProgramPath);
        // The module file takes the require name plus .bytes, and its only statement raises an
        // error.
        File.WriteAllText(PathConfig.LocalShareProgramPath + "/Thrower.bytes", "error('x')");
        var r = TestGame.Lua(@"
            local a = CS.Game.LuaActionList.LuaAction(function() error('y') end, {})
            return select(2, pcall(require, 'Thrower')), select(2, pcall(a.Invoke, a))");
        // The patterns fix the prefix and the trailing message but leave the line number free.
        Assert.Matches("^Thrower:.*: x$", (string)r[0]);
        Assert.Matches("^chunk:.*: y$", (string)r[1]);
    }
}
