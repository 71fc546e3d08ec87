/*
 * Checks the game's services from the start scene: the shop's packs and purchases, restoring
 * purchases by platform, achievements, the promotion web page and the localization tables.
 * Purchase, social and analytics calls show up in Host's log, which the tests search for the
 * expected lines.
 */
using LocalizationEditor;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ServiceTests : GameTest
{
    public ServiceTests() => Run("wait 3");

    [Fact]
    public void TheShopShowsThePacksAndARefusedPurchaseUnblocksTheMenu()
    {
        Run("click ShopButton", "wait 1");
        var shown = Show();
        foreach (var s in new[] { "Pack1: 200", "Pack2: 700", "Pack3: 1300", "Price1: 0.99$", "Price2: 2.99$", "Price3: 4.99$" })
            Assert.Contains(s, shown);
        // Without PayNextPurchase the purchase is declined: the fader is hidden again, no crystals
        // are added, HasBought is not set and the shop closes.
        Run("click BuyPack1", "wait 1");
        Assert.True(Logged("failure reason=PaymentDeclined"));
        Assert.False(Shop.Fader.activeSelf);
        Assert.Equal(0, Shop.GetItem(SFItemType.Crystals).Quantity);
        Assert.False(PlayerPrefs.HasKey("HasBought"));
        Assert.False(Find("Shop"));
    }

    [Fact]
    public void APaidPurchaseAddsItsPackCountedUpAndReportsIt()
    {
        UnityPurchasing.PayNextPurchase();
        Run("click ShopButton", "wait 1", "click BuyPack2", "wait 0.2");
        // At 0.2 seconds the crystal count is still counting up towards 700.
        Assert.InRange(int.Parse(Find<UnityEngine.UI.Text>("CrystalCount").text), 1, 699);
        Run("wait 1");
        Assert.Contains("CrystalCount: 700", Show());
        Assert.True(Logged("AppMetrica: event Purchase2"));
        Assert.True(Logged("AppMetrica: event PurchaseAny"));
        Assert.False(Shop.Fader.activeSelf);
        Assert.Equal(1, Pref("HasBought"));
    }

    [Fact]
    public void PurchasesAreRestoredOnApplePlatformsOnly()
    {
        SFIAPManager.Instance.RestorePurchases();
        // On the default Android platform restoring is refused; on iPhone it starts.
        Assert.True(Logged("RestorePurchases FAIL. Not supported on this platform. Current = Android"));
        Host.Platform = RuntimePlatform.IPhonePlayer;
        SFIAPManager.Instance.RestorePurchases();
        Assert.True(Logged("RestorePurchases started ..."));
    }

    [Fact]
    public void AchievementsAreCountedAndTheButtonOpensThePageOnceSignedIn()
    {
        Assert.True(Logged("AppMetrica: event OpenedGame"));
        Assert.True(Find<UnityEngine.UI.Button>("AchievementsButton").interactable);
        Run("click AchievementsButton");
        Assert.True(Logged("Social: achievements page"));
        // With achievement_catapult starting at 1, the small drag in level 2 raises it to 2 and
        // reports that progress.
        PlayerPrefs.SetInt("achievement_catapult", 1);
        LevelTests.Enter(2);
        Run("drag Player 0 1");
        Assert.Equal(2, Pref("achievement_catapult"));
        Assert.True(Logged("Social: progress catapult = 2"));
    }

    [Fact]
    public void ThePromotionPageOpensALinkOrClosesAndCallsBackOnce()
    {
        var rotator = SFAdRotator.GetInstance();
        int closed = 0;
        rotator.OnAdRotatorClosed = () => closed++;
        rotator.ShowAction();
        var view = Object.FindObjectOfType<UniWebView>();
        Assert.True(view.Visible);
        Assert.EndsWith("adrot.html", view.currentUrl);
        // Following an ordinary link opens it through OpenURL, hides the view and calls the close
        // callback once; a later close on the hidden view does not call it again.
        view.Navigate("https://example.com/app?id=x");
        Assert.True(Logged("OpenURL https://example.com/app?id=x"));
        Assert.False(view.Visible);
        Assert.Equal(1, closed);
        view.Navigate("uniwebview://onclose");
        Assert.Equal(1, closed);
        // After the callback is set again and the page is shown, closing calls it once more.
        rotator.OnAdRotatorClosed = () => closed++;
        rotator.ShowAction();
        Assert.True(view.Visible);
        view.Navigate("uniwebview://onclose");
        Assert.False(view.Visible);
        Assert.Equal(2, closed);
    }

    [Fact]
    public void EveryKeyHasATextAndAnUnknownCultureHasNone()
    {
        foreach (var f in typeof(LEKeys).GetFields())
        {
            var key = (string)f.GetValue(null);
            // Each key constant of LEKeys must give a text other than the key itself.
            Assert.NotEqual(key, LEManager.GetLocString(key));
        }
        Assert.Null(LECultureFactory.Get("not a culture"));
    }
}
