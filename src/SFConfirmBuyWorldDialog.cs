/*
 * Yes/no confirmation for buying a world: ShowWindow activates the object, fills the name and
 * cost, and plays the opening sound and animation. Each button starts the closing animation and
 * then reports the choice through OnConfirmAction, false for close and true for accept.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

    public class SFConfirmBuyWorldDialog : MonoBehaviour
    {
        public Text WorldNameText;
        public Text CostText;
        public UnityAction<bool> OnConfirmAction;

        public void ShowWindow(string text, int cost)
        {
            gameObject.SetActive(true);
            WorldNameText.text = text;
            CostText.text = "" + cost;

            SFAudioHelper.GetInstance().SfxAudioSource.PlayOneShot(SFAudioHelper.GetInstance().ShowWindowSound);
            StartCoroutine(SFAnimUtils.ShowWindow(this.transform, true));
        }

        public void OnCloseButtonClicked()
        {
            StartCoroutine(SFAnimUtils.CloseWindow(this.transform, 1f, true));

            // The callback is optional; with none set the window simply closes.
            if (OnConfirmAction != null)
                OnConfirmAction(false);
        }

		public void OnAcceptButtonClicked()
        {
            StartCoroutine(SFAnimUtils.CloseWindow(this.transform, 1f, true));

            if (OnConfirmAction != null)
                OnConfirmAction(true);
        }
    }
