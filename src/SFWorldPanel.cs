/*
 * Shows one world as a clickable card and runs what a click leads to. SetWorld fills in the card
 * and grays it while the required world is not completed. A click plays a squash animation, then
 * shows a coming-soon message, opens the buy dialog for a locked world, or fades out and loads the
 * world's scene. Buying needs enough crystals and a confirmation, after which the cost is deducted
 * and the world is saved as unlocked.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;


public class SFWorldPanel : MonoBehaviour, IPointerClickHandler
{
	public Text TitleText;
	public Image WorldImage;
	public Image LockImage;
	public RawImage Fader;
	public SFBuyWorldDialog BuyWorldDialog;
    public SFConfirmBuyWorldDialog ConfirmBuyWorldDialog;
	public SFBuyDialog BuyDialog;
	public AudioClip ClickSound;
	public bool IsComingSoon;

	private SFWorld _world;
	private CanvasGroup _group;
	/// <summary>
	/// Keeps Clicked from running twice at once while its animation or dialog is still playing.
	/// </summary>
	private bool _clickable = true;

	public void SetWorld(SFWorld world)
	{
		_group = GetComponentInChildren<CanvasGroup>();
		_world = world;
		TitleText.text = LocalizationEditor.LEManager.GetLocString(world.DisplayName);
		WorldImage.sprite = world.ThumbnailSprite;
		LockImage.gameObject.SetActive(world.Locked);

		var requiredWorld = SFShopManager.GetInstance().Worlds.FirstOrDefault(x => {return (x.Name == world.RequiredWorld);});
		// A world whose required world has no match in the shop list is always shown in full
		// color.
		var enabled = requiredWorld == null || requiredWorld.Completed;
		WorldImage.color = enabled ? Color.white : Color.gray;
	}

	public void OnPointerClick (PointerEventData eventData)
	{
		// The coroutine runs on the SFAnimUtils instance, not on this panel, and the click sound
		// plays even while the panel is busy.
		SFAnimUtils.GetInstance().StartCoroutine(Clicked());
		SFAudioHelper.GetInstance().SfxAudioSource.PlayOneShot(ClickSound);
	}

	private IEnumerator Clicked()
	{
		if(!_clickable) yield break;
		_clickable = false;

		yield return SFAnimUtils.GetInstance().SquishSquash(transform, 0.3f, 0.3f);

		if(IsComingSoon)
		{
			SFMessageDialog.Instance.ShowMessage("more_coming_soon", false, 500, 350, null);
			_clickable = true;
			yield break;
		}

		if(_world.Locked)
		{
			BuyWorldDialog.TitleText.text = LocalizationEditor.LEManager.GetLocString(_world.DisplayName);
			BuyWorldDialog.CostText.text = string.Empty + _world.Cost;

			// Clearing the listeners first means the buy button calls only this panel's handler.
			BuyWorldDialog.BuyButton.OnClickAction.RemoveAllListeners();
			BuyWorldDialog.BuyButton.OnClickAction.AddListener(OnBuyWorldClicked);

			var requiredWorld = SFShopManager.GetInstance().Worlds.FirstOrDefault(x => {return x.Name.Equals(_world.RequiredWorld);});

			BuyWorldDialog.StarsText.text = "28/30";

			// True when a required world exists but is not completed; in that case the requirement
			// text shows instead of the unlock controls.
			bool completed = requiredWorld != null && !requiredWorld.Completed;
			BuyWorldDialog.UnlockGameObject.gameObject.SetActive(!completed);
			BuyWorldDialog.RequirementText.gameObject.SetActive(completed);

			SFAudioHelper.GetInstance().SfxAudioSource.PlayOneShot(SFAudioHelper.GetInstance().ShowWindowSound);
			yield return SFAnimUtils.ShowWindow(BuyWorldDialog.transform, true);
		}
		else
		{
			SFAnimUtils.GetInstance().StartCoroutine(SFAnimUtils.GetInstance().FadeScreen(Fader, 
				() => {Application.LoadLevel(_world.SceneName);}, 0.5f, true));
		}

		// For a locked world this runs only after the dialog's show animation has finished.
		_clickable = true;
	}

	public void OnBuyWorldClicked()
	{
		var crystals = SFShopManager.GetInstance().GetItem(SFItemType.Crystals).Quantity;
		// Example: with a Cost of 10 and 12 crystals, the confirm dialog opens and a confirmed
		// purchase leaves 2 crystals; with 8 crystals, the crystal buy dialog opens instead.
		if(crystals >= _world.Cost)
        {            
            ConfirmBuyWorldDialog.ShowWindow(LocalizationEditor.LEManager.GetLocString(_world.DisplayName), _world.Cost);
            ConfirmBuyWorldDialog.OnConfirmAction = (res) => 
                {
                    // A declined confirmation leaves the crystals and the lock state untouched.
                    if(!res) return;

                    SFAppMetrica.Instance.ReportEvent("BoughtWorld" + _world.Name, false);

                    SFShopManager.GetInstance().AddItemAmount(SFItemType.Crystals, -_world.Cost);
                    StartCoroutine(SFAnimUtils.CloseWindow(BuyWorldDialog.transform, 1f, true));
                    WorldImage.color = Color.white;
                    _group.alpha = 1f;
                    StartCoroutine(SFAnimUtils.CloseWindow(LockImage.transform, 1f, true));
                    _world.Locked = false;

                    SFPlatformAchievementsManager.GetInstance().IncrementAchievement("explorer");
                };
		}
		else
		{
			SFAudioHelper.GetInstance().SfxAudioSource.PlayOneShot(SFAudioHelper.GetInstance().ShowWindowSound);
            StartCoroutine(SFAnimUtils.ShowWindow(BuyDialog.transform, true));
		}
	}
}
