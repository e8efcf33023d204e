// Stand-in for the Fyber ads SDK: start-up, requesters, ads and their callbacks.
using System;
using System.Collections.Generic;
using StandIn;

namespace Fyber { static class Imported { } }

namespace FyberPlugin
{
    public enum AdFormat { INTERSTITIAL, REWARDED_VIDEO, BANNER }

    public enum AdStatus { OK, ERROR }

    public class Fyber
    {
        readonly string appId;
        string securityToken;

        Fyber(string appId)
        {
            this.appId = appId;
        }

        public static Fyber With(string appId)
        {
            return new Fyber(appId);
        }

        public Fyber WithSecurityToken(string securityToken)
        {
            this.securityToken = securityToken;
            return this;
        }

        public Settings Start()
        {
            FyberHost.AppId = appId;
            FyberHost.SecurityToken = securityToken;
            FyberHost.Started = true;
            return new Settings();
        }
    }

    public class Settings
    {
        public Settings NotifyUserOnReward(bool notify)
        {
            FyberHost.NotifyUserOnReward = notify;
            return this;
        }

        public Settings NotifyUserOnCompletion(bool notify)
        {
            FyberHost.NotifyUserOnCompletion = notify;
            return this;
        }
    }

    public static class FyberLogger
    {
        public static void EnableLogging(bool enable)
        {
            FyberHost.LoggingEnabled = enable;
        }
    }

    public static class FyberCallback
    {
        public static event Action<string> NativeError;

        internal static void RaiseNativeError(string message)
        {
            NativeError?.Invoke(message);
        }
    }

    public class RequestError
    {
        public RequestError(string description)
        {
            Description = description;
        }

        public string Description { get; }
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
        public NetworkBannerSize(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public static class AdMobNetworkBannerSizes
    {
        public static readonly NetworkBannerSize BANNER = new NetworkBannerSize("AdMob BANNER");
    }

    public static class FacebookNetworkBannerSizes
    {
        public static readonly NetworkBannerSize BANNER_50 = new NetworkBannerSize("Facebook BANNER_50");
    }

    public class BannerRequester : Requester<BannerRequester>
    {
        readonly List<NetworkBannerSize> sizes = new List<NetworkBannerSize>();

        BannerRequester() : base(AdFormat.BANNER) { }

        public static BannerRequester Create()
        {
            return new BannerRequester();
        }

        public BannerRequester WithNetworkSize(NetworkBannerSize size)
        {
            sizes.Add(size);
            return this;
        }

        protected override Ad CreateAd(string placementId)
        {
            return new BannerAd(placementId, sizes);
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
        internal BannerAd(string placementId, List<NetworkBannerSize> sizes) : base(AdFormat.BANNER, placementId)
        {
            NetworkSizes = sizes;
        }

        public IReadOnlyList<NetworkBannerSize> NetworkSizes { get; }
        public bool AtTop { get; private set; }
        public bool Visible { get; private set; }
        public bool Destroyed { get; private set; }

        public BannerAd DisplayAtTop()
        {
            AtTop = true;
            return this;
        }

        public override void Start()
        {
            Visible = true;
            base.Start();
        }

        public void Show()
        {
            Visible = true;
        }

        public void Hide()
        {
            Visible = false;
        }

        public void Destroy()
        {
            Visible = false;
            Destroyed = true;
        }
    }
}
