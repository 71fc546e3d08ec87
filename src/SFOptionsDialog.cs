/*
 * Shows the options window with a sound and an animation, started on SFAnimUtils's object because
 * this one may be inactive. Closing hides the window.
 */
using UnityEngine;

public class SFOptionsDialog : MonoBehaviour
{
    public void Show()
    {
        SFAudioHelper.GetInstance().SfxAudioSource.PlayOneShot(SFAudioHelper.GetInstance().ShowWindowSound);
        SFAnimUtils.GetInstance().StartCoroutine(SFAnimUtils.ShowWindow(transform, true));
    }

    public void OnCloseButtonClicked()
    {
        StartCoroutine(SFAnimUtils.CloseWindow(transform, 1f, true));
    }
}
