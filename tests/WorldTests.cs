/*
 * World-map and level-selection behaviour is exercised through the same Run, Show and Find
 * helpers. ToWorlds marks the intro as played so that Play leads straight to the world map. Count
 * then tallies lines of the shown text that contain a given label. The tests cover the lock
 * labels, the cost and star requirement on a locked world, buying with enough crystals or falling
 * back to the shop without them, and which level buttons load a level.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests : GameTest
{
    /// <summary>
    /// Setting played_intro before boot is what makes Play open "worlds" rather than the intro.
    /// </summary>
    static void ToWorlds()
    {
        PlayerPrefs.SetInt("played_intro", 1);
        Run("wait 3", "click PlayButton", "wait 2");
        Assert.Equal("worlds", Host.SceneName);
    }

    static int Count(string show, string part) => show.Split('\n').Count(l => l.Contains(part));

    [Fact]
    public void WorldMapShowsTheRequirementBuysAWorldAndOpensOne()
    {
        ToWorlds();
        var show = Show();
        Assert.Contains("Title: Crystal Mine", show);
        // Only the first world is open, so the other three panels each show a locked label.
        Assert.Equal(3, Count(show, "LockLabel: Locked"));
        Run("click WorldPanel#2", "wait 1");
        Assert.Contains("Cost: 100", show = Show());
        Assert.Contains("Requirement: Collect 28 stars", show);
        // Without the required stars the dialog shows the cost but no buy label.
        Assert.DoesNotContain("BuyWorldLabel", show);

        Run("click CloseBuyWorldButton", "wait 1");
        Shop.Worlds[0].SetLevelFinished(9);
        Shop.AddItemAmount(SFItemType.Crystals, 150);
        // With 150 crystals and a cost of 100, buying leaves 50 saved under item_Crystals and
        // drops the locked count from 3 to 2.
        Run("click WorldPanel#2", "wait 1", "click BuyWorldButton", "wait 1", "click AcceptButton", "wait 1");
        Assert.False(Shop.Worlds[1].Locked);
        Assert.Equal(50, Pref("item_Crystals"));
        Assert.Equal(2, Count(Show(), "LockLabel: Locked"));

        Run("click WorldPanel", "wait 2");
        Assert.Equal("world_1", Host.SceneName);
        // Escape steps back one screen at a time, first to the world map and then to the main
        // menu.
        Run("key Escape", "wait 2");
        Assert.Equal("worlds", Host.SceneName);
        Run("key Escape", "wait 2");
        Assert.Equal("main", Host.SceneName);
    }

    [Fact]
    public void TooFewCrystalsOpenTheShopAndDecliningChangesNothing()
    {
        PlayerPrefs.SetInt("level_1_10_finished", 1);
        // 99 crystals is one short of the 100 cost, so Buy opens the shop instead of the confirm
        // dialog.
        PlayerPrefs.SetInt("item_Crystals", 99);
        ToWorlds();
        Run("click WorldPanel#2", "wait 1", "click BuyWorldButton", "wait 1");
        Assert.NotNull(Find("Shop"));
        Assert.Null(Find("ConfirmBuyWorldDialog"));

        Run("click CloseShopButton", "wait 1");
        Shop.AddItemAmount(SFItemType.Crystals, 1);
        // With exactly 100 crystals the confirm dialog appears, and declining it keeps the world
        // locked and the balance at 100.
        Run("click BuyWorldButton", "wait 1", "click DeclineButton", "wait 1");
        Assert.True(Shop.Worlds[1].Locked);
        Assert.Equal(100, Pref("item_Crystals"));
        Assert.Null(Find("Shop"));
    }

    [Fact]
    public void LevelSelectionShowsProgressAndLoadsOnlyAnOpenLevel()
    {
        // Stars add up to 3 + 1 = 4 of 30; levels 1 and 2 are finished, level 3 is open, and the
        // other 7 of the 10 levels are shut.
        PlayerPrefs.SetInt("level_1_1_finished", 1);
        PlayerPrefs.SetInt("level_1_1_stars", 3);
        PlayerPrefs.SetInt("level_1_2_finished", 1);
        PlayerPrefs.SetInt("level_1_2_stars", 1);
        ToWorlds();
        Run("click WorldPanel", "wait 2");
        var show = Show();
        Assert.Contains("Stars: 4/30", show);
        Assert.Equal(2, Count(show, "FinishedLevel"));
        Assert.Equal(4, Count(show, "Star: *"));
        Assert.Contains("OpenLevel: 3", show);
        Assert.Equal(7, Count(show, "ShutLevel"));

        // Level 5 is shut, so its button leaves the scene at world_1, while the open level 3 loads
        // level_1_3.
        Run("click LevelButton#5", "wait 2");
        Assert.Equal("world_1", Host.SceneName);
        Run("click LevelButton#3", "wait 2");
        Assert.Equal("level_1_3", Host.SceneName);
    }
}
