using LocalizationEditor;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Offers a revive for watching an interstitial. The answer is true once one has played, false
/// when the player gives up; without an interstitial to show, the dialog stays open. While an
/// answer is pending, a further Show does nothing.
/// </summary>
public class SFReviveDialog : MonoBehaviour
{
    private UnityAction<bool> _onAnswer;

    public void Show(UnityAction<bool> onAnswer)
    {
        if (_onAnswer != null)
        {
            return;
        }
        _onAnswer = onAnswer;
        SFAnimUtils.GetInstance().StartCoroutine(SFAnimUtils.ShowWindow(transform, true));
    }

    public void OnReviveButtonClicked()
    {
        SFVideoPlayer.Instance.PlayVideo(played =>
        {
            if (played)
            {
                Answer(true);
            }
            else
            {
                SFMessageDialog.Instance.ShowMessage(LEKeys.no_video, false, 400, 250, null);
            }
        });
    }

    public void OnGiveUpButtonClicked()
    {
        Answer(false);
    }

    private void Answer(bool revive)
    {
        SFAnimUtils.GetInstance().StartCoroutine(SFAnimUtils.CloseWindow(transform, 1f, true));
        var onAnswer = _onAnswer;
        _onAnswer = null;
        if (onAnswer != null)
        {
            onAnswer(revive);
        }
    }
}
