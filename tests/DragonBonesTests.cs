/*
 * Checks DragonBones data loading: a synchronous and an asynchronous parser given JSON and a
 * hand-built binary form, and the resource manager loading a prefab and a data asset from one zip
 * bundle. Binary builds the byte form. FramesUntil steps game frames while the parse thread works.
 * The last test shows that a data asset loaded next to a prefab reuses the parse the prefab
 * started instead of parsing again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using DragonBones;
using Framework;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in the xUnit "Game" collection never run in parallel with one another, which matters
/// because they share the running game, ResManager.Instance and the factory.
/// </summary>
[Collection("Game")]
public class DragonBonesTests
{
    private const string HeroJson = "{\"name\":\"hero\",\"armature\":[]}";

    /// <summary>The binary format: "DBDT", version, the JSON part's length (little-endian), the JSON, binary arrays.</summary>
    private static byte[] Binary(string json)
    {
        var text = Encoding.UTF8.GetBytes(json);
        // For HeroJson the UTF-8 text is 29 bytes, so the result is 4 magic + 4 version + 4 length
        // + 29 JSON + 4 trailing = 45 bytes. The length field lets a reader find where the JSON
        // ends and the binary arrays begin.
        return Encoding.ASCII.GetBytes("DBDT").Concat(new byte[] { 3, 0, 0, 0 }).Concat(BitConverter.GetBytes(text.Length))
            .Concat(text).Concat(new byte[] { 0, 1, 2, 3 }).ToArray();
    }

    /// <summary>Runs frames, giving the parse thread time, until the condition holds.</summary>
    private static void FramesUntil(Func<bool> done)
    {
        // The loop runs at most 500 rounds of a 2 ms sleep plus one frame, so it gives up after
        // about a second or more. The final Assert reports a timeout as a failure rather than a
        // hang.
        for (var i = 0; i < 500 && !done(); i++)
        {
            Thread.Sleep(2);
            TestGame.Frames(1);
        }
        Assert.True(done());
    }

    [Fact]
    public void SyncParserReadsJsonAndBinaryAndCompletesOnce()
    {
        // The same parser must handle both the text asset and the binary asset built from the same
        // JSON.
        foreach (var asset in new[] { new TextAsset(HeroJson), new TextAsset(Binary(HeroJson)) })
        {
            var events = new List<DragonBonesData>();
            var parser = new DragonBonesDataSyncParser();
            parser.completeEvent += events.Add;
            // Parse fires completeEvent exactly once before it returns. The data's name comes from
            // this first argument, not from the JSON's own "hero".
            var data = parser.Parse("hero_ske", asset, 1f);
            Assert.Equal(new[] { data }, events);
            Assert.Equal("hero_ske", data.name);
        }
    }

    [Fact]
    public void AsyncParserCompletesOnALaterFrame()
    {
        TestGame.Start();
        var events = new List<DragonBonesData>();
        var parser = new DragonBonesDataAsyncParser();
        parser.completeEvent += events.Add;
        var frame = Time.frameCount;
        // The async parser returns null at once and delivers its result only through
        // completeEvent.
        Assert.Null(parser.Parse("hero", new TextAsset(Binary(HeroJson)), 1f));
        Assert.Empty(events);
        FramesUntil(() => events.Count > 0);
        // A later frame number proves the completion was delivered by the frame loop, not inside
        // Parse.
        Assert.True(Time.frameCount > frame);
        Assert.Equal("hero", events.Single().name);
        // Further frames must not raise the event a second time.
        TestGame.Frames(2);
        Assert.Single(events);

        // Data that fails to parse still completes, with null.
        var bad = new DragonBonesDataAsyncParser();
        bad.completeEvent += events.Add;
        // "[1]" is a JSON array where an object is expected.
        bad.Parse("bad", new TextAsset("[1]"), 1f);
        FramesUntil(() => events.Count > 1);
        Assert.Null(events[1]);
    }

    [Fact]
    public void ResManagerLoadsPrefabsAndDataAfterTheirDataIsParsed()
    {
        TestGame.Start();
        // Component template: % is replaced by a data asset name, so an armature points at
        // hero.asset or mage.asset.
        var armature = "{\"type\":\"DragonBones.UnityArmatureComponent\",\"fields\":{\"unityData\":\"Assets/Res/%.asset\"}}";
        // mage uses the binary form, so both formats go through the bundle path. Team has A
        // (active), B (inactive) and C (inactive, holding D); A and B point at hero.asset, and D
        // points at mage.asset.
        var entries = new Dictionary<string, byte[]>
        {
            ["Assets/Res/hero.json"] = Encoding.UTF8.GetBytes(HeroJson),
            ["Assets/Res/mage.bytes"] = Binary(HeroJson.Replace("hero", "mage")),
            ["Assets/Res/hero.asset"] = Encoding.UTF8.GetBytes("{\"type\":\"DragonBones.UnityDragonBonesData\",\"fields\":{\"dataName\":\"hero\",\"dragonBonesJSON\":\"Assets/Res/hero.json\"}}"),
            ["Assets/Res/mage.asset"] = Encoding.UTF8.GetBytes("{\"type\":\"DragonBones.UnityDragonBonesData\",\"fields\":{\"dataName\":\"mage\",\"dragonBonesJSON\":\"Assets/Res/mage.bytes\"}}"),
            ["Assets/Res/team.prefab"] = Encoding.UTF8.GetBytes(("{\"name\":\"Team\",\"children\":[{\"name\":\"A\",\"components\":[" + armature.Replace("%", "hero") +
                "]},{\"name\":\"B\",\"active\":false,\"components\":[" + armature.Replace("%", "hero") + "]},{\"name\":\"C\",\"active\":false,\"children\":[{\"name\":\"D\",\"components\":[" +
                armature.Replace("%", "mage") + "]}]}]}")),
        };
        Directory.CreateDirectory(PathConfig.AppResPath);
        using (var zip = ZipFile.Open(Path.Combine(PathConfig.AppResPath, "team.ab"), ZipArchiveMode.Create))
        {
            foreach (var entry in entries)
            {
                using (var stream = zip.CreateEntry(entry.Key).Open())
                {
                    stream.Write(entry.Value, 0, entry.Value.Length);
                }
            }
        }
        // Fresh tables: every entry's path maps to team.ab, and no bundle has dependencies.
        ResManager.Instance.assetPathData = new AssetPathData();
        ResManager.Instance.abDependenceData = new ABDependenceData();
        foreach (var path in entries.Keys)
        {
            ResManager.Instance.assetPathData.Set(path, "team.ab");
        }

        // On success each data must already be held by the factory, which then answers at once.
        Func<UnityDragonBonesData, DragonBonesData> heldNow = unityData =>
        {
            DragonBonesData held = null;
            // held is set only if the callback runs before LoadDataAsync returns; otherwise
            // heldNow yields null.
            ExtendUnityFactory.factory.LoadDataAsync(unityData, d => held = d);
            return held;
        };
        Resource team = null, hero = null;
        UnityArmatureComponent[] armatures = null;
        DragonBonesData teamHero = null, teamMage = null, assetHero = null;
        ResManager.Instance.Load("Assets/Res/team.prefab", r =>
        {
            team = r;
            // Passing true includes inactive children, so B and D are found too. In the order A,
            // B, D, indexes 0 and 2 hold hero and mage.
            armatures = r.GetAsset<GameObject>().GetComponentsInChildren<UnityArmatureComponent>(true);
            teamHero = heldNow(armatures[0].unityData);
            teamMage = heldNow(armatures[2].unityData);
        }, ResLoadType.Asynchronize);
        ResManager.Instance.Load("Assets/Res/hero.asset", r =>
        {
            hero = r;
            assetHero = heldNow(r.GetAsset<UnityDragonBonesData>());
        }, ResLoadType.Asynchronize);
        // Both loads are asynchronous, so frames run until both callbacks have fired.
        FramesUntil(() => team != null && hero != null);
        Assert.Equal(3, armatures.Length);
        // A and B name the same asset path, so they receive one shared UnityDragonBonesData.
        Assert.Same(armatures[0].unityData, armatures[1].unityData);
        Assert.Equal("hero", teamHero.name);
        Assert.Equal("mage", teamMage.name);
        // The data asset waited for the prefab's parse of "hero": one parse, one data object.
        Assert.Same(teamHero, assetHero);
    }
}
