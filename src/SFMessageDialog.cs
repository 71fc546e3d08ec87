using LocalizationEditor;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Shows a localised message that either only tells (OK) or asks (OK and cancel); OK runs the
/// action. The first dialog made is Instance and is kept across scenes; a screen may hold its own.
/// </summary>
public class SFMessageDialog : MonoBehaviour
{
    public static SFMessageDialog Instance;

    public RectTransform Window;
    public Text MessageText;
    public GameObject CancelButton;

    private UnityAction _onOk;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public void ShowMessage(string key, bool ask, int width, int height, UnityAction onOk)
    {
        _onOk = onOk;
        MessageText.text = LEManager.GetLocString(key);
        Window.sizeDelta = new Vector2(width, height);
        CancelButton.SetActive(ask);
        SFAudioHelper.GetInstance().SfxAudioSource.PlayOneShot(SFAudioHelper.GetInstance().ShowWindowSound);
        StartCoroutine(SFAnimUtils.ShowWindow(Window, true));
    }

    public void OnOkButtonClicked()
    {
        StartCoroutine(SFAnimUtils.CloseWindow(Window, 1f, true));
        if (_onOk != null)
        {
            _onOk();
        }
    }

    public void OnCancelButtonClicked()
    {
        StartCoroutine(SFAnimUtils.CloseWindow(Window, 1f, true));
    }
}
