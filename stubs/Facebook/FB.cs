// Stand-in for the Facebook SDK: initialisation, app activation, app links and app events.
using System.Collections.Generic;
using StandIn;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result);

    public interface IAppLinkResult
    {
        string Url { get; }
    }

    class AppLinkResult : IAppLinkResult
    {
        public AppLinkResult(string url)
        {
            Url = url;
        }

        public string Url { get; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; internal set; }

        public static void Init(InitDelegate onInitComplete = null)
        {
            FacebookHost.InitCount++;
            Engine.Later(() =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        /// <summary>
        /// This stub only counts the call, while the Facebook SDK reports the app activation to
        /// Facebook.
        /// </summary>
        public static void ActivateApp()
        {
            FacebookHost.ActivateAppCount++;
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            string url = FacebookHost.AppLinkUrl;
            Engine.Later(() => callback(new AppLinkResult(url)));
        }

        /// <summary>
        /// Events are only stored in FacebookHost.Events here; the SDK sends them to Facebook.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            FacebookHost.Events.Add((logEvent, valueToSum, parameters));
        }

        public static class Mobile
        {
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback)
            {
                string url = FacebookHost.DeferredAppLinkUrl;
                Engine.Later(() => callback(new AppLinkResult(url)));
            }
        }
    }
}

namespace StandIn
{
    public static class FacebookHost
    {
        public static int InitCount;
        public static int ActivateAppCount;
        public static string AppLinkUrl;
        public static string DeferredAppLinkUrl;
        public static readonly List<(string Name, float? ValueToSum, Dictionary<string, object> Parameters)> Events = new List<(string, float?, Dictionary<string, object>)>();

        public static void Reset()
        {
            Facebook.Unity.FB.IsInitialized = false;
            InitCount = 0;
            ActivateAppCount = 0;
            AppLinkUrl = null;
            DeferredAppLinkUrl = null;
            Events.Clear();
        }
    }
}
