/*
 * Toggle button for one consumable item type: a press plays a sound and runs a scale animation
 * that switches Activated on or off, then raises OnActivated or OnDeactivated. While enabled, the
 * shown count follows the shop's balance-changed event, and the button greys out when it reaches
 * zero. A pulsing glow hints at the button until it is first used from level 2 on, and that fact
 * is kept across sessions in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


    public class SFConsumableButton : MonoBehaviour
    {				
        public UnityEngine.Events.UnityAction OnActivated;
        public UnityEngine.Events.UnityAction OnDeactivated;

        public SFItemType ItemType;
        public Text QuantityText;
		public Image GlowImage;

        public Button ActivateButton;        
        public Color ConsumableColor = Color.white;

        public bool Activated;

        public AudioClip UseAudioClip;
        public AudioClip DeactivateAudioClip;
        private AudioSource _audioSource;

        private SFItem _item;

        CanvasGroup _canvasGroup;
        /// <summary>
        /// Blocks new clicks until the running Activate or Deactivate coroutine finishes, so the
        /// two animations never overlap.
        /// </summary>
        bool _animating;

        public void Awake()
        {
            _audioSource = gameObject.AddComponent<AudioSource>();
        }

		public void OnEnable()
        {
            _item = SFShopManager.GetInstance().GetItem(ItemType);
            ActivateButton.image.color = ConsumableColor;

            QuantityText.text = "" + _item.Quantity;
            SFShopManager.GetInstance().OnBalanceChangedAction += OnBalanceChangedAction;
        }

        public void OnDisable()
        {
            SFShopManager.GetInstance().OnBalanceChangedAction -= OnBalanceChangedAction;
        }

        public void OnBalanceChangedAction(SFItemType item, int oldAmount, int newAmount)
        {
            if (item != ItemType)
                return;

            QuantityText.text = "" + newAmount;
            if (newAmount == 0)
            {
                SetInteractable(false);
            }
        }

        void Start()
        {		
            _canvasGroup = GetComponent<CanvasGroup>();
            // The button starts disabled whatever the quantity and stays so until
            // SetInteractable(true) is called.
            SetInteractable(false);            

			StartCoroutine(Glow ());
			// The glow shows only when the button was never used, the level is 2 or higher and at
			// least one item is owned; the Glow coroutine runs either way.
			GlowImage.gameObject.SetActive(!HasClickedConsumable && SFWorld.CurrentLevel >= 2 && SFShopManager.GetInstance().GetItem(ItemType).Quantity > 0);
        }

		public bool HasClickedConsumable
		{
			get 
			{
				// Stored per item type under the type's name plus "_clicked", 1 meaning used; it
				// defaults to unused.
				return(PlayerPrefs.GetInt(ItemType + "_clicked", 0) == 1);
			}
			set
			{
				PlayerPrefs.SetInt(ItemType + "_clicked", value ? 1 : 0);
			}
		}

        public void OnActivateButtonClicked()
        {
            if (_animating)
                return;
            
            _animating = true;

            if (Activated)
            {
                SFAudioHelper.GetInstance().SfxAudioSource.PlayOneShot(DeactivateAudioClip);
                StartCoroutine(Deactivate());
            }
            else
            {
                SFAudioHelper.GetInstance().SfxAudioSource.PlayOneShot(UseAudioClip);
                StartCoroutine(Activate());
            }
        }

		IEnumerator Activate()
		{
			GlowImage.gameObject.SetActive(false);
			if(SFWorld.CurrentLevel >= 2)
				HasClickedConsumable = true;

            Activated = true;
            // The button grows from 1 to 1.8 over 0.1, then jumps to 2 and settles to 1.6 over
            // 0.02, so it rests enlarged while activated.
            yield return SFAnimUtils.Interpolate(0.1f, delegate (float x) {
                float scale = Mathf.Lerp(1f, 1.8f, x);
                transform.localScale = new Vector3(scale, scale, scale);
            }, false);
        
            yield return SFAnimUtils.Interpolate(0.02f, delegate (float x) {
                float scale = Mathf.Lerp(2f, 1.6f, x);
                transform.localScale = new Vector3(scale, scale, scale);
            }, false);

            if (OnActivated != null)
                OnActivated();

            _animating = false;
        }

        public void SetInteractable(bool interactable)
        {
            // Enabling is refused at zero or fewer items, so with Quantity 0 a call with true
            // leaves the button greyed out at alpha 0.4.
            if (interactable && _item.Quantity <= 0)
                return;
            ActivateButton.interactable = interactable;
            _canvasGroup.alpha = interactable ? 1f : 0.4f;
        }

        public IEnumerator Deactivate()
        {
            // Runs the same two curves as Activate in reverse order, passing true where Activate
            // passes false to Interpolate.
            yield return SFAnimUtils.Interpolate(0.02f, delegate (float x) {
                float scale = Mathf.Lerp(2f, 1.6f, x);
                transform.localScale = new Vector3(scale, scale, scale);
            }, true);
        
            yield return SFAnimUtils.Interpolate(0.1f, delegate (float x) {
                float scale = Mathf.Lerp(1f, 1.8f, x);
                transform.localScale = new Vector3(scale, scale, scale);
            }, true);

            Activated = false;
            _animating = false;

            if (OnDeactivated != null)
                OnDeactivated();
        }

        public IEnumerator Glow()
        {
            while(true)
            {
                // Scale swings between 1.0 and 1.2 at four radians per second of real time, a
                // cycle of about 1.57 s that ignores Time.timeScale.
                float sc = 1.1f + 0.1f * Mathf.Sin(Time.realtimeSinceStartup*4f);
                GlowImage.transform.localScale = new Vector3(sc, sc, sc);
                yield return new WaitForEndOfFrame();
            }
        }
    }
