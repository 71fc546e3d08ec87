/*
 * Builds objects and UI in code. Go makes a named object at a local position, and Ui turns such an
 * object into a sized rectangle. The label, image, canvas, fader and button helpers all start from
 * Ui. Art and sound are generated blanks: 1×1 textures and silent mono clips. Add and Source set a
 * component's fields through a callback as soon as it is added. After and AfterUnscaled are
 * coroutines that wait and then run one action.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Helpers for the scene builders: what the engine's editor would set up in a scene file.
/// Missing art and sounds are blank placeholders.
/// </summary>
public static class Build
{
    public static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        var g = new GameObject(name);
        // With false the object keeps its local values instead of being adjusted to the parent, so
        // the position set next is in the parent's space; with no parent it is a world position.
        if (parent != null) g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    public static T Add<T>(this GameObject g, Action<T> set = null) where T : Component
    {
        var c = g.AddComponent<T>();
        // The callback runs right after AddComponent returns, so every field it sets is already in
        // place when the component is handed back.
        set?.Invoke(c);
        return c;
    }

    public static GameObject Inactive(this GameObject g) { g.SetActive(false); return g; }

    public static RectTransform Ui(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 100)
    {
        var r = Go(name, parent).AddComponent<RectTransform>();
        r.anchoredPosition = new Vector2(x, y);
        r.sizeDelta = new Vector2(w, h);
        return r;
    }

    public static RectTransform MakeCanvas(string name) =>
        Ui(name, null, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height).gameObject.Add<Canvas>().transform as RectTransform;

    public static Text Label(string name, Transform parent, string text = "", float x = 0, float y = 0) =>
        Ui(name, parent, x, y).gameObject.Add<Text>(t => t.text = text);

    public static Image Img(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 100) =>
        Ui(name, parent, x, y, w, h).gameObject.Add<Image>(i => i.sprite = Spr(name));

    public static RawImage Fader(Transform parent, bool active = true)
    {
        var f = Ui("Fader", parent, 0, 0, Screen.width, Screen.height).gameObject.Add<RawImage>(r => r.color = Color.black);
        f.gameObject.SetActive(active);
        return f;
    }

    /// <summary>A button that calls the public method on target, with these arguments, when clicked.</summary>
    public static Button Btn(string name, Transform parent, UnityEngine.Object target, string method, params object[] args)
    {
        var b = PlainBtn(name, parent);
        b.onClick.AddPersistentListener(target, method, args);
        return b;
    }

    /// <summary>A button that passes itself to the method, as the start screen's handlers take it.</summary>
    public static Button SelfBtn(string name, Transform parent, UnityEngine.Object target, string method)
    {
        var b = PlainBtn(name, parent);
        b.onClick.AddPersistentListener(target, method, b);
        return b;
    }

    public static Button PlainBtn(string name, Transform parent)
    {
        // Every button is 160×60 at its parent's origin, and an Image on the same object becomes
        // the button's image.
        var g = Ui(name, parent, 0, 0, 160, 60).gameObject;
        var b = g.AddComponent<Button>();
        b.image = g.AddComponent<Image>();
        return b;
    }

    public static SFShopButton ShopBtn(string name, Transform parent, UnityEngine.Object target, string method)
    {
        var b = Ui(name, parent, 0, 0, 160, 60).gameObject.Add<SFShopButton>();
        b.OnClickAction.AddPersistentListener(target, method);
        return b;
    }

    /// <summary>
    /// The sample count is seconds times 44100, truncated, in one channel: 0.5 s gives 22050
    /// samples.
    /// </summary>
    public static AudioClip Clip(string name, float seconds = 1f) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    public static AudioClip[] Clips(string name, int count)
    {
        var clips = new AudioClip[count];
        // Names count from 1, so Clips("eat", 3) gives eat1, eat2 and eat3, each half a second
        // long.
        for (int i = 0; i < count; i++) clips[i] = Clip(name + (i + 1), 0.5f);
        return clips;
    }

    public static Texture2D Tex(string name) => new Texture2D(1, 1) { name = name };
    public static Sprite Spr(string name) => UnityEngine.Sprite.Create(Tex(name), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
    public static Sprite[] Sprites(string name, int count)
    {
        var sprites = new Sprite[count];
        for (int i = 0; i < count; i++) sprites[i] = Spr(name + (i + 1));
        return sprites;
    }

    public static AudioSource Source(this GameObject g, AudioClip clip = null, bool loop = false, bool play = false) =>
        g.Add<AudioSource>(a => { a.clip = clip; a.loop = loop; a.playOnAwake = play; });

    /// <summary>An animation clip's events: after seconds of game time, the action.</summary>
    public static IEnumerator After(float seconds, Action action)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }

    /// <summary>The same on unscaled time, as a clip of an animator that runs while the game is paused.</summary>
    public static IEnumerator AfterUnscaled(float seconds, Action action)
    {
        // Adds unscaledDeltaTime once per frame, so the wait still ends while Time.timeScale is 0,
        // which would hold WaitForSeconds; with seconds at 0 or below the action runs at once,
        // without yielding.
        for (float t = 0; t < seconds; t += Time.unscaledDeltaTime) yield return null;
        action();
    }
}
