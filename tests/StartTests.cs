/*
 * Boots the game through TestGame and checks the start-up path end to end. It covers what the Lua
 * main script does to the scene and the per-frame Lua update. It also covers how LuaManager's
 * private loader picks a script among program, share, addon and built-in sources, and the
 * Scheduler's frame, late-frame, time and end-of-frame callbacks. Each test calls TestGame.Start
 * first, which resets the static game state these tests share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Framework;
using Game;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class StartTests
{
    [Fact]
    public void StarterBootsTheGameAndRunsLuaMainAndUpdate()
    {
        // Log lines are collected from the moment of subscription, so messages written during boot
        // are captured.
        var logs = new List<string>();
        Application.LogCallback onLog = (text, trace, type) => logs.Add(text);
        Application.logMessageReceived += onLog;
        try
        {
            TestGame.Start();
            Assert.Contains("Main got the splash Splash(Clone)", logs);
            Assert.False(GameObject.Find("Splash(Clone)") != null, "Main hides the splash");
            Assert.NotNull(GameObject.Find("EventSystem"));
            Assert.NotNull(GameObject.Find("TouchManager(Clone)"));
            // After boot the camera's orthographic size is expected to be 6.4, compared to three
            // decimal places.
            Assert.Equal(6.4f, Camera.main.orthographicSize, 3);
            // frameCount is a Lua global; DoString returns boxed objects, hence the conversion.
            var before = Convert.ToInt32(TestGame.Lua("return frameCount")[0]);
            TestGame.Frames(3);
            Assert.Equal(before + 3, Convert.ToInt32(TestGame.Lua("return frameCount")[0]));
            // The Lua update logs its frame count, so the third frame writes the count just read
            // back.
            Assert.Contains($"Lua Update {before + 3}", logs);
        }
        finally
        {
            // Unsubscribed even on failure, so later boots don't append to this list.
            Application.logMessageReceived -= onLog;
        }
    }

    [Fact]
    public void LuaAppLoaderPrefersProgramThenShareThenAddonThenResources()
    {
        TestGame.Start();
        // SetupPath fills LocalProgramPath from the format string TestGame.Start set, so the
        // folders below lie inside this test's temporary folder.
        PathConfig.SetupPath("1.0");
        // LuaAppLoader is a private instance method reached by reflection; it returns the script's
        // bytes, or null.
        var loader = typeof(LuaManager).GetMethod("LuaAppLoader", BindingFlags.Instance | BindingFlags.NonPublic);
        Func<string> load = () =>
        {
            var args = new object[] { "Defines" };
            return Encoding.UTF8.GetString((byte[])loader.Invoke(LuaManager.Instance, args));
        };
        // No file exists in the writable folders yet, so Defines comes from the built-in source,
        // whose text starts with a Lua comment.
        Assert.StartsWith("-- Defines", load());
        // Folders are filled from lowest to highest priority: each new file must win over those
        // written before it, showing the order addon, then share, then program.
        foreach (var folder in new[] { PathConfig.LocalShareAddonProgramPath, PathConfig.LocalShareProgramPath, PathConfig.LocalProgramPath })
        {
            Directory.CreateDirectory(folder);
            // The file's text is its own folder path, so the loaded text tells which folder was
            // used.
            File.WriteAllText(folder + "/Defines.bytes", folder);
            Assert.Equal(folder, load());
        }
        // A name found in no source yields null rather than an exception.
        Assert.Null(loader.Invoke(LuaManager.Instance, new object[] { "Missing" }));
    }

    [Fact]
    public void SchedulerRunsFrameLateAndTimeListeners()
    {
        TestGame.Start();
        var scheduler = Scheduler.Instance;
        int frames = 0, late = 0, timed = 0, shared = 0;
        Action<float> onFrame = t => frames++, onLate = t => late++, onTime = t => timed++, onShared = t => shared++;
        // Interval 2 with a limit of 3: ten frames would give five calls, but it stops after
        // three.
        scheduler.AddFrameListener(2, onFrame, 3);
        scheduler.AddLateFrameListener(1, onLate);
        scheduler.AddTimeListener(0.4f, onTime);
        TestGame.Frames(10, 0.25f);
        Assert.Equal(3, frames);
        Assert.Equal(10, late);
        // Ten frames of 0.25 s are 2.5 s; the expected 5 calls is one per two frames, fewer than
        // the six whole 0.4 s spans.
        Assert.Equal(5, timed);

        // The same delegate is registered twice, with intervals 1 and 5; after two frames only the
        // every-frame registration has fired.
        scheduler.AddFrameListener(1, onShared);
        scheduler.AddFrameListener(5, onShared);
        TestGame.Frames(2);
        Assert.Equal(2, shared);
        // One removal leaves the delegate still firing each frame; the second removal stops it.
        scheduler.RemoveFrameListener(onShared);
        TestGame.Frames(2);
        Assert.Equal(4, shared);
        scheduler.RemoveFrameListener(onShared);
        scheduler.RemoveLateFrameListener(onLate);
        scheduler.RemoveTimeListener(onTime);
        TestGame.Frames(2);
        Assert.Equal(4, shared);
        // late counts 10 + 2 + 2 frames; the last two frames come after its removal.
        Assert.Equal(14, late);
        // A counter matches only its listener, not another counter.
        Assert.False(new TimeCounter(1, 0, onTime).Equals(new FrameCounter(1, 0, onTime)));
        Assert.False(new FrameCounter(1, 0, onTime).Equals(new TimeCounter(1, 0, onTime)));
    }

    [Fact]
    public void CoroutineWaitsForTheEndOfTheFrame()
    {
        TestGame.Start();
        var order = new List<string>();
        // The callback is queued, not run at once.
        Scheduler.Instance.WaitForEndOfFrame(() => order.Add("end of frame " + Time.frameCount));
        Assert.Empty(order);
        var frame = Time.frameCount;
        TestGame.Frames(2);
        // Two frames pass but the callback runs once, during the first of them.
        Assert.Equal(new[] { "end of frame " + (frame + 1) }, order);
    }
}
