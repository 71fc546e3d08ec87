/*
 * Builds the world map and a level selection scene for each of four worlds. RegisterWorlds makes
 * one ad placement prefab, registers the map, and registers one level selection builder per world,
 * each bound to its own index. Worlds wires a world panel template, the buy, confirm and shop
 * dialogs the panel holds, and a fader shared by the screen and the panel. LevelSelection lays ten
 * level dummies across a scroll view three screens wide, with a hidden level button template.
 */
using LocalizationEditor;
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
    static void RegisterWorlds()
    {
        // This single ad prefab is shared by all four level selection scenes.
        var ad = Host.Prefab(() => Go("AdPlacement").Add<SFAdPlacement>());
        Host.RegisterScene("worlds", Worlds);
        for (int w = 0; w < 4; w++)
        {
            // The lambda needs its own copy. A for loop shares one w across iterations, so without
            // the copy every builder would see w as 4 when it is called.
            int world = w;
            Host.RegisterScene(Content.WorldScene(w), () => LevelSelection(world, ad));
        }
    }

    static void Worlds()
    {
        var canvas = MakeCanvas("WorldMap");
        var screen = canvas.gameObject.Add<SFWorldScreen>();

        // The panels are cloned before the list's last child, the coming-soon panel.
        var list = Ui("WorldList", canvas, 0, 0, Screen.width, 500);
        var panel = Ui("WorldPanel", list, 0, 0, 300, 400).gameObject.Add<SFWorldPanel>();
        panel.gameObject.Add<CanvasGroup>();
        panel.TitleText = Label("Title", panel.transform);
        panel.WorldImage = Img("WorldImage", panel.transform);
        panel.LockImage = Img("Lock", panel.transform);
        Label("LockLabel", panel.LockImage.transform, "Locked");
        panel.ClickSound = Clip("world_click", 0.2f);
        // The coming-soon panel reuses the template's click sound and is marked with IsComingSoon.
        var soon = Ui("ComingSoonPanel", list, 0, 0, 300, 400).gameObject.Add<SFWorldPanel>(p => { p.IsComingSoon = true; p.ClickSound = panel.ClickSound; });
        Label("ComingSoonLabel", soon.transform, "Coming soon");
        screen.WorldPanelTemplate = panel;

        var buy = Ui("BuyWorldDialog", canvas, 0, 0, 600, 400).gameObject.Add<SFBuyWorldDialog>();
        buy.TitleText = Label("BuyWorldTitle", buy.transform);
        buy.StarsText = Label("RequiredStars", buy.transform);
        // LEManager returns the text in the device language when the data has it, else English,
        // else the key itself.
        buy.RequirementText = Label("Requirement", buy.transform, LEManager.GetLocString(LEKeys.collect_stars));
        buy.CostText = Label("Cost", buy.transform);
        buy.UnlockGameObject = Ui("Unlock", buy.transform).gameObject;
        // The buy button is a child of UnlockGameObject, so hiding that object also hides the
        // button.
        buy.BuyButton = Ui("BuyWorldButton", buy.UnlockGameObject.transform).gameObject.Add<SFShopButton>();
        Label("BuyWorldLabel", buy.BuyButton.transform, LEManager.GetLocString(LEKeys.unlock_now));
        Btn("CloseBuyWorldButton", buy.transform, buy, "OnCloseButtonClicked");
        // The buy dialog starts hidden. Only the panel template holds a reference to it.
        buy.gameObject.SetActive(false);
        panel.BuyWorldDialog = buy;

        var confirm = Ui("ConfirmBuyWorldDialog", canvas, 0, 0, 500, 300).gameObject.Add<SFConfirmBuyWorldDialog>();
        confirm.WorldNameText = Label("ConfirmWorldName", confirm.transform);
        confirm.CostText = Label("ConfirmCost", confirm.transform);
        Btn("AcceptButton", confirm.transform, confirm, "OnAcceptButtonClicked");
        Btn("DeclineButton", confirm.transform, confirm, "OnCloseButtonClicked");
        confirm.gameObject.SetActive(false);
        panel.ConfirmBuyWorldDialog = confirm;

        // This reuses the main menu's shop builder, but here the shop starts hidden.
        panel.BuyDialog = ShopDialog(canvas);
        panel.BuyDialog.gameObject.SetActive(false);

        Label("BackLabel", SelfBtn("BackButton", canvas, screen, "OnBackButtonClicked").transform, "Back");
        // The chained assignment gives the screen and the panel the same fader.
        screen.Fader = panel.Fader = Fader(canvas);
    }

    static void LevelSelection(int world, SFAdPlacement ad)
    {
        MainCamera();
        var canvas = MakeCanvas("LevelSelectionCanvas");
        var sel = Ui("LevelSelection", canvas, 0, 0, Screen.width, Screen.height).gameObject.Add<SFLevelSelection>(s =>
        {
            s.WorldIndex = world;
            // The Animator is added to the canvas, not to the selection object.
            s.ParentAnim = canvas.gameObject.Add<Animator>();
            s.PressSound = Clip("level_press", 0.3f);
            s.AdPrefab = ad;
        });
        sel.gameObject.Source();

        var scroll = Ui("ScrollView", sel.transform, 0, 0, Screen.width, Screen.height).gameObject.Add<ScrollRect>();
        scroll.viewport = Ui("Viewport", scroll.transform, 0, 0, Screen.width, Screen.height);
        // The content is three screen widths wide, for example 3000 on a 1000-pixel screen, so the
        // view scrolls across it.
        scroll.content = Img("Background", scroll.viewport, 0, 0, 3 * Screen.width, Screen.height).rectTransform;
        sel.Bg = scroll.content;
        // The connector is an inactive template inside the scrolling content.
        sel.LevelConnector = Img("LevelConnector", sel.Bg, 0, 0, 70, 10).gameObject.Inactive().transform;
        // A shut level shows its dummy.
        sel.LevelDummies = new Transform[10];
        for (int l = 0; l < 10; l++)
        {
            // Dummies are spaced a quarter screen apart, centred on the content, and alternate
            // between y = -100 (even l) and y = 100 (odd l). On a 1000-pixel screen, l = 0 sits at
            // x = -1125 and l = 9 at x = 1125.
            sel.LevelDummies[l] = Ui("LevelDummy", sel.Bg, (l - 4.5f) * Screen.width / 4, l % 2 == 0 ? -100 : 100);
            // Dummy labels show 1 to 10.
            Label("ShutLevel", sel.LevelDummies[l], "" + (l + 1));
        }

        var b = PlainBtn("LevelButton", sel.Bg);
        b.image.sprite = Spr("level_shut");
        var button = b.gameObject.Add<SFLevelButton>(x =>
        {
            x.Gfx = b.image; x.Srect = scroll;
            x.ActiveSprite = Spr("level_open"); x.FinishedSprite = Spr("level_finished"); x.PerfectSprite = Spr("level_perfect");
        });
        // The persistent listener calls ButtonPress on the SFLevelButton.
        b.onClick.AddPersistentListener(button, "ButtonPress");
        button.number = Label("FinishedLevel", b.transform);
        button.number2 = Label("OpenLevel", b.transform);
        // Both number labels start hidden.
        button.number.gameObject.SetActive(false);
        button.number2.gameObject.SetActive(false);
        button.Stars = new Transform[3];
        // The three stars are created hidden.
        for (int i = 0; i < 3; i++) button.Stars[i] = Label("Star", b.transform, "*").gameObject.Inactive().transform;
        // The level button is a hidden template that SFLevelSelection holds.
        b.gameObject.SetActive(false);
        sel.LevelButton = button;

        Ui("StarCounter", canvas).gameObject.Add<SFStarCounter>(c => c.StarsText = Label("Stars", c.transform));
        Label("BackLabel", SelfBtn("BackButton", canvas, sel, "OnBackButtonClicked").transform, "Back");
        // Only the fader's RectTransform is stored.
        sel.Fader = Fader(canvas, false).rectTransform;
    }
}
