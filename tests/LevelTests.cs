/*
 * Plays world 1's levels from the world map and checks how a level ends: the goal's score, stars
 * and rewards, and the revive dialog after a fall, an idle cat or a trap. It also covers pausing,
 * the trajectory boost and the unlocking of world 2. Enter leaves the cat holding the level's
 * GrabPoint, where the drag commands that launch it start. The assertions read player prefs, the
 * show output, Time.timeScale and the log.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
    /// <summary>World 1's level, entered from the world map as a returning player; level 1 goes through the intro.</summary>
    internal static void Enter(int level)
    {
        // Marking the earlier levels finished opens the level's button; level 1 still shows its
        // intro, which is skipped.
        PlayerPrefs.SetInt("played_intro", 1);
        for (int i = 1; i < level; i++) PlayerPrefs.SetInt("level_1_" + i + "_finished", 1);
        Run("wait 3", "click PlayButton", "wait 2", "click WorldPanel", "wait 2", "click LevelButton#" + level, "wait 2");
        if (level == 1) Run("click SkipButton", "wait 3");
        Assert.Equal("level_1_" + level, Host.SceneName);
        // Afterwards the cat holds the GrabPoint, where the tests' drags start.
        Run("click MapContinueButton", "tap GrabPoint", "wait 1");
    }

    static SFPlayer Player => Find<SFPlayer>("Player");
    /// <summary>
    /// True while a ReviveDialog object exists.
    /// </summary>
    static bool ReviveOpen => Find("ReviveDialog") != null;

    [Fact]
    public void LaunchingIntoTheGoalWinsAndOnlyABetterRunIsRewarded()
    {
        Enter(1);
        Assert.Same(Find("GrabPoint").transform, Player.grabbed);
        Run("drag Player -4 -2", "wait 4");
        Assert.True(Logged("catcake"));
        Assert.Contains("Score: 6000", Show());
        // 6000 = 3000 + 3 × 1000, which the shown score must match.
        Assert.Equal(3000 + (2 * 2 - 1) * 1000, SFUI._score);
        Assert.Equal(3, Pref("level_1_1_stars"));
        Assert.Equal(1, Pref("level_1_1_finished"));
        // The first win pays 15 tokens and 3 crystals; the equal rerun below must leave both
        // unchanged.
        Assert.Equal(15, Pref("item_Tokens"));
        Assert.Equal(3, Pref("item_Crystals"));
        Assert.True(Logged("Kochava: TutorialComplete"));

        Run("click RetryButton", "wait 2", "click MapContinueButton", "tap GrabPoint", "wait 1", "drag Player -4 -2", "wait 4");
        Assert.Equal("level_1_1", Host.SceneName);
        Assert.Equal(15, Pref("item_Tokens"));
        Assert.Equal(3, Pref("item_Crystals"));

        Run("click EndLevelContinueButton", "wait 3");
        Assert.Equal("world_1", Host.SceneName);
        var show = Show();
        Assert.Contains("OpenLevel: 2", show);
        // Three stars out of the world's total of 30.
        Assert.Contains("Stars: 3/30", show);
    }

    [Fact]
    public void FallingOrIdlingOpensTheReviveDialogAndReviveRestoresTheCatAndTheCart()
    {
        Enter(3);
        // Launched down and to the left, the cat falls below y = −40 within ten seconds.
        Run("drag Player -5 -2.5", "wait 10");
        Assert.True(Player.transform.position.y < -40);
        Run("click ReviveButton", "wait 1");
        Assert.True(Player.transform.position.y > -40);
        // A small drag leaves the cat idle, and five seconds of that open the revive dialog again.
        Run("drag Player 0 1", "wait 5");
        Assert.True(ReviveOpen);
        Run("click ReviveButton", "wait 3");
        Assert.False(ReviveOpen);
        Assert.Same(Find("GrabPoint").transform, Player.grabbed);

        var cart = Object.FindObjectOfType<SFCart>();
        // This launch lands the cat in the cart, which frees the cart's constraints and spins its
        // wheel.
        Run("drag Player 4 -2", "wait 3");
        Assert.True(Logged("ENTERED"));
        Assert.Equal(RigidbodyConstraints2D.None, cart.Rig.constraints);
        Assert.NotEqual(0, cart.Wheel1.angularVelocity);
        Assert.False(ReviveOpen);
        // Three more seconds open the revive dialog with time stopped; revive refreezes the cart's
        // X position, stops its wheel and gives the cat its grab point back.
        Run("wait 3");
        Assert.True(ReviveOpen);
        Assert.Equal(0, Time.timeScale);
        Run("click ReviveButton", "wait 1");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(RigidbodyConstraints2D.FreezePositionX, cart.Rig.constraints);
        Assert.Equal(0, cart.Wheel1.angularVelocity);
        Assert.Same(Find("GrabPoint").transform, Player.grabbed);
    }

    [Fact]
    public void ATrapOpensTheReviveDialogAndGivingUpReturnsToTheLevelSelection()
    {
        Enter(2);
        // In level 2 this small drag ends in a trap.
        Run("drag Player 0 1", "wait 3");
        Assert.True(ReviveOpen);
        Assert.Equal(0, Time.timeScale);
        Run("click GiveUpButton", "wait 3");
        Assert.Equal("world_1", Host.SceneName);
        Assert.Equal(1, Time.timeScale);
        // Giving up leaves the level unfinished.
        Assert.Equal(0, Pref("level_1_2_finished"));
    }

    [Fact]
    public void PausingStopsTimeAndLowersTheMusicUntilResumedRestartedOrLeft()
    {
        Enter(6);
        var music = SFAudioHelper.GetInstance().MusicPlayer.Audio;
        Run("click PauseButton", "wait 1");
        Assert.NotNull(Find("PauseWindow"));
        Assert.Equal(0, Time.timeScale);
        // Pausing stops time and lowers the music to a quarter of its volume.
        Assert.Equal(0.25f, music.volume);
        Run("click ResumeButton", "wait 1");
        Assert.Null(Find("PauseWindow"));
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(1, music.volume);

        var player = Player;
        // Escape also opens the pause window; restarting reloads the level, so the old player is
        // destroyed and compares false.
        Run("key Escape", "wait 1", "click RestartButton", "wait 3");
        Assert.Equal("level_1_6", Host.SceneName);
        Assert.False(player);
        Run("key Escape", "wait 1", "click ExitButton", "wait 3");
        Assert.Equal("world_1", Host.SceneName);
        Run("wait 1");
        // Leaving through the pause menu restores full volume on the world map.
        Assert.Equal(1, music.volume);
    }

    [Fact]
    public void TheTrajectoryBoostShowsTheWholePathAndALaunchSpendsIt()
    {
        PlayerPrefs.SetInt("item_Trajectory", 1);
        Enter(5);
        Assert.NotNull(Find("TrajectoryGlow"));
        Assert.Contains("TrajectoryCount: 1", Show());
        Run("click TrajectoryButton", "wait 1");
        Assert.Null(Find("TrajectoryGlow"));

        // The pointer is driven step by step rather than by a drag command, so the indicators can
        // be counted while the drag is held.
        var start = Player.transform.position;
        Host.PointerDown(Camera.main.WorldToScreenPoint(start));
        Host.Frame();
        Host.PointerMove(Camera.main.WorldToScreenPoint(start + new Vector3(-4, -2)));
        Host.Run(0.5f);
        // With the boost the whole path shows as 40 active indicators.
        Assert.Equal(40, Host.Objects().Count(g => g.activeInHierarchy && (g.name == "Indicator" || g.name == "Indicator(Clone)")));
        Host.PointerUp();
        Run("wait 1");
        // Releasing launches the cat and spends the only trajectory item, which leaves the boost
        // button inactive and not interactable.
        Assert.Equal(0, Pref("item_Trajectory"));
        Assert.Contains("TrajectoryCount: 0", Show());
        var boost = Find<SFConsumableButton>("TrajectoryButton");
        Assert.False(boost.Activated);
        Assert.False(boost.ActivateButton.interactable);
    }

    [Fact]
    public void TwentyEightStarsOpenTheNextWorldAndThreeEverywhereMakeAPerfectWorld()
    {
        // Levels 1 to 9 at three stars each make 27, and level 10's win brings the total past the
        // 28 needed for world 2, with three stars on every level for the perfect-world
        // achievement.
        for (int i = 1; i < 10; i++) PlayerPrefs.SetInt("level_1_" + i + "_stars", 3);
        Enter(10);
        Run("drag Player -4 -2", "wait 4");
        Assert.False(Shop.Worlds[1].Locked);
        Assert.Contains("UnlockedWorldName: Autumn Leaves", Show());
        Assert.Equal(1, Pref("achievement_explorer"));
        Assert.Equal(1, Pref("achievement_perfect_world"));
        Assert.True(Logged("Kochava: LevelComplete Happy Forest"));
    }
}
