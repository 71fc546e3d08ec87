// Stand-in for the analytics service: events are logged as they are reported and kept in a buffer
// until it is sent.
using System.Collections.Generic;
using UnityEngine;

public class AppMetrica
{
    public static AppMetrica Instance { get; } = new AppMetrica();
    readonly List<string> buffer = new List<string>();

    public void ReportEvent(string message)
    {
        buffer.Add(message);
        Debug.Log("AppMetrica: event " + message);
    }

    public void SendEventsBuffer()
    {
        Debug.Log("AppMetrica: sent " + buffer.Count + " events");
        buffer.Clear();
    }
}
