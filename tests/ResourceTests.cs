/*
 * Covers the resource manager: local bundles with dependencies, reference counting and unloading,
 * shader bundles requested from Lua, remote and file URLs through a local HTTP server, and
 * failures and cancellation. Bundle writes zips whose entry names are asset paths, and B, Wav and
 * Png make small payloads. SetData round-trips the path and dependency tables before installing
 * them. Until steps frames while requests finish on other threads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Framework;
using Game;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class ResourceTests
{
    /// <summary>A bundle of the Unity stand-in: a zip whose entries are named by asset path.</summary>
    internal static void Bundle(string path, params (string name, byte[] data)[] entries)
    {
        // The target folder may not exist yet, for example the www folder in the remote test.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (var zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
        {
            foreach (var (name, data) in entries)
            {
                using (var stream = zip.CreateEntry(name).Open())
                {
                    stream.Write(data, 0, data.Length);
                }
            }
        }
    }

    internal static byte[] B(string text) => Encoding.UTF8.GetBytes(text);

    /// <summary>8 kHz, 8-bit mono silence: 8000 bytes a second.</summary>
    internal static byte[] Wav(float seconds)
    {
        // Samples at 8000 bytes a second: 1.5 seconds gives 12000 bytes, which the remote test
        // reads back as an AudioClip length of 1.5.
        var size = (int)(seconds * 8000);
        var w = new BinaryWriter(new MemoryStream());
        w.Write(B("RIFF"));
        // The RIFF size covers everything after this field: the 36 header bytes still to come plus
        // the samples.
        w.Write(36 + size);
        w.Write(B("WAVEfmt "));
        w.Write(16);
        w.Write((short)1);
        w.Write((short)1);
        w.Write(8000);
        w.Write(8000);
        w.Write((short)1);
        w.Write((short)8);
        w.Write(B("data"));
        w.Write(size);
        w.Write(new byte[size]);
        return ((MemoryStream)w.BaseStream).ToArray();
    }

    private static byte[] Png(int width, int height)
    {
        var png = new byte[33];
        // Width and height each go into the last byte of a 4-byte field, so only sizes up to 255
        // come out as given. The remaining bytes of the 33 stay zero.
        new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, (byte)width, 0, 0, 0, (byte)height }.CopyTo(png, 0);
        return png;
    }

    /// <summary>Runs frames until done (requests end on other threads).</summary>
    private static void Until(Func<bool> done)
    {
        // Bounded by 20 seconds of wall time rather than by a frame count, since HTTP and file
        // requests finish on other threads.
        for (var clock = Stopwatch.StartNew(); !done() && clock.ElapsedMilliseconds < 20000;)
        {
            TestGame.Frames(1);
            Thread.Sleep(2);
        }
        Assert.True(done());
    }

    private static void SetData(AssetPathData paths, ABDependenceData dependences)
    {
        // LuaResManager receives the read-back copies, so a serialization fault shows up as a
        // failed equality check or a failed load.
        var pathsCopy = new AssetPathData();
        pathsCopy.Deserialize(paths.Serialize());
        var dependencesCopy = new ABDependenceData();
        dependencesCopy.Deserialize(dependences.Serialize());
        Assert.Equal(paths.DataMap, pathsCopy.DataMap);
        Assert.Equal(dependences.DataMap, dependencesCopy.DataMap);
        LuaResManager.SetAssetPathData(pathsCopy);
        LuaResManager.SetDependenceData(dependencesCopy);
    }

    [Fact]
    public void AssetsOfLocalBundlesLoadOnceSyncOrAsyncAndUnloadWhenUnused()
    {
        TestGame.Start();
        Bundle(PathConfig.AppResPath + "/base.ab", ("assets/base/shared.txt", B("shared")));
        Bundle(PathConfig.AppResPath + "/ui.ab", ("assets/ui/hello.txt", B("hello")), ("assets/ui/logo.png", Png(4, 2)));
        var paths = new AssetPathData();
        paths.Set("assets/ui/hello.txt", "ui.ab");
        paths.Set("assets/ui/logo.png", "ui.ab");
        var dependences = new ABDependenceData();
        dependences.Set("ui.ab", new[] { "base.ab" });
        SetData(paths, dependences);

        Resource hello = null;
        // Synchronize finishes before Load returns. Retain keeps hello in the cache, and through
        // it ui.ab and base.ab.
        ResManager.Instance.Load("assets/ui/hello.txt", r => (hello = r).Retain(), ResLoadType.Synchronize);
        Assert.Equal("hello", hello.GetAsset<TextAsset>().text);
        // Loading the asset also loaded ui.ab and its listed dependency base.ab into ResCache.
        var bundle = ResCache.Find("ui.ab").GetAsset<AssetBundle>();
        Assert.Equal("shared", ((TextAsset)ResCache.Find("base.ab").GetAsset<AssetBundle>().LoadAsset("assets/base/shared.txt")).text);

        Resource logo = null;
        // Loads are asynchronous by default: Load returns a pending resource, and the callback
        // hasn't run yet.
        Assert.NotNull(ResManager.Instance.Load("assets/ui/logo.png", r => logo = r));
        Assert.Null(logo);
        TestGame.Frames(3);
        Assert.Equal(4, logo.GetAsset<Texture2D>().width);
        // The second asset from ui.ab reuses the bundle that is already loaded.
        Assert.Same(bundle, ResCache.Find("ui.ab").GetAsset<AssetBundle>());
        Resource again = null;
        // When the resource is already done, Load returns null and calls back at once with the
        // same cached object.
        Assert.Null(ResManager.Instance.Load("assets/ui/logo.png", r => again = r));
        Assert.Same(logo, again);

        // Nothing holds the logo; hello holds its bundle and the bundle its dependency.
        ResCache.RemoveUnusedResources();
        // RemoveUnusedResources drops only what nothing holds: the logo goes, while ui.ab and
        // base.ab stay.
        Assert.Null(ResCache.Find("assets/ui/logo.png"));
        Assert.True(bundle != null && ResCache.Find("base.ab") != null);
        hello.Release();
        ResCache.RemoveUnusedResources();
        // Once hello is released, ui.ab goes and base.ab with it, and the bundle reference
        // compares equal to null.
        Assert.True(bundle == null && ResCache.Find("ui.ab") == null && ResCache.Find("base.ab") == null);

        // The version, subVersion and per-file MD5 map must all survive Serialize followed by
        // Deserialize.
        var version = new Game.Version { version = "1.2", subVersion = "3", fileMD5Map = new Dictionary<string, string> { { "ui.ab", "e0f1" } } };
        var read = new Game.Version();
        read.Deserialize(version.Serialize());
        Assert.Equal(("1.2", "3"), (read.version, read.subVersion));
        Assert.Equal(version.fileMD5Map, read.fileMD5Map);
    }

    [Fact]
    public void LuaLoadsAShaderBundleOnceForTwoCallersAndShaderUtilFindsItsShaders()
    {
        TestGame.Start();
        Bundle(PathConfig.AppResPath + "/shaders.ab", ("assets/shaders/glow.shader", B("Shader \"Fx/Glow\" { }")),
            ("assets/shaders/Plain.shader", B("// no name line")));
        var builtin = new Shader { name = "Fx/Glow" };
        try
        {
            // done receives the caller's table as self and hands the bundle to ShaderUtil on the
            // second callback. c and b are cancelled before anything completes, so only a and d
            // are called, in request order.
            TestGame.Lua(@"
                got = {}
                local function done(self, res)
                    got[#got + 1] = self.name .. ' ' .. res.url
                    if #got == 2 then CS.Framework.ShaderUtil.SetResource(res) end
                end
                local a, b, c, d = { name = 'a' }, { name = 'b' }, { name = 'c' }, { name = 'd' }
                local resManager = CS.Game.LuaResManager
                resManager.SetDependenceData(CS.Framework.ABDependenceData())
                resManager.Load('shaders.ab', done, a)
                resManager.Load('shaders.ab', done, b)
                resManager.Load('shaders.ab', done, c)
                resManager.Cancel('shaders.ab', done, c)
                resManager.Load('shaders.ab', done, d)
                resManager.Cancel('shaders.ab', done, b)");
            // Lua numbers come back as double. Nothing is called until a frame runs.
            Assert.Equal(0.0, TestGame.Lua("return #got")[0]);
            TestGame.Frames(3);
            Assert.Equal(new object[] { "a shaders.ab", "d shaders.ab", null }, TestGame.Lua("return got[1], got[2], got[3]"));
            var shaders = ResCache.Find("shaders.ab");
            // The counter is 1 while ShaderUtil holds the bundle, and it drops to 0 once Clear
            // releases it.
            Assert.Equal(1, shaders.counter);
            Assert.Equal("Plain", ShaderUtil.Find("Plain").name);
            // Repeated finds return the same shader object.
            Assert.Same(ShaderUtil.Find("Fx/Glow"), ShaderUtil.Find("Fx/Glow"));
            Shader.builtin.Add(builtin);
            // Once a builtin shader with the same name exists, Find returns it instead of the
            // bundle's shader.
            Assert.Same(builtin, ShaderUtil.Find("Fx/Glow"));
            ShaderUtil.Clear();
            Assert.Equal(0, shaders.counter);
        }
        finally
        {
            Shader.builtin.Remove(builtin);
            ShaderUtil.Clear();
        }
    }

    [Fact]
    public void RemoteUrlsLoadByExtensionAndAFailedLoadIsRetried()
    {
        var www = TestGame.Start() + "/www";
        Directory.CreateDirectory(www);
        File.WriteAllText(www + "/a.txt", "text");
        File.WriteAllBytes(www + "/b.bytes", new byte[] { 1, 2, 3 });
        File.WriteAllBytes(www + "/c.png", Png(7, 9));
        File.WriteAllBytes(www + "/d.wav", Wav(1.5f));
        Bundle(www + "/e.ab", ("assets/x.txt", B("x")));
        // Binding port 0 makes the OS pick a free port. The probe stops at once so HttpListener
        // can take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        var server = new HttpListener();
        server.Prefixes.Add(url);
        server.Start();
        AsyncCallback serve = null;
        serve = ar =>
        {
            // Closing the server in finally makes a pending EndGetContext throw; these two
            // exception types are swallowed so the callback ends quietly.
            try
            {
                var context = server.EndGetContext(ar);
                // The listener is re-armed before this request is answered, so the next request is
                // accepted meanwhile.
                server.BeginGetContext(serve, null);
                var file = www + context.Request.Url.AbsolutePath;
                // A missing file gets status 404 and an empty body.
                var data = File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
                context.Response.StatusCode = File.Exists(file) ? 200 : 404;
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
            {
            }
        };
        server.BeginGetContext(serve, null);
        try
        {
            var got = new Dictionary<string, Resource>();
            var calls = 0;
            foreach (var name in new[] { "a.txt", "b.bytes", "c.png", "d.wav", "e.ab", "missing.txt" })
            {
                // Each result is stored under its file name. missing.txt is requested a second
                // time below with its own counting callback.
                ResManager.Instance.Load(url + name, r => got[name] = r);
            }
            ResManager.Instance.Load(url + "missing.txt", r => calls++);
            ResManager.Instance.Load($"file://{www}/a.txt", r => got["file"] = r);
            ResManager.Instance.Load($"file://{www}/none.txt", r => got["no file"] = r);
            // Eight results are expected: six HTTP names plus the two file URLs. The extra
            // missing.txt callback must also fire once.
            Until(() => got.Count == 8 && calls == 1);
            Assert.Equal("text", got["a.txt"].GetText());
            Assert.Equal(new byte[] { 1, 2, 3 }, got["b.bytes"].GetBytes());
            // The resource type follows the URL extension: text, bytes, texture, audio clip or
            // bundle.
            Assert.Equal((7, 9), (got["c.png"].GetAsset<Texture2D>().width, got["c.png"].GetAsset<Texture2D>().height));
            Assert.Equal(1.5f, got["d.wav"].GetAsset<AudioClip>().length);
            Assert.Equal("x", ((TextAsset)got["e.ab"].GetAsset<AssetBundle>().LoadAsset("assets/x.txt")).text);
            Assert.Equal("text", got["file"].GetText());
            // A 404 becomes the resource's error string, with the status line included.
            Assert.Equal("HTTP/1.1 404 Not Found", got["missing.txt"].error);
            Assert.Contains("none.txt", got["no file"].error);

            File.WriteAllText(www + "/missing.txt", "found");
            Resource retried = null;
            // The failed result isn't kept: loading the same URL again fetches anew and now gets
            // the file. The earlier callback count stays at 1.
            ResManager.Instance.Load(url + "missing.txt", r => retried = r);
            Until(() => retried != null);
            Assert.Equal((null, "found", 1), (retried.error, retried.GetText(), calls));
        }
        finally
        {
            server.Close();
        }
    }

    [Fact]
    public void MissingBundleFailingDependencyAndCancelledLoad()
    {
        var dir = TestGame.Start();
        Bundle(PathConfig.AppResPath + "/ui.ab", ("assets/ui/a.txt", B("a")));
        Bundle(PathConfig.AppResPath + "/fx.ab", ("assets/fx/b.txt", B("b")));
        var paths = new AssetPathData();
        paths.Set("assets/ui/a.txt", "ui.ab");
        paths.Set("assets/fx/b.txt", "fx.ab");
        // gone.txt and lost.txt are mapped to ui.ab but are absent from its zip.
        paths.Set("assets/ui/gone.txt", "ui.ab");
        paths.Set("assets/ui/lost.txt", "ui.ab");
        var dependences = new ABDependenceData();
        // fx.ab depends on ui.ab, which exists, and on a file URL that doesn't, so loading fx.ab
        // fails through its dependency.
        dependences.Set("fx.ab", new[] { "ui.ab", $"file://{dir}/gone.ab" });
        SetData(paths, dependences);

        Resource none = null;
        ResManager.Instance.Load("assets/none.txt", r => none = r, ResLoadType.Synchronize);
        // A path with no bundle entry fails at once with this message.
        Assert.Equal("can not find bundle name, url: assets/none.txt", none.error);
        // Listed, but not in its bundle.
        Resource gone = null, lost = null;
        ResManager.Instance.Load("assets/ui/gone.txt", r => gone = r, ResLoadType.Synchronize);
        ResManager.Instance.Load("assets/ui/lost.txt", r => lost = r);
        Until(() => lost != null);
        // The synchronous and asynchronous paths give the same message.
        Assert.Equal(("can not find asset in bundle, url: assets/ui/gone.txt", "can not find asset in bundle, url: assets/ui/lost.txt"), (gone.error, lost.error));

        Resource b = null;
        ResManager.Instance.Load("assets/fx/b.txt", r => b = r);
        Until(() => b != null);
        Assert.Contains("gone.ab", b.error);
        // The asset carries its bundle's error, and the failed bundle holds no asset.
        Assert.Equal(b.error, ResCache.Find("fx.ab").error);
        Assert.Null(ResCache.Find("fx.ab").GetAsset());

        var called = false;
        Action<Resource> callback = r => called = true;
        ResManager.Instance.Load("assets/ui/a.txt", callback);
        // Cancelling with the same callback before any frame runs keeps it from being called.
        ResManager.Instance.Cancel("assets/ui/a.txt", callback);
        TestGame.Frames(5);
        Assert.False(called);
        // The cached entry still exists but isn't done after five frames.
        Assert.False(ResCache.Find("assets/ui/a.txt").isDone);
    }
}
