using System;
using UnityEngine;

/// <summary>
/// An item kind with its sprite; the owned quantity lives in PlayerPrefs and is read live.
/// </summary>
[Serializable]
public class SFItem
{
    public SFItemType Type;
    public Sprite ItemSprite;

    public int Quantity
    {
        get { return PlayerPrefs.GetInt("item_" + Type, 0); }
        set { PlayerPrefs.SetInt("item_" + Type, value); }
    }
}
