using System;
using UnityEngine;

/// <summary>
/// A skin or trail of the gallery. Index points into SFShopManager.Skins or Trails; it is unlocked
/// once the owned UnlocksWithItemType tokens reach UnlockQuantity.
/// </summary>
[Serializable]
public class SFUnlockableItem
{
    public SFUnlockableItemType UnlockableType;
    public int Index;
    public SFItemType UnlocksWithItemType;
    public int UnlockQuantity;
    public Sprite UnlockableSprite;
    /// <summary>Whether it is the one in use before the player picks another.</summary>
    public bool ActivatedAtFirst;

    public bool IsUnlocked
    {
        get { return SFShopManager.GetInstance().GetItem(UnlocksWithItemType).Quantity >= UnlockQuantity; }
    }

    public bool Activated
    {
        get { return PlayerPrefs.GetInt(UnlockableType + "_" + Index + "_activated", ActivatedAtFirst ? 1 : 0) == 1; }
        set { PlayerPrefs.SetInt(UnlockableType + "_" + Index + "_activated", value ? 1 : 0); }
    }
}
