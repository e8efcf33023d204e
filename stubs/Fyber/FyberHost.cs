// Stand-in host for the Fyber ads SDK: fill, results and what the game requested and showed.
using System;
using System.Collections.Generic;
using FyberPlugin;

namespace StandIn
{
    public static class FyberHost
    {
        public static string AppId;
        public static string SecurityToken;
        public static bool Started;
        public static bool NotifyUserOnReward = true;
        public static bool NotifyUserOnCompletion = true;
        public static bool LoggingEnabled;

        public static bool Fill = true;
        public static string RequestErrorDescription;
        public static AdStatus? NextStatus;
        public static string NextResultMessage;

        public static readonly List<(AdFormat Format, string PlacementId)> Requests = new List<(AdFormat, string)>();
        public static readonly List<Ad> ShownAds = new List<Ad>();

        public static int ShownCount(AdFormat format)
        {
            return ShownAds.FindAll(ad => ad.AdFormat == format).Count;
        }

        public static void RaiseNativeError(string message)
        {
            FyberCallback.RaiseNativeError(message);
        }

        internal static void Request(AdFormat format, string placementId, RequestCallback callback, Func<string, Ad> createAd)
        {
            Requests.Add((format, placementId));
            string error = Started ? RequestErrorDescription : "Fyber has not been started";
            bool fill = Fill;
            Engine.Later(() =>
            {
                if (error != null)
                    callback.OnRequestError(new RequestError(error));
                else if (fill)
                    callback.OnAdAvailable(createAd(placementId));
                else
                    callback.OnAdNotAvailable(format);
            });
        }

        internal static void Show(Ad ad, AdCallback callback)
        {
            ShownAds.Add(ad);
            if (callback == null)
                return;
            var result = new AdResult(ad.AdFormat, NextStatus ?? AdStatus.OK, NextResultMessage ?? "CLOSE_FINISHED");
            NextStatus = null;
            NextResultMessage = null;
            Engine.Later(() =>
            {
                callback.OnAdStarted(ad);
                Engine.Later(() => callback.OnAdFinished(result));
            });
        }

        public static void Reset()
        {
            AppId = null;
            SecurityToken = null;
            Started = false;
            NotifyUserOnReward = true;
            NotifyUserOnCompletion = true;
            LoggingEnabled = false;
            Fill = true;
            RequestErrorDescription = null;
            NextStatus = null;
            NextResultMessage = null;
            Requests.Clear();
            ShownAds.Clear();
        }
    }
}
