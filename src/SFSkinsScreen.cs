/*
 * Builds one panel per unlockable item in Start by cloning the skin or trail template next to it,
 * then hides both templates. The screen keeps at most one active skin panel and one active trail
 * panel in ActivatedSkin and ActivatedTrail. Every panel's click callback shares these fields: it
 * deactivates the previous panel of the same type, clears that item's Activated flag, and marks
 * the clicked item active. Show and OnCloseButtonClicked fade the background and animate the
 * dialog in and out.
 */
using UnityEngine;
using UnityEngine.UI;
using LocalizationEditor;

public class SFSkinsScreen : MonoBehaviour
{
    public SFStartScreen StartScreen;
    public SFSkinPanel SkinPanelTemplate;
    public SFSkinPanel TrailPanelTemplate;
    public SFSkinPanel ActivatedSkin;
    public SFSkinPanel ActivatedTrail;
    public RectTransform Dialog;
    public Button CloseButton;
    public Image Bg;
    
    public SFMessageDialog UnlockMessageDialog;

    private void Start()
    {
        var unlockableItems = SFShopManager.GetInstance().UnlockableItems;
        
        for (int i = 0; i < unlockableItems.Length; ++i)
        {
            var unlockableItem = unlockableItems[i];
            
            SFSkinPanel panel = null;

            if (unlockableItem.UnlockableType == SFUnlockableItemType.Skin)
            {
                panel = GameObject.Instantiate(SkinPanelTemplate);
                // Passing false keeps the template's local layout values, so the clone sits beside
                // the template under the same parent.
                panel.transform.SetParent(SkinPanelTemplate.transform.parent, false);

                // The item's Index selects an entry in the shop manager's Skins array, and that
                // skin is applied to this clone's cat only.
                var skin = SFShopManager.GetInstance().Skins[unlockableItem.Index];
                panel.Cat.ReplaceSkinThisInstanceOnly(skin);
            }
            else if (unlockableItem.UnlockableType == SFUnlockableItemType.Trail)
            {
                panel = GameObject.Instantiate(TrailPanelTemplate);
                panel.transform.SetParent(TrailPanelTemplate.transform.parent, false);
            }

            // The owned count is capped at the required count. For example, 7 owned tokens with
            // UnlockQuantity 5 display as "5/5".
            int itemQuantity = SFShopManager.GetInstance().GetItem(unlockableItem.UnlocksWithItemType).Quantity;
            if (itemQuantity > unlockableItem.UnlockQuantity)
            {
                itemQuantity = unlockableItem.UnlockQuantity;
            }

            // Items that need no tokens hide the counter entirely.
            if (unlockableItem.UnlockQuantity == 0)
            {
                panel.TokenQuantityText.gameObject.SetActive(false);
            }
            else
            {
                panel.TokenQuantityText.text = itemQuantity + "/" + unlockableItem.UnlockQuantity;
            }

            panel.SkinImage.sprite = unlockableItem.UnlockableSprite;

            // Only the active items fill these fields; with no item of a type active, they stay
            // null.
            if (unlockableItem.Activated && unlockableItem.UnlockableType == SFUnlockableItemType.Skin)
            {
                ActivatedSkin = panel;
            }

            if (unlockableItem.Activated && unlockableItem.UnlockableType == SFUnlockableItemType.Trail)
            {
                ActivatedTrail = panel;
            }

            if (!unlockableItem.IsUnlocked)
            {
                panel.Lock();
            }

            // For an inactive item this call returns early, because _activated starts false; only
            // the active item gets the highlight and pulse.
            panel.Activate(unlockableItem.Activated);

            panel.UnlockableItem = unlockableItem;
            // The closure reads and writes the screen's ActivatedSkin and ActivatedTrail fields,
            // so every panel sees the current selection.
            panel.OnClickedAction = (SFSkinPanel clickedPanel) =>
            {
                if (clickedPanel.UnlockableItem.UnlockableType == SFUnlockableItemType.Skin)
                {
                    if (ActivatedSkin != null)
                    {
                        // The previous item's data flag is cleared along with its highlight, which
                        // keeps item state and panel state in step.
                        ActivatedSkin.UnlockableItem.Activated = false;
                        ActivatedSkin.Activate(false);
                    }
                    ActivatedSkin = clickedPanel;
                }
                else if (clickedPanel.UnlockableItem.UnlockableType == SFUnlockableItemType.Trail)
                {
                    if (ActivatedTrail != null)
                    {
                        ActivatedTrail.UnlockableItem.Activated = false;
                        ActivatedTrail.Activate(false);
                    }
                    ActivatedTrail = clickedPanel;
                }

                // The clicked panel cannot already be the active one, because SFSkinPanel ignores
                // clicks while it is activated.
                clickedPanel.UnlockableItem.Activated = true;
                clickedPanel.Activate(true);
            };
        }

        // The templates are hidden only after every clone was instantiated from them while they
        // were still active.
        SkinPanelTemplate.gameObject.SetActive(false);
        TrailPanelTemplate.gameObject.SetActive(false);
    }

    public void OnEnable()
    {
    }

    public void OnCloseButtonClicked()
    {
        // The background alpha fades out over 0.2 s, and the delayed call disables Bg after the
        // same 0.2 s.
        StartCoroutine(SFAnimUtils.Interpolate(0.2f, (x) =>
        {
            Bg.color = new Color(1, 1, 1, x);
        }, true));

        StartCoroutine(SFAnimUtils.CloseWindow(Dialog.transform, 1.0f, true));
        SFAnimUtils.GetInstance().ExecuteDelayed(() =>
        {
            Bg.enabled = false;
        }, 0.2f);
    }

    public void Show()
    {
        // This mirrors the close sequence: the background fades in over 0.2 s while the dialog
        // animates open.
        StartCoroutine(SFAnimUtils.Interpolate(0.2f, (x) =>
        {
            Bg.color = new Color(1, 1, 1, x);
        }, false));

        Bg.enabled = true;
        SFAudioHelper.GetInstance().SfxAudioSource.PlayOneShot(SFAudioHelper.GetInstance().ShowWindowSound);
        StartCoroutine(SFAnimUtils.ShowWindow(Dialog.transform, false));
    }
}
