/// <summary>
/// Tells skins from trails; its name starts each saved activation key.
/// </summary>
public enum SFUnlockableItemType
{
    Skin,
    Trail
}
