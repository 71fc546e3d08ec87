/// <summary>
/// Every item the player can own. Zonk is the dud and Tokens the coin of the cake game, at 0 and 1,
/// and every value stays below 15 (SFCakeGame.Simulate indexes an array of 15 by it).
/// </summary>
public enum SFItemType
{
    Zonk = 0,
    Tokens = 1,
    Crystals = 2,
    Trajectory = 3,
    Emote = 4,
    GirlSkin = 5,
    BoySkin = 6,
    TigerSkinTokens = 7,
    PandaSkinTokens = 8,
    RainbowTrailTokens = 9,
    StarTrailTokens = 10
}
