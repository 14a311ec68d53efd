using UnityEngine;

public class AnalyticsHandler : MonoBehaviour
{
    public static AnalyticsHandler instance;

    void Awake()
    {
        instance = this;
    }

    // The analytics service is not part of the garage: the event goes to the log
    public void LogEvent(string eventName, string eventValue)
    {
        Debug.Log("Analytics: " + eventName + " - " + eventValue);
    }
}
