/*
 * Keeps one persistent component that shows a full-screen web view of a bundled HTML page.
 * ShowAction builds and loads the view on its first call and shows it on every call. Page messages
 * either close the view or carry a clicked URL. A clicked URL is opened outside the app with a
 * referrer read from Android appended, then the view hides and the one-shot OnAdRotatorClosed
 * fires. Other methods probe connectivity by an HTTP request, a TCP connect or a native Java call.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using System.Collections.Generic;
using System;
public class SFAdRotator: MonoBehaviour {
	private static SFAdRotator _instance;

	/// <summary>
	/// NotifyClosed clears this after invoking it, so a caller must set it again before each show
	/// to hear the next close.
	/// </summary>
	public UnityAction OnAdRotatorClosed;
	private UniWebView _uniWebView;
	private bool _resolvingUrl = false;
	private bool _loaded = false;

	/// <summary>
	/// The first call creates a GameObject that survives scene loads; later calls return the same
	/// component.
	/// </summary>
	public static SFAdRotator GetInstance()
	{
		if(_instance == null)
		{
			GameObject gObj = new GameObject();
			_instance = gObj.AddComponent<SFAdRotator>();
			DontDestroyOnLoad(gObj);
		}

		return _instance;
	}

	public void ShowAction()
	{
		// The view is built only once: Close hides it without nulling it, so later calls skip
		// straight to Show.
		if(_uniWebView == null)
		{
			GameObject g = new GameObject();
			g.name = "UniWebViewObject";
			DontDestroyOnLoad(g);
			UniWebView uniWebView = g.AddComponent<UniWebView>();
			_uniWebView = uniWebView;


			uniWebView.autoShowWhenLoadComplete = false;
			uniWebView.url = UniWebViewHelper.streamingAssetURLForPath("adrot.html");
			uniWebView.insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
			uniWebView.loadOnStart = false;
			uniWebView.autoShowWhenLoadComplete = false;
			uniWebView.OnWebViewShouldClose += (UniWebView webview) =>
			{
				SFDebug.Log("webview should close callback called...");
				Close();
				NotifyClosed();
				return true;
			};
			// Schemes are added only after a successful load, so the bundled page itself loads
			// normally and later http and https links come in as messages below.
			uniWebView.OnLoadComplete += (UniWebView webView, bool success, string errorMessage) => {
				SFDebug.Log("web view load success currenturl=" + webView.currentUrl);
				if (success) {
					_loaded = true;
					uniWebView.AddUrlScheme ("https");
					uniWebView.AddUrlScheme ("http");
				} else {
					SFDebug.Log("webview failed to load.Error=" + errorMessage);
				}
			};

			uniWebView.OnReceivedMessage += (UniWebView webView, UniWebViewMessage message) => {
				SFDebug.Log("Webview received message " + message.rawMessage);
				// A path containing "onclose" closes the view; any other message counts as a
				// click.
				if(message.path.Contains("onclose") == true)
				{
					SFDebug.Log("raw path contains onclose. closing webview.");
					Close();
					NotifyClosed();
				}
				else {
					if(_uniWebView == null)
					{
						SFDebug.Log(" webview has been closed before. ignoring message");
						return;
					}

					if(_resolvingUrl == true)
					{
						SFDebug.Log ("already resolving url. ignoring click");
						return;
					}
					// The raw message is the clicked URL. A non-empty referrer is appended encoded,
					// with "&" after a query and "?" without one: "...?id=x" becomes
					// "...?id=x&referrer=abc".
					string actualUrl = message.rawMessage;

					// Each Java proxy is disposed once the referrer has been read.
					using (AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
						AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
						using (AndroidJavaClass prefClass = new AndroidJavaClass("app.mobile.tracker.application.TrackerPreferences"))
						{
							AndroidJavaObject trackerPrefInstance = prefClass.CallStatic<AndroidJavaObject>("getInstance", currentActivity);
							String referrer = trackerPrefInstance.Call<String>("getCpaReferrer");
							SFDebug.Log("got referrer back from tracker. referrer=" + referrer);

							if(String.IsNullOrEmpty(referrer) == false)
							{
								actualUrl = actualUrl + (actualUrl.Contains("?") ? "&" : "?") + "referrer=" + Uri.EscapeDataString(referrer);
							}
							trackerPrefInstance.Dispose();
						}
						currentActivity.Dispose();
					}

					Application.OpenURL(actualUrl);
					Close();
					NotifyClosed();
				}
				
			};

			_uniWebView.Load();
		}

		_uniWebView.Show();
	}

	void Close()
	{
		if(_uniWebView == null)
		{
			return;
		}
		_uniWebView.Hide();

	}

	void NotifyClosed()
	{
		// Clearing after invoking makes this one-shot, so a second close event in the same session
		// notifies nobody.
		if(OnAdRotatorClosed != null)
		{
			OnAdRotatorClosed();
			OnAdRotatorClosed = null;
		}
	}

	public bool CanShowAd()
	{
		return false;

		
	}


	IEnumerator checkInternetConnection(UnityAction<bool> action){
		WWW www = new WWW("http://google.com");
		yield return www;
		if (www.error != null) {
			action.Invoke (false);
		} else {
			action.Invoke (true);
		}
	}

	/// <summary>
	/// Waits up to 1500 ms for a TCP connect to port 443; a timeout or any exception, such as an
	/// unknown host, returns false.
	/// </summary>
	public static bool isUrlAlive(string host)
	{
		try
		{
			using (var client = new System.Net.Sockets.TcpClient())
			{
				client.ReceiveTimeout = 500;
				client.SendTimeout = 500;
				var result = client.BeginConnect(host, 443, null, null);
				bool success = result.AsyncWaitHandle.WaitOne(1500);
				if (!success)
				{
					return false;
				}

				client.EndConnect(result);
				client.Close();
				return true;
			}
		}
		catch (Exception e)
		{
			SFDebug.LogError("is url alive " + e.ToString());
			return false;
		}
	}

	public bool IsConnected()
	{
		
		bool retValue = false;
		using (AndroidJavaClass unity = new AndroidJavaClass("com.cyvafen.utils.ReferrerReceiver")) {
			retValue = unity.CallStatic<bool>("IsConnected");
		}
		return retValue;
	}

	public void OpenWebViewIOS()
	{
	
	}
}
