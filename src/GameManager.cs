/*
 * Sets up the banner, the AdMob interstitial and Chartboost in Start, then allows full-screen ads
 * only when enough time has passed and enough calls have been made. TryToShowInterstitial switches
 * between providers through isShowInterCB: an AdMob show sets it so Chartboost goes next, and a
 * displayed Chartboost ad clears it. A failed Chartboost load falls back to AdMob. IsTimeForRating
 * runs a separate countdown that returns true once per cycle.
 */
using UnityEngine;
using GoogleMobileAds;
using GoogleMobileAds.Api;
using ChartboostSDK;

/// <summary>
/// Keeps the ad objects and decides when full-screen ads and the rating prompt may appear. The
/// AdMob settings come from a serialized SoltebexGoogleMobileAds asset.
/// </summary>
public class GameManager : MonoBehaviour
{
    [SerializeField]
    private SoltebexGoogleMobileAds m_adMob;

    public SoltebexGoogleMobileAds adMob
    {
        get
        {
            return m_adMob;
        }
    }

    private bool isInitBanner;
    private bool isInitIntersitialAdmob;
    public bool isInitiated
    {
        get
        {
            // Both flags are set on load and on failure alike, so this reports that both requests
            // have finished, not that they succeeded.
            return isInitBanner && isInitIntersitialAdmob
                && Chartboost.isInitialized();
        }
    }

    public float adDelay = 120f;
    public int interstitialEveryCount = 5;

    private bool isTimeUp
    {
        get
        {
            // Unscaled time keeps the delay running while Time.timeScale is 0. With
            // interstitialEveryCount 5, the count is raised before this check, so the sixth
            // TryToShowInterstitial call after a reset is the first that can pass, and only once
            // adDelay seconds have also gone by.
            return Time.unscaledTime > curTimePlusDelay && 
                curInterstitialCount > interstitialEveryCount;
        }
    }
    private bool isShowInterCB;

    public void ResetTime()
    {
        curInterstitialCount = 0;
        curTimePlusDelay = Time.unscaledTime + adDelay;
    }

    private float curTimePlusDelay;
    private float curInterstitialCount;

    private void RequestBannerAd()
    {
        adMob.RequestBanner(AdSize.SmartBanner, AdPosition.Bottom, OnBannerLoaded, OnBannerFailed);
        // The banner is hidden right after the request and appears only when ShowBanner is called;
        // ShowBanner and HideBanner need Start to have run first, since bannerView is created
        // here.
        adMob.bannerView.Hide();
    }

    private void OnBannerLoaded(object o, System.EventArgs args)
    {
        isInitBanner = true;
    }

    private void OnBannerFailed(object o, AdFailedToLoadEventArgs args)
    {
        isInitBanner = true;
    }

    private void RequestInterstitialAd()
    {
        adMob.RequestInterstitial(OnIntersLoaded, OnIntersFailed);
    }

    private void OnIntersLoaded(object o, System.EventArgs args)
    {
        isInitIntersitialAdmob = true;
    }

    private void OnIntersFailed(object o, AdFailedToLoadEventArgs args)
    {
        isInitIntersitialAdmob = true;
    }

    private void RequestInterstitialCB()
    {
        Chartboost.Create();

        Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
        Chartboost.didDisplayInterstitial += didDisplayInterstitial;

        Chartboost.setShouldPauseClickForConfirmation(false);
        Chartboost.setAutoCacheAds(true);
        Chartboost.setMediation(CBMediation.AdMob, "1.0");
    }

    void didFailToLoadInterstitial(CBLocation location, CBImpressionError error)
    {
        // If an AdMob interstitial is loaded it is shown instead; a new one is then requested and
        // Chartboost is marked to go next.
        if (adMob.ShowInterstitial())
        {
            RequestInterstitialAd();

            isShowInterCB = true;
        }
    }

    void didDisplayInterstitial(CBLocation location)
    {
        // Clearing the flag makes the next eligible call try AdMob first.
        isShowInterCB = false;
    }

    void Start()
    {
        RequestBannerAd();
        RequestInterstitialAd();

        RequestInterstitialCB();

        ResetTime();
    }

    public void ShowBanner()
    {
        adMob.bannerView.Show();
    }

    public void HideBanner()
    {
        adMob.bannerView.Hide();
    }

    public void TryToShowInterstitial()
    {
        curInterstitialCount++;

        if (isTimeUp)
        {
            // Chartboost is used when the last show was AdMob, or when no AdMob ad is loaded.
            if (isShowInterCB)
            {
                Chartboost.showInterstitial(CBLocation.Default);
            }
            else
            {
                if (adMob.ShowInterstitial())
                {
                    RequestInterstitialAd();
                    isShowInterCB = true;
                }
                else
                {
                    Chartboost.showInterstitial(CBLocation.Default);
                }
            }

            // The timer and the count restart after any attempt, whether or not an ad actually
            // appeared.
            ResetTime();
        }
    }

    public string iOSRateMeLink;
    public string iOSMoreGameLink;

    public void OpenMoreGameLink()
    {
        // The market scheme opens the Google Play store app.
        Application.OpenURL("market://search?q=pub:" + Application.companyName);
    }

    public void OpenRateMeLink()
    {
        Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
    }

    public int ratemeEveryCount = 5;
    private int curRatemeCount = -1;
    private int randShowRateme;

    /// <summary>
    /// Starting from -1, the first call sets up a cycle and returns false: curRatemeCount becomes
    /// ratemeEveryCount, and randShowRateme becomes a value from 0 to ratemeEveryCount, since the
    /// int Random.Range excludes its maximum. The next ratemeEveryCount+1 calls count down, and
    /// exactly one of them returns true. Example with 5 and a roll of 3: the set-up call, then
    /// counts 5, 4, 3 (true), 2, 1 and 0, then a new set-up call, giving one true in every seven
    /// calls.
    /// </summary>
    public bool IsTimeForRating()
    {
        if (curRatemeCount >= 0)
        {
            if (curRatemeCount == randShowRateme)
            {
                curRatemeCount--;
                return true;
            }
            else
            {
                curRatemeCount--;
            }
        }
        else
        {
            curRatemeCount = ratemeEveryCount;
            randShowRateme = Random.Range(0, ratemeEveryCount + 1);
        }

        return false;
    }
}
