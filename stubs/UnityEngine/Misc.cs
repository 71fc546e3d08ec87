// Stand-ins for the rest of the game engine's API that the scripts use (UnityEngine): the Android
// bridge (a device stand-in answering default values, and a blank object where an object is
// asked for), WWW (a plain HTTP GET), Social (the platform's game services: sign-in succeeds,
// reported progress and the achievements page are logged), Resources (text assets from the
// Resources folder beside the program) and the scene manager's namespace.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className) { }
        static T Answer<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default;
        public T Call<T>(string methodName, params object[] args) => Answer<T>();
        public T CallStatic<T>(string methodName, params object[] args) => Answer<T>();
        public T GetStatic<T>(string fieldName) => Answer<T>();
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class WWW : CustomYieldInstruction
    {
        readonly Task<string> request;
        public WWW(string url) { request = new HttpClient { Timeout = TimeSpan.FromSeconds(10) }.GetStringAsync(url); }
        public override bool keepWaiting => !request.IsCompleted;
        public string error => request.IsFaulted ? request.Exception.GetBaseException().Message : null;
    }

    public class LocalUser
    {
        internal bool authenticated;
        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Debug.Log("Social: signed in");
            callback?.Invoke(true);
        }
    }

    public static class Social
    {
        public static LocalUser localUser { get; private set; } = new LocalUser();

        internal static void Reset() => localUser = new LocalUser();

        public static void ReportProgress(string achievementID, double value, Action<bool> callback)
        {
            Debug.Log("Social: progress " + achievementID + " = " + value);
            callback?.Invoke(localUser.authenticated);
        }

        public static void ShowAchievementsUI() => Debug.Log("Social: achievements page");
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The scripts load scenes through Application; nothing here is called.</summary>
    public static class SceneManager { }
}

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>Assets by path from the Resources folder beside the program.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            var dir = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
            if (typeof(T) != typeof(TextAsset) || !System.IO.Directory.Exists(dir)) return null;
            foreach (var file in System.IO.Directory.GetFiles(dir, System.IO.Path.GetFileName(path) + ".*"))
                return (T)(Object)new TextAsset { name = path, text = System.IO.File.ReadAllText(file) };
            return null;
        }
    }
}
