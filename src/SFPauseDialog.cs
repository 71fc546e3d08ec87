using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The pause dialog, kept across scenes; a later copy destroys itself. Resume runs OnClosedAction;
/// retry and exit run it too, then end the level through SFPlayer.Exit.
/// </summary>
public class SFPauseDialog : MonoBehaviour
{
    public static SFPauseDialog Instance;

    public Transform Window;
    public UnityAction OnClosedAction;

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void Show()
    {
        SFAudioHelper.GetInstance().SfxAudioSource.PlayOneShot(SFAudioHelper.GetInstance().ShowWindowSound);
        StartCoroutine(SFAnimUtils.ShowWindow(Window, true));
    }

    public void Close()
    {
        StartCoroutine(SFAnimUtils.CloseWindow(Window, 1f, true));
    }

    public void OnResumeButtonClicked()
    {
        if (OnClosedAction != null)
        {
            OnClosedAction();
        }
    }

    public void OnRetryButtonClicked()
    {
        OnResumeButtonClicked();
        SFPlayer.StaticPlayer.Exit(true);
    }

    public void OnExitButtonClicked()
    {
        OnResumeButtonClicked();
        SFPlayer.StaticPlayer.Exit(false);
    }
}
