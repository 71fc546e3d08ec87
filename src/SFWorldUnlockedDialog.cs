/*
 * Pops up a world-unlocked dialog with a sound and a show animation. On close it animates the
 * dialog away and calls OnClosedAction after 0.2 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class SFWorldUnlockedDialog : MonoBehaviour 
{
    public Text WorldNameText;
    public Image WorldImage;
    public UnityEngine.Events.UnityAction OnClosedAction;


	public void Start () 
    {
	
	}

    public void Show()
    {
		gameObject.SetActive(true);
		var canvas = GetComponent<Canvas>();
		// Lets this canvas use its own sorting order instead of the one it would inherit from its
		// parent.
		canvas.overrideSorting = true;
		SFAudioHelper.GetInstance().SfxAudioSource.PlayOneShot(SFAudioHelper.GetInstance().ShowWindowSound);
		StartCoroutine(SFAnimUtils.ShowWindow(transform, true));
	}

    public void OnCloseButtonClicked()
    {
		StartCoroutine(SFAnimUtils.CloseWindow(transform, 1f, true));
		if(OnClosedAction != null)
		{
			SFAnimUtils.GetInstance().ExecuteDelayed(OnClosedAction, 0.2f);
		}
	}
}
