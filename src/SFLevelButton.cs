using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SFLevelButton : MonoBehaviour
{
    /// <summary>
    /// The text that is shown on the button
    /// </summary>
    public Text number;

    /// <summary>
    /// The text that is shown on the button
    /// </summary>
    public Text number2;

    /// <summary>
    /// A reference to the world scroll rect
    /// </summary>
    public ScrollRect Srect;

    /// <summary>
    /// The parent of this button's stars
    /// </summary>
    public Transform[] Stars;

    /// <summary>
    /// The image that shows the button's sprite
    /// </summary>
    public Image Gfx;

    /// <summary>
    /// The sprite to be shown when the level is not finished and active
    /// </summary>
    public Sprite ActiveSprite;

    /// <summary>
    /// The sprite to be shown when the level is finished
    /// </summary>
    public Sprite FinishedSprite;

    /// <summary>
    /// The sprite to be shown when the level is finished perfectly
    /// </summary>
    public Sprite PerfectSprite;

    public UnityEngine.Events.UnityAction<int> OnButtonPressed;

    Coroutine _squishAnim;

    /// <summary>
    /// Three or more stars shows the perfect sprite. Higher counts still light only Stars[0..2], so
    /// Stars needs three entries once stars &gt; 2. Only unfinished levels start the squish loop.
    /// </summary>
    public void ActivateLevel(bool finished, int stars)
    {
        if (finished)
        {
            if (stars < 3)
            {
                Gfx.sprite = FinishedSprite;
            }
            else
            {
                Gfx.sprite = PerfectSprite;
            }
            number.gameObject.SetActive(true);
        }
        else
        {
            Gfx.sprite = ActiveSprite;
            number2.gameObject.SetActive(true);
            _squishAnim = StartCoroutine(SquishAnim());
        }
        if (stars > 0)
        {
            Stars[0].gameObject.SetActive(true);
        }
        if (stars > 1)
        {
            Stars[1].gameObject.SetActive(true);
        }
        if (stars > 2)
        {
            Stars[2].gameObject.SetActive(true);
        }
    }

    public void ButtonPress()
    {
        if (_squishAnim != null)
        {
            StopCoroutine(_squishAnim);
        }
        // A press is ignored unless the button shows one of the three level sprites.
        if (Gfx.sprite == ActiveSprite || Gfx.sprite == FinishedSprite || Gfx.sprite == PerfectSprite)
        {
            // Reads the number text even when that label is hidden: "1" gives index 0.
            var index = System.Convert.ToInt32(number.text) - 1;
            // Called without a null check, so OnButtonPressed must be assigned before any press.
            OnButtonPressed(index);
            SFAnimUtils.GetInstance().ExecuteDelayed(() => transform.localScale = new Vector3(1.25f, 1.25f, 1.25f), 0.1f);
            // Scrolling is disabled so the map cannot be dragged while the level loads.
            Srect.enabled = false;
        }
    }

    /// <summary>
    /// Runs until stopped: 0.4 s growing from 0.98 to 1.02 scale, then 0.4 s back, an 0.8 s cycle.
    /// </summary>
    IEnumerator SquishAnim()
    {
        while (true)
        {
            System.Action<float> pred = t =>
            {
                float scale = Mathf.Lerp(0.98f, 1.02f, t);
                transform.localScale = new Vector3(scale, scale, scale);
            };
            yield return SFAnimUtils.Interpolate(0.4f, pred);
            yield return SFAnimUtils.Interpolate(0.4f, pred, true);
        }
    }
}
