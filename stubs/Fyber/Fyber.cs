// Stand-in for the Fyber ads SDK: start-up, requesters, ads and their callbacks.
using System;
using StandIn;

namespace FyberPlugin
{
    public enum AdFormat { INTERSTITIAL, REWARDED_VIDEO, BANNER }

    public enum AdStatus { OK, ERROR }

    public class Fyber
    {
        Fyber() { }

        /// <summary>
        /// The app ID, like the security token below, is ignored here, while the SDK starts with
        /// them.
        /// </summary>
        public static Fyber With(string appId)
        {
            return new Fyber();
        }

        public Fyber WithSecurityToken(string securityToken)
        {
            return this;
        }

        public Settings Start()
        {
            FyberHost.Started = true;
            return new Settings();
        }
    }

    public class Settings
    {
        public Settings NotifyUserOnReward(bool notify)
        {
            return this;
        }

        public Settings NotifyUserOnCompletion(bool notify)
        {
            return this;
        }
    }

    public static class FyberLogger
    {
        public static void EnableLogging(bool enable)
        {
        }
    }

    public static class FyberCallback
    {
        /// <summary>
        /// Handlers are dropped here, so NativeError never fires, unlike the SDK, which raises it
        /// for native errors.
        /// </summary>
        public static event Action<string> NativeError { add { } remove { } }
    }

    public class RequestError
    {
    }

    public interface RequestCallback
    {
        void OnAdAvailable(Ad ad);
        void OnAdNotAvailable(AdFormat adFormat);
        void OnRequestError(RequestError error);
    }

    public interface AdCallback
    {
        void OnAdStarted(Ad ad);
        void OnAdFinished(AdResult result);
    }

    public class AdResult
    {
        public AdResult(AdFormat adFormat, AdStatus status, string message)
        {
            AdFormat = adFormat;
            Status = status;
            Message = message;
        }

        public AdFormat AdFormat { get; }
        public AdStatus Status { get; }
        public string Message { get; }
    }

    public abstract class Requester<T> where T : Requester<T>
    {
        readonly AdFormat format;
        string placementId;
        RequestCallback callback;

        protected Requester(AdFormat format)
        {
            this.format = format;
        }

        public T WithPlacementId(string placementId)
        {
            this.placementId = placementId;
            return (T)this;
        }

        public T WithCallback(RequestCallback callback)
        {
            this.callback = callback;
            return (T)this;
        }

        public void Request()
        {
            FyberHost.Request(format, placementId, callback, CreateAd);
        }

        protected virtual Ad CreateAd(string placementId)
        {
            return new Ad(format, placementId);
        }
    }

    public class InterstitialRequester : Requester<InterstitialRequester>
    {
        InterstitialRequester() : base(AdFormat.INTERSTITIAL) { }

        public static InterstitialRequester Create()
        {
            return new InterstitialRequester();
        }
    }

    public class RewardedVideoRequester : Requester<RewardedVideoRequester>
    {
        RewardedVideoRequester() : base(AdFormat.REWARDED_VIDEO) { }

        public static RewardedVideoRequester Create()
        {
            return new RewardedVideoRequester();
        }
    }

    public class NetworkBannerSize
    {
    }

    public static class AdMobNetworkBannerSizes
    {
        public static readonly NetworkBannerSize BANNER = new NetworkBannerSize();
    }

    public static class FacebookNetworkBannerSizes
    {
        public static readonly NetworkBannerSize BANNER_50 = new NetworkBannerSize();
    }

    public class BannerRequester : Requester<BannerRequester>
    {
        BannerRequester() : base(AdFormat.BANNER) { }

        public static BannerRequester Create()
        {
            return new BannerRequester();
        }

        /// <summary>
        /// Banner size and DisplayAtTop are ignored here, unlike the SDK.
        /// </summary>
        public BannerRequester WithNetworkSize(NetworkBannerSize size)
        {
            return this;
        }

        protected override Ad CreateAd(string placementId)
        {
            return new BannerAd(placementId);
        }
    }

    public class Ad
    {
        AdCallback callback;

        internal Ad(AdFormat format, string placementId)
        {
            AdFormat = format;
            PlacementId = placementId;
        }

        public AdFormat AdFormat { get; }
        public string PlacementId { get; }

        public Ad WithCallback(AdCallback callback)
        {
            this.callback = callback;
            return this;
        }

        public virtual void Start()
        {
            FyberHost.Show(this, callback);
        }
    }

    public class BannerAd : Ad
    {
        internal BannerAd(string placementId) : base(AdFormat.BANNER, placementId) { }

        public BannerAd DisplayAtTop()
        {
            return this;
        }

        /// <summary>
        /// Show, Hide and Destroy do nothing here, so no banner appears or goes away as it would in
        /// the SDK.
        /// </summary>
        public void Show()
        {
        }

        public void Hide()
        {
        }

        public void Destroy()
        {
        }
    }
}
