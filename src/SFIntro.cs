/*
 * Loads the first level of world 0 in one of two ways: after a 1.8-second delay when the intro
 * finishes, or when the skip button is pressed, which fades the audio and the screen first.
 * Holding the mouse shows the skip button for about 1.5 seconds, and _skipVisible stops a second
 * show coroutine from starting while one is running.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SFIntro : MonoBehaviour 
{
	public CanvasGroup SkipButton;
	public RawImage Fader;
	private bool _skipVisible;

	public void OnIntroFinished()
	{
		SFAnimUtils.GetInstance().ExecuteDelayed(() =>
			{
				SFWorld.CurrentWorld = 0;
				SFWorld.CurrentLevel = 0;
				var sceneHandle = SFShopManager.GetInstance().Worlds[0].Levels[0];
				Application.LoadLevelAsync(sceneHandle);
			}, 1.8f);
	}

	public void Update()
	{
		if (Input.GetMouseButton(0))
		{
			if (!_skipVisible)
			{
				StartCoroutine(ShowSkipButton());
			}
		}
	}

	private IEnumerator ShowSkipButton()
	{
		_skipVisible = true;
		System.Action<float> pred = (x => SkipButton.alpha = x);
		StartCoroutine(SFAnimUtils.Interpolate(0.1f, pred, false));
		yield return new WaitForSeconds(1.5f);
		StartCoroutine(SFAnimUtils.Interpolate(0.1f, pred, true));
		// Clearing the flag lets a later mouse hold show the button again.
		_skipVisible = false;
	}

	public void OnSkipButtonClicked()
	{
		// Disabling the button stops repeat clicks from starting another fade and load.
		SkipButton.GetComponent<Button>().interactable = false;
		AudioSource audioSource = GetComponent<AudioSource>();
		StartCoroutine(SFAnimUtils.Interpolate(0.4f, x => audioSource.volume= x, true));
		SFAnimUtils.GetInstance().StartCoroutine(SFAnimUtils.GetInstance().FadeScreen(Fader, () =>
			{
				var sceneHandle = SFShopManager.GetInstance().Worlds[0].Levels[0];
				SFLevelLoader.Instance.LoadLevel(sceneHandle);
			}, 0.5f, false));
	}
}
