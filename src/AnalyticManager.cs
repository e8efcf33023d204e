/*
 * Static wrappers that forward a named design event, with or without a numeric value, to
 * GameAnalytics.
 */
using UnityEngine;
using GameAnalyticsSDK;

public class AnalyticManager 
{
    public static void SendEvent(string eventName)
    {
        GameAnalytics.NewDesignEvent(eventName);
    }

    public static void SendEvent(string eventName, float value)
    {
        GameAnalytics.NewDesignEvent(eventName, value);
    }
}
