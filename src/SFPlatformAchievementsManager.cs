using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Signs in to the platform's game services when first used, and counts achievement steps, kept in
/// PlayerPrefs and reported to the platform.
/// </summary>
public class SFPlatformAchievementsManager : MonoBehaviour
{
    private static SFPlatformAchievementsManager _instance;
    private UnityAction _onAuthenticated;
    private bool _authenticated;

    public static SFPlatformAchievementsManager GetInstance()
    {
        if (_instance == null)
        {
            GameObject gObj = new GameObject("SFPlatformAchievementsManager");
            _instance = gObj.AddComponent<SFPlatformAchievementsManager>();
            DontDestroyOnLoad(gObj);
        }
        return _instance;
    }

    void Awake()
    {
        Social.localUser.Authenticate(success =>
        {
            _authenticated = success;
            if (success && _onAuthenticated != null)
            {
                _onAuthenticated();
                _onAuthenticated = null;
            }
        });
    }

    /// <summary>
    /// Runs the action once signed in, at once when already signed in.
    /// </summary>
    public void SetOnAuthenticatedAction(UnityAction action)
    {
        if (_authenticated)
        {
            action();
        }
        else
        {
            _onAuthenticated = action;
        }
    }

    public void IncrementAchievement(string id)
    {
        int steps = PlayerPrefs.GetInt("achievement_" + id, 0) + 1;
        PlayerPrefs.SetInt("achievement_" + id, steps);
        Social.ReportProgress(id, steps, null);
    }

    public void ShowAchievementsPage()
    {
        Social.ShowAchievementsUI();
    }
}
