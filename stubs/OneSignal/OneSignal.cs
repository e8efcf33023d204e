// Stand-in for the OneSignal push SDK: the init builder, notifications and their handlers.
using System.Collections.Generic;
using StandIn;

public class OneSignal
{
    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

    public delegate void NotificationReceived(OSNotification notification);
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    /// <summary>
    /// The app ID and project number are ignored here; the SDK registers the device with them.
    /// </summary>
    public static UnityBuilder StartInit(string appId, string googleProjectNumber = null)
    {
        return new UnityBuilder();
    }

    public class UnityBuilder
    {
        OSInFocusDisplayOption inFocusDisplaying = OSInFocusDisplayOption.InAppAlert;
        NotificationReceived received;
        NotificationOpened opened;

        internal UnityBuilder() { }

        public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption display)
        {
            inFocusDisplaying = display;
            return this;
        }

        public UnityBuilder HandleNotificationReceived(NotificationReceived handler)
        {
            received = handler;
            return this;
        }

        public UnityBuilder HandleNotificationOpened(NotificationOpened handler)
        {
            opened = handler;
            return this;
        }

        /// <summary>
        /// Nothing is registered with the push service here; the settings and handlers are only
        /// stored in OneSignalHost.
        /// </summary>
        public void EndInit()
        {
            OneSignalHost.Initialized = true;
            OneSignalHost.InFocusDisplaying = inFocusDisplaying;
            OneSignalHost.ReceivedHandler = received;
            OneSignalHost.OpenedHandler = opened;
        }
    }
}

public class OSNotification
{
    public enum DisplayType { None, InAppAlert, Notification }

    public OSNotificationPayload payload;
    public DisplayType displayType;
}

public class OSNotificationPayload
{
    public string body;
    public Dictionary<string, object> additionalData;
}

public class OSNotificationOpenedResult
{
    public OSNotification notification;
}

namespace OneSignalPush.MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj)
        {
            return System.Text.Json.JsonSerializer.Serialize(obj);
        }
    }
}

namespace StandIn
{
    public static class OneSignalHost
    {
        public static bool Initialized;
        public static OneSignal.OSInFocusDisplayOption InFocusDisplaying;
        public static OneSignal.NotificationReceived ReceivedHandler;
        public static OneSignal.NotificationOpened OpenedHandler;

        // A notification arriving while the app is in focus, shown as the init settings ask.
        public static void Receive(string body, Dictionary<string, object> additionalData = null)
        {
            if (Initialized)
                ReceivedHandler?.Invoke(Notification(body, additionalData, (OSNotification.DisplayType)InFocusDisplaying));
        }

        // The user tapping a notification in the tray, which opens the app.
        public static void Open(string body, Dictionary<string, object> additionalData = null)
        {
            if (Initialized)
                OpenedHandler?.Invoke(new OSNotificationOpenedResult { notification = Notification(body, additionalData, OSNotification.DisplayType.Notification) });
        }

        static OSNotification Notification(string body, Dictionary<string, object> additionalData, OSNotification.DisplayType displayType)
        {
            return new OSNotification { payload = new OSNotificationPayload { body = body, additionalData = additionalData }, displayType = displayType };
        }

        public static void Reset()
        {
            Initialized = false;
            InFocusDisplaying = OneSignal.OSInFocusDisplayOption.InAppAlert;
            ReceivedHandler = null;
            OpenedHandler = null;
        }
    }
}
