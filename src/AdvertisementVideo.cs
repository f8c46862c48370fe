/*
 * Runs a single, scene-persistent rewarded-video service that tries Tapligh first and falls back
 * to Unity Ads, for five reward kinds chosen by `type`. A caller first runs one of the
 * CallAdvertisement...Checking methods, which takes that kind's button, disables it, sets `type`
 * and calls TryToConnectAds; that reuses an ad already loaded or asks Tapligh to load one.
 * Tapligh's ready callback enables the control, while its load-error and non-completed-result
 * callbacks start CheckUnityAddIsAvailable, which may switch to Unity Ads through AddUnityAds.
 * ShowAdd then plays from the provider named by isUnityAds, and the reward is granted in
 * OnVerifyListener for Tapligh (after token verification) or in HandleShowResult for Unity Ads.
 * Every callback acts on the shared `type`, `isAdAvailabale`, `isUnityAds` and `token`, so a
 * Checking call for the wanted kind must come before ShowAdd.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class AdvertisementVideo : MonoBehaviour
{
    /// <summary>
    /// Every handler branches on the current value of `type` against these members; offerRequest
    /// has no button and uses isActiveAdvertiseOffer instead.
    /// </summary>
    public enum TapsellType { SaveMe, Buying, DoubleCoin, charge, offerRequest, BuyCharacter };

    /// <summary>
    /// Set by the first Awake only; later copies destroy themselves, so the static property always
    /// returns that first object.
    /// </summary>
    static AdvertisementVideo m_instance;

    public static AdvertisementVideo instance
    {
        get { return m_instance; }
    }

    /// <summary>
    /// The reward kind currently being served; each Checking method overwrites it, so a callback
    /// arriving later grants the reward for whichever kind was requested last.
    /// </summary>
    public TapsellType type;

    /// <summary>
    /// These buttons are assigned only by the matching Checking method, so any branch that touches
    /// one relies on that method having run first for its kind.
    /// </summary>
    Button advertiseSavemeBtn;
    Button advertiseShopBtn;
    Button advertiseDoubleCoinBtn;
    Button advertiseChargeBtn;

    /// <summary>
    /// Selects the provider in ShowAdd: AddUnityAds sets it true, while OnAdReady and each new
    /// Tapligh load in TryToConnectAds set it false.
    /// </summary>
    bool isUnityAds = false;
    /// <summary>
    /// True while a loaded ad is waiting to be shown; TryToConnectAds skips a new load when it is
    /// set, and every show outcome clears it.
    /// </summary>
    public bool isAdAvailabale = false;

    [HideInInspector]
    public bool isActiveAdvertiseOffer = false;

    string gameId = "YOUR_UNITY_ADS_GAME_ID";
    /// <summary>
    /// Filled by OnAdReady, passed to VerifyToken in OnRewardReady, and cleared before each new
    /// Tapligh load so no token from an earlier ad remains.
    /// </summary>
    string token = string.Empty;

    /// <summary>
    /// Upper bound for CheckVideoClip, which compares it against the stored count plus one.
    /// </summary>
    const int maxVideo = 8;

    private void Awake()
    {
        // The surviving object is kept across scene loads, so the provider callbacks registered in
        // Start stay attached to it.
        if (m_instance == null)
        {
            m_instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // Both SDKs are initialised here, and the Tapligh listeners below route every Tapligh
        // event to this object's handlers.
        Advertisement.Initialize(gameId);

        TaplighInterface.Instance.InitializeTapligh("YOUR_TAPLIGH_KEY");

        TaplighInterface.Instance.OnLoadReadyListener = OnAdReady;
        TaplighInterface.Instance.OnLoadErrorListener = OnLoadError;
        TaplighInterface.Instance.OnAdListener = OnAdResult;
        TaplighInterface.Instance.OnRewardReadyListener = OnRewardReady;
        TaplighInterface.Instance.OnTokenVerifyFinishedListener = OnVerifyListener;
        TaplighInterface.Instance.SetTestEnable(false);
    }

    void OnAdResult(AdResult result, string token)
    {
        Debug.Log("OnAdResult : " + result);

        // A completed or clicked view needs no action here; the reward arrives later through
        // OnRewardReady and then OnVerifyListener.
        if (result == AdResult.AD_VIEWED_COMPLETELY || result == AdResult.AD_CLICKED)
        {
            Debug.Log("OnAdResult Returned: " + result);
        }
        else
        {
            Debug.Log("OnAdResult CheckIsAvailable: " + result);
            // Any other result falls back to polling Unity Ads for a ready video.
            StartCoroutine(CheckUnityAddIsAvailable());
        }
    }

    void OnRewardReady(string reward)
    {
        Debug.Log("Your Reward is : (" + reward + ")");

        // Verifies the token that OnAdReady stored; the outcome is delivered to OnVerifyListener.
        TaplighInterface.Instance.VerifyToken(token);
    }

    void OnAdReady(string unit, string token)
    {
        Debug.Log("On Ad Ready Now ");
        if (type == TapsellType.SaveMe) advertiseSavemeBtn.interactable = true;
        if (type == TapsellType.Buying) advertiseShopBtn.interactable = true;
        if (type == TapsellType.DoubleCoin) advertiseDoubleCoinBtn.interactable = true;
        if (type == TapsellType.charge) advertiseChargeBtn.interactable = true;
        if (type == TapsellType.offerRequest) isActiveAdvertiseOffer = true;
        // The parameter shadows the field, so `this.` is needed for the token to be kept for the
        // later VerifyToken call.
        this.token = token;
        isAdAvailabale = true;
        // Marks Tapligh as the provider so that the next ShowAdd plays through Tapligh.
        isUnityAds = false;
    }

    /// <summary>
    /// Grants the reward for the current type once Tapligh confirms the token; each granted view
    /// counts toward the daily cap through SaveTapsellCount, as in the Unity Ads handler.
    /// </summary>
    void OnVerifyListener(TokenResult tokenResult)
    {
        Debug.Log("OnVerifyListener");
        if (tokenResult == TokenResult.SUCCESS)
        {
            if (type == TapsellType.Buying)
            {
                SaveAndLoad.instance.IncreaseCoins(25);
                ShopManager.instance.UpdateCoins();
                SoundManager.instance.PurchaseDone();
                SaveAndLoad.instance.SaveTapsellCount();

                Analytics.CustomEvent("ad-video", new Dictionary<string, object>
                    {
                        { "Completed-Purchase", 1 },
                    });
            }
            if (type == TapsellType.DoubleCoin)
            {
                advertiseDoubleCoinBtn.interactable = false;
                UIManager.instance.DoubleCoinRequested();
                SaveAndLoad.instance.SaveTapsellCount();

                Analytics.CustomEvent("ad-video", new Dictionary<string, object>
                    {
                        { "Completed-DoubleCoin", 1 },
                    });
            }
            if (type == TapsellType.SaveMe)
            {
                GameController.instance.SaveMeDone(false);
                SaveAndLoad.instance.SaveTapsellCount();

                Analytics.CustomEvent("ad-video", new Dictionary<string, object>
                    {
                        { "Completed-SaveMe", 1 },
                    });
            }
            if (type == TapsellType.charge)
            {
                ScrChargeManager.Instance.FullCharge();
                SaveAndLoad.instance.SaveTapsellCount();

                Analytics.CustomEvent("ad-video", new Dictionary<string, object>
                    {
                        { "Completed-Charged", 1 },
                    });
            }
            if (type == TapsellType.offerRequest)
            {
                UIManager.instance.ImplementOfferRequestPanel();
                SaveAndLoad.instance.SaveTapsellCount();

                Analytics.CustomEvent("ad-video", new Dictionary<string, object>
                    {
                        { "Completed-offerRequest", 1 },
                    });
            }
        }
        else
        {
            Debug.Log(" Was not uccessful");
            // ShowAdd already cleared isAdAvailabale before the Tapligh show, so these Checking
            // calls go on to request a fresh Tapligh load for the same kind.
            if (type == TapsellType.SaveMe)
            {
                CallAdvertisementSaveMeChecking();
                UIManager.instance.UnsuccessfullVideo(Fa.faConvert(" نمایش ویدئو موفقیت آمیز نبود"));
                UIManager.instance.SavePanel_Come();
            }
            if (type == TapsellType.Buying)
            {
                CallAdvertisementShopChecking();
            }
            if (type == TapsellType.DoubleCoin)
            {
                CallAdvertisementDoubleCoinCheking();
                UIManager.instance.TextCome(Fa.faConvert(" نمایش ویدئو موفقیت آمیز نبود"), Color.green, 10);
            }
            if (type == TapsellType.charge)
            {
                CallAdvertisementChargeCheking();
            }
            if (type == TapsellType.offerRequest)
            {
                UIManager.instance.TextCome(Fa.faConvert(" نمایش ویدئو موفقیت آمیز نبود"), Color.green, 10);
                UIManager.instance.OfferRequestPanelSkiped();
                isActiveAdvertiseOffer = false;
            }

            isAdAvailabale = false;
        }
    }

    void OnLoadError(string unit, LoadErrorStatus error)
    {
        Debug.Log("OnLoadError " + error);
        // A failed Tapligh load starts the same Unity Ads fallback that is used for an
        // unsuccessful Tapligh result.
        StartCoroutine(CheckUnityAddIsAvailable());
    }

    #region unity ads
    void ShowUnityAd(string zoneId)
    {
        var options = new ShowOptions();
        // The outcome of the show arrives in HandleShowResult, the Unity-side counterpart of
        // OnVerifyListener.
        options.resultCallback = HandleShowResult;
        Advertisement.Show(zoneId, options);
    }

    /// <summary>
    /// Reached from ShowAdd once the cap is hit; only Buying, DoubleCoin and charge disable their
    /// button and show a message, so SaveMe and offerRequest simply get no ad.
    /// </summary>
    void MessageForExtraVideo()
    {
        Debug.Log("Hiss");
        if (type == TapsellType.Buying)
        {
            advertiseShopBtn.interactable = false;
            StartSceneUIManager.instance.TextCome(" مدافع عزیز نمایش ویدئو برای امروز به اتمام رسیده ", Color.green, 12);
        }

        if (type == TapsellType.DoubleCoin)
        {
            advertiseDoubleCoinBtn.interactable = false;
            UIManager.instance.TextCome(Fa.faConvert(" مدافع عزیز نمایش ویدئو برای شما به اتمام رسیده است لطفا فردا درخواست دهید "), Color.green, 12);
        }

        if (type == TapsellType.charge)
        {
            advertiseChargeBtn.interactable = false;
            StartSceneUIManager.instance.TextCome(" مدافع عزیز نمایش ویدئو برای امروز به اتمام رسیده ", Color.green, 12);
        }
    }

    private void TryToConnectAds()
    {
        Debug.Log(" TryToConnectAds : ");
        // With the cap reached, SaveMe is disabled, but the DoubleCoin, Buying and charge buttons
        // are enabled, so a press reaches ShowAdd, which then takes the MessageForExtraVideo path
        // instead of showing an ad.
        if (!CheckVideoClip())
        {
            if (type == TapsellType.SaveMe)
            {
                advertiseSavemeBtn.interactable = false;
                //Ads on Video ended for values
            }

            if (type == TapsellType.DoubleCoin)
            {
                advertiseDoubleCoinBtn.interactable = true;
                //Ads on Video ended for See Double Coin
            }
            if (type == TapsellType.Buying)
            {
                advertiseShopBtn.interactable = true;
                //Ads on Video ended for Value Coin Bank
            }
            if (type == TapsellType.charge)
            {
                advertiseChargeBtn.interactable = true;
                //Ads on Video ended for Recharge for Robot use
            }
            if (type == TapsellType.offerRequest)
            {
                isActiveAdvertiseOffer = false;
                //Ads on Video ended for offer Request
            }

            return;
        }

        // An ad that is already loaded, from either provider, is reused; only the control is
        // re-enabled and nothing is reloaded.
        if (isAdAvailabale)
        {
            if (type == TapsellType.SaveMe) advertiseSavemeBtn.interactable = true;
            if (type == TapsellType.DoubleCoin) advertiseDoubleCoinBtn.interactable = true;
            if (type == TapsellType.Buying) advertiseShopBtn.interactable = true;
            if (type == TapsellType.charge) advertiseChargeBtn.interactable = true;
            if (type == TapsellType.offerRequest) isActiveAdvertiseOffer = true;

            Debug.Log("Video is Available");
        }
        else
        {
            // With nothing loaded, the code goes back to Tapligh and requests an ad; the reply
            // comes through OnAdReady, or through OnLoadError, which leads on to the Unity
            // fallback.
            isUnityAds = false;
            token = string.Empty;

            TaplighInterface.Instance.LoadAd("YOUR_TAPLIGH_UNIT_ID");
        }

    }

    void AddUnityAds()
    {
        Debug.Log("Unity add");
        // Setting both flags makes ShowAdd use Unity Ads and stops TryToConnectAds from starting
        // another Tapligh load while this ad is waiting.
        isUnityAds = true;
        isAdAvailabale = true;
        if (type == TapsellType.SaveMe) advertiseSavemeBtn.interactable = true;
        if (type == TapsellType.DoubleCoin) advertiseDoubleCoinBtn.interactable = true;
        if (type == TapsellType.Buying) advertiseShopBtn.interactable = true;
        if (type == TapsellType.charge) advertiseChargeBtn.interactable = true;
        if (type == TapsellType.offerRequest) isActiveAdvertiseOffer = true;

    }

    void HandleShowResult(ShowResult result)
    {
        Debug.Log("HandleShowResult");
        // Unity Ads result handler: Finished grants the reward directly with no token step,
        // granting for each kind the same things as the success branch of OnVerifyListener, while
        // Skipped and Failed grant nothing and run that kind's Checking method again.
        switch (result)
        {
            case ShowResult.Finished:
                // The shown ad is used up, so the checks the rewards below run load a new one.
                isAdAvailabale = false;

                if (type == TapsellType.Buying)
                {
                    SaveAndLoad.instance.IncreaseCoins(25);
                    ShopManager.instance.UpdateCoins();
                    SoundManager.instance.PurchaseDone();
                    SaveAndLoad.instance.SaveTapsellCount();

                    Analytics.CustomEvent("ad-video", new Dictionary<string, object>
                    {
                        { "Completed-Purchase", 1 },
                    });
                }
                if (type == TapsellType.DoubleCoin)
                {
                    advertiseDoubleCoinBtn.interactable = false;
                    UIManager.instance.DoubleCoinRequested();
                    SaveAndLoad.instance.SaveTapsellCount();

                    Analytics.CustomEvent("ad-video", new Dictionary<string, object>
                    {
                        { "Completed-DoubleCoin", 1 },
                    });
                }
                if (type == TapsellType.SaveMe)
                {
                    GameController.instance.SaveMeDone(false);
                    SaveAndLoad.instance.SaveTapsellCount();

                    Analytics.CustomEvent("ad-video", new Dictionary<string, object>
                    {
                        { "Completed-SaveMe", 1 },
                    });
                }
                if (type == TapsellType.charge)
                {
                    ScrChargeManager.Instance.FullCharge();
                    SaveAndLoad.instance.SaveTapsellCount();

                    Analytics.CustomEvent("ad-video", new Dictionary<string, object>
                    {
                        { "Completed-Charged", 1 },
                    });
                }
                if (type == TapsellType.offerRequest)
                {
                    UIManager.instance.ImplementOfferRequestPanel();
                    SaveAndLoad.instance.SaveTapsellCount();

                    Analytics.CustomEvent("ad-video", new Dictionary<string, object>
                    {
                        { "Completed-offerRequest", 1 },
                    });
                }
                break;
            case ShowResult.Skipped:
                // For offerRequest there is no re-check; the offer is closed and its flag cleared
                // instead.
                Debug.LogWarning("Video was skipped.");
                if (type == TapsellType.SaveMe)
                {
                    CallAdvertisementSaveMeChecking();
                    UIManager.instance.UnsuccessfullVideo(Fa.faConvert(" متاسانه ویدئو را اسکیپ کردین"));
                    UIManager.instance.SavePanel_Come();
                }
                if (type == TapsellType.Buying)
                {
                    CallAdvertisementShopChecking();
                }
                if (type == TapsellType.DoubleCoin)
                {
                    CallAdvertisementDoubleCoinCheking();
                    UIManager.instance.TextCome(Fa.faConvert(" متاسانه ویدئو را اسکیپ کردین"), Color.green, 10);
                }
                if (type == TapsellType.charge)
                {
                    CallAdvertisementChargeCheking();
                }
                if (type == TapsellType.offerRequest)
                {
                    UIManager.instance.OfferRequestPanelSkiped();
                    UIManager.instance.TextCome(Fa.faConvert(" متاسانه ویدئو را اسکیپ کردین"), Color.green, 10);
                    isActiveAdvertiseOffer = false;
                }
                isAdAvailabale = false;
                break;
            case ShowResult.Failed:
                Debug.LogWarning("Video failed to show.");
                if (type == TapsellType.SaveMe)
                {
                    UIManager.instance.UnsuccessfullVideo(Fa.faConvert(" نمایش ویدئو موفقیت آمیز نبود"));
                    CallAdvertisementSaveMeChecking();
                    UIManager.instance.SavePanel_Come();
                }
                if (type == TapsellType.Buying)
                {
                    CallAdvertisementShopChecking();
                }
                if (type == TapsellType.DoubleCoin)
                {
                    CallAdvertisementDoubleCoinCheking();
                    UIManager.instance.TextCome(Fa.faConvert(" نمایش ویدئو موفقیت آمیز نبود"), Color.green, 10);
                }
                if (type == TapsellType.charge)
                {
                    CallAdvertisementChargeCheking();
                }
                if (type == TapsellType.offerRequest)
                {
                    UIManager.instance.TextCome(Fa.faConvert(" نمایش ویدئو موفقیت آمیز نبود"), Color.green, 10);
                    UIManager.instance.OfferRequestPanelSkiped();
                    isActiveAdvertiseOffer = false;
                }
                isAdAvailabale = false;
                break;

        }
    }

    /// <summary>
    /// Polls Unity Ads up to 20 times at 0.1 s (about 2 s) and stops at the first ready poll;
    /// otherwise it checks once more after 5 s, and if still not ready, the current type's control
    /// is disabled.
    /// </summary>
    IEnumerator CheckUnityAddIsAvailable()
    {
        var count = 20;
        while (count > 0)
        {
            if (Advertisement.IsReady())
            {
                AddUnityAds();
                yield break;
            }
            count--;
            yield return new WaitForSeconds(0.1f);
        }

        // Only reached when no poll succeeded: one more check after 5 s.
        yield return new WaitForSeconds(5);

        if (Advertisement.IsReady())
        {
            AddUnityAds();
        }
        else
        {
            // Giving up leaves isAdAvailabale false, so the next Checking call begins again with a
            // Tapligh load.
            isAdAvailabale = false;
            if (type == TapsellType.SaveMe) advertiseSavemeBtn.interactable = false;
            if (type == TapsellType.Buying) advertiseShopBtn.interactable = false;
            if (type == TapsellType.DoubleCoin) advertiseDoubleCoinBtn.interactable = false;
            if (type == TapsellType.charge) advertiseChargeBtn.interactable = false;
            if (type == TapsellType.offerRequest) isActiveAdvertiseOffer = false;
        }
    }
    #endregion

    public void ShowAdd(bool backDisabled)
    {       
        // The cap is checked before any provider is touched, so once the cap is reached no ad is
        // shown.
        if (!CheckVideoClip())
        {//Ads on Video ended for now
            MessageForExtraVideo(); 
            return;
        }


        Debug.Log("ShowAdd");
        // The Unity path leaves the flags and the button as they are; HandleShowResult clears
        // isAdAvailabale in every outcome once the show ends.
        if (isUnityAds)
        {
            Debug.Log("ShowAdd unity");
            ShowUnityAd("video");
            return;
        }

        TaplighInterface.Instance.ShowAd("YOUR_TAPLIGH_UNIT_ID");
        // For Tapligh, the control is disabled as soon as the show starts, and it comes back only
        // through a later Checking call or a ready callback.
        isAdAvailabale = false;
        if (type == TapsellType.SaveMe) advertiseSavemeBtn.interactable = false;
        if (type == TapsellType.Buying) advertiseShopBtn.interactable = false;
        if (type == TapsellType.DoubleCoin) advertiseDoubleCoinBtn.interactable = false;
        if (type == TapsellType.charge) advertiseChargeBtn.interactable = false;
        if (type == TapsellType.offerRequest) isActiveAdvertiseOffer = false;
    }

    public void CallAdvertisementShopChecking()
    {
        // The button is read from the scene's UI manager each time and kept disabled until
        // TryToConnectAds decides whether an ad is available.
        advertiseShopBtn = StartSceneUIManager.instance.advertiseShopBtn;
        advertiseShopBtn.interactable = false;
        Debug.Log("CallAdvertisementShopChecking");
        type = TapsellType.Buying;
        TryToConnectAds();
    }

    public void CallAdvertisementSaveMeChecking()
    {
        advertiseSavemeBtn = UIManager.instance.savemeVideoBtn;
        advertiseSavemeBtn.interactable = false;
        Debug.Log("CallAdvertisementSaveMeChecking");
        type = TapsellType.SaveMe;
        TryToConnectAds();
    }

    public void CallAdvertisementDoubleCoinCheking()
    {
        advertiseDoubleCoinBtn = UIManager.instance.doubleCoinBtn;
        advertiseDoubleCoinBtn.interactable = false;
        Debug.Log("CallAdvertisementDoubleCoinCheking");
        type = TapsellType.DoubleCoin;
        TryToConnectAds();
    }

    public void CallAdvertisementChargeCheking()
    {
        advertiseChargeBtn = StartSceneUIManager.instance.advertiseChargeBtn;
        advertiseChargeBtn.interactable = false;
        Debug.Log("advertiseChargeBtn");
        type = TapsellType.charge;
        TryToConnectAds();
    }

    public void CallAdvertisementOfferRequest()
    {
        // No button exists for this kind, so TryToConnectAds reports availability only through
        // isActiveAdvertiseOffer.
        Debug.Log("CallAdvertisementOfferRequest");
        type = TapsellType.offerRequest;
        TryToConnectAds();
    }


    bool CheckVideoClip()
    {
        // With maxVideo 8, a stored count of 6 passes because 6 + 1 = 7 < 8, while a count of 7
        // fails because 8 is not less than 8, so shows are allowed only while the count is at most
        // 6.
        if (SaveAndLoad.instance.videoCount.count + 1 < maxVideo) return true;

        return false;
    }
}
