/*
 * Builds the shared game data once. Make creates the two cat materials first, because Cat and the
 * shop manager builder both read them, then registers the shop manager and audio helper builders
 * with Host.Prefab. The shop manager holds four worlds of ten levels, named by WorldScene and
 * LevelScene, plus eleven item entries and six unlockables. It also has three skins, trails, skin
 * replacers and trail replacers at matching indices. The audio helper has a sound-effect source, a
 * music player with two looping sources, and placeholder clips.
 */
using LocalizationEditor;
using UnityEngine;
using static Build;

/// <summary>
/// The game's content, made once per start: the shop manager prefab (worlds, levels, costs, items,
/// skins and trails), the audio helper prefab, and the cat model with its shared materials.
/// </summary>
public static class Content
{
    /// <summary>
    /// Null until Make runs; Cat and the builders below read these.
    /// </summary>
    public static Material CatMain, CatExtras;
    public static SFShopManager ShopManagerPrefab;
    public static SFAudioHelper AudioHelperPrefab;

    /// <summary>
    /// Parallel arrays indexed by world 0 to 3, matching the four iterations of the world loop.
    /// </summary>
    static readonly string[] WorldNames = { "happy_forest", "autumn_leaves", "misty_caves", "crystal_mine" };
    static readonly string[] WorldKeys = { LEKeys.world_happy_forest, LEKeys.world_autumn_leaves, LEKeys.world_misty_caves, LEKeys.world_crystal_mine };
    static readonly int[] WorldCosts = { 0, 100, 200, 300 };

    public static string WorldScene(int world) => "world_" + (world + 1);
    /// <summary>
    /// Indices are zero-based but scene names are one-based: WorldScene(0) is world_1 and
    /// LevelScene(1, 2) is level_2_3.
    /// </summary>
    public static string LevelScene(int world, int level) => "level_" + (world + 1) + "_" + (level + 1);

    public static void Make()
    {
        CatMain = new Material("Cat/Main", "_MTex") { name = "CatMain" };
        CatExtras = new Material("Cat/Extras", "_MTex") { name = "CatExtras" };
        ShopManagerPrefab = Host.Prefab(MakeShopManager);
        AudioHelperPrefab = Host.Prefab(MakeAudioHelper);
    }

    /// <summary>The cat: a body that wears the main material and ears that wear the extras.</summary>
    public static SFSkinReplacer Cat(string name, Transform parent)
    {
        // The replacer keeps the same shared materials its body and ears render with.
        var cat = Go(name, parent).Add<SFSkinReplacer>(r => { r.CatMain = CatMain; r.CatExtras = CatExtras; });
        Go("Body", cat.transform).Add<SkinnedMeshRenderer>(r => r.sharedMaterial = CatMain);
        Go("Ears", cat.transform).Add<SpriteRenderer>(r => { r.sharedMaterial = CatExtras; r.sprite = Spr("Ears"); });
        return cat;
    }

    static SFShopManager MakeShopManager()
    {
        var g = Go("ShopManager");
        var shop = g.Add<SFShopManager>();
        // The purchase fader is a full-screen rectangle under the shop manager, hidden at start.
        shop.Fader = Ui("PurchaseFader", g.transform, 0, 0, Screen.width, Screen.height).gameObject.Inactive();
        shop.Worlds = new SFWorld[4];
        for (int w = 0; w < 4; w++)
        {
            var levels = new string[10];
            for (int l = 0; l < 10; l++) levels[l] = LevelScene(w, l);
            // Each world after the first requires the one before it by name, and costs rise 0,
            // 100, 200, 300.
            shop.Worlds[w] = new SFWorld
            {
                Name = WorldNames[w], DisplayName = WorldKeys[w], ThumbnailSprite = Spr(WorldNames[w]), SceneName = WorldScene(w),
                RequiredWorld = w == 0 ? null : WorldNames[w - 1], Levels = levels, WorldMusic = Clip("music_" + WorldNames[w], 60), Cost = WorldCosts[w]
            };
        }
        shop.Items = new SFItem[11];
        // Entry i has the item type with value i, so the array covers the values 0 to 10, each
        // with a sprite named after its type.
        for (int i = 0; i < shop.Items.Length; i++) shop.Items[i] = new SFItem { Type = (SFItemType)i, ItemSprite = Spr(((SFItemType)i).ToString()) };

        // The free skin and trail unlock with an item that is never a prize, in a quantity of 0.
        shop.UnlockableItems = new[]
        {
            Unlockable(SFUnlockableItemType.Skin, 0, SFItemType.Emote, 0, true),
            Unlockable(SFUnlockableItemType.Skin, 1, SFItemType.TigerSkinTokens, 5, false),
            Unlockable(SFUnlockableItemType.Skin, 2, SFItemType.PandaSkinTokens, 5, false),
            Unlockable(SFUnlockableItemType.Trail, 0, SFItemType.Emote, 0, true),
            Unlockable(SFUnlockableItemType.Trail, 1, SFItemType.RainbowTrailTokens, 5, false),
            Unlockable(SFUnlockableItemType.Trail, 2, SFItemType.StarTrailTokens, 5, false),
        };
        // Index 0 of these parallel arrays is the free plain skin and sparkle trail, tied to Emote
        // like their unlockables.
        string[] skins = { "plain", "tiger", "panda" }, trails = { "sparkle", "rainbow", "star" };
        SFItemType[] skinItems = { SFItemType.Emote, SFItemType.TigerSkinTokens, SFItemType.PandaSkinTokens };
        SFItemType[] trailItems = { SFItemType.Emote, SFItemType.RainbowTrailTokens, SFItemType.StarTrailTokens };
        shop.Skins = new SFSkin[3];
        shop.Trails = new Transform[3];
        shop.SkinReplacers = new SFSkinReplacer[3];
        shop.TrailReplacers = new SFTrailReplacer[3];
        for (int i = 0; i < 3; i++)
        {
            // Each skin has two textures, main and extras, matching the two cat materials.
            shop.Skins[i] = new SFSkin { SkinTextures = new Texture[] { Tex(skins[i] + "_main"), Tex(skins[i] + "_extras") } };
            shop.Trails[i] = Trail("Trail_" + trails[i]).transform;
            // Add runs the callback before returning, so it sees the current i even though the
            // loop variable is shared across iterations.
            var replacer = Go("SkinReplacer_" + skins[i]).Add<SFSkinReplacer>(r =>
            {
                r.CatMain = CatMain; r.CatExtras = CatExtras; r.Item = skinItems[i];
                // Girl and boy models are separate root objects, each with its own body and ears.
                r.GirlReplacerPrefab = Cat("GirlCat_" + skins[i], null).gameObject;
                r.BoyReplacerPrefab = Cat("BoyCat_" + skins[i], null).gameObject;
            });
            shop.SkinReplacers[i] = replacer;
            shop.TrailReplacers[i] = Go("TrailReplacer_" + trails[i]).Add<SFTrailReplacer>(r =>
            {
                r.TrailType = trailItems[i];
                r.TrailPrefab = Go("TrailModel_" + trails[i]).Add<SpriteRenderer>(s => s.sprite = Spr(trails[i])).gameObject;
            });
        }
        return shop;
    }

    /// <summary>
    /// The sprite name joins the type and index, as in Skin_1.
    /// </summary>
    static SFUnlockableItem Unlockable(SFUnlockableItemType type, int index, SFItemType with, int quantity, bool active) =>
        new SFUnlockableItem { UnlockableType = type, Index = index, UnlocksWithItemType = with, UnlockQuantity = quantity, UnlockableSprite = Spr(type + "_" + index), ActivatedAtFirst = active };

    static SFTrail Trail(string name)
    {
        var trail = Go(name).Add<SFTrail>();
        trail.IdleParts = Go("IdleParts", trail.transform).Add<ParticleSystem>();
        trail.MainParts = Go("MainParts", trail.transform).Add<ParticleSystem>();
        trail.MainParts2 = Go("MainParts2", trail.transform).Add<ParticleSystem>();
        // TrailLine is created as a root object, not under the trail.
        trail.Trail = Go("TrailLine").Add<TrailRenderer>();
        return trail;
    }

    static SFAudioHelper MakeAudioHelper()
    {
        var g = Go("AudioHelper");
        var helper = g.Add<SFAudioHelper>();
        helper.SfxAudioSource = g.Source();
        var music = Go("Music", g.transform);
        // Both music sources loop and start with no clip.
        helper.MusicPlayer = music.Add<SFMusicPlayer>(m => { m.Audio = music.Source(null, true); m.Audio2 = music.Source(null, true); });
        helper.ShowWindowSound = Clip("show_window", 0.3f);
        helper.MenuButtonSound = Clip("menu_button", 0.2f);
        helper.CrystalCountSound = Clip("crystal_count", 0.1f);
        helper.MainMusic = Clip("music_main", 60);
        helper.WorldSelectionMusic = Clip("music_worlds", 60);
        helper.LevelSelectionMusic = Clip("music_level_selection", 60);
        helper.CakeGameMusic = Clip("music_cake_game", 60);
        return helper;
    }
}
