/*
 * Shows one cake prize slot: SetPrize picks the prize image or, when the item unlocks a skin,
 * hides the image and dresses the cat model in that skin. Appear and Disappear fire animator
 * triggers only when the shown state changes, and for skin prizes fade the cat's renderers over
 * 0.3 seconds after a short delay. SetPrize must run first so _isSkin is set.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SFCakePrizeTemplate : MonoBehaviour {
    public Image PrizeImage;
    public Text QuantityText;
    private SFCakePrize _prize;
    public bool Assigned;

    public Transform Glitter;

    public SFSkinReplacer Cat;
    private Animator _animator;
    private bool _appeared;

    private bool _isSkin;

    public void Awake()
    {
        _animator = GetComponent<Animator>();
    }
	public void SetPrize(SFCakePrize prize) {
        // Glitter shows for every prize except Zonk.
        Glitter.gameObject.SetActive(prize.PrizeItem != SFItemType.Zonk);
        _prize = prize;
        SFItem itemInfo = SFShopManager.GetInstance().GetItem(prize.PrizeItem);
        // A prize counts as a skin when a Skin unlockable is unlocked by this item's type; the
        // first match's Index selects the skin.
        SFUnlockableItem unlockable = SFShopManager.GetInstance().UnlockableItems.FirstOrDefault(x => {
            return x.UnlockableType == SFUnlockableItemType.Skin && x.UnlocksWithItemType == itemInfo.Type;
        });
        Cat.gameObject.SetActive(false);
        _isSkin = false;
        if (unlockable == null)
        {
            PrizeImage.enabled = true;
            PrizeImage.sprite = itemInfo.ItemSprite;
        }
        else
        {
            _isSkin = true;
            PrizeImage.enabled = false;
            Cat.ReplaceSkinThisInstanceOnly(SFShopManager.GetInstance().Skins[unlockable.Index]);
        }


        // Quantity shows only above 1: 3 shows "3", and 1 shows nothing.
        QuantityText.gameObject.SetActive(_prize.Quantity > 1);
        QuantityText.text = "" + prize.Quantity;
        Assigned = true;
    }

    public SFCakePrize GetPrize ()
    {
        return _prize;
    }

    public void Appear ()
    {
        // Repeat calls are ignored, so the trigger and fade start once per appearance.
        if (_appeared) {
            return;
        }

        _appeared = true;
        _animator.SetTrigger("OnAppear");

        if (_isSkin) {
            // Alpha goes to 0 before activation so the cat does not show opaque during the 0.2
            // second delay.
            FadeCat(0);
            Cat.gameObject.SetActive(true);
            SFAnimUtils.GetInstance().ExecuteDelayed(() => {
                StartCoroutine(SFAnimUtils.Interpolate(0.3f, FadeCat, false));
            }, 0.2f);
        }
    }

    public void Disappear ()
    {
        if (!_appeared) {
            return;
        }

        _appeared = false;
        _animator.SetTrigger("OnDisappear");
        if (_isSkin) {
            SFAnimUtils.GetInstance().ExecuteDelayed(() => {
                StartCoroutine(SFAnimUtils.Interpolate(0.3f, FadeCat, true));
            }, 0.1f);
        }
    }

    public bool HasAppeared ()
    {
        return _appeared;
    }

    public void FadeCat(float t) {
        // Passing true includes inactive children; each renderer's material is its own instance,
        // so only this cat fades.
        Renderer[] modelRenderers = Cat.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < modelRenderers.Length; ++i) {
            modelRenderers[i].material.color = new Color(1f, 1f, 1f, t);
        }
    }
}
