using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Shared UI animations, on unscaled time so they run while the game is paused. The instance is
/// created on first use and kept across scenes, so coroutines started on it outlive a scene.
/// </summary>
public class SFAnimUtils : MonoBehaviour
{
    private const float WindowTime = 0.2f;
    private static SFAnimUtils _instance;
    private static readonly Dictionary<Transform, float> _shownAt = new Dictionary<Transform, float>();

    public static SFAnimUtils GetInstance()
    {
        if (_instance == null)
        {
            GameObject gObj = new GameObject("SFAnimUtils");
            _instance = gObj.AddComponent<SFAnimUtils>();
            DontDestroyOnLoad(gObj);
        }
        return _instance;
    }

    /// <summary>
    /// Activates the window and scales it up from nothing; with bounce it overshoots a little first.
    /// </summary>
    public static IEnumerator ShowWindow(Transform window, bool bounce = false)
    {
        window.gameObject.SetActive(true);
        _shownAt[window] = Time.realtimeSinceStartup;
        float top = bounce ? 1.1f : 1f;
        yield return Interpolate(WindowTime, t =>
        {
            float sc = t < 0.8f ? Mathf.Lerp(0f, top, t / 0.8f) : Mathf.Lerp(top, 1f, (t - 0.8f) / 0.2f);
            window.localScale = new Vector3(sc, sc, 1f);
        });
    }

    /// <summary>
    /// Scales the window down over delay times the window time, then deactivates it. With
    /// ensureMinimumTime a window that is still opening finishes opening first.
    /// </summary>
    public static IEnumerator CloseWindow(Transform window, float delay = 1f, bool ensureMinimumTime = false)
    {
        float shownAt;
        if (ensureMinimumTime && _shownAt.TryGetValue(window, out shownAt))
        {
            yield return WaitForSeconds(shownAt + WindowTime - Time.realtimeSinceStartup);
        }
        yield return Interpolate(WindowTime * delay, t =>
        {
            if (window != null)
            {
                window.localScale = new Vector3(t, t, 1f);
            }
        }, true);
        if (window != null)
        {
            window.gameObject.SetActive(false);
            window.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Calls func with t going from 0 to 1 over duration (or from 1 to 0 when reversed), ending on
    /// the end value. The first call happens at once.
    /// </summary>
    public static IEnumerator Interpolate(float duration, Action<float> func, bool reverse = false)
    {
        for (float time = 0; time < duration; time += Time.unscaledDeltaTime)
        {
            func(reverse ? 1f - time / duration : time / duration);
            yield return null;
        }
        func(reverse ? 0f : 1f);
    }

    public static IEnumerator WaitForSeconds(float seconds)
    {
        float end = Time.realtimeSinceStartup + seconds;
        while (Time.realtimeSinceStartup < end)
        {
            yield return null;
        }
    }

    public void ExecuteDelayed(UnityAction action, float delay)
    {
        StartCoroutine(Delayed(action, delay));
    }

    private IEnumerator Delayed(UnityAction action, float delay)
    {
        yield return WaitForSeconds(delay);
        action();
    }

    /// <summary>
    /// Fades the screen to black, then runs onFaded; unless stayFaded, the screen clears again after.
    /// </summary>
    public IEnumerator FadeScreen(RawImage fader, UnityAction onFaded, float duration, bool stayFaded)
    {
        yield return FadeScreenInOut(fader, false, onFaded, duration);
        if (!stayFaded)
        {
            yield return FadeScreenInOut(fader, true, null, duration);
        }
    }

    /// <summary>
    /// fadeIn clears the screen from black and hides the fader; otherwise the screen goes to black.
    /// </summary>
    public IEnumerator FadeScreenInOut(RawImage fader, bool fadeIn, UnityAction onDone, float duration)
    {
        if (fader != null)
        {
            fader.gameObject.SetActive(true);
            yield return Interpolate(duration, t =>
            {
                if (fader != null)
                {
                    fader.color = new Color(0f, 0f, 0f, t);
                }
            }, fadeIn);
            if (fadeIn && fader != null)
            {
                fader.gameObject.SetActive(false);
            }
        }
        if (onDone != null)
        {
            onDone();
        }
    }

    /// <summary>
    /// Squashes the target wide and flat and back, by amount, over duration.
    /// </summary>
    public IEnumerator SquishSquash(Transform target, float amount, float duration)
    {
        Vector3 start = target.localScale;
        yield return Interpolate(duration, t =>
        {
            float s = amount * 0.25f * Mathf.Sin(t * Mathf.PI);
            target.localScale = new Vector3(start.x * (1f + s), start.y * (1f - s), start.z);
        });
    }
}
