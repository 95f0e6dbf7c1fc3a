/*
 * Checks the start screen's buttons and the music and sound settings kept in PlayerPrefs.
 * Play.Boot clears stored values, while Restart reloads the start scene and keeps them, so a
 * setting can be checked after the game starts again. Sound is observed through the shared
 * AudioSource: isPlaying for music and its oneShots list for effects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartSceneTests
{
    // Starts the game again as a player does, keeping what PlayerPrefs holds.
    static void Restart()
    {
        // No PlayerPrefs.DeleteAll here, unlike Play.Boot.
        Engine.Reset();
        Scenes.Register();
        Engine.LoadScene("StartScene");
        Engine.Step(Program.SettleFrames);
    }

    static AudioSource Audio => AudioPlay.instance.audio;

    [Fact]
    public void PlayOpensTheLevelList()
    {
        Play.Boot();
        Program.Run("click Play");
        Assert.Equal("LevelScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void MusicTurnsTheMusicOffAndOn()
    {
        Play.Boot();
        Assert.True(Audio.isPlaying);
        Assert.Null(Play.Find("MusicOff"));

        Program.Run("click Music");
        // Turning music off stores 1; a stored 0 means on.
        Assert.Equal(1, Common.GetIntVal(Common.KEY_MUSIC_ON));
        Assert.NotNull(Play.Find("MusicOff"));
        Assert.False(Audio.isPlaying);

        Restart();
        Assert.NotNull(Play.Find("MusicOff"));
        Assert.False(Audio.isPlaying);

        Program.Run("click Music");
        Assert.Equal(0, Common.GetIntVal(Common.KEY_MUSIC_ON));
        Assert.Null(Play.Find("MusicOff"));
        Assert.True(Audio.isPlaying);
    }

    [Fact]
    public void SoundTurnsTheEffectsOffAndOn()
    {
        Play.Boot();
        Program.Run("click Sound");
        Assert.Equal(1, Common.GetIntVal(Common.KEY_AUDIO_ON));
        Assert.NotNull(Play.Find("SoundOff"));
        // Counted first, so that only effects played after sound was turned off are compared.
        int played = Audio.oneShots.Count;
        Common.PlayClick();
        Assert.Equal(played, Audio.oneShots.Count);

        Program.Run("click Sound");
        Assert.Equal(0, Common.GetIntVal(Common.KEY_AUDIO_ON));
        Assert.Null(Play.Find("SoundOff"));
        played = Audio.oneShots.Count;
        Program.Run("click Play");
        // Exactly one one-shot is added since the count, and it is the click.
        Assert.Equal("clickClip", Assert.Single(Audio.oneShots.GetRange(played, Audio.oneShots.Count - played)).name);
    }

    // A stored 0 (or nothing stored) means on, any other value off; every Common.Play* obeys it.
    [Fact]
    public void StoredFlagsAreOnOnlyAtZero()
    {
        Play.Boot();
        Common.SetIntVal(Common.KEY_MUSIC_ON, 2);
        Common.SetIntVal(Common.KEY_AUDIO_ON, -1);
        Restart();
        Assert.NotNull(Play.Find("MusicOff"));
        Assert.NotNull(Play.Find("SoundOff"));
        Assert.False(Audio.isPlaying);
        // Every public Common method whose name starts with Play, each called with no arguments.
        List<MethodInfo> effects = typeof(Common).GetMethods().Where(m => m.Name.StartsWith("Play")).ToList();
        Assert.Equal(10, effects.Count);
        effects.ForEach(m => m.Invoke(null, null));
        Assert.Empty(Audio.oneShots);

        Common.SetIntVal(Common.KEY_AUDIO_ON, 0);
        effects.ForEach(m => m.Invoke(null, null));
        // With effects on, the ten calls give ten distinct clip names.
        Assert.Equal(10, Audio.oneShots.Select(c => c.name).Distinct().Count());

        // From the stored 2, one click turns music on and stores 0.
        Program.Run("click Music");
        Assert.Equal(0, Common.GetIntVal(Common.KEY_MUSIC_ON));
        Assert.True(Audio.isPlaying);
    }
}
