// Stand-in for the interstitial ad service: preloading makes one interstitial ready; showing it
// tells the listener object that it was hidden again ("HIDDENINTER"), by SendMessage.
using UnityEngine;

public class AppLovin
{
    static string listener;
    static bool ready;

    public static AppLovin getDefaultPlugin() => new AppLovin();
    public void initializeSdk() => Debug.Log("AppLovin: SDK initialised");
    public static void SetUnityAdListener(string gameObjectName) => listener = gameObjectName;
    public static void PreloadInterstitial() => ready = true;
    public static bool HasPreloadedInterstitial() => ready;

    public static void ShowInterstitial()
    {
        if (!ready) return;
        ready = false;
        Debug.Log("AppLovin: interstitial shown");
        GameObject.Find(listener)?.SendMessage("onAppLovinEventReceived", "HIDDENINTER");
    }
}
