// Stand-in host for the Fyber ads SDK: fill, results and what the game requested and showed.
using System;
using System.Collections.Generic;
using FyberPlugin;

namespace StandIn
{
    public static class FyberHost
    {
        public static bool Started;

        public static bool Fill = true;
        public static string NextResultMessage;

        public static readonly List<(AdFormat Format, string PlacementId)> Requests = new List<(AdFormat, string)>();
        public static readonly List<Ad> ShownAds = new List<Ad>();

        public static int ShownCount(AdFormat format)
        {
            return ShownAds.FindAll(ad => ad.AdFormat == format).Count;
        }

        internal static void Request(AdFormat format, string placementId, RequestCallback callback, Func<string, Ad> createAd)
        {
            Requests.Add((format, placementId));
            bool started = Started;
            bool fill = Fill;
            Engine.Later(() =>
            {
                if (!started)
                    callback.OnRequestError(new RequestError());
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
            var result = new AdResult(ad.AdFormat, AdStatus.OK, NextResultMessage ?? "CLOSE_FINISHED");
            NextResultMessage = null;
            Engine.Later(() =>
            {
                callback.OnAdStarted(ad);
                Engine.Later(() => callback.OnAdFinished(result));
            });
        }

        public static void Reset()
        {
            Started = false;
            Fill = true;
            NextResultMessage = null;
            Requests.Clear();
            ShownAds.Clear();
        }
    }
}
