using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void BootShowsTheMenuWithMusicAndTheFirstWorldOpen()
    {
        Run("wait 3");
        Assert.Equal("main", Host.SceneName);
        Assert.Contains("CrystalCount: 0", Show());
        Assert.Equal("music_main", SFAudioHelper.GetInstance().MusicPlayer.Audio.clip.name);
        Assert.True(SFAudioHelper.GetInstance().MusicPlayer.Audio.isPlaying);
        Assert.False(Shop.Worlds[0].Locked);
        Assert.True(Shop.Worlds[1].Locked);
        Assert.False(Find("Fader"));
    }
}
