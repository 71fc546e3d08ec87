/*
 * Turns one typed line into simulated input for Host. Run splits the line on spaces and tabs,
 * picks a handler by its first word, and returns the help text when an argument is missing or does
 * not parse. Each handler that names an object resolves it with Find, acts on it, then advances
 * Host by one or more frames before returning. Start resets Host, registers the scenes and loads
 * the logo scene, so it comes before any command.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The player's typed commands: each acts as the engine would on a touch, a click or a key, then
/// runs a frame. What the game logs is printed as it happens; the result of show and prefs is
/// returned.
/// </summary>
public static class Commands
{
    public const string Help = "click NAME | tap [NAME] | drag NAME DX DY | key KEY | wait SECONDS | send NAME METHOD [ARG] | show | prefs (NAME#N is the Nth of that name)";

    /// <summary>A fresh start: the engine reset, the scenes registered, "logo" loaded.</summary>
    public static void Start(int seed = 1)
    {
        Host.Reset(seed);
        Scenes.Register();
        Host.LoadScene("logo");
        Host.Frame();
    }

    public static string Run(string line)
    {
        // Empty entries are dropped, so repeated spaces make no empty words and a blank line gives
        // an empty array and an empty result.
        var p = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (p.Length == 0) return "";
        try
        {
            switch (p[0])
            {
                case "click": return Click(p[1]);
                case "tap": return Tap(p.Length > 1 ? p[1] : null);
                case "drag": return Drag(p[1], Num(p[2]), Num(p[3]));
                // Case is ignored, so "key space" gives KeyCode.Space; an unknown name throws
                // ArgumentException and ends in the help text.
                case "key": Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), p[1], true)); Host.Frame(); return "";
                case "wait": Host.Run(Num(p[1])); return "";
                // Words after the method are joined again with single spaces: "send A M x  y"
                // passes "x y".
                case "send": return Send(p[1], p[2], p.Length > 3 ? string.Join(" ", p.Skip(3)) : null);
                case "show": return Show();
                case "prefs": return string.Join("\n", Host.Prefs.Select(kv => kv.Key + " = " + kv.Value));
                default: return Help;
            }
        }
        catch (IndexOutOfRangeException) { return Help; }
        catch (FormatException) { return Help; }
        catch (ArgumentException) { return Help; }
    }

    /// <summary>
    /// Invariant culture, so "0.5" always parses and "0,5" throws FormatException, which Run turns
    /// into the help text.
    /// </summary>
    static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>The active object of that name (a clone's name without "(Clone)" too); NAME#N is the Nth.</summary>
    public static GameObject Find(string name)
    {
        int n = 1, hash = name.LastIndexOf('#');
        // hash > 0 keeps a name that starts with # whole. "Star#2" gives Star and n = 2; a failed
        // parse, as in "A#b", keeps the full name but sets n to 0, and Skip(-1) then skips
        // nothing, the same as n = 1.
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n)) name = name.Substring(0, hash);
        return Host.Objects().Where(g => g.activeInHierarchy && (g.name == name || g.name == name + "(Clone)")).Skip(n - 1).FirstOrDefault();
    }

    static string Missing(string name) => "no active object " + name;

    static string Click(string name)
    {
        var g = Find(name);
        if (g == null) return Missing(name);
        // Handlers are called directly rather than through a raycast, so an object covered by
        // another still takes the click; only a Button's interactable state is checked.
        var handlers = g.GetComponents<IPointerClickHandler>();
        if (handlers.Length == 0) return name + " takes no clicks";
        var button = g.GetComponent<Button>();
        if (button != null && !button.IsInteractable()) return name + " is not interactable";
        var data = new PointerEventData { position = g.transform.position };
        foreach (var h in handlers)
        {
            // Each handler's exception is logged so the remaining handlers still run and the frame
            // still advances.
            try { h.OnPointerClick(data); }
            catch (Exception e) { Debug.LogException(e); }
        }
        Host.Frame();
        return "";
    }

    static Vector2 ScreenPoint(Vector3 world)
    {
        var cam = Camera.main;
        // With no main camera the point falls back to the screen centre.
        return cam == null ? new Vector2(Screen.width / 2f, Screen.height / 2f) : (Vector2)cam.WorldToScreenPoint(world);
    }

    static string Tap(string name)
    {
        var screen = new Vector2(Screen.width / 2f, Screen.height / 2f);
        if (name != null)
        {
            var g = Find(name);
            if (g == null) return Missing(name);
            screen = ScreenPoint(g.transform.position);
        }
        Host.PointerDown(screen);
        Host.Frame();
        // Down and up land on separate frames, so the game sees a press and then a release.
        Host.PointerUp();
        Host.Frame();
        return "";
    }

    /// <summary>A touch down on the object, moved by dx, dy world units over some frames, held, then up.</summary>
    static string Drag(string name, float dx, float dy)
    {
        var g = Find(name);
        if (g == null) return Missing(name);
        var start = g.transform.position;
        Host.PointerDown(ScreenPoint(start));
        Host.Frame();
        for (int i = 1; i <= 20; i++)
        {
            // The offset grows by a tenth per frame, is full at frame 10 and is held for ten more:
            // with dx 4, frame 5 is at 2 units and frames 10 to 20 are at 4.
            var world = start + new Vector3(dx, dy, 0) * Mathf.Min(1f, i / 10f);
            Host.PointerMove(ScreenPoint(world));
            Host.Frame();
        }
        Host.PointerUp();
        Host.Frame();
        return "";
    }

    static string Send(string name, string method, string arg)
    {
        var g = Find(name);
        if (g == null) return Missing(name);
        object value = arg;
        // "3" becomes an int, "2.5" a float, and anything else stays a string; with no argument
        // the value is null.
        if (int.TryParse(arg, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) value = i;
        else if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var f)) value = f;
        g.SendMessage(method, value);
        Host.Frame();
        return "";
    }

    static string Show()
    {
        var text = new StringBuilder("scene " + Host.SceneName);
        // Lists only enabled Text components on active objects, each under its object's name.
        foreach (var t in Host.Objects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Text>()).Where(t => t.enabled))
            text.Append("\n  " + t.name + ": " + t.text);
        return text.ToString();
    }
}
