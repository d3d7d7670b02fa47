using System.Collections.Generic;
using System.Linq;
using Framework;
using Game;
using UnityEngine;
using XLua;
using Xunit;

[Collection("Game")]
public class AudioTests
{
    /// <summary>Starts the game with a bundle of sounds (0.5 s and 1 s WAVs, a 1.045 s MP3) that AssetPathData knows.</summary>
    private static AudioManager StartWithSounds()
    {
        TestGame.Start();
        AudioListener.pause = false;
        ResourceTests.Bundle(PathConfig.AppResPath + "/audio.ab", ("assets/audio/short.wav", ResourceTests.Wav(0.5f)),
            ("assets/audio/long.wav", ResourceTests.Wav(1f)), ("assets/audio/music.mp3", Mp3(40)));
        var paths = new AssetPathData();
        paths.Set("assets/audio/short.wav", "audio.ab");
        paths.Set("assets/audio/long.wav", "audio.ab");
        paths.Set("assets/audio/music.mp3", "audio.ab");
        LuaResManager.SetAssetPathData(paths);
        LuaResManager.SetDependenceData(new ABDependenceData());
        return AudioManager.Instance;
    }

    /// <summary>Silent MPEG-1 Layer III frames (44.1 kHz, 128 kbps, mono) of 1152 samples each.</summary>
    private static byte[] Mp3(int frames)
    {
        var data = new byte[frames * 417];
        for (var at = 0; at < data.Length; at += 417)
        {
            new byte[] { 0xFF, 0xFB, 0x90, 0xC0 }.CopyTo(data, at);
        }
        return data;
    }

    private static AudioSource[] Playing(AudioManager audio) =>
        audio.GetComponents<AudioSource>().Where(s => s.isPlaying).ToArray();

    [Fact]
    public void AnMp3SoundCallsBackOnceItsLengthHasPassed()
    {
        var audio = StartWithSounds();
        var ended = new List<int>();
        var id = audio.PlaySound("assets/audio/music.mp3", ended.Add);
        TestGame.Frames(3);
        Assert.Equal(1.045f, Assert.Single(Playing(audio)).clip.length, 3);
        TestGame.Frames(48, 0.02f);
        Assert.Empty(ended);
        TestGame.Frames(10, 0.02f);
        Assert.Equal(new[] { id }, ended);
    }

    [Fact]
    public void PooledPlayersStoppingAndSettingsForLaterPlayers()
    {
        var audio = StartWithSounds();
        var ended = new List<int>();
        var first = audio.PlaySound("assets/audio/short.wav", ended.Add);
        TestGame.Frames(45);
        var sources = audio.GetComponents<AudioSource>().Length;
        var second = audio.PlaySound("assets/audio/short.wav", ended.Add);
        Assert.NotEqual(first, second);
        Assert.Equal(sources, audio.GetComponents<AudioSource>().Length);
        TestGame.Frames(45);
        Assert.Equal(new[] { first, second }, ended);

        // A player stops only once no callback holds it.
        ended.Clear();
        var held = audio.PlaySound("assets/audio/long.wav", ended.Add);
        TestGame.Frames(3);
        audio.StopAudio(held);
        audio.StopAudio(held, id => { });
        TestGame.Frames(2);
        Assert.Single(Playing(audio));
        audio.StopAudio(held, ended.Add);
        TestGame.Frames(2);
        Assert.Empty(Playing(audio));
        Assert.Empty(ended);

        audio.SetMute(true);
        audio.SetSoundVolume(0.25f);
        audio.PlaySound("assets/audio/long.wav");
        TestGame.Frames(3);
        var later = Assert.Single(Playing(audio));
        Assert.Equal((true, 0.25f), (later.mute, later.volume));
        audio.SetIsPause(true);
        TestGame.Frames(120);
        Assert.True(later.isPlaying);
        audio.SetIsPause(false);
        TestGame.Frames(65);
        Assert.False(later.isPlaying);

        audio.PlayBGM("assets/audio/short.wav");
        TestGame.Frames(3);
        var bgm = audio.GetComponents<AudioSource>()[0];
        TestGame.Frames(60);
        Assert.Equal((true, true, 0.5f), (bgm.isPlaying, bgm.mute, bgm.clip.length));
        audio.StopBGM("assets/audio/long.wav");
        Assert.True(bgm.isPlaying);
        audio.StopBGM("assets/audio/short.wav");
        Assert.False(bgm.isPlaying);

        var failed = audio.PlaySound("assets/audio/none.wav", ended.Add);
        TestGame.Frames(2);
        Assert.Equal(new[] { failed }, ended);
    }

    [Fact]
    public void AReusedWarnPlayerCallsOnlyItsOwnCallbacks()
    {
        var audio = StartWithSounds();
        var ended = new List<int>();
        var first = audio.PlayWarn("assets/audio/short.wav", ended.Add);
        TestGame.Frames(45);
        var second = audio.PlayWarn("assets/audio/short.wav");
        Assert.False(second.HasCompleteCallback());
        TestGame.Frames(45);
        Assert.Equal(new[] { first }, ended);
    }

    [Fact]
    public void LuaCallbackGetsItsTableFirst()
    {
        StartWithSounds();
        var id = System.Convert.ToInt32(TestGame.Lua(@"
            owner = {}
            function owner:done(id) owner.got = { self == owner, id } end
            return CS.Framework.AudioManager.Instance:PlaySound('assets/audio/short.wav', owner.done, owner)")[0]);
        TestGame.Frames(40);
        var got = TestGame.Lua("return owner.got[1], owner.got[2]");
        Assert.Equal(true, got[0]);
        Assert.Equal(id, System.Convert.ToInt32(got[1]));
    }
}
