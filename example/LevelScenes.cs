/*
 * Builds every level scene from one layout in code and a set of shared prefabs. RegisterLevels
 * makes the level UI, tail and hit effect prefabs once, then registers forty scenes. Each scene
 * call places cameras, the player, grab points, a cake, a goal, a ledge and a plant, then adds the
 * parts its world and level index ask for. The player gets these prefabs and the Content prefabs
 * as references. The level UI's animator clips drive the end of a level: OnWin runs WinClip, and
 * the others send Win or Lose after a pause counted on unscaled time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The levels: one plain layout (the cat hanging below a grab point, a cake, a goal, a second grab
/// point, a ledge and a plant); level 2 of each world adds a trap under the start, level 3 a cart on
/// the ledge, level 4 level stats and a timeout zone on the ledge; world 3 is foggy.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// Built once in RegisterLevels and shared by every level's player.
    /// </summary>
    static SFUI LevelUIPrefab;
    static Transform TailPrefab, HitEffectPrefab;

    static void RegisterLevels()
    {
        LevelUIPrefab = Host.Prefab(LevelUI);
        TailPrefab = Host.Prefab(Tail);
        HitEffectPrefab = Host.Prefab(() => Go("HitEffect").transform);
        for (int w = 0; w < 4; w++)
            for (int l = 0; l < 10; l++)
            {
                // Copies per iteration: the for variables are shared, so lambdas capturing w and l
                // would all see 4 and 10 when a scene loads.
                int world = w, level = l;
                Host.RegisterScene(Content.LevelScene(w, l), () => Level(world, level));
            }
    }

    static void Level(int world, int level)
    {
        var cam = MainCamera(-25);
        cam.transform.position = new Vector3(0, 3, -25);
        // Orthographic size 20 shows 40 world units top to bottom, centred at x 4.
        var map = Go("MapCamera", null, 4, 0).Add<Camera>(c => { c.orthographic = true; c.orthographicSize = 20; });
        map.gameObject.Add<SFMapCamera>(m => m.MapMaterial = new Material("Map"));
        cam.gameObject.Add<SFCamera>(c => { c.Listener = Go("Listener", cam.transform).transform; c.MapCam = map; });

        Player();
        // The player sits at the origin and this grab point at (0, 6), which matches the spring
        // joint's distance of 6.
        var first = GrabPoint(0, 6);
        // Only level_1_1 gets the tutorial animator.
        if (world == 0 && level == 0) first.Tutorial = Go("Tutorial", first.transform).Add<Animator>();
        GrabPoint(9, 9);
        Cake(3.5f, 8);
        // A 4×4 trigger centred at (8.5, 3), tagged LevelEnd.
        var goal = Go("LevelEnd", null, 8.5f, 3);
        goal.tag = "LevelEnd";
        goal.Add<SFLevelEnd>();
        goal.Add<BoxCollider2D>(b => { b.size = new Vector2(4, 4); b.isTrigger = true; });
        var fanfare = Clip("goal_fanfare");
        goal.Add<SFPlaySound>(p => p.aud = goal.Source());
        // The goal's clip plays its sound through an animation event.
        goal.Add<Animator>().AddClip("OnActivate", a => After(0.1f, () => a.SendMessage("PlaySound", fanfare)));
        // The ledge is 26 wide and 2 high at (-17, -7), so it spans x -30 to -4 with its top at y
        // -6.
        Go("Ledge", null, -17, -7).Add<BoxCollider2D>(b => b.size = new Vector2(26, 2));
        var plant = Go("Plant", null, -10, -6, 0.5f).Add<SFPlantRotator>(p => p.strength = 10);
        Go("Leaves", plant.transform).Add<SpriteRenderer>(s => { s.sprite = Spr("plant"); s.sharedMaterial = new Material("Plant", "_NoiseSpd"); });

        // Level indices are zero-based, so 1 here is each world's second level; the 6×2 trap lies
        // at (0, -12), under the start.
        if (level == 1)
            Go("Trap", null, 0, -12).Add<SFTrap>().gameObject.Add<BoxCollider2D>(b => { b.size = new Vector2(6, 2); b.isTrigger = true; });
        if (level == 2) Cart();
        if (level == 3)
        {
            Go("LevelStats").Add<SFLevelStats>(s => s.LevelGrabs = 1);
            // The zone covers x -30 to -4 and y -6 to 0, the space just above the ledge's top.
            var zone = Go("TimeoutZone", null, -17, -3).Add<BoxCollider2D>(b => { b.size = new Vector2(26, 6); b.isTrigger = true; });
            zone.tag = "TimeoutZone";
        }
        // World index 2 is world_3, misty_caves.
        if (world == 2)
            Go("Fog").Add<SFFogSettings>(f =>
            {
                f.FogColor = Color.gray; f.FogMinDistance = 10; f.FogMaxDistance = 60;
                f.FogMaterials = new[] { new Material("Fog", "_Fog", "_FogMinDistance", "_FogMaxDistance") };
            });
    }

    static void Player()
    {
        var g = Go("Player");
        g.tag = "Player";
        g.layer = 11;
        var p = g.Add<SFPlayer>();
        p.anim = g.Add<Animator>();
        p.rig = g.Add<Rigidbody2D>(r => { r.mass = 10; r.drag = 0.1f; r.angularDrag = 0.5f; });
        g.Add<CircleCollider2D>(c => c.radius = 0.6f);
        // The grab trigger (radius 1.5) and the spring joint start disabled; only the 0.6 solid
        // circle collides from the start.
        p.grabcol = g.Add<CircleCollider2D>(c => { c.radius = 1.5f; c.isTrigger = true; c.enabled = false; });
        p.GrabJoint = g.Add<SpringJoint2D>(j => { j.distance = 6; j.enabled = false; });
        g.Add<SFSkinReplacer>(r => { r.CatMain = Content.CatMain; r.CatExtras = Content.CatExtras; });
        p.SoundSource = g.Source();
        p.VoiceSource = g.Source();
        p.UISource = g.Source();
        // The stretch clip loops on its own source.
        p.StretchSource = g.Source(Clip("stretch"), true);
        p.LandSound = Clips("land", 2);
        p.ReleaseSound = Clips("release", 2);
        p.HitVoice = Clips("hit", 2);
        p.AngryVoice = Clips("angry", 2);
        p.FlyVoice = Clips("fly", 2);
        p.StretchVoice = Clips("stretch_voice", 2);
        p.FallVoice = Clips("fall", 2);
        p.Munch = Clip("munch");
        p.WinMusic = Clip("win_music", 3);
        p.GrabSound = Clip("grab");
        p.LoseMusic = Clip("lose_music", 3);
        p.GrabTailParent = Go("GrabTail", g.transform).transform;
        p.GrabTailMid = Go("GrabTailMid", p.GrabTailParent).transform;
        p.GrabTailEnd = Go("GrabTailEnd", p.GrabTailParent).transform;
        // The grab tail and the indicators start inactive.
        p.GrabTailParent.gameObject.SetActive(false);
        p.indicators_parent = Go("Indicators", g.transform);
        p.Indicator = Go("Indicator", p.indicators_parent.transform).transform;
        p.indicators_parent.SetActive(false);
        p.LineRen = Go("TrajectoryLine", g.transform).Add<LineRenderer>(l => l.enabled = false);
        p.dummy_grab_point = Go("DummyGrabPoint", g.transform).Add<Rigidbody2D>(r => r.isKinematic = true);
        p.CakeDummy = Go("CakeDummy", g.transform, 0, 0.5f).transform;
        p.pref_tail = TailPrefab;
        p.HitEffect = HitEffectPrefab;
        // The UI is referenced as a prefab transform, shared by every level.
        p.UI = LevelUIPrefab.transform;
        p.ShopManagerPrefab = Content.ShopManagerPrefab;
        p.AudioHelperPrefab = Content.AudioHelperPrefab;
    }

    static Transform Tail()
    {
        var tail = Go("Tail").Add<SFTail>();
        tail.gameObject.Add<HingeJoint2D>();
        tail.tailParts = new Transform[3];
        tail.tailFills = new Transform[2];
        // Three parts 0.25 apart along local x, from 0 to 0.5; the two fills sit under the first
        // two parts.
        for (int i = 0; i < 3; i++) tail.tailParts[i] = Go("TailPart", tail.transform, 0.25f * i).transform;
        for (int i = 0; i < 2; i++) tail.tailFills[i] = Go("TailFill", tail.tailParts[i]).transform;
        return tail.transform;
    }

    static SFGrabPoint GrabPoint(float x, float y)
    {
        var g = Go("GrabPoint", null, x, y);
        var gp = g.Add<SFGrabPoint>();
        // One kinematic body is stored in both rig and Rig.
        gp.rig = gp.Rig = g.Add<Rigidbody2D>(r => r.isKinematic = true);
        g.Add<CircleCollider2D>(c => { c.radius = 1; c.isTrigger = true; });
        gp.activeSprite = Spr("grab_point_active");
        gp.inactiveSprite = Spr("grab_point");
        // Starts on the inactive sprite.
        gp.spr = g.Add<SpriteRenderer>(s => s.sprite = gp.inactiveSprite);
        gp.ActiveSound = Clip("grab_point_active");
        gp.AudioSrc = g.Source();
        gp.Anim = g.Add<Animator>();
        // A point 3 units below the grab point.
        gp.camPoint = Go("CamPoint", g.transform, 0, -3).transform;
        return gp;
    }

    static void Cake(float x, float y)
    {
        var cake = Go("Cake", null, x, y).Add<SFCatcake>();
        cake.gameObject.Add<CircleCollider2D>(c => { c.radius = 1; c.isTrigger = true; });
        // Each cake layer is a child sprite renderer with two sprite variants.
        SpriteRenderer Part(string name) => Go(name, cake.transform).Add<SpriteRenderer>();
        cake.CupGFX = Part("Cup"); cake.Cups = Sprites("cup", 2);
        cake.CakeGFX = Part("Sponge"); cake.Cake = Sprites("sponge", 2);
        cake.CreamGFX = Part("Cream"); cake.Cream = Sprites("cream", 2);
        cake.EarsGFX = Part("Ears"); cake.Ears = Sprites("ears", 2);
        cake.NoseGFX = Part("Nose"); cake.Nose = Sprites("nose", 2);
    }

    /// <summary>A cart on the ledge, with a speed change that binds the cat, one that frees it, and an elevator.</summary>
    static void Cart()
    {
        var cart = Go("Cart", null, -10, -5).Add<SFCart>();
        cart.gameObject.Add<BoxCollider2D>(b => b.size = new Vector2(3, 1));
        // A solid 3×1 box and a 3×2 trigger on the same object.
        cart.gameObject.Add<BoxCollider2D>(b => { b.size = new Vector2(3, 2); b.isTrigger = true; });
        // Mass 20 with the x position frozen.
        cart.Rig = cart.gameObject.Add<Rigidbody2D>(r => { r.mass = 20; r.constraints = RigidbodyConstraints2D.FreezePositionX; });
        cart.AutoSpeed = 50;
        // Each wheel has its own body with no gravity.
        cart.Wheel1 = Go("Wheel1", cart.transform, -1, -0.8f).Add<Rigidbody2D>(r => r.gravityScale = 0);
        cart.Wheel2 = Go("Wheel2", cart.transform, 1, -0.8f).Add<Rigidbody2D>(r => r.gravityScale = 0);
        cart.Aud = cart.gameObject.Source(Clip("cart_drive"), true);
        cart.gameObject.Add<SFReviveRestorer>();
        // Along x: the cart at -10, the binding change at -20 (speed 80), the freeing one at -24
        // (speed 30) and the elevator at -28, all within the ledge's span; the triggers keep the
        // default 1×1 size.
        Go("SpeedChangeBind", null, -20, -5).Add<SFCartSpeedChange>(s => { s.BindCat = true; s.NewSpeed = 80; }).gameObject.Add<BoxCollider2D>(b => b.isTrigger = true);
        Go("SpeedChangeFree", null, -24, -5).Add<SFCartSpeedChange>(s => s.NewSpeed = 30).gameObject.Add<BoxCollider2D>(b => b.isTrigger = true);
        var elevator = Go("Elevator", null, -28, -6).Add<Rigidbody2D>(r => r.isKinematic = true);
        var bind = Go("ElevatorBind", elevator.transform).Add<BoxCollider2D>(b => b.isTrigger = true);
        // The elevator's child trigger is tagged CartBind.
        bind.tag = "CartBind";
    }

    static SFUI LevelUI()
    {
        var canvas = MakeCanvas("LevelUI");
        var g = canvas.gameObject;
        var ui = g.Add<SFUI>();
        ui.Anim = g.Add<Animator>();
        // CountSpeed starts at 1; WinClip keeps counting only while it is not 0.
        ui.Anim.SetFloat("CountSpeed", 1);
        ui.Anim.AddClip("OnWin", WinClip);
        // These clips count unscaled time, so they finish while the game is paused.
        ui.Anim.AddClip("OnNextLevel", a => AfterUnscaled(0.5f, () => a.SendMessage("Win")));
        ui.Anim.AddClip("OnLose", a => AfterUnscaled(1f, () => a.SendMessage("Lose")));
        ui.Anim.AddClip("OnFall", a => AfterUnscaled(1f, () => a.SendMessage("Lose")));
        ui.UiCanvasGroup = g.Add<CanvasGroup>();
        ui.aud = g.Source();
        ui.ScaleSource = g.Source(Clip("score_scale", 2));
        ui.CatCakeUI = Clip("cake_ui");
        ui.CatCakeFullUI = Clip("cake_full_ui");
        ui.PointerStop = Clip("pointer_stop");
        ui.CatCakeIndicator = Img("CakeMeter", canvas);
        ui.CatCakeIndicatorGlow = Img("CakeMeterGlow", canvas);
        ui.ScoreText = Label("Score", canvas, "0");
        ui.GrabText = Label("Grabs", canvas);

        var map = Ui("Map", canvas, 0, 0, 512, 512);
        ui.MapPlayer = Ui("MapPlayer", map);
        ui.MapGpoint = Ui("MapGrabPoint", map);
        ui.MapEnd = Ui("MapEnd", map);
        ui.MapContinueButton = ShopBtn("MapContinueButton", map, ui, "OnMapContinueButtonClicked");
        ui.PauseButton = ShopBtn("PauseButton", canvas, ui, "OnPauseButtonClicked");

        ui.EndLevel = Ui("EndLevel", canvas, 0, 0, 600, 400);
        ui.EndLevelContinueButton = ShopBtn("EndLevelContinueButton", ui.EndLevel, ui, "OnEndLevelContinueButtonClicked");
        ui.RetryButton = ShopBtn("RetryButton", ui.EndLevel, ui, "OnRetryButtonClicked");
        // The end-level buttons start hidden.
        ui.EndLevelContinueButton.gameObject.SetActive(false);
        ui.RetryButton.gameObject.SetActive(false);
        ui.StarTransforms = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            // Stars sit at x -150, 0 and 150, y 100, each with a fill image as a child.
            var star = Img("Star" + (i + 1), ui.EndLevel, 150 * i - 150, 100);
            Img("StarFill", star.transform);
            ui.StarTransforms[i] = star.transform;
        }
        ui.EmptyStarSprite = Spr("star_empty");
        ui.EmptyStarSpriteLarge = Spr("star_empty_large");
        // Coin and gem are flagged as coins, the particle is not; all three start inactive.
        ui.CoinTransform = Part("Coin", ui.EndLevel, true);
        ui.GemTransform = Part("Gem", ui.EndLevel, true);
        ui.UiParticle = Part("Particle", ui.EndLevel, false);

        var t = Ui("TrajectoryButton", canvas).gameObject;
        t.Add<CanvasGroup>();
        var boost = t.Add<SFConsumableButton>(c =>
        {
            c.ItemType = SFItemType.Trajectory;
            c.QuantityText = Label("TrajectoryCount", t.transform);
            c.GlowImage = Img("TrajectoryGlow", t.transform);
            c.UseAudioClip = Clip("boost_on");
            c.DeactivateAudioClip = Clip("boost_off");
        });
        ui.TrajectoryButton = boost;
        // The button's image is an Image added to the same object inside the callback.
        boost.ActivateButton = t.Add<Button>(b => b.image = t.Add<Image>());
        // Its click goes to the consumable button itself.
        boost.ActivateButton.onClick.AddPersistentListener(boost, "OnActivateButtonClicked");
        ui.ConsumableBackground = Img("ConsumableBackground", canvas);

        ui.ReviveDialog = Ui("ReviveDialog", canvas, 0, 0, 500, 400).gameObject.Add<SFReviveDialog>();
        Btn("ReviveButton", ui.ReviveDialog.transform, ui.ReviveDialog, "OnReviveButtonClicked");
        Btn("GiveUpButton", ui.ReviveDialog.transform, ui.ReviveDialog, "OnGiveUpButtonClicked");
        ui.ReviveDialog.gameObject.SetActive(false);

        var unlocked = Ui("WorldUnlockedDialog", canvas, 0, 0, 600, 400).gameObject;
        // The world-unlocked dialog gets its own nested Canvas.
        unlocked.Add<Canvas>();
        ui.WorldUnlockedDialog = unlocked.Add<SFWorldUnlockedDialog>(d => { d.WorldNameText = Label("UnlockedWorldName", unlocked.transform); d.WorldImage = Img("UnlockedWorldImage", unlocked.transform); });
        Btn("CloseWorldUnlockedButton", unlocked.transform, ui.WorldUnlockedDialog, "OnCloseButtonClicked");
        unlocked.SetActive(false);
        ui.FaderObject = Img("UiFader", canvas).gameObject;
        return ui;
    }

    static Transform Part(string name, Transform parent, bool coin)
    {
        var rect = Ui(name, parent);
        // rekt is the part's own RectTransform.
        rect.gameObject.Add<UIPart>(p => { p.rekt = rect; p.IsCoin = coin; });
        rect.gameObject.SetActive(false);
        return rect;
    }

    /// <summary>
    /// The tally clip: Won, then the counted score rises on unscaled time while CountSpeed is not 0,
    /// with a star at each third, and EnableLoadLevel at the end.
    /// </summary>
    static IEnumerator WinClip(Animator a)
    {
        var ui = a.GetComponent<SFUI>();
        // Won goes out before any counting starts.
        a.SendMessage("Won");
        int stars = 0;
        // From 0 the score reaches 1 in 1.5 s of unscaled time, and stars are sent at 1/3, 2/3 and
        // 1, about 0.5, 1 and 1.5 s in. If CountSpeed drops to 0, counting stops, the stars not
        // yet reached are never sent, and EnableLoadLevel still follows.
        while (ui._scoreCounted < 1 && a.GetFloat("CountSpeed") != 0)
        {
            ui._scoreCounted = Mathf.Min(1, ui._scoreCounted + Time.unscaledDeltaTime / 1.5f);
            while (stars < 3 && ui._scoreCounted >= (stars + 1) / 3f) a.SendMessage("Stars", ++stars);
            yield return null;
        }
        a.SendMessage("EnableLoadLevel");
    }
}
