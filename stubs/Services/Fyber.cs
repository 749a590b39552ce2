// Stand-in for the Fyber ad SDK (FyberPlugin): every request fills at once (no fill while a test sets NoFill) and every ad plays to the end.
using System;
using UnityEngine;

namespace FyberPlugin
{
    /// <summary>
    /// Fyber SDK types reduced to logging. The Fyber builder only records the app id and token.
    /// Requester.Request calls its callback before returning: OnAdNotAvailable while the static
    /// NoFill is set, otherwise OnAdAvailable with a new BannerAd or Ad of its format. Ad.Start
    /// reports started and then finished with status OK to a set callback. BannerAd overrides
    /// Start, Show, Hide and Destroy to log only, so a banner never calls its callback. NativeError
    /// is never raised.
    /// </summary>
    public enum AdFormat
    {
        INTERSTITIAL,
        REWARDED_VIDEO,
        BANNER
    }

    public enum AdStatus
    {
        OK,
        ERROR
    }

    public class AdResult
    {
        public AdFormat AdFormat { get; private set; }
        public AdStatus Status { get; private set; }
        public string Message { get; private set; }

        public AdResult(AdFormat format, AdStatus status, string message)
        {
            AdFormat = format;
            Status = status;
            Message = message;
        }
    }

    public class RequestError
    {
        public string Description { get; set; }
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

    public class Fyber
    {
        private readonly string appId;
        private string token;

        private Fyber(string appId)
        {
            this.appId = appId;
        }

        public static Fyber With(string appId)
        {
            Debug.Log("Fyber: would set app id " + appId);
            return new Fyber(appId);
        }

        public Fyber WithSecurityToken(string securityToken)
        {
            Debug.Log("Fyber: would set the security token");
            token = securityToken;
            return this;
        }

        public Fyber Start()
        {
            Debug.Log("Fyber: would start the SDK for app " + appId + (token != null ? " with its token" : ""));
            return this;
        }

        public Fyber NotifyUserOnReward(bool notify)
        {
            Debug.Log("Fyber: would set notify on reward " + notify);
            return this;
        }

        public Fyber NotifyUserOnCompletion(bool notify)
        {
            Debug.Log("Fyber: would set notify on completion " + notify);
            return this;
        }
    }

    public static class FyberLogger
    {
        public static void EnableLogging(bool enable)
        {
            Debug.Log("Fyber: would set SDK logging " + enable);
        }
    }

    public static class FyberCallback
    {
#pragma warning disable 0067
        /// <summary>Native SDK errors; the stand-in has none.</summary>
        public static event Action<string> NativeError;
#pragma warning restore 0067
    }

    public class Ad
    {
        protected AdCallback callback;

        public AdFormat AdFormat { get; private set; }

        public Ad(AdFormat format)
        {
            AdFormat = format;
        }

        public Ad WithCallback(AdCallback callback)
        {
            this.callback = callback;
            return this;
        }

        /// <summary>Plays the ad: reports it started, then finished to the end.</summary>
        public virtual void Start()
        {
            Debug.Log("Fyber: would show a " + AdFormat + " ad");
            if (callback != null)
            {
                callback.OnAdStarted(this);
                callback.OnAdFinished(new AdResult(AdFormat, AdStatus.OK, "CLOSE_FINISHED"));
            }
        }
    }

    public class BannerAd : Ad
    {
        public BannerAd() : base(AdFormat.BANNER)
        {
        }

        public BannerAd DisplayAtTop()
        {
            Debug.Log("Fyber: would place the banner at the top");
            return this;
        }

        public override void Start()
        {
            Debug.Log("Fyber: would start the banner");
        }

        public void Show()
        {
            Debug.Log("Fyber: would show the banner");
        }

        public void Hide()
        {
            Debug.Log("Fyber: would hide the banner");
        }

        public void Destroy()
        {
            Debug.Log("Fyber: would destroy the banner");
        }
    }

    public class Requester
    {
        private readonly AdFormat format;
        private RequestCallback callback;

        protected Requester(AdFormat format)
        {
            this.format = format;
        }

        public Requester WithCallback(RequestCallback callback)
        {
            this.callback = callback;
            return this;
        }

        /// <summary>Test switch: requests answer no fill while set. Nothing else sets it.</summary>
        public static bool NoFill;

        /// <summary>Fills at once with an ad of the requester's format.</summary>
        public void Request()
        {
            Debug.Log("Fyber: would request a " + format + " ad" + (NoFill ? " (no fill)" : " (filled)"));
            if (NoFill && callback != null)
            {
                callback.OnAdNotAvailable(format);
            }
            else if (callback != null)
            {
                callback.OnAdAvailable(format == AdFormat.BANNER ? new BannerAd() : new Ad(format));
            }
        }
    }

    public class InterstitialRequester : Requester
    {
        private InterstitialRequester() : base(AdFormat.INTERSTITIAL)
        {
        }

        public static InterstitialRequester Create()
        {
            return new InterstitialRequester();
        }
    }

    public class RewardedVideoRequester : Requester
    {
        private RewardedVideoRequester() : base(AdFormat.REWARDED_VIDEO)
        {
        }

        public static RewardedVideoRequester Create()
        {
            return new RewardedVideoRequester();
        }
    }

    public class BannerRequester : Requester
    {
        private BannerRequester() : base(AdFormat.BANNER)
        {
        }

        public static BannerRequester Create()
        {
            return new BannerRequester();
        }
    }
}
