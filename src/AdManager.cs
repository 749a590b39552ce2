/*
 * Runs one persistent ad controller for the game using the Fyber SDK, and tracks a no-ads purchase
 * that switches interstitials off. It tries to keep one interstitial, one rewarded video and one
 * banner loaded. Request callbacks store the loaded ad in their own field and report a result
 * code. The retry coroutines wait on that code and, once an ad is filled, start a timeout
 * coroutine that later requests a fresh ad. Purchase and store events write an AES-encrypted
 * status to PlayerPrefs and then rebuild the interstitial state. Session changes restart both the
 * interstitial and rewarded flows, and game start and end events decide when rewarded requests
 * run.
 */
using FyberPlugin;
using System;
using System.Collections;
using UnityEngine;
using DalraVo.IAP;
using UnityEngine.Events;
using DalraVo.Security;
using System.Collections.Generic;


public class AdManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; later copies destroy themselves, so this always refers to the first
    /// manager created.
    /// </summary>
    private static AdManager instance;
    public static AdManager Instance { get { return instance; } }

    /// <summary>
    /// Seconds of unscaled time that must pass after interstitialCountDownStart before
    /// CanShowInterstitialAd can return true.
    /// </summary>
    [SerializeField] private float interstitialWaitTime;
    [SerializeField] private float interstitialMinPlayTime;
    /// <summary>
    /// Delays in seconds before each successive interstitial request. The index advances once per
    /// request and then stays on the last entry, so the array needs at least one entry.
    /// </summary>
    [SerializeField] private float[] interstitialAdWaitIntervals;
    [SerializeField] private float[] rewardedAdWaitIntervals;
    /// <summary>
    /// Number of game starts required between rewarded ads, indexed by watchAdClickCount, with the
    /// last entry repeating. With an empty array the index Length - 1 is -1 and the lookup throws.
    /// </summary>
    [SerializeField] private int[] rewardedAdShowGaps;
    /// <summary>
    /// Unscaled time at which the interstitial wait began; reset by RestartInterstitial and after
    /// each shown interstitial.
    /// </summary>
    private float interstitialCountDownStart;
    [SerializeField] private float showBannerWaitTime;
    private bool isShowingBanner;
    public float InterstitialWaitTime { get { return interstitialWaitTime; } }
    public float InterstitialMinPlayTime { get { return interstitialMinPlayTime; } }
    public bool IsShowingBanner { get { return isShowingBanner; } }

    public IAPButton noAdsButton;

    /// <summary>
    /// Remembered in ShowRewardedAd and passed back in OnRewardedAdResult, because the SDK result
    /// callback does not say where the ad was opened from.
    /// </summary>
    private RewardedAdFrom rewardedAdFrom = RewardedAdFrom.None;

    #region FyberDisplayAd


    private const string SECURITY_TOKEN = "YOUR_FYBER_SECURITY_TOKEN";
    private const string APP_ID = "YOUR_FYBER_APP_ID";


    /// <summary>
    /// PlayerPrefs key holding the encrypted JSON no-ads record; the next constant is the key used
    /// by EncryptStringAES and DecryptStringAES.
    /// </summary>
    private const string NOADS_STORE_KEY = "CGNAData";
    private const string NOADS_SECURITY_KEY = "YOUR_NOADS_ENCRYPTION_KEY";
    /// <summary>
    /// NONE means no answer has arrived yet; the request coroutines poll until the value leaves
    /// NONE.
    /// </summary>
    private enum AdRequestResult
    {
        NONE,
        NO_FILL,
        FILLED,
        ERROR
    }
    private enum AdAnalyticEvents
    {
        AD_INT_REQ, AD_INT_SHOW, AD_INT_TIMEOUT, AD_REW_REQ, AD_REW_SHOW, AD_REW_TIMEOUT, AD_BANNER_REQ, AD_BANNER_SHOW
    }

    /// <summary>
    /// False only when the stored no-ads status is Purchased; every interstitial request, check and
    /// show tests it.
    /// </summary>
    private bool isInterstitialEnabled;
    private AdRequestResult interstitialAdRequestResult;
    #region Ad_Callbacks
    public delegate void BannerAction();
    public static event BannerAction OnBannerShow;


    /// <summary>
    /// Both callback objects are created once in Awake and reused for every request, so the loaded
    /// interstitial lives in interstitialAdRequestCallback.interstitialAd between requests.
    /// </summary>
    private InterstitialAdRequestCallback interstitialAdRequestCallback;
    private InterstitialAdCallback interstitialAdCallback;
    public delegate void InterstitialAdResultAction(AdStatus status);
    public static event InterstitialAdResultAction OnInterstitialAdResult;
    #endregion Ad_Callbacks


    /// <summary>
    /// Handles are kept so the timeout and the retry loop can be stopped when an ad is shown or the
    /// state is restarted.
    /// </summary>
    private Coroutine waitUntilInterstitialAdTimeOut;
    private Coroutine requestInterstitialAdRoutine;
    /// <summary>
    /// Guard that lets only one interstitial request loop run; a second start logs and exits at
    /// once.
    /// </summary>
    private bool interstitialRequesting;

    private AdRequestResult rewardedAdRequestResult;
    #region RewVideo_Callbacks
    private RewardedVideoAdRequestCallback rewardedAdRequestCallback;
    private RewardedVideoAdCallback rewardedAdCallback;
    /// <summary>
    /// Built from the SDK result message by matching these enum names as text.
    /// </summary>
    public enum RewardedVideoResult
    {
        NONE, CLOSE_FINISHED, CLOSE_ABORTED, ERROR
    }
    public enum RewardedAdFrom
    {
        None, BigButton, Revive,
        OpenSkin, TrySkin
    }
    public delegate void RewardedAdResultAction(RewardedAdFrom from, AdStatus status, RewardedVideoResult result);
    public static event RewardedAdResultAction OnRewardedAdResult;
    public delegate void RewardedAdRemoveAction();
    /// <summary>
    /// Raised whenever the stored rewarded ad is cleared: on a no-fill or error, on timeout outside
    /// play, at the start of a request loop and on restart.
    /// </summary>
    public static event RewardedAdRemoveAction OnRewardedAdRemoved;
    #endregion RewVideo_Callbacks

    private Coroutine waitUntilRewardedAdTimeOut;
    private Coroutine requestRewardedAdRoutine;
    private bool rewardedAdRequesting;

    private BannerAdRequestCallback bannerAdRequestCallback;
    private Coroutine waitForBannerRoutine;
    #endregion FyberDisplayAd
    #region IAPNoAds
    public enum NoAdsStatus
    {
        None, Purchased, Pending, Invalid
    }
    /// <summary>
    /// Serializable so JsonUtility can turn the status into JSON before encryption.
    /// </summary>
    [Serializable]
    private class NoAdsData
    {
        public NoAdsStatus status;

        public NoAdsData(NoAdsStatus status)
        {
            this.status = status;
        }
    }

    #endregion IAPNoAds

    private void Awake()
    {
        // Singleton: a second instance destroys its GameObject and stops here, so Fyber is not
        // started again and the no-ads button gets no second listener.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        #region FyberDisplayAd
        // Starts the SDK with the app id and token, with the SDK's own reward and completion
        // notifications turned off; results reach the game only through the callback classes.
        Fyber.With(APP_ID).WithSecurityToken(SECURITY_TOKEN).Start().NotifyUserOnReward(false).NotifyUserOnCompletion(false);
        FyberLogger.EnableLogging(false);

        interstitialRequesting = false;
        // Binding the handlers here means every later request and show reports back into this
        // instance.
        interstitialAdRequestCallback = new InterstitialAdRequestCallback(HandleInterstitialRequestResult);
        interstitialAdCallback = new InterstitialAdCallback(HandleInterstitialAdResultCallback);

        rewardedAdRequesting = false;
        rewardedAdRequestCallback = new RewardedVideoAdRequestCallback(HandleRewardedRequestResult);
        rewardedAdCallback = new RewardedVideoAdCallback(HandleRewardedAdResultCallback);

        bannerAdRequestCallback = new BannerAdRequestCallback(HandleBannerRequestResult);
        #endregion FyberDisplayAd

        #region IAPNoAds

        // On first run writes a None record, so the key exists before any purchase event.
        if (!PlayerPrefs.HasKey(NOADS_STORE_KEY))
        {
            SetNoAdsStatus(NoAdsStatus.None);
        }

        // This listener only sends analytics; the outcome of the purchase arrives later through
        // the IAPListener events.
        noAdsButton.button.onClick.AddListener(() =>
        {
            AnalyticManager.SendEvent(AnalyticManager.MainMenuNoAds);
            AnalyticManager.LogUI_ButtonEvent("MainMenu", "NoAds");
        });
        #endregion IAPNoAds
    }

    /// <summary>
    /// Subscriptions are mirrored in OnDisable, so a disabled manager receives no game, session,
    /// store or purchase events.
    /// </summary>
    private void OnEnable()
    {
        FyberCallback.NativeError += HandleNativeExceptionReceivedFromSDK;
        GameManager.OnGameStart += GameManager_OnGameStart;
        GameManager.OnGameEnd += GameManager_OnGameEnd;
        Utils.OnSessionCountChanged += Utils_OnSessionCountChanged;

        IAPListener.OnPurchaseCompleted += IAPListener_OnPurchaseCompleted;
        IAPListener.OnPurchasePending += IAPListener_OnPurchasePending;
        IAPListener.OnPurchaseFailed += IAPListener_OnPurchaseFailed;
        IAPStoreManager.OnStoreInitialized += IAPStoreManager_OnStoreInitialized;
        IAPStoreManager.OnStoreInitializeFailed += IAPStoreManager_OnStoreInitializeFailed;
    }



    private void OnDisable()
    {
        FyberCallback.NativeError -= HandleNativeExceptionReceivedFromSDK;
        GameManager.OnGameStart -= GameManager_OnGameStart;
        GameManager.OnGameEnd -= GameManager_OnGameEnd;
        Utils.OnSessionCountChanged -= Utils_OnSessionCountChanged;

        IAPListener.OnPurchaseCompleted -= IAPListener_OnPurchaseCompleted;
        IAPListener.OnPurchasePending -= IAPListener_OnPurchasePending;
        IAPListener.OnPurchaseFailed -= IAPListener_OnPurchaseFailed;
        IAPStoreManager.OnStoreInitialized -= IAPStoreManager_OnStoreInitialized;
        IAPStoreManager.OnStoreInitializeFailed -= IAPStoreManager_OnStoreInitializeFailed;
    }


    /// <summary>
    /// Once the store is ready, the button is shown or hidden according to the saved no-ads status.
    /// </summary>
    private void IAPStoreManager_OnStoreInitialized()
    {
        SetButtonVisibility();
    }

    private void IAPStoreManager_OnStoreInitializeFailed()
    {
        noAdsButton.HideButton();
    }

    /// <summary>
    /// Reacts only to the no-ads product. The purchase analytics event is sent only when the store
    /// has the product and the completion is not a restore.
    /// </summary>
    private void IAPListener_OnPurchaseCompleted(string productId)
    {
        if (productId.Equals(noAdsButton.productId))
        {
            // Saving Purchased also runs RestartInterstitial, which hides the button, disables
            // interstitials and stops their coroutines.
            SetNoAdsStatus(NoAdsStatus.Purchased);


            if (IAPStoreManager.Instance != null
                && IAPStoreManager.Instance.StoreController != null
                && IAPStoreManager.Instance.HasProductInCatalog(productId))
            {
                UnityEngine.Purchasing.Product p = IAPStoreManager.Instance.GetProduct(productId);

                if (!IAPStoreManager.Instance.IsNoAdsRestore)
                {
                    AnalyticManager.SendPurchaseEvent(p.metadata.isoCurrencyCode, (float)p.metadata.localizedPrice, "NoAds", p.definition.storeSpecificId, "MenuScreen");
                }
            }

        }
    }

    /// <summary>
    /// Pending hides the button but leaves interstitials enabled, since only Purchased turns them
    /// off.
    /// </summary>
    private void IAPListener_OnPurchasePending(string productId)
    {
        if (productId.Equals(noAdsButton.productId))
        {
            noAdsButton.HideButton();
            SetNoAdsStatus(NoAdsStatus.Pending);
        }
    }

    /// <summary>
    /// Trace: the button is hidden here, but SetNoAdsStatus(Invalid) then calls
    /// RestartInterstitial, which shows it again for Invalid.
    /// </summary>
    private void IAPListener_OnPurchaseFailed(string productId)
    {
        if (productId.Equals(noAdsButton.productId))
        {
            noAdsButton.HideButton();
            SetNoAdsStatus(NoAdsStatus.Invalid);
        }
    }

    /// <summary>
    /// Serializes the status (JsonUtility writes the enum as its number, e.g. Purchased as 1),
    /// encrypts it, saves at once, then reapplies the interstitial state so the change takes effect
    /// immediately.
    /// </summary>
    private void SetNoAdsStatus(NoAdsStatus status)
    {
        NoAdsData noAdsData = new NoAdsData(status);
        PlayerPrefs.SetString(NOADS_STORE_KEY, DalraVoSecurity.EncryptStringAES(JsonUtility.ToJson(noAdsData), NOADS_SECURITY_KEY));
        PlayerPrefs.Save();

        RestartInterstitial();
    }

    /// <summary>
    /// Any failure to decrypt or parse the record returns None, so a damaged record shows the
    /// button and keeps interstitials enabled.
    /// </summary>
    public NoAdsStatus GetNoAdsStatus()
    {
        if (PlayerPrefs.HasKey(NOADS_STORE_KEY))
        {
            try
            {
                string data = PlayerPrefs.GetString(NOADS_STORE_KEY);
                NoAdsData noAdsData = JsonUtility.FromJson<NoAdsData>(DalraVoSecurity.DecryptStringAES(data, NOADS_SECURITY_KEY));

                return noAdsData.status;
            }
            catch (Exception)
            {
                return NoAdsStatus.None;
            }
        }
        else
        {
            return NoAdsStatus.None;
        }
    }

    /// <summary>
    /// None and Invalid show the purchase button; Purchased and Pending hide it.
    /// </summary>
    private void SetButtonVisibility()
    {
        NoAdsStatus status = GetNoAdsStatus();

        switch (status)
        {
            case NoAdsStatus.None:
            case NoAdsStatus.Invalid:
                noAdsButton.ShowButton();
                break;
            case NoAdsStatus.Purchased:
            case NoAdsStatus.Pending:
                noAdsButton.HideButton();
                break;
        }
    }

    /// <summary>
    /// True for None or Purchased, false for Pending or Invalid; the final return covers values
    /// outside the enum.
    /// </summary>
    public bool CheckNoAdsRestore()
    {
        NoAdsStatus status = GetNoAdsStatus();

        switch (status)
        {
            case NoAdsStatus.None:
            case NoAdsStatus.Purchased:
                return true;
            case NoAdsStatus.Pending:
            case NoAdsStatus.Invalid:
                return false;
        }
        return false;
    }

    /// <summary>
    /// A session count change resets both ad flows.
    /// </summary>
    private void Utils_OnSessionCountChanged()
    {
        Restart();
    }

    private void Restart()
    {
        // Stops every coroutine on this behaviour, including WaitForInterstitialRequest, which has
        // no stored handle; the two restart methods then clear the stored handles.
        StopAllCoroutines();

        RestartInterstitial();

        RestartRewarded();
    }

    /// <summary>
    /// Reapplies the saved no-ads status, stops both interstitial coroutines, drops any loaded ad,
    /// and, if interstitials are allowed, restarts the wait timer and the request loop from
    /// interval index 0.
    /// </summary>
    private void RestartInterstitial()
    {
        NoAdsStatus status = GetNoAdsStatus();
        switch (status)
        {
            case NoAdsStatus.None:
            case NoAdsStatus.Invalid:
                noAdsButton.ShowButton();
                break;
            case NoAdsStatus.Purchased:
            case NoAdsStatus.Pending:
                noAdsButton.HideButton();
                break;
        }

        isInterstitialEnabled = status != NoAdsStatus.Purchased;

        if (waitUntilInterstitialAdTimeOut != null)
        {
            StopCoroutine(waitUntilInterstitialAdTimeOut);
            waitUntilInterstitialAdTimeOut = null;
        }

        if (requestInterstitialAdRoutine != null)
        {
            StopCoroutine(requestInterstitialAdRoutine);
            requestInterstitialAdRoutine = null;
        }

        // Must be cleared because a loop stopped midway leaves the guard set; otherwise the new
        // loop would log and exit without requesting.
        interstitialRequesting = false;
        interstitialAdRequestResult = AdRequestResult.NONE;
        interstitialAdRequestCallback.interstitialAd = null;

        if (isInterstitialEnabled)
        {
            interstitialCountDownStart = Time.unscaledTime;
            requestInterstitialAdRoutine = StartCoroutine(RequestInterstitialAdRoutine());
        }
    }

    /// <summary>
    /// Resets the rewarded gap sequence and drops any stored ad, but does not request. The next
    /// request starts from GameManager_OnGameStart once the countdown reaches 0.
    /// </summary>
    private void RestartRewarded()
    {
        countDownForIncentivizedAd = 0;
        watchAdClickCount = 0;

        if (waitUntilRewardedAdTimeOut != null)
        {
            StopCoroutine(waitUntilRewardedAdTimeOut);
            waitUntilRewardedAdTimeOut = null;
        }

        if (requestRewardedAdRoutine != null)
        {
            StopCoroutine(requestRewardedAdRoutine);
            requestRewardedAdRoutine = null;
        }

        rewardedAdRequesting = false;
        rewardedAdRequestResult = AdRequestResult.NONE;
        RemoveRewardedAd();
        // Example with gaps {2, 3}: after a restart the countdown is 2 and the click count 1. Two
        // game starts bring the countdown to 0 and a request starts. After a BigButton ad the
        // countdown becomes 3, and it stays 3 from then on.
        countDownForIncentivizedAd = watchAdClickCount < rewardedAdShowGaps.Length ? rewardedAdShowGaps[watchAdClickCount] : rewardedAdShowGaps[rewardedAdShowGaps.Length - 1];
        watchAdClickCount++;
    }


    private void HandleNativeExceptionReceivedFromSDK(string message)
    {
        Debug.Log("native exception : " + message);
    }

    /// <summary>
    /// Each game start counts the rewarded gap down by one. At 0, a request loop starts only if
    /// none is running and no ad is already stored.
    /// </summary>
    private void GameManager_OnGameStart()
    {
        if (countDownForIncentivizedAd > 0)
        {
            countDownForIncentivizedAd--;
        }

        if (countDownForIncentivizedAd == 0 && !rewardedAdRequesting && rewardedAdRequestCallback.rewardedVideoAd == null)
        {
            requestRewardedAdRoutine = StartCoroutine(RequestRewardedAdRoutine());
        }
        // Read by WaitUntilRewardedAdTimeOut to choose between requesting again and dropping the
        // expired ad.
        gamePlaying = true;
    }

    /// <summary>
    /// Rewarded requests run only during play: the loop stops here and its guard is cleared so the
    /// next game start can begin a new one. An ad that is already stored is kept.
    /// </summary>
    private void GameManager_OnGameEnd()
    {
        if (requestRewardedAdRoutine != null)
        {
            StopCoroutine(requestRewardedAdRoutine);
            requestRewardedAdRoutine = null;
        }

        rewardedAdRequesting = false;
        gamePlaying = false;
    }

    #region FyberDisplayAd

    #region InterstitialAd

    /// <summary>
    /// request result
    /// </summary>
    /// <param name="result"></param>
    private void HandleInterstitialRequestResult(AdRequestResult result)
    {
        // Logs an event such as AD_INT_REQ_FILLED. Setting the result releases the WaitUntil in
        // RequestInterstitialAdRoutine.
        SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_INT_REQ.ToString(), result));
        interstitialAdRequestResult = result;
    }

    private void HandleInterstitialAdResultCallback(AdStatus status)
    {
        SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_INT_SHOW.ToString(), status));
        if (OnInterstitialAdResult != null)
            OnInterstitialAdResult.Invoke(status);
    }

    #endregion InterstitialAd

    #region BannerAd

    /// <summary>
    /// On a fill the banner is started at the top and then shown or hidden according to canShow, so
    /// a banner that loads after HideBannerAd stays hidden.
    /// </summary>
    private void HandleBannerRequestResult(AdRequestResult result)
    {
        SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_BANNER_REQ.ToString(), result));
        if (result == AdRequestResult.FILLED)
        {
            bannerAdRequestCallback.bannerAd.DisplayAtTop().Start();

            if (bannerAdRequestCallback.canShow)
            {
                ShowBannerAd();
            }
            else
            {
                HideBannerAd();
            }

        }
    }
    #endregion BannerAd

    #region RewardedVideoAd

    /// <summary>
    /// A fill starts the timeout that later replaces the ad; a no-fill or error clears the stored
    /// ad and raises OnRewardedAdRemoved.
    /// </summary>
    private void HandleRewardedRequestResult(AdRequestResult result)
    {
        SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_REW_REQ.ToString(), result));
        rewardedAdRequestResult = result;
        if (result == AdRequestResult.FILLED)
        {
            waitUntilRewardedAdTimeOut = StartCoroutine(WaitUntilRewardedAdTimeOut());
        }
        else if (result != AdRequestResult.FILLED)
        {
            RemoveRewardedAd();
        }
    }

    /// <summary>
    /// Forwards the result together with the source recorded in ShowRewardedAd.
    /// </summary>
    private void HandleRewardedAdResultCallback(AdStatus status, RewardedVideoResult result)
    {
        SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_REW_SHOW.ToString(), result));

        if (OnRewardedAdResult != null)
            OnRewardedAdResult.Invoke(rewardedAdFrom, status, result);
    }

    /// <summary>
    /// True only when the gap countdown has reached 0 and a rewarded ad is stored.
    /// </summary>
    public bool CanShowRewardedAd()
    {
        if (countDownForIncentivizedAd == 0 && IsRewardedAdLoaded())
        {
            return true;
        }
        return false;
    }

    public bool IsRewardedAdLoaded()
    {
        return rewardedAdRequestCallback.rewardedVideoAd != null;
    }

    /// <summary>
    /// A new request replaces any pending timeout. Resetting the result to NONE makes the loop wait
    /// for this request's own answer.
    /// </summary>
    public void RequestRewardedAd()
    {
        if (waitUntilRewardedAdTimeOut != null)
        {
            StopCoroutine(waitUntilRewardedAdTimeOut);
            waitUntilRewardedAdTimeOut = null;
        }

        rewardedAdRequestResult = AdRequestResult.NONE;
        RewardedVideoRequester.Create().WithCallback(rewardedAdRequestCallback).Request();
    }

    /// <summary>
    /// Clears the stored ad right after starting it, so the same ad cannot be shown twice. Only the
    /// BigButton source advances the gap countdown; other sources leave it unchanged.
    /// </summary>
    public void ShowRewardedAd(RewardedAdFrom from)
    {
        if (IsRewardedAdLoaded())
        {
            rewardedAdFrom = from;
            rewardedAdRequestCallback.rewardedVideoAd.WithCallback(rewardedAdCallback).Start();
            rewardedAdRequestCallback.rewardedVideoAd = null;

            if (from == RewardedAdFrom.BigButton)
            {
                countDownForIncentivizedAd = watchAdClickCount < rewardedAdShowGaps.Length ? rewardedAdShowGaps[watchAdClickCount] : rewardedAdShowGaps[rewardedAdShowGaps.Length - 1];
                watchAdClickCount++;
            }

            if (waitUntilRewardedAdTimeOut != null)
            {
                StopCoroutine(waitUntilRewardedAdTimeOut);
                waitUntilRewardedAdTimeOut = null;
            }

        }
        else
        {
            Debug.Log("rewarded ad null");
        }
    }

    /// <summary>
    /// Clears the stored ad, then notifies listeners so UI that depends on a loaded ad can update.
    /// </summary>
    private void RemoveRewardedAd()
    {
        rewardedAdRequestCallback.rewardedVideoAd = null;
        if (OnRewardedAdRemoved != null)
            OnRewardedAdRemoved.Invoke();
    }

    #endregion RewardedVideoAd
    #endregion FyberDisplayAd


    #region FyberDisplayAd

    #region InterstitialAd
    /// <summary>
    /// All four must hold. Example with a 60 s wait and a 20 s minimum: a loaded ad 70 s after the
    /// countdown start with playLength 25 gives true; with playLength 15 it gives false.
    /// </summary>
    public bool CanShowInterstitialAd(float playLength)
    {
        return isInterstitialEnabled && Time.unscaledTime - interstitialCountDownStart >= interstitialWaitTime && playLength >= interstitialMinPlayTime && IsInterstitialAdLoaded();
    }
    public bool IsInterstitialAdLoaded()
    {
        return isInterstitialEnabled && interstitialAdRequestCallback.interstitialAd != null;
    }

    public void RequestInterstitialAd()
    {
        interstitialAdRequestResult = AdRequestResult.NONE;
        if (isInterstitialEnabled)
            InterstitialRequester.Create().WithCallback(interstitialAdRequestCallback).Request();
    }

    /// <summary>
    /// After starting the ad, drops it, stops its timeout, and schedules the next request loop
    /// through WaitForInterstitialRequest.
    /// </summary>
    public void ShowInterstitialAd()
    {
        if (isInterstitialEnabled && interstitialAdRequestCallback.interstitialAd != null)
        {
            interstitialAdRequestCallback.interstitialAd.WithCallback(interstitialAdCallback).Start();
            interstitialAdRequestCallback.interstitialAd = null;

            if (waitUntilInterstitialAdTimeOut != null)
            {
                StopCoroutine(waitUntilInterstitialAdTimeOut);
                waitUntilInterstitialAdTimeOut = null;
            }

            StartCoroutine(WaitForInterstitialRequest());
        }
        else
        {
            Debug.Log("interstitialAd null");
        }
    }

    /**
     * Request delay when click Interstitial and wait
     */
    private IEnumerator WaitForInterstitialRequest()
    {
        // Stops any running loop and clears its guard. After the 30 scaled seconds, the
        // interstitial wait timer restarts from then and a new loop begins at index 0.
        interstitialRequesting = false;
        if (requestInterstitialAdRoutine != null)
        {
            StopCoroutine(requestInterstitialAdRoutine);
            requestInterstitialAdRoutine = null;
        }

        // WaitForSeconds follows Time.timeScale, unlike the realtime timeouts below.
        yield return new WaitForSeconds(30f);

        interstitialCountDownStart = Time.unscaledTime;
        requestInterstitialAdRoutine = StartCoroutine(RequestInterstitialAdRoutine());
    }

    #endregion InterstitialAd

    #region BannerAd
    public void RequestBannerAd()
    {
        BannerRequester.Create().WithCallback(bannerAdRequestCallback).Request();
    }

    /// <summary>
    /// canShow is set first, so a banner that arrives from the request in the else branch is shown
    /// by HandleBannerRequestResult.
    /// </summary>
    public void ShowBannerAd()
    {
        bannerAdRequestCallback.canShow = true;
        if (bannerAdRequestCallback.bannerAd != null)
        {
            bannerAdRequestCallback.bannerAd.Show();
            isShowingBanner = true;
            if (OnBannerShow != null)
            {
                OnBannerShow.Invoke();
            }
            SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_BANNER_SHOW.ToString(), AdStatus.OK));
        }
        else
        {
            RequestBannerAd();
        }
    }


    /// <summary>
    /// Clearing canShow keeps a banner that loads later hidden as well.
    /// </summary>
    public void HideBannerAd()
    {
        isShowingBanner = false;
        bannerAdRequestCallback.canShow = false;
        if (bannerAdRequestCallback.bannerAd != null)
        {
            bannerAdRequestCallback.bannerAd.Hide();
        }
    }

    #endregion BannerAd

    #region RoutineMethods
    /*
     * - If nointernet, continue frequently
     * - Delay for waitInterval
     * - Request Interstitial Ad
     * - If not filled or error, request again after waitInterval
     */
    private IEnumerator RequestInterstitialAdRoutine(int intervalIndex = 0)
    {
        // Each round waits while offline, waits the current interval, clears the old ad, requests,
        // advances the clamped index and waits for an answer. Only a fill ends the loop and starts
        // the timeout. Example with intervals {5, 10, 30}: no-fill requests are spaced 5, 10, 30,
        // 30… seconds apart.
        if (isInterstitialEnabled && !interstitialRequesting)
        {
            interstitialRequesting = true;
            int requestCount = 1;

            // Clamps a starting index larger than the array, such as the 2 passed by the timeout,
            // to the last interval.
            if (intervalIndex >= interstitialAdWaitIntervals.Length)
            {
                intervalIndex = interstitialAdWaitIntervals.Length - 1;
            }

            interstitialAdRequestResult = AdRequestResult.NONE;


            while (true)
            {

                // Polls reachability once per second using the cached wfs1sec.
                while (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    yield return wfs1sec;
                }

                yield return new WaitForSeconds(interstitialAdWaitIntervals[intervalIndex]);

                interstitialAdRequestCallback.interstitialAd = null;
                RequestInterstitialAd();


                requestCount++;
                intervalIndex++;

                if (intervalIndex >= interstitialAdWaitIntervals.Length)
                {
                    intervalIndex = interstitialAdWaitIntervals.Length - 1;
                }
                yield return new WaitUntil(() => interstitialAdRequestResult != AdRequestResult.NONE);

                if (interstitialAdRequestResult == AdRequestResult.FILLED)
                {
                    waitUntilInterstitialAdTimeOut = StartCoroutine(WaitUntilInterstitialAdTimeOut());
                    break;
                }
            }

            // Reached only after a fill; loops stopped from outside rely on their callers to clear
            // the guard.
            interstitialRequesting = false;
        }
        else if (isActiveAndEnabled)
            Debug.Log("Interstitial already requesting");
        else
            Debug.Log("Interstitial ad disabled");

    }

    /// <summary>
    /// After 240 realtime seconds without a show, starts a new loop at index 2 (clamped). That loop
    /// clears the old ad just before it requests.
    /// </summary>
    private IEnumerator WaitUntilInterstitialAdTimeOut()
    {
        yield return new WaitForSecondsRealtime(INT_AD_TIMEOUT_SEC);
        SendAnalyticEvent(AdAnalyticEvents.AD_INT_TIMEOUT.ToString());
        requestInterstitialAdRoutine = StartCoroutine(RequestInterstitialAdRoutine(2));
    }

    private IEnumerator WaitForShowingBanner()
    {
        yield return new WaitForSeconds(showBannerWaitTime);
        bannerAdRequestCallback.canShow = true;
        ShowBannerAd();
    }

    /// <summary>
    /// Same retry pattern as the interstitial loop. It drops the stored ad first, raising
    /// OnRewardedAdRemoved, and leaves starting the timeout to HandleRewardedRequestResult on a
    /// fill.
    /// </summary>
    private IEnumerator RequestRewardedAdRoutine(int intervalIndex = 0)
    {
        if (!rewardedAdRequesting)
        {
            rewardedAdRequesting = true;
            int requestCount = 1;

            if (intervalIndex >= rewardedAdWaitIntervals.Length)
            {
                intervalIndex = rewardedAdWaitIntervals.Length - 1;
            }

            RemoveRewardedAd();
            rewardedAdRequestResult = AdRequestResult.NONE;

            while (true)
            {

                while (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    yield return wfs1sec;
                }

                yield return new WaitForSeconds(rewardedAdWaitIntervals[intervalIndex]);

                RequestRewardedAd();

                requestCount++;
                intervalIndex++;
                if (intervalIndex >= rewardedAdWaitIntervals.Length)
                {
                    intervalIndex = rewardedAdWaitIntervals.Length - 1;
                }
                // Released when HandleRewardedRequestResult records the answer to this request.
                yield return new WaitUntil(() => rewardedAdRequestResult != AdRequestResult.NONE);

                if (rewardedAdRequestResult == AdRequestResult.FILLED)
                {
                    break;
                }
            }

            rewardedAdRequesting = false;
        }
        else
        {
            Debug.Log("Rewarded already requesting");
        }
    }

    /// <summary>
    /// After 255 realtime seconds without a show: during play a new loop replaces the ad; otherwise
    /// the ad is dropped, and the next game start with the countdown at 0 requests again.
    /// </summary>
    private IEnumerator WaitUntilRewardedAdTimeOut()
    {
        yield return new WaitForSecondsRealtime(REW_AD_TIMEOUT_SEC);

        if (gamePlaying)
        {
            requestRewardedAdRoutine = StartCoroutine(RequestRewardedAdRoutine());
        }
        else
        {
            RemoveRewardedAd();
        }

        SendAnalyticEvent(AdAnalyticEvents.AD_REW_TIMEOUT.ToString());
    }
    #endregion RoutineMethods

    /// <summary>
    /// 240 s for interstitials and 255 s for rewarded ads, both counted in realtime.
    /// </summary>
    private float INT_AD_TIMEOUT_SEC = 4 * 60f;  // if not show after this time, will allow request Aad again
    private float REW_AD_TIMEOUT_SEC = 4 * 60f + 15f;  // if not show after this time, will allow request Aad again
    /// <summary>
    /// Cached so the offline polling loops do not allocate a new wait object each second.
    /// </summary>
    private WaitForSeconds wfs1sec = new WaitForSeconds(1f);
    #endregion FyberDisplay

    #region FyberCallback_Class
    /// <summary>
    /// Receives SDK request results for interstitials and keeps the loaded ad for
    /// ShowInterstitialAd. Results for other formats are ignored, and an error leaves the stored ad
    /// as it is.
    /// </summary>
    private class InterstitialAdRequestCallback : RequestCallback
    {

        public Ad interstitialAd;
        private Action<AdRequestResult> callback;

        public InterstitialAdRequestCallback(Action<AdRequestResult> callback)
        {
            this.callback = callback;
        }

        public void OnAdAvailable(Ad ad)
        {
            if (ad.AdFormat == AdFormat.INTERSTITIAL)
            {
                interstitialAd = ad;
                SendCallback(AdRequestResult.FILLED);
            }
        }

        public void OnAdNotAvailable(AdFormat adFormat)
        {
            if (adFormat == AdFormat.INTERSTITIAL)
            {
                interstitialAd = null;
                SendCallback(AdRequestResult.NO_FILL);
            }
        }

        public void OnRequestError(RequestError error)
        {
            SendCallback(AdRequestResult.ERROR);
        }

        private void SendCallback(AdRequestResult result)
        {
            if (callback != null)
            {
                callback.Invoke(result);
            }
        }

    }
    /// <summary>
    /// Only OnAdFinished reports back, forwarding the status of interstitial results.
    /// </summary>
    private class InterstitialAdCallback : AdCallback
    {

        private Action<AdStatus> callback;
        public InterstitialAdCallback(Action<AdStatus> callback)
        {
            this.callback = callback;
        }

        public void OnAdStarted(Ad ad)
        {
            if (ad.AdFormat == AdFormat.INTERSTITIAL)
            {

            }

        }

        public void OnAdFinished(AdResult result)
        {
            if (result.AdFormat == AdFormat.INTERSTITIAL)
            {
                SendCallback(result.Status);
            }
        }

        private void SendCallback(AdStatus status)
        {
            if (callback != null)
            {
                callback.Invoke(status);
            }
        }
    }
    /// <summary>
    /// Owns the single banner: any newly available ad first destroys the current one. canShow
    /// starts true, so a banner loaded before any show or hide call is displayed.
    /// </summary>
    private class BannerAdRequestCallback : RequestCallback
    {
        public BannerAd bannerAd;
        private Action<AdRequestResult> callback;
        public bool canShow = true;

        public BannerAdRequestCallback(Action<AdRequestResult> callback)
        {
            this.callback = callback;
        }

        public void OnAdAvailable(Ad ad)
        {
            // Runs before the format check, so an available ad of any format destroys the current
            // banner.
            Destroy();
            if (ad.AdFormat == AdFormat.BANNER)
            {
                // The as cast stores null if the ad is not a BannerAd.
                bannerAd = ad as BannerAd;
                callback.Invoke(AdRequestResult.FILLED);
            }
        }

        public void OnAdNotAvailable(AdFormat adFormat)
        {
            if (adFormat == AdFormat.BANNER)
            {
                Destroy();
                callback.Invoke(AdRequestResult.NO_FILL);
            }
        }

        public void OnRequestError(RequestError error)
        {
            callback.Invoke(AdRequestResult.ERROR);
        }

        private void Destroy()
        {
            if (bannerAd != null)
            {
                bannerAd.Destroy();
                bannerAd = null;
            }
        }
    }

    /// <summary>
    /// Same role as InterstitialAdRequestCallback for rewarded video; rewardedVideoAd is what
    /// IsRewardedAdLoaded checks.
    /// </summary>
    private class RewardedVideoAdRequestCallback : RequestCallback
    {

        public Ad rewardedVideoAd;
        private Action<AdRequestResult> callback;

        public RewardedVideoAdRequestCallback(Action<AdRequestResult> callback)
        {
            this.callback = callback;
        }

        public void OnAdAvailable(Ad ad)
        {
            if (ad.AdFormat == AdFormat.REWARDED_VIDEO)
            {
                rewardedVideoAd = ad;
                SendCallback(AdRequestResult.FILLED);
            }
        }

        public void OnAdNotAvailable(AdFormat adFormat)
        {
            if (adFormat == AdFormat.REWARDED_VIDEO)
            {
                rewardedVideoAd = null;
                SendCallback(AdRequestResult.NO_FILL);
            }
        }

        public void OnRequestError(RequestError error)
        {
            SendCallback(AdRequestResult.ERROR);
        }

        private void SendCallback(AdRequestResult result)
        {
            if (callback != null)
            {
                callback.Invoke(result);
            }
        }

    }

    /// <summary>
    /// Turns the SDK finish result into a RewardedVideoResult for listeners of OnRewardedAdResult.
    /// </summary>
    private class RewardedVideoAdCallback : AdCallback
    {

        private Action<AdStatus, RewardedVideoResult> callback;
        public RewardedVideoAdCallback(Action<AdStatus, RewardedVideoResult> callback)
        {
            this.callback = callback;
        }

        public void OnAdStarted(Ad ad)
        {
            if (ad.AdFormat == AdFormat.REWARDED_VIDEO)
            {

            }

        }

        public void OnAdFinished(AdResult result)
        {
            if (result.AdFormat == AdFormat.REWARDED_VIDEO)
            {
                if (result.Status == AdStatus.OK)
                {
                    // With an OK status, the message text is compared with the enum names; any
                    // other text gives NONE. A non-OK status always gives ERROR.
                    if (result.Message.Equals(RewardedVideoResult.CLOSE_FINISHED.ToString()))
                    {
                        SendCallback(result.Status, RewardedVideoResult.CLOSE_FINISHED);
                    }
                    else if (result.Message.Equals(RewardedVideoResult.CLOSE_ABORTED.ToString()))
                    {
                        SendCallback(result.Status, RewardedVideoResult.CLOSE_ABORTED);
                    }
                    else if (result.Message.Equals(RewardedVideoResult.ERROR.ToString()))
                    {
                        SendCallback(result.Status, RewardedVideoResult.ERROR);
                    }
                    else
                    {
                        SendCallback(result.Status, RewardedVideoResult.NONE);
                    }
                }
                else
                {
                    SendCallback(result.Status, RewardedVideoResult.ERROR);
                }
            }
        }

        private void SendCallback(AdStatus status, RewardedVideoResult result)
        {
            if (callback != null)
            {
                callback.Invoke(status, result);
            }
        }
    }
    #endregion FyberCallback_Class

    /// <summary>
    /// True between game start and game end.
    /// </summary>
    private bool gamePlaying;
    /// <summary>
    /// Game starts still needed before a rewarded ad may be requested or shown; 0 means allowed.
    /// </summary>
    private int countDownForIncentivizedAd;
    /// <summary>
    /// Index into rewardedAdShowGaps, advanced by each restart and each BigButton ad.
    /// </summary>
    private int watchAdClickCount;


    #region IAPNoAds

    private bool isRestore;

    #endregion IAPNoAds

    /// <summary>
    /// Sends the same event id to three analytics sinks. An exception is logged and swallowed, so a
    /// failing sink skips the sinks after it for that event but never stops the ad flow.
    /// </summary>
    private void SendAnalyticEvent(string eventId)
    {
        try
        {
            AnalyticManager.SendEvent(eventId);
            AnalyticManager.SendFirebaseEvent(eventId);
            AnalyticManager.SendFacebookEvent(eventId);
        }
        catch (Exception)
        {
            Debug.Log("Send Analytic exception - AdManager");
        }
    }
}
