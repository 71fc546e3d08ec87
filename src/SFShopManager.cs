using System.Linq;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The game's content and the player's balances, kept across scenes. A later copy destroys itself.
/// </summary>
public class SFShopManager : MonoBehaviour
{
    private static SFShopManager _instance;

    public SFWorld[] Worlds;
    public SFItem[] Items;
    public SFUnlockableItem[] UnlockableItems;
    public SFSkin[] Skins;
    public Transform[] Trails;
    public SFSkinReplacer[] SkinReplacers;
    public SFTrailReplacer[] TrailReplacers;

    /// <summary>
    /// Blocks input while a purchase runs.
    /// </summary>
    public GameObject Fader;

    public UnityAction<SFItemType, int, int> OnBalanceChangedAction;

    public static SFShopManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = FindObjectOfType<SFShopManager>();
        }
        return _instance;
    }

    void Awake()
    {
        if (GetInstance() != this)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
    }

    public SFItem GetItem(SFItemType type)
    {
        var item = Items.FirstOrDefault(x => x.Type == type);
        if (item == null)
        {
            item = new SFItem { Type = type };
        }
        return item;
    }

    /// <summary>
    /// Adds a positive or negative amount; refuses, changing nothing, where the balance would drop
    /// below zero.
    /// </summary>
    public bool AddItemAmount(SFItemType type, int amount)
    {
        var item = GetItem(type);
        int oldAmount = item.Quantity;
        int newAmount = oldAmount + amount;
        if (newAmount < 0)
        {
            return false;
        }
        item.Quantity = newAmount;
        if (OnBalanceChangedAction != null)
        {
            OnBalanceChangedAction(type, oldAmount, newAmount);
        }
        return true;
    }

    /// <summary>
    /// Puts the replacer's skin in use, for the girl or the boy cat.
    /// </summary>
    public void UseSkin(SFSkinReplacer skinReplacer, bool girl)
    {
        PlayerPrefs.SetInt((girl ? SFItemType.GirlSkin : SFItemType.BoySkin) + "_used", System.Array.IndexOf(SkinReplacers, skinReplacer));
        Activate(SFUnlockableItemType.Skin, skinReplacer.Item);
    }

    public void UseTrail(SFTrailReplacer trailReplacer)
    {
        Activate(SFUnlockableItemType.Trail, trailReplacer.TrailType);
    }

    /// <summary>
    /// The index in SkinReplacers of the skin the girl (GirlSkin) or the boy (BoySkin) cat wears.
    /// </summary>
    public int GetUsedSkinIndex(SFItemType cat)
    {
        return PlayerPrefs.GetInt(cat + "_used", 0);
    }

    private void Activate(SFUnlockableItemType type, SFItemType unlocksWith)
    {
        var chosen = UnlockableItems.FirstOrDefault(x => x.UnlockableType == type && x.UnlocksWithItemType == unlocksWith);
        if (chosen == null)
        {
            return;
        }
        foreach (var item in UnlockableItems.Where(x => x.UnlockableType == type))
        {
            item.Activated = item == chosen;
        }
    }
}
