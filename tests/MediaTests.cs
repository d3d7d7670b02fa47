/*
 * Drives AVProUIVideoPlayer from Lua and from C#, and draws on a PaintCanvas. WriteMp4, Box and
 * BigEndian build a minimal MP4 holding only a movie header, so the player has a clip length
 * without media data. The video test steps frames and checks which started and finished events the
 * Lua log holds. NewPaintCanvas configures a canvas before its component wakes, and the paint test
 * checks pixels on and beside a stroke.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Game;
using PaintCraft.Canvas.Configs;
using PaintCraft.Controllers;
using PaintCraft.Tools;
using UnityEngine;
using XLua;
using Xunit;

[Collection("Game")]
public class MediaTests
{
    /// <summary>Writes an MP4 of an 'ftyp' box and a 'moov' holding only the movie header.</summary>
    private static string WriteMp4(string dir, byte version, ulong timescale, ulong duration)
    {
        // In ISO media files the mvhd version sets the field width: version 1 uses 8-byte
        // creation, modification and duration fields, and version 0 uses 4-byte ones. Timescale is
        // 4 bytes in both.
        var fieldBytes = version == 1 ? 8 : 4;
        // A version byte followed by three flag bytes.
        var mvhd = new List<byte> { version, 0, 0, 0 };
        mvhd.AddRange(new byte[fieldBytes * 2]);
        mvhd.AddRange(BigEndian(timescale, 4));
        mvhd.AddRange(BigEndian(duration, fieldBytes));
        // Zero padding for the 80 header bytes that follow the duration.
        mvhd.AddRange(new byte[80]);
        var file = new List<byte>();
        file.AddRange(Box("ftyp", new byte[] { 105, 115, 111, 109, 0, 0, 2, 0 }));
        file.AddRange(Box("moov", Box("mvhd", mvhd.ToArray())));
        var path = Path.Combine(dir, "clip" + version + ".mp4");
        File.WriteAllBytes(path, file.ToArray());
        return path;
    }

    private static byte[] Box(string type, byte[] body)
    {
        // The size counts the box's own 8-byte header. A version 0 mvhd body is 4 + 8 + 4 + 4 + 80
        // = 100 bytes, giving size 108.
        var box = new List<byte>(BigEndian((ulong)body.Length + 8, 4));
        box.AddRange(System.Text.Encoding.ASCII.GetBytes(type));
        box.AddRange(body);
        return box.ToArray();
    }

    private static byte[] BigEndian(ulong value, int bytes)
    {
        var result = new byte[bytes];
        // Fills from the last byte backward, shifting 8 bits each step, so 1000 in 4 bytes becomes
        // 0, 0, 3, 232. Any bits beyond the requested width are dropped.
        for (var i = bytes - 1; i >= 0; i--, value >>= 8)
        {
            result[i] = (byte)value;
        }
        return result;
    }

    [Fact]
    public void LuaPlaysAVideoThroughTheWrapWithPauseResumeSeekAndLoop()
    {
        var dir = TestGame.Start();
        // Timescale 1000 with duration 2000 makes a two-second clip. Slashes are made forward
        // because the path is pasted into a single-quoted Lua string, where backslashes would be
        // escapes.
        var path = WriteMp4(dir, 0, 1000, 2000).Replace('\\', '/');
        TestGame.Lua(@"
            video = CS.Game.AVProUIVideoPlayer()
            video:Awake()
            videoLog = {}
            local t = {}
            video.onStarted:Add(function(self) table.insert(videoLog, 'started') end, t)
            video.onPlayFinished:Add(function(self) table.insert(videoLog, 'finished') end, t)
            video:OpenFile('" + path + @"')
            video:Play()");
        Func<string> log = () => (string)TestGame.Lua("return table.concat(videoLog, ',')")[0];
        // Play raises onStarted before it returns.
        Assert.Equal("started", log());
        TestGame.Frames(30);
        TestGame.Lua("video:Pause()");
        TestGame.Frames(180);
        TestGame.Lua("video:Resume()");
        TestGame.Frames(30);
        // After the play, pause and resume steps, no finish has been logged yet.
        Assert.Equal("started", log());
        TestGame.Lua("video:Seek(90)");
        TestGame.Frames(6);
        Assert.Equal("started", log());
        TestGame.Frames(12);
        // The finish arrives between 6 and 18 frames after the seek.
        Assert.Equal("started,finished", log());
        TestGame.Lua("video:SetIsLoop(true) video:Play()");
        TestGame.Frames(300);
        TestGame.Lua("video:Stop() video:Resume()");
        TestGame.Frames(300);
        // With looping on, the second Play adds 'started'. The 600 frames of looping, plus Stop
        // and Resume, add neither 'finished' nor another 'started'.
        Assert.Equal("started,finished,started", log());
        TestGame.Lua("video:OnDestroy()");
    }

    [Fact]
    public void AFileThatCannotBeOpenedIsLoggedAndDoesNotStart()
    {
        var dir = TestGame.Start();
        var errors = new List<string>();
        // Collects logged messages. logMessageReceived is static, so the handler is removed in
        // finally.
        Application.LogCallback onLog = (text, trace, type) => errors.Add(text);
        Application.logMessageReceived += onLog;
        try
        {
            var player = new GameObject("Video").AddComponent<AVProUIVideoPlayer>();
            var started = (LuaTable)TestGame.Lua("local c = { n = 0 } function c.f(self) self.n = self.n + 1 end return c")[0];
            // The Lua table is passed as self to f, so n counts starts.
            player.onStarted.Add(started.Get<LuaFunction>("f"), started);
            player.OpenFile(Path.Combine(dir, "missing.mp4"));
            player.Play();
            TestGame.Frames(10);
            Assert.Equal(0, started.Get<int>("n"));
            Assert.Contains("AVProUIVideoPlayer: cannot open the video (LoadFailed)", errors);
        }
        finally
        {
            Application.logMessageReceived -= onLog;
        }
    }

    private static PaintCanvas NewPaintCanvas()
    {
        TestGame.Start();
        var canvas = new GameObject("Canvas").AddComponent<CanvasController>();
        canvas.PageConfig = new PageConfig { Size = new Vector2(64, 64) };
        var go = new GameObject("Paint");
        // A component added to an inactive object doesn't run Awake until SetActive(true), by
        // which time Canvas and LineConfig are set.
        go.SetActive(false);
        var paint = go.AddComponent<PaintCanvas>();
        paint.Canvas = canvas;
        paint.LineConfig = new LineConfig { Color = Color.red, Width = 4 };
        go.SetActive(true);
        return paint;
    }

    [Fact]
    public void PaintCanvasDrawsALineWithItsBrush()
    {
        var paint = NewPaintCanvas();
        // Pointer 1 draws from (10,10) across to (40,10) and then down to (40,40) on the 64 by 64
        // page.
        paint.Input.BeginLine(1, 10, 10);
        paint.Input.ContinueLine(1, 40, 10);
        paint.Input.EndLine(1, 40, 40);
        var texture = paint.PaintTexture;
        Assert.Equal(64, texture.width);
        foreach (var (x, y) in new[] { (10, 10), (25, 10), (25, 11), (40, 10), (40, 25), (40, 40) })
        {
            Assert.Equal(Color.red, texture.GetPixel(x, y));
        }
        // Points 3 or 4 pixels off the stroke stay clear, while (25,11), one pixel off, is red;
        // this bounds how far the width-4 brush spreads.
        foreach (var (x, y) in new[] { (25, 13), (25, 30), (7, 10), (44, 25), (40, 43) })
        {
            Assert.Equal(Color.clear, texture.GetPixel(x, y));
        }
    }
}
