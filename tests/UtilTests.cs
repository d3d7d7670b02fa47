/*
 * Checks the game's utility code, mostly without a booted game. It covers QR texture creation read
 * back with a ZXing decoder, MD5 text hashing, directory copying, path and URL helpers and
 * PathConfig set-up. It also covers list and delegate helpers, asset and storage types found from
 * a path, ObjectPool reuse and component helpers. Tests that touch configured paths or the scene
 * call TestGame.Start first, so their folders and objects belong to a fresh world.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Framework;
using Game;
using UnityEngine;
using Xunit;
using ZXing;

[Collection("Game")]
public class UtilTests
{
    /// <summary>
    /// Records what the pool does to it: Retain stores the arguments, and Release and Dispose count
    /// their calls.
    /// </summary>
    private class Item : IPoolable, Framework.IDisposable
    {
        public object[] args;
        public int releases, disposes;

        public void Retain(params object[] args) => this.args = args;

        public void Release() => releases++;

        public void Dispose() => disposes++;
    }

    /// <summary>
    /// A component type nothing else adds, so any instance found came from the helpers under test.
    /// </summary>
    private class Marker : MonoBehaviour
    {
    }

    [Fact]
    public void QRTextureDecodesBackToTheValue()
    {
        // The value mixes ASCII and non-ASCII characters, so the round trip also checks the text
        // encoding.
        const string value = "https://example.com/?q=二维码";
        var texture = ZXingUtil.CreateQRTexture(value, 240, 200);
        Assert.Equal((240, 200), (texture.width, texture.height));
        var pixels = texture.GetPixels32();
        var rgb = new byte[pixels.Length * 3];
        for (var i = 0; i < pixels.Length; i++)
        {
            // Texture rows run from the bottom; the reader's from the top.
            var p = pixels[(199 - i / 240) * 240 + i % 240];
            rgb[i * 3] = p.r;
            rgb[i * 3 + 1] = p.g;
            rgb[i * 3 + 2] = p.b;
        }
        var source = new RGBLuminanceSource(rgb, 240, 200, RGBLuminanceSource.BitmapFormat.RGB24);
        // If nothing decodes, the null result fails the comparison instead of throwing.
        Assert.Equal(value, new BarcodeReaderGeneric().Decode(source)?.Text);
    }

    [Fact]
    public void MD5HashesGb2312Bytes()
    {
        // The digest comes back as 32 lowercase hex digits.
        Assert.Equal("5d41402abc4b2a76b9719d911017c592", MD5Util.Encode("hello"));
        // MD5 of the gb2312 bytes d6 d0 ce c4 (UTF-8 would give a7bac223...).
        Assert.Equal("bcce109775e8e1972e9f5fcda3e12895", MD5Util.Encode("中文"));
    }

    [Fact]
    public void CopyDirectoryCopiesSubfoldersAndOverwrites()
    {
        var source = TestGame.TempDir();
        var dest = TestGame.TempDir();
        Directory.CreateDirectory(source + "/sub/deeper");
        Directory.CreateDirectory(source + "/empty");
        File.WriteAllText(source + "/a.txt", "new a");
        File.WriteAllText(source + "/sub/deeper/b.txt", "b");
        File.WriteAllText(dest + "/a.txt", "old a");
        File.WriteAllText(dest + "/kept.txt", "kept");
        // dest already holds files: a.txt is overwritten, kept.txt is left alone, and the empty
        // source folder is not copied.
        DirectoryUtil.CopyDirectory(source, dest);
        Assert.Equal("new a", File.ReadAllText(dest + "/a.txt"));
        Assert.Equal("b", File.ReadAllText(dest + "/sub/deeper/b.txt"));
        Assert.Equal("kept", File.ReadAllText(dest + "/kept.txt"));
        Assert.False(Directory.Exists(dest + "/empty"));
    }

    [Fact]
    public void PathUtilMakesFoldersAndTellsPathsApart()
    {
        var dir = TestGame.Start();
        // The last path part is taken as a file name: only its folders are made.
        PathUtil.CreateDirectory(dir + "/x/y/file.txt");
        Assert.True(Directory.Exists(dir + "/x/y"));
        Assert.False(File.Exists(dir + "/x/y/file.txt"));

        PathConfig.SetupPath("1.0");
        // With no local copy the bundle path points into the app's Res folder; once the file
        // exists under LocalResPath, that path wins.
        Assert.Equal(Path.Combine(PathConfig.AppResPath, "ui.ab"), PathUtil.GetBundlePath("ui.ab"));
        Directory.CreateDirectory(PathConfig.LocalResPath);
        File.WriteAllText(PathConfig.LocalResPath + "/ui.ab", "");
        Assert.Equal(Path.Combine(PathConfig.LocalResPath, "ui.ab"), PathUtil.GetBundlePath("ui.ab"));

        Assert.Equal("a.com/x", PathUtil.GetUrlWithoutHttp("http://a.com/x"));
        Assert.Equal("a.com/x", PathUtil.GetUrlWithoutHttp("https://a.com/x"));
        // Only http and https prefixes are stripped; file URLs come back unchanged.
        Assert.Equal("file:///a/x", PathUtil.GetUrlWithoutHttp("file:///a/x"));
        Assert.Equal(new[] { true, true, false, false },
            new[] { "http://a", "https://a", "file:///a", "/a/http://" }.Select(PathUtil.IsHttpFilePath));
        Assert.Equal(new[] { true, true, false, false },
            new[] { "file:///a", "jar:file:///a!/b", "http://a", "/a" }.Select(PathUtil.IsAppFilePath));
    }

    [Fact]
    public void SetupPathFillsTheLocalPathsOnce()
    {
        TestGame.Start();
        var cache = PathConfig.AppCache;
        PathConfig.SetupPath("1.0");
        PathConfig.SetupPath("2.0");
        // The second call changes nothing; the first filled TestGame.Start's format strings with
        // AppCache and 1.0.
        Assert.Equal(new[] { cache + "/1.0", cache + "/1.0/Res", cache + "/1.0/Lua", "file:///" + cache + "/1.0" },
            new[] { PathConfig.LocalPath, PathConfig.LocalResPath, PathConfig.LocalProgramPath, PathConfig.LocalFileUrl });
    }

    [Fact]
    public void CommonUtilShufflesUniformsAndInvokesSafely()
    {
        var list = Enumerable.Range(0, 50).ToList();
        list.Shuffle();
        Assert.Equal(Enumerable.Range(0, 50), list.OrderBy(i => i));
        // With fifty elements an unchanged order has a chance of 1 in 50!, so this fails only by
        // extreme chance.
        Assert.NotEqual(Enumerable.Range(0, 50), list);

        // Every backslash becomes a forward slash and the existing slash is kept, giving a double
        // slash.
        Assert.Equal("a/b//c/", @"a\b\/c\".Uniform());

        var calls = 0;
        ((Action)null).SafeInvoke();
        ((Action<int>)null).SafeInvoke(1);
        ((Action)(() => calls++)).SafeInvoke();
        ((Action<int>)(n => calls += n)).SafeInvoke(10);
        // Null delegates are skipped without an exception; the two real calls add 1 and 10.
        Assert.Equal(11, calls);
    }

    [Fact]
    public void AssetAndStorageTypesFollowThePath()
    {
        // Compared as text: Mono's xunit reads enum arrays back as ints.
        var paths = new[] { "a/b.ab", "b.png", "c.JPG", "d.prefab", "e.unity", "f.bytes", "g.mp3", "h.mp4", "i.asset", "j.mat", "k" };
        // c.JPG maps to Text, not Texture, as does a name with no extension; .unity counts as
        // Prefab.
        Assert.Equal("AssetBundle Texture Text Prefab Prefab Bytes AudioClip VideoClip Asset Material Text",
            string.Join(" ", paths.Select(AssetTypeUtil.GetAssetType)));
        Assert.Equal("Remote Remote Remote Remote Local", string.Join(" ",
            new[] { "http://a/b.ab", "https://a", "file:///a/b.ab", "jar:file:///a!/b", "/a/b.ab" }.Select(ResStorageTypeUtil.GetResStorageType)));
    }

    [Fact]
    public void ObjectPoolReusesReleasedItems()
    {
        var pool = new ObjectPool<Item>();
        var first = pool.Retain(1, "a");
        Assert.Equal(new object[] { 1, "a" }, first.args);
        // Release calls the item's own Release and keeps the item for reuse.
        pool.Release(first);
        var again = pool.Retain();
        Assert.Same(first, again);
        // The reused item was released once and got the new, empty argument list.
        Assert.Equal((1, 0), (again.releases, again.args.Length));
        // The pool held one item, so this Retain makes a new one.
        Assert.NotSame(first, pool.Retain());
        pool.Release(again);
        // Clear disposes the pooled item, and afterwards Retain builds a fresh one.
        pool.Clear();
        Assert.Equal(1, again.disposes);
        Assert.NotSame(again, pool.Retain());
    }

    [Fact]
    public void ComponentsAreAddedOnlyOnce()
    {
        TestGame.Start();
        var go = new GameObject("holder");
        var child = new GameObject("child");
        child.transform.SetParent(go.transform);
        // The Transform overload reaches the same GameObject; isNew tells whether the component
        // was just added.
        var marker = MonoBehaviourGetter<Marker>.Get(go.transform, out var isNew);
        Assert.True(isNew);
        Assert.Same(marker, MonoBehaviourGetter<Marker>.Get(go));
        Assert.Same(marker, MonoBehaviourGetter<Marker>.Get(go, out isNew));
        Assert.False(isNew);
        Assert.Same(MonoBehaviourGetter<Marker>.Get(child), MonoBehaviourGetter<Marker>.Get(child.transform));
        GameObjectUtil.AddComponent(go, typeof(Marker));
        GameObjectUtil.AddComponent(child, typeof(Camera));
        // Adding a type the object already has does not add another.
        GameObjectUtil.AddComponent(child, typeof(Camera));
        Assert.Single(go.GetComponents<Marker>());
        Assert.Single(child.GetComponents<Camera>());
        // The true argument also sets the layer on children.
        GameObjectUtil.SetLayer(go, 5, true);
        Assert.Equal((5, 5), (go.layer, child.layer));
    }
}
