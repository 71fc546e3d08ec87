/*
 * Builds each game scene in code and registers the builders with Host under the names the scripts
 * load. Register makes Content first, then registers logo, main and Intro here, and the worlds,
 * levels and cake game through the other builders. Each builder creates objects, adds components
 * and fills the fields their scripts read. Most dialogs are built and then deactivated, so their
 * scripts can open them later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The game's scenes, by the names the scripts load them under: each builder makes what the
/// scene file would hold, with the fields the scripts read.
/// </summary>
public static partial class Scenes
{
    public static void Register()
    {
        // Content is made before any scene registers, because the builders read its prefabs, such
        // as Content.ShopManagerPrefab.
        Content.Make();
        Host.RegisterScene("logo", Logo);
        Host.RegisterScene("main", MainScene);
        Host.RegisterScene("Intro", Intro);
        // Registers the world map and one level selection scene for each of the four worlds.
        RegisterWorlds();
        RegisterLevels();
        RegisterCakeGame();
    }

    static Camera MainCamera(float z = -10, bool orthographic = false)
    {
        // orthographicSize only takes effect when orthographic is true.
        var cam = Go("Main Camera", null, 0, 0, z).Add<Camera>(c => { c.orthographic = orthographic; c.orthographicSize = 10; });
        // The tag lets Camera.main find this camera.
        cam.tag = "MainCamera";
        return cam;
    }

    static void Logo()
    {
        // The temporary camera and the logo are both handed to SFLogoDelay.
        var temp = Go("TempCamera").Add<Camera>();
        var logo = Go("Logo").Add<SFLogo>();
        // The logo's clip ends with the event OnLogoFinished.
        logo.gameObject.Add<Animator>().AddClip("", a => After(2f, () => a.SendMessage("OnLogoFinished")));
        // The logo starts inactive. Only SFLogoDelay holds a reference to it.
        logo.gameObject.SetActive(false);
        Go("LogoDelay").Add<SFLogoDelay>(d => { d.Logo = logo; d.TempCamera = temp; });
    }

    /// <summary>The objects kept across scenes; a copy made on a later visit destroys itself.</summary>
    static void Persistent()
    {
        Object.Instantiate(Content.ShopManagerPrefab).name = "ShopManager";
        Object.Instantiate(Content.AudioHelperPrefab).name = "AudioHelper";
        Go("IAPManager").Add<SFIAPManager>();
        Go("VideoPlayer").Add<SFVideoPlayer>();

        // The progress bar is a child of the loader, so DontDestroyOnLoad on the loader keeps the
        // bar across scenes too. It starts hidden, and SFLevelLoader.Load shows it only while a
        // scene loads.
        var loader = Go("LevelLoader").Add<SFLevelLoader>();
        var bar = Ui("ProgressBar", loader.transform, 0, 0, 400, 40).gameObject.Add<SFProgressBar>();
        bar.Bar = Img("Bar", bar.transform);
        bar.ProgressText = Label("Progress", bar.transform);
        loader.ProgressBar = bar;
        bar.gameObject.SetActive(false);

        // This dialog has no parent, so it is a root object and DontDestroyOnLoad in its Awake can
        // keep it.
        MessageDialog("MessageDialog", null);

        var pause = Go("PauseDialog").Add<SFPauseDialog>();
        pause.Window = Ui("PauseWindow", pause.transform, 0, 0, 500, 400);
        Btn("ResumeButton", pause.Window, pause, "OnResumeButtonClicked");
        // The restart button calls the retry handler, which exits the level with true.
        Btn("RestartButton", pause.Window, pause, "OnRetryButtonClicked");
        Btn("ExitButton", pause.Window, pause, "OnExitButtonClicked");
        // The window starts inactive, and SFAnimUtils.ShowWindow activates it when
        // SFPauseDialog.Show runs.
        pause.Window.gameObject.SetActive(false);
    }

    static SFMessageDialog MessageDialog(string name, Transform parent)
    {
        var dialog = Go(name, parent).Add<SFMessageDialog>();
        dialog.Window = Ui("MessageWindow", dialog.transform);
        dialog.MessageText = Label("Message", dialog.Window);
        Btn("OkButton", dialog.Window, dialog, "OnOkButtonClicked");
        // Of the two buttons, only cancel is kept. ShowMessage shows it for questions and hides it
        // for plain messages.
        dialog.CancelButton = Btn("CancelButton", dialog.Window, dialog, "OnCancelButtonClicked").gameObject;
        dialog.Window.gameObject.SetActive(false);
        return dialog;
    }

    /// <summary>
    /// The quantity label's name swaps Counter for Count, so CrystalCounter gets a label named
    /// CrystalCount.
    /// </summary>
    static SFCrystalCounter Counter(string name, Transform parent, SFItemType type) =>
        Ui(name, parent).gameObject.Add<SFCrystalCounter>(c => { c.ItemType = type; c.QuantityText = Label(name.Replace("Counter", "Count"), c.transform); });

    static void MainScene()
    {
        Persistent();
        MainCamera();
        var canvas = MakeCanvas("MainMenu");
        var start = canvas.gameObject.Add<SFStartScreen>();
        var play = SelfBtn("PlayButton", canvas, start, "OnPlayButtonClicked");
        Label("PlayLabel", play.transform, "Play");
        // Only the play button gets the hover animation.
        play.gameObject.Add<SFUIAnim>(a => { a.HoverAnim = true; a.HoverAmount = 10; });
        Label("ShopLabel", SelfBtn("ShopButton", canvas, start, "OnShopButtonClicked").transform, "Shop");
        Label("SkinsLabel", SelfBtn("SkinsButton", canvas, start, "OnSkinButtonClicked").transform, "Skins and trails");
        Label("OptionsLabel", SelfBtn("OptionsButton", canvas, start, "OnOptionsButtonClicked").transform, "Options");
        Label("LotteryLabel", SelfBtn("LotteryButton", canvas, start, "OnLotteryButtonClicked").transform, "Cake game");
        start.AchievementsButton = Btn("AchievementsButton", canvas, start, "OnAchievementsButtonClicked");
        Label("AchievementsLabel", start.AchievementsButton.transform, "Achievements");
        // The achievements button starts disabled. It is the only menu button stored on
        // SFStartScreen.
        start.AchievementsButton.interactable = false;
        Counter("CrystalCounter", canvas, SFItemType.Crystals);
        Counter("TokenCounter", canvas, SFItemType.Tokens);

        start.ShopScreen = ShopDialog(canvas);

        start.SkinsScreen = Gallery(canvas, start);
        // The gallery stays hidden until its screen is opened.
        start.SkinsScreen.gameObject.SetActive(false);
        var options = Ui("Options", canvas, 0, 0, 600, 400).gameObject.Add<SFOptionsDialog>();
        Btn("CloseOptionsButton", options.transform, options, "OnCloseButtonClicked");
        // SFOptionsDialog.Show activates the dialog again through SFAnimUtils.ShowWindow.
        options.gameObject.SetActive(false);
        start.OptionsDialog = options;
        start.Fader = Fader(canvas, false);
    }

    /// <summary>The crystal shop: three packs with their prices.</summary>
    static SFBuyDialog ShopDialog(Transform canvas)
    {
        var shop = Ui("Shop", canvas, 0, 0, 800, 600).gameObject.Add<SFBuyDialog>();
        shop.Pack1Text = Label("Pack1", shop.transform);
        shop.Pack2Text = Label("Pack2", shop.transform);
        shop.Pack3Text = Label("Pack3", shop.transform);
        shop.Price1Text = Label("Price1", shop.transform);
        shop.Price2Text = Label("Price2", shop.transform);
        shop.Price3Text = Label("Price3", shop.transform);
        // Each buy button passes its pack index to OnBuyPackPressed. For example, i = 0 gives the
        // button BuyPack1 with argument 0.
        for (int i = 0; i < 3; i++) Btn("BuyPack" + (i + 1), shop.transform, shop, "OnBuyPackPressed", i);
        Btn("CloseShopButton", shop.transform, shop, "OnCloseButtonClicked");
        return shop;
    }

    static SFSkinsScreen Gallery(Transform canvas, SFStartScreen start)
    {
        // The gallery and its background are sized to the screen as it is when the scene is built.
        var gallery = Ui("Gallery", canvas, 0, 0, Screen.width, Screen.height).gameObject.Add<SFSkinsScreen>();
        gallery.StartScreen = start;
        gallery.Bg = Img("GalleryBg", gallery.transform, 0, 0, Screen.width, Screen.height);
        gallery.Dialog = Ui("GalleryDialog", gallery.transform, 0, 0, 1000, 600);
        // Both tiles are templates. Only the skin tile gets a cat.
        gallery.SkinPanelTemplate = Tile("SkinTile", Ui("Skins", gallery.Dialog), true);
        gallery.TrailPanelTemplate = Tile("TrailTile", Ui("Trails", gallery.Dialog), false);
        gallery.CloseButton = Btn("CloseGalleryButton", gallery.Dialog, gallery, "OnCloseButtonClicked");
        // This dialog is a child of the gallery, so it is hidden whenever the gallery is.
        gallery.UnlockMessageDialog = MessageDialog("GalleryMessage", gallery.transform);
        return gallery;
    }

    static SFSkinPanel Tile(string name, Transform parent, bool cat)
    {
        var tile = Ui(name, parent, 0, 0, 150, 150).gameObject.Add<SFSkinPanel>();
        tile.TokenQuantityText = Label("Tokens", tile.transform);
        tile.SkinImage = Img("SkinImage", tile.transform);
        tile.ActivatedImage = Img("ActivatedImage", tile.transform);
        tile.LockedImage = Img("LockedImage", tile.transform);
        if (cat) tile.Cat = Content.Cat("Cat", tile.transform);
        return tile;
    }

    static void Intro()
    {
        var intro = Go("Intro").Add<SFIntro>();
        // The intro music's source is handed to SFMusicFader on the same object.
        var music = intro.gameObject.Source(Clip("music_intro", 12), false, true);
        intro.gameObject.Add<SFMusicFader>(f => f.aud = music);
        // The intro's clip ends with the event OnIntroFinished.
        intro.gameObject.Add<Animator>().AddClip("", a => After(12f, () => a.SendMessage("OnIntroFinished")));
        var canvas = MakeCanvas("IntroCanvas");
        var skip = Btn("SkipButton", canvas, intro, "OnSkipButtonClicked");
        // SFIntro keeps the skip button's CanvasGroup rather than the button. At alpha 0 the
        // button starts invisible.
        intro.SkipButton = skip.gameObject.Add<CanvasGroup>(g => g.alpha = 0);
        intro.Fader = Fader(canvas, false);
    }
}
