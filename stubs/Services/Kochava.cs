// Stand-in for the tracker service: each event sent is logged.
using UnityEngine;

namespace KochavaUnity
{
    public enum KochavaEventType { LevelComplete, TutorialComplete }

    public class KochavaEvent
    {
        public KochavaEventType type { get; }
        public string name;
        public KochavaEvent(KochavaEventType type) { this.type = type; }
    }

    public static class Tracker
    {
        public static void SendEvent(KochavaEvent e) => Debug.Log("Kochava: " + e.type + " " + e.name);
    }
}
