/*
 * Starts OneSignal with handlers for received and opened notifications, and shows nothing in-app
 * while the app is focused. A received notification has its body, display type and any additional
 * data logged as JSON, and its text is kept in a static field that Start clears. Opening a
 * notification reports a GameAnalytics design event.
 */
using GameAnalyticsSDK;
using OneSignalPush.MiniJSON;
using UnityEngine;

public class NotificationHandler : MonoBehaviour
{
    private static string extraMessage;
    private void Start()
    {
        extraMessage = null;
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID", "YOUR_GOOGLE_PROJECT_NUMBER")
        .HandleNotificationReceived(HandleNotificationReceived).HandleNotificationOpened(HandleNotificationOpened)
        .InFocusDisplaying(OneSignal.OSInFocusDisplayOption.None).EndInit();
    }

    private static void HandleNotificationReceived(OSNotification notification)
    {
        OSNotificationPayload payload = notification.payload;
        string message = payload.body;


        print("GameControllerExample:HandleNotificationReceived: " + message);
        print("displayType: " + notification.displayType);

        extraMessage = "Notification received with text: " + message;

        var additionalData = payload.additionalData;
        // Additional data may be absent from the payload, so null is logged on its own instead of
        // being serialized.
        if (additionalData == null)
            Debug.Log("[HandleNotificationReceived] Additional Data == null");
        else
            Debug.Log("[HandleNotificationReceived] message " + message + ", additionalData: " + Json.Serialize(additionalData));
    }

    public static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
        GameAnalytics.NewDesignEvent("ApplicationOpenedWithNotification");
    }
}
