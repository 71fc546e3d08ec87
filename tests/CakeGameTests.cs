/*
 * Plays the cake lottery through the command runner: each test enters the CakeGame scene from main
 * with tokens put in the shop, taps pieces, then compares shop quantities taken before the play
 * with the prizes it expects. PlayRound takes the prize of Game.PrizeTemplates at each tap's index
 * as that tap's prize, so the expected prizes, the stop point and the pieces left all come from
 * those templates. AssertAdded then checks the totals after a wait long enough for the round to
 * end.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class CakeGameTests : GameTest
{
    static SFCakeGame Game => Object.FindObjectOfType<SFCakeGame>();
    static bool Unlocks(SFCakePrize p) => Shop.UnlockableItems.Any(u => u.UnlocksWithItemType == p.PrizeItem);
    static int Amount(SFItemType type) => Shop.GetItem(type).Quantity;
    static Dictionary<SFItemType, int> Amounts() => Shop.Items.ToDictionary(i => i.Type, i => i.Quantity);
    /// <summary>
    /// Counts only active CakePiece objects; the tests take 6 as a whole cake.
    /// </summary>
    static int Pieces() => Host.Objects().Count(g => g.name == "CakePiece" && g.activeInHierarchy);

    /// <summary>Enters the lottery from "main" with saved tokens.</summary>
    static void Enter(int tokens)
    {
        Run("wait 3");
        Shop.AddItemAmount(SFItemType.Tokens, tokens);
        Run("click LotteryButton", "wait 2");
        Assert.Equal("CakeGame", Host.SceneName);
    }

    /// <summary>A paid play, tapping the first piece left until the second dud or the fourth prize,
    /// after which a tap eats nothing; the prizes won, in order.</summary>
    static List<SFCakePrize> PlayRound()
    {
        Run("click PlayButton");
        var won = new List<SFCakePrize>();
        int i = 0;
        // i counts taps and ends one past the last counted prize. Example: Zonk, Tokens, Zonk
        // stops after three taps with one prize won, leaving 6 − 3 = 3 pieces.
        for (int zonks = 0; zonks < 2 && won.Count < 4; i++)
        {
            var prize = Game.PrizeTemplates[i].GetPrize();
            if (prize.PrizeItem == SFItemType.Zonk) zonks++; else won.Add(prize);
            Run("tap CakePiece#1", "wait 0.6");
        }
        // One more tap after the round has ended must not eat a piece, which the count of 6 − i
        // checks.
        Run("tap CakePiece#1", "wait 0.6");
        Assert.Equal(6 - i, Pieces());
        return won;
    }

    /// <summary>Each prize won is added once, the play's 10 tokens spent.</summary>
    static void AssertAdded(Dictionary<SFItemType, int> before, List<SFCakePrize> won)
    {
        foreach (var type in before.Keys)
            Assert.Equal(before[type] + won.Where(p => p.PrizeItem == type).Sum(p => p.Quantity) - (type == SFItemType.Tokens ? 10 : 0), Amount(type));
    }

    [Fact]
    public void PaidPlaysEndByTheRulesAddThePrizesAndResetTheCake()
    {
        Enter(100);
        var before = Amounts();
        var won = PlayRound();
        // Ten seconds cover the end of the round, the adding of prizes and the cake's return to
        // six pieces.
        Run("wait 10");
        AssertAdded(before, won);
        Assert.Equal(6, Pieces());
        Assert.True(Find("PlayDialog"));
        Run("click BackButton", "wait 2");
        Assert.Equal("main", Host.SceneName);
    }

    [Fact]
    public void WithoutTokensTheBuyButtonOpensTheShopOnMain()
    {
        Enter(0);
        Run("click PlayButton", "wait 1");
        Assert.True(Find("NotEnoughCoinsDialog"));
        // The refused play takes no tokens and leaves the cake whole even when a piece is tapped.
        Assert.Equal(0, Amount(SFItemType.Tokens));
        Run("tap CakePiece#1", "wait 1");
        Assert.Equal(6, Pieces());

        Run("click BuyButton", "wait 2");
        Assert.Equal("main", Host.SceneName);
        Assert.True(Find("Shop"));
        // The shop must be open at full scale with the fader hidden.
        Assert.Equal(Vector3.one, Find("Shop").transform.localScale);
        Assert.False(Find("Fader"));
    }

    [Fact]
    public void TokensThatUnlockASkinOrTrailShowItsDialogAndPutItInUse()
    {
        Enter(200);
        var before = Amounts();
        var won = PlayRound();
        // A round with a new unlock (a prize is the whole unlock quantity) and another prize: the
        // other is added as well.
        bool Unlocking(SFCakePrize p) => Unlocks(p) && before[p.PrizeItem] == 0;
        // Rounds are replayed until one wins an unlock that was not yet held together with a prize
        // that unlocks nothing; before is taken afresh each round, so AssertAdded compares against
        // that round alone.
        while (!won.Any(Unlocking) || won.All(Unlocks))
        {
            Run("wait 10");
            before = Amounts();
            won = PlayRound();
        }
        var prize = won.First(Unlocking);
        var unlockable = Shop.UnlockableItems.First(u => u.UnlocksWithItemType == prize.PrizeItem);
        Run("wait 3");

        var dialog = Find(unlockable.UnlockableType == SFUnlockableItemType.Skin ? "SkinUnlockedDialog" : "TrailUnlockedDialog");
        Assert.True(dialog);
        Assert.Equal(1, dialog.transform.FindChild("obj").childCount);
        Assert.True(unlockable.IsUnlocked);
        Assert.True(unlockable.Activated);
        // Winning the unlock must activate it and leave exactly one item of its kind active.
        Assert.Equal(1, Shop.UnlockableItems.Count(u => u.UnlockableType == unlockable.UnlockableType && u.Activated));
        Run("wait 10");
        AssertAdded(before, won);
    }

    [Fact]
    public void SimulateAverageLogsTheAveragesOfThePrizeTable()
    {
        Enter(0);
        Run("send CakeGame SimulateAverage");
        // The last matching log entry is taken, so an earlier simulation's output cannot be read
        // by mistake.
        var log = Host.Log.Last(l => l.StartsWith("start coins=530"));
        // Tokens are the coins spent: their prizes show as more than 53 rounds.
        Assert.True(float.Parse(Regex.Match(log, "num rounds=([0-9.]+)").Groups[1].Value, CultureInfo.InvariantCulture) > 60);
        foreach (var prize in Game.CakePrizes.Where(p => p.PrizeItem != SFItemType.Tokens))
            Assert.Matches("\n" + prize.PrizeItem + "=[1-9]", log);
        Assert.Contains("\nZonk=0\n", log);
        Assert.Matches("\nTigerSkinTokens=[0-9.]+ unlocked at round", log);
    }
}
