/*
 * Animated balance label for one item type, crystals by default: it shows the current quantity
 * when enabled and, on each balance-changed event for that type, tweens the number from old to new
 * over 0.4, squishes the label and plays a repeating count sound. The _soundPlaying flag keeps at
 * most one sound loop running at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

    public class SFCrystalCounter : MonoBehaviour
    {
        public Text QuantityText;
        public SFItemType ItemType = SFItemType.Crystals;

        bool _soundPlaying = false;

        public void OnEnable()
        {
            QuantityText.text = "" + SFShopManager.GetInstance().GetItem(ItemType).Quantity;
            SFShopManager.GetInstance().OnBalanceChangedAction += OnBalanceChanged;
        }

        public void OnDisable()
        {
            // Disabling stops the sound loop, so the next change may start one.
            _soundPlaying = false;
            // Unsubscription is skipped when the event has no handlers at all.
            if (SFShopManager.GetInstance().OnBalanceChangedAction != null)
            {
                SFShopManager.GetInstance().OnBalanceChangedAction -= OnBalanceChanged;
            }
        }

        public void OnBalanceChanged(SFItemType itemType, int oldAmount, int newAmount)
        {
            if (itemType != ItemType)
                return;

            float accTime = 0.4f;

            if (!_soundPlaying)
            {
                _soundPlaying = true;
                StartCoroutine(PlayCountSound(accTime));
            }

            StartCoroutine(SFAnimUtils.Interpolate(accTime, delegate (float val) {
                // The cast truncates, so going from 100 to 150 shows 125 halfway and reaches 150
                // only when the tween ends.
                int displayQty = (int)Mathf.Lerp(oldAmount, newAmount, val);
                QuantityText.text = "" + displayQty;
            }, false));

            StartCoroutine(SFAnimUtils.GetInstance().SquishSquash(QuantityText.transform, 0.8f, 0.2f));
        }

        IEnumerator PlayCountSound(float duration)
        {
            float startTime = Time.realtimeSinceStartup;
            // The clip repeats, one clip length apart, as long as less than the duration has
            // passed in real time since the loop began.
            while(Time.realtimeSinceStartup - startTime < duration)
            {
                AudioClip crystalSound = SFAudioHelper.GetInstance().CrystalCountSound;
                SFAudioHelper.GetInstance().SfxAudioSource.PlayOneShot(crystalSound);
                yield return SFAnimUtils.WaitForSeconds(crystalSound.length);
            }

            // Cleared once the loop ends, so changes during it add no second loop.
            _soundPlaying = false;
            yield break;
        }
    }
