/*
 * Shows AppLovin interstitial ads and reports to one pending callback whether an ad was shown and
 * hidden. A persistent singleton keeps the first instance and destroys later copies. PlayVideo
 * stores the callback and either shows a preloaded ad or reports false at once, and plugin events
 * settle the callback and preload the next ad.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SFVideoPlayer : MonoBehaviour
{
	public UnityAction<bool> OnVideoPlayedAction;
	public static SFVideoPlayer Instance;

	private void Awake()
	{
		if (Instance != null) 
		{
			Destroy(gameObject);
			return;
		}

		DontDestroyOnLoad(gameObject);
		Instance = this;
	}

	void Start()
	{
		AppLovin.getDefaultPlugin().initializeSdk();
		// The plugin sends its events as messages to onAppLovinEventReceived on the object with
		// this name.
		AppLovin.SetUnityAdListener(this.gameObject.name);

		AppLovin.PreloadInterstitial();
	}

	public void PlayVideo(UnityAction<bool> onVideoPlayedAction)
	{
		OnVideoPlayedAction = onVideoPlayedAction;

		if (AppLovin.HasPreloadedInterstitial()) 
		{
			AppLovin.ShowInterstitial();
		}
		else 
		{
			if(OnVideoPlayedAction != null)
			{
				OnVideoPlayedAction(false);
				OnVideoPlayedAction = null;
			}
			AppLovin.PreloadInterstitial ();
		}
	}

	private IEnumerator TimeoutCoroutine()
	{
		yield return new WaitForSeconds(4f);
		if(OnVideoPlayedAction != null)
		{
			OnVideoPlayedAction(false);
			OnVideoPlayedAction = null;
		}

		AppLovin.PreloadInterstitial ();
	}

	public void onAppLovinEventReceived(string appLovinEvent)
	{
		SFDebug.Log ("received applovinEvent" + appLovinEvent);

		if ( appLovinEvent.Contains( "HIDDENINTER" ) )
		{
			if(OnVideoPlayedAction != null)
			{
				// Each outcome calls the callback once and then clears it, so a later event cannot
				// report the same request twice.
				OnVideoPlayedAction(true);
				OnVideoPlayedAction = null;
			}

			AppLovin.PreloadInterstitial();
		}

		if(appLovinEvent.Contains( "LOADFAILED" ) || appLovinEvent.Contains( "LOADINTERFAILED" ))
		{
			if(OnVideoPlayedAction != null)
			{
				OnVideoPlayedAction(false);
				OnVideoPlayedAction = null;
			}
			AppLovin.PreloadInterstitial();
		}
	}
}
