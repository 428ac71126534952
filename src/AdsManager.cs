/*
 * Wraps two ad networks for the game: Unity Ads for rewarded videos, and Google Mobile Ads for a
 * bottom banner and for interstitials. The first instance initialises Unity Ads in Awake. The
 * AdMob side waits for SetAdmobID, which picks the ad unit IDs (the ones passed in or the last
 * ones saved in PlayerPrefs) and then has InitAdmobAd create and load one banner and one
 * interstitial. Every AdMob method first checks the PlayerPrefs key "Ads", and a stored 1 turns it
 * into a no-op. Rewarded-video results go back to Support and GameController through
 * HandleAdResult.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GoogleMobileAds.Api;
using UnityEngine.Advertisements;
using System.Collections;

public class AdsManager : MonoBehaviour
{
    /// <summary>
    /// Set only by the first AdsManager to wake; later copies leave it untouched.
    /// </summary>
    public static AdsManager Instance { get; set; }

    [SerializeField] private string unityAdIOS;
    [SerializeField] private string unityAdAndroid;

    [SerializeField] private string admobInterstitialAdID_ANDROID;
    [SerializeField] private string admobInterstitialAdID_IOS;

    [SerializeField] private string admobBannerID_ANDROID;
    [SerializeField] private string admobBannerID_IOS;


    /// <summary>
    /// Created by RequestBanner and RequestInterstitialAd; while either is non-null, SetAdmobID
    /// returns at once, so the IDs cannot change after ads exist.
    /// </summary>
    private BannerView bannerView;
    private InterstitialAd interstitial;
    /// <summary>
    /// Copies of the chosen AdMob IDs taken by InitAdmobAd; the request methods build their ad
    /// objects from these two fields.
    /// </summary>
    public string bannerID = string.Empty;
    public string fullBannerID = string.Empty;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            InitUnityAd();
        }
        else
        {
        }
    }

    /// <summary>
    /// adCount must hold at least three dash-separated integers, e.g. "2-4-6" stores 2, 4 and 6
    /// under InterstitialAdCount1..3; fewer parts or non-numbers make Split or Parse throw after
    /// the IDs are saved and before any ad is created.
    /// </summary>
    public void SetAdmobID(string banner, string interstitial,string adCount)
    {
        if (bannerView != null || this.interstitial != null) return;
        // When both IDs are empty, the IDs saved by an earlier call are reused; if none was ever
        // saved, the "noid" default stops here without creating ads.
        if (string.IsNullOrEmpty(banner) && string.IsNullOrEmpty(interstitial))
        {
            
            banner = PlayerPrefs.GetString("LastBannerID", "noid");
            interstitial = PlayerPrefs.GetString("LastInterstitialID", "noid");
            Debug.Log("NULL: "+banner+"   "+interstitial);
            if (banner.Equals("noid")||interstitial.Equals("noid"))
            {
                Debug.Log("NOID");
                return;
            }
        }
        else
        {
            PlayerPrefs.SetString("LastBannerID", banner);
            PlayerPrefs.SetString("LastInterstitialID", interstitial);

            string[] count = adCount.Split('-');
            PlayerPrefs.SetInt("InterstitialAdCount1", int.Parse(count[0]));
            PlayerPrefs.SetInt("InterstitialAdCount2", int.Parse(count[1]));
            PlayerPrefs.SetInt("InterstitialAdCount3", int.Parse(count[2]));
        }
        admobBannerID_ANDROID = banner;
        admobInterstitialAdID_ANDROID = interstitial;
        InitUnityAd();
        Debug.Log("SET: " + banner+"  ;:;  "+ interstitial + "    count: "+adCount);
        InitAdmobAd();
    }

    public void InitUnityAd()
    {
        if (!Advertisement.isInitialized)
        {
            Advertisement.Initialize(unityAdAndroid, false);
        }
    }

    public void InitAdmobAd()
    {
        // A stored 1 means ads are switched off; the same check guards the banner and interstitial
        // methods below.
        if (PlayerPrefs.GetInt("Ads", 0) == 1)
        {
            Debug.Log("nO ADS enabled");
            return;
        }

        // The IDs have to be copied before the two requests, since both request methods read these
        // fields.
        bannerID = admobBannerID_ANDROID;
        fullBannerID = admobInterstitialAdID_ANDROID;
        RequestInterstitialAd();
        RequestBanner();
    }

    public void HideBanner()
    {
        Debug.Log("Hiide Banner");
        if (PlayerPrefs.GetInt("Ads", 0) == 1)
        {
            return;
        }

        if (bannerView != null)
        {
            bannerView.Hide();
        }
       
    }

    public void ShowBanner()
    {
        if (PlayerPrefs.GetInt("Ads", 0) == 1)
        {
            return;
        }

        try
        {
            Debug.Log("ShowBanner");
            if (bannerView != null)
            {
                bannerView.Show();
            }
           
        }
        catch
        {
            Debug.Log("ShowBanner ERROR");
        }
    }

    private AdRequest CreateAdRequest()
    {
        return new AdRequest.Builder().Build();
    }



    public void RequestBanner()
    {
        Debug.Log("REQEST BANNER");
        if (PlayerPrefs.GetInt("Ads", 0) == 1)
        {
            return;
        }
        // Each call builds a new BannerView, and the loaded handler shows it as soon as it
        // arrives.
        bannerView = new BannerView(bannerID, AdSize.SmartBanner, AdPosition.Bottom);
        bannerView.OnAdLoaded += BannerView_OnAdLoaded;
        bannerView.OnAdOpening += BannerView_OnAdOpening;
        bannerView.OnAdFailedToLoad += BannerView_OnFailToLoad;
        bannerView.LoadAd(CreateAdRequest());
    }

    private void BannerView_OnFailToLoad(object sender, EventArgs e)
    {
        Debug.Log("FAILED TO LOAD");
    }

    private void BannerView_OnAdOpening(object sender, EventArgs e)
    {
        Debug.Log("OPEN BANNER AD");
        FBManager.Instance.LogOpenBannerAd();
    }

    private void BannerView_OnAdLoaded(object sender, EventArgs e)
    {
        Debug.Log("LOADED");
        ShowBanner();
    }

    private void RequestInterstitialAd()
    {
        if (PlayerPrefs.GetInt("Ads", 0) == 1)
        {
            return;
        }
        interstitial = new InterstitialAd(fullBannerID);
        interstitial.OnAdFailedToLoad += Interstitial_OnAdFailedToLoad;
        interstitial.OnAdLoaded += Interstitial_OnAdLoaded;
        interstitial.OnAdClosed += Interstitial_OnAdClosed;
        interstitial.LoadAd(CreateAdRequest());
    }

    private void Interstitial_OnAdClosed(object sender, EventArgs e)
    {
        Debug.Log("ON INTERAD CLOSE");
        // An interstitial is used up once shown, so a new one is made and loaded for the next show.
        RequestInterstitialAd();
    }

    private void Interstitial_OnAdLoaded(object sender, EventArgs e)
    {
        Debug.Log("ON LOAD INTERSTITIAL AD");
    }

    private void Interstitial_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        Debug.Log("FAILED TO LOAD INTERSTITIAL AD");
    }

    public void ShowIntersititalAd()
    {
        if (PlayerPrefs.GetInt("Ads", 0) == 1)
        {
            return;
        }
        // Only an interstitial that has finished loading is shown; otherwise nothing happens and
        // no reload starts here.
        if (interstitial == null) return;
        if (interstitial.IsLoaded())
        {
            Debug.Log("SHOW FULL VIDEO");
            interstitial.Show();
        }
    }

    public void LoadInterstitialAd()
    {
        if (PlayerPrefs.GetInt("Ads", 0) == 1)
        {
            return;
        }
        if (interstitial == null) return;
        // Reloads the existing interstitial when it is not loaded, e.g. after a failed load; does
        // nothing before RequestInterstitialAd has created one.
        if (!interstitial.IsLoaded())
        {
            Debug.Log("LOAD INTERSTITIAL");
            interstitial.LoadAd(CreateAdRequest());
        }
    }



  



    /// <summary>
    /// Only a completed video grants the reward through Support; skipped and failed results both
    /// re-enable GameController's retry and home buttons when a GameController exists.
    /// </summary>
    void HandleAdResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                {
                    DoneShowAds();
                    break;
                }
            case ShowResult.Skipped:
                {
                    Debug.Log("FAIL");
                    if (GameController.Instance != null)
                    {
                        GameController.Instance.SetCanClickRetryAndHomeButton();
                    }
                    break;
                }
            case ShowResult.Failed:
                {
                    Debug.Log("FAIL");
                    if (GameController.Instance != null)
                    {
                        GameController.Instance.SetCanClickRetryAndHomeButton();
                    }
                    break;
                }
        }
    }

    void DoneShowAds()
    {
        Support.Instance.OnRewardedAd();
    }

    /// <summary>
    /// Freezes game time while a Unity ad is showing and then restores whatever scale was in effect
    /// before, so a paused 0 stays 0; it yields one frame before polling isShowing.
    /// </summary>
    IEnumerator WaitForAd()
    {
        float currentTimeScale = Time.timeScale;
        Time.timeScale = 0f;

        yield return null;

        while (Advertisement.isShowing)
            yield return null;

        Time.timeScale = currentTimeScale;
    }

    public void ShowRewardedAd()
    {
        // Shows the "rewardedVideo" placement only when Unity Ads reports ready; otherwise the
        // call does nothing and HandleAdResult is never called.
        if (Advertisement.IsReady())
        {
            Advertisement.Show("rewardedVideo", new ShowOptions() { resultCallback = HandleAdResult });
        }
    }

    public bool IsAdInit()
    {
        return Advertisement.IsReady();
    }
}
