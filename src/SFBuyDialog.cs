/*
 * Offers three purchasable packs: Start labels each with a fixed amount and the price text from
 * the IAP manager for product indices 0 to 2, and a pack button shows the shop fader, requests
 * that purchase and closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

    public class SFBuyDialog : MonoBehaviour
    {
        public Text Pack1Text;
        public Text Pack2Text;
        public Text Pack3Text;

        public Text Price1Text;
        public Text Price2Text;
        public Text Price3Text;

        void Start()
        {
            Pack1Text.text = "200";
            Pack2Text.text = "700";
            Pack3Text.text = "1300";

            string price = SFIAPManager.Instance.GetProductPrice(0);
            // An empty price falls back to a fixed label, so a price still shows when the manager
            // returns none for that index.
            if (price.Length == 0)
                price = "0.99$";
            Price1Text.text = price;

            price = SFIAPManager.Instance.GetProductPrice(1);
            if (price.Length == 0)
                price = "2.99$";
            Price2Text.text = price;

            price = SFIAPManager.Instance.GetProductPrice(2);
            if (price.Length == 0)
                price = "4.99$";
            Price3Text.text = price;
        }

        public void Show()
        {
            SFAudioHelper.GetInstance().SfxAudioSource.PlayOneShot(SFAudioHelper.GetInstance().ShowWindowSound);
            SFAnimUtils.GetInstance().StartCoroutine(SFAnimUtils.ShowWindow(this.transform, true));
        }

        public void OnCloseButtonClicked()
        {
            SFAnimUtils.GetInstance().StartCoroutine(SFAnimUtils.CloseWindow(this.transform, 1f, true));
        }

        public void OnBuyPackPressed(int pack)
        {
            SFShopManager.GetInstance().Fader.SetActive(true);

            // Assignment replaces any earlier completion handler; it hides the fader whatever the
            // result, and is set before BuyPack so it is in place when the result arrives.
            SFIAPManager.Instance.OnPurchaseCompletedAction = delegate(bool res)
            {
                SFShopManager.GetInstance().Fader.SetActive(false);
            };

            SFIAPManager.Instance.BuyPack(pack);
            SFAnimUtils.GetInstance().StartCoroutine(SFAnimUtils.CloseWindow(this.transform, 1f, true));
        }
    }
