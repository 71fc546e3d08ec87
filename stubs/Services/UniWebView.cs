// Stand-in for the web view plugin (UniWebView): it loads a local page file (a remote page is not
// loaded), shows and hides, and passes on the messages of the page: a navigation to a URL whose
// scheme is "uniwebview" or one added by AddUrlScheme. The host or a test navigates with Navigate.
// The back key asks OnWebViewShouldClose.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public struct UniWebViewEdgeInsets
{
    public int top, left, bottom, right;
    public UniWebViewEdgeInsets(int top, int left, int bottom, int right) { this.top = top; this.left = left; this.bottom = bottom; this.right = right; }
}

public class UniWebViewMessage
{
    public string rawMessage { get; }
    public string scheme { get; }
    public string path { get; }

    public UniWebViewMessage(string rawMessage)
    {
        this.rawMessage = rawMessage;
        int colon = rawMessage.IndexOf("://", StringComparison.Ordinal);
        scheme = colon < 0 ? "" : rawMessage.Substring(0, colon);
        var rest = colon < 0 ? rawMessage : rawMessage.Substring(colon + 3);
        int q = rest.IndexOf('?');
        path = Uri.UnescapeDataString(q < 0 ? rest : rest.Substring(0, q));
    }
}

public static class UniWebViewHelper
{
    public static string streamingAssetURLForPath(string path) => new Uri(Path.Combine(Application.streamingAssetsPath, path)).AbsoluteUri;
}

public class UniWebView : MonoBehaviour
{
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);

    public event WebViewShouldCloseDelegate OnWebViewShouldClose;
    public event LoadCompleteDelegate OnLoadComplete;
    public event ReceivedMessageDelegate OnReceivedMessage;

    public string url;
    public UniWebViewEdgeInsets insets;
    public bool loadOnStart;
    public bool autoShowWhenLoadComplete;
    public string currentUrl { get; private set; }
    public bool Visible { get; private set; }
    readonly HashSet<string> schemes = new HashSet<string> { "uniwebview" };

    void Start() { if (loadOnStart) Load(); }

    void Update()
    {
        if (Visible && Input.GetKeyDown(KeyCode.Escape) && OnWebViewShouldClose != null && OnWebViewShouldClose(this)) Hide();
    }

    public void AddUrlScheme(string scheme) => schemes.Add(scheme);

    public void Load()
    {
        var uri = new Uri(url);
        bool ok = uri.IsFile && File.Exists(uri.LocalPath);
        currentUrl = url;
        OnLoadComplete?.Invoke(this, ok, ok ? null : "cannot load " + url);
        if (ok && autoShowWhenLoadComplete) Show();
    }

    public void Show() { Visible = true; Debug.Log("UniWebView: shown " + currentUrl); }
    public void Hide() { Visible = false; Debug.Log("UniWebView: hidden"); }

    /// <summary>The page goes to a URL: a message where its scheme is one listened to.</summary>
    public void Navigate(string target)
    {
        var message = new UniWebViewMessage(target);
        if (schemes.Contains(message.scheme)) OnReceivedMessage?.Invoke(this, message);
        else { url = target; Load(); }
    }
}
