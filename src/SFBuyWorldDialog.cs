/*
 * Holds the world purchase dialog's button and labels for other code to fill in; its only
 * behaviour closes the window with the shared animation.
 */
using UnityEngine;
using UnityEngine.UI;

    public class SFBuyWorldDialog : MonoBehaviour
    {
        public SFShopButton BuyButton;
        public Text RequirementText;
        public Text TitleText;
        public Text CostText;
        public Text StarsText;
        public GameObject UnlockGameObject;

        public void OnCloseButtonClicked()
        {
            SFAnimUtils.GetInstance().StartCoroutine(SFAnimUtils.CloseWindow(this.transform, 1f, true));
        }
    }
