/// <summary>
/// Hands the game's events to the analytics service; an event not sent at once waits in the
/// service's buffer.
/// </summary>
public class SFAppMetrica
{
    private static SFAppMetrica _instance;

    public static SFAppMetrica Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SFAppMetrica();
            }
            return _instance;
        }
    }

    public void ReportEvent(string eventName)
    {
        ReportEvent(eventName, true);
    }

    public void ReportEvent(string eventName, bool sendNow)
    {
        AppMetrica.Instance.ReportEvent(eventName);
        if (sendNow)
        {
            AppMetrica.Instance.SendEventsBuffer();
        }
    }
}
