/*
 * Boot, first-play and gallery behaviour is driven through scripted Run steps (waits, clicks, taps
 * and keys), with assertions made on the current scene, the text returned by Show, found objects,
 * shop state and saved prefs. Each test starts from the main menu after a three second wait.
 * Together they cover the menu music and world locks, the intro shown on first play, activating or
 * winning skins and trails, wearing the active skin in a level, and the options and quit prompt.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void BootShowsTheMenuWithMusicAndTheFirstWorldOpen()
    {
        Run("wait 3");
        Assert.Equal("main", Host.SceneName);
        Assert.Contains("PlayLabel: Play", Show());
        Assert.Equal("music_main", SFAudioHelper.GetInstance().MusicPlayer.Audio.clip.name);
        Assert.True(SFAudioHelper.GetInstance().MusicPlayer.Audio.isPlaying);
        Assert.False(Shop.Worlds[0].Locked);
        Assert.True(Shop.Worlds[1].Locked);
        Assert.False(Find("Fader"));
    }

    [Fact]
    public void TheFirstPlayShowsTheIntroWhoseEndLoadsTheFirstLevel()
    {
        // No played_intro pref is set here, so Play opens the Intro scene instead of the world
        // map.
        Run("wait 3", "click PlayButton", "wait 2");
        Assert.Equal("Intro", Host.SceneName);
        var skip = Find<CanvasGroup>("SkipButton");
        // The skip button starts hidden at alpha 0, a tap shows it within half a second, and it
        // hides again two seconds later.
        Assert.Equal(0, skip.alpha);
        Run("tap", "wait 0.5");
        Assert.Equal(1, skip.alpha);
        Run("wait 2");
        Assert.Equal(0, skip.alpha);
        // When the intro runs out it loads level_1_1 and records played_intro as 1.
        Run("wait 12");
        Assert.Equal("level_1_1", Host.SceneName);
        Assert.Equal(1, Pref("played_intro"));
    }

    [Fact]
    public void TheGalleryActivatesAnOpenTileAndOffersTheLotteryForALockedOne()
    {
        Run("wait 3");
        Shop.AddItemAmount(SFItemType.TigerSkinTokens, 5);
        Run("click SkinsButton", "wait 1");
        var tokens = Show().Split('\n').Where(l => l.Contains("Tokens:")).ToArray();
        // Only the first tile counts tiger tokens, so it reads 5/5 while the other three stay at
        // 0/5.
        Assert.Equal(new[] { "  Tokens: 5/5", "  Tokens: 0/5", "  Tokens: 0/5", "  Tokens: 0/5" }, tokens);
        Assert.True(Find("SkinTile").GetComponent<SFSkinPanel>().ActivatedImage.enabled);

        // A "#n" suffix picks the n-th matching tile, and activating the second one turns the
        // first one's activated image off.
        Run("click SkinTile#2", "wait 1");
        Assert.True(Shop.UnlockableItems[1].Activated);
        Assert.False(Shop.UnlockableItems[0].Activated);
        Assert.False(Find("SkinTile").GetComponent<SFSkinPanel>().ActivatedImage.enabled);

        // The third tile has no tokens, so clicking it shows the cake game offer instead of
        // activating it, and OK loads CakeGame.
        Run("click SkinTile#3", "wait 1");
        Assert.False(Shop.UnlockableItems[2].Activated);
        Assert.Contains("Message: Win tokens in the cake game", Show());
        Run("click OkButton", "wait 3");
        Assert.Equal("CakeGame", Host.SceneName);
    }

    [Fact]
    public void ATileCanBeActivatedWhenNoneOfItsKindIs()
    {
        // Clearing Trail_0_activated leaves no trail active, so clicking the trail tile activates
        // item 3.
        PlayerPrefs.SetInt("Trail_0_activated", 0);
        Run("wait 3", "click SkinsButton", "wait 1", "click TrailTile", "wait 1");
        Assert.True(Shop.UnlockableItems[3].Activated);
    }

    [Fact]
    public void TheActiveSkinIsWornInLevels()
    {
        Run("wait 3");
        // Five panda tokens let the third tile activate here, unlike at zero tokens above, and the
        // level's cat material then uses the panda texture.
        Shop.AddItemAmount(SFItemType.PandaSkinTokens, 5);
        Run("click SkinsButton", "wait 1", "click SkinTile#3", "wait 1", "click CloseGalleryButton", "wait 1");
        Run("click PlayButton", "wait 2", "click SkipButton", "wait 3");
        Assert.Equal("panda_main", Content.CatMain.GetTexture("_MTex").name);
    }

    [Fact]
    public void OptionsCloseAndTheBackKeyAsksBeforeQuitting()
    {
        Run("wait 3", "click OptionsButton", "wait 1");
        Assert.NotNull(Find("Options"));
        Run("click CloseOptionsButton", "wait 1");
        Assert.Null(Find("Options"));

        // Escape asks before quitting: Cancel closes the message without quitting, while a second
        // Escape followed by OK sets QuitRequested.
        Run("key Escape", "wait 1");
        Assert.Contains("Message: Do you want to quit?", Show());
        Run("click CancelButton", "wait 1");
        Assert.Null(Find("MessageWindow"));
        Assert.False(Host.QuitRequested);
        Run("key Escape", "wait 1", "click OkButton");
        Assert.True(Host.QuitRequested);
    }
}
