/*
 * Holds the AdMob settings as a ScriptableObject asset and owns the current banner and
 * interstitial objects. RequestBanner and RequestInterstitial each replace the previous ad object,
 * attach whichever callbacks were passed, and start loading with an AdRequest that createAdRequest
 * builds from the enabled targeting options. ShowInterstitial shows the interstitial only when one
 * exists and has finished loading, and its return value tells the caller whether it did.
 */
using UnityEngine;
using GoogleMobileAds;
using GoogleMobileAds.Api;
using System;

public class SoltebexGoogleMobileAds : ScriptableObject
{
    [Header("Android Ad Ids")]
    public string adUnitIdInterstitialAndroid;
    public string adUnitIdBannerAndroid;

    [Header("iPhone Ad Ids")]
    public string adUnitIdInterstitialIPhone;
    public string adUnitIdBannerIPhone;

    [Header("Testing")]
    public bool useTesting = true;
    /// <summary>
    /// These devices are added to each request only while useTesting is true.
    /// </summary>
    public string[] testDevices = new string[]
    {
        "SIMULATOR",
    };

    [Header("Keyword")]
    public bool useKeyword = false;
    public string[] keywords;

    [Header("TagForChildern")]
    public bool useTagForChildern = false;
    public bool isForChildern;

    [Header("Birthday")]
    public bool useBirthday = false;
    public int targetYear = 1970;
    public int targetMonth = 1;
    public int targetDay = 1;

    [Header("Gender")]
    public bool useGender = false;
    public Gender targetGender = Gender.Male;

    [Header("Extra")]
    public bool useExtra = false;
    /// <summary>
    /// Serializable, so key/value pairs can be edited in the Inspector as an array.
    /// </summary>
    [Serializable]
    public struct Extra {
        public string key;
        public string value;
    }
    public Extra[] extras;

    /// <summary>
    /// Null until RequestBanner runs; the bannerView property only reads it.
    /// </summary>
    private BannerView m_bannerView;
    public BannerView bannerView
    {
        get
        {
            return m_bannerView;
        }
    }

    private InterstitialAd m_interstitial;
    public InterstitialAd interstitial
    {
        get
        {
            return m_interstitial;
        }
    }

    public void RequestBanner(AdSize adSize, AdPosition adPosition, 
        EventHandler<System.EventArgs> adLoadedCalback = null, 
        EventHandler<AdFailedToLoadEventArgs> adFailedtoLoadCalback = null, 
        EventHandler<System.EventArgs> adOpeningCallback = null, 
        EventHandler<System.EventArgs> adClosedCallback = null, 
        EventHandler<System.EventArgs> adLeavingCallback = null)
    {
        // The previous banner is destroyed before the field is overwritten, so repeated requests
        // do not leave an earlier banner alive.
        if (m_bannerView != null)
        {
            m_bannerView.Destroy();
        }

        string adUnitId = adUnitIdBannerAndroid;

        m_bannerView = new BannerView(adUnitId, adSize, adPosition);

        // Only non-null handlers are attached, and all of them before LoadAd, so no load result is
        // raised before its handler is subscribed.
        if (adLoadedCalback != null)
        {
            m_bannerView.OnAdLoaded += adLoadedCalback;
        }

        if (adFailedtoLoadCalback != null)
        {
            m_bannerView.OnAdFailedToLoad += adFailedtoLoadCalback;
        }

        if (adOpeningCallback != null)
        {
            m_bannerView.OnAdOpening += adOpeningCallback;
        }

        if (adClosedCallback != null)
        {
            m_bannerView.OnAdClosed += adClosedCallback;
        }

        if (adLeavingCallback != null)
        {
            m_bannerView.OnAdLeavingApplication += adLeavingCallback;
        }

        m_bannerView.LoadAd(createAdRequest());
    }

    public void RequestInterstitial(
        EventHandler<System.EventArgs> adLoadedCalback = null,
        EventHandler<AdFailedToLoadEventArgs> adFailedtoLoadCalback = null,
        EventHandler<System.EventArgs> adOpeningCallback = null,
        EventHandler<System.EventArgs> adClosedCallback = null,
        EventHandler<System.EventArgs> adLeavingCallback = null)
    {
        // Each call creates a new InterstitialAd; GameManager requests again after every show so
        // that a fresh one is loading for the next time.
        if (m_interstitial != null)
        {
            m_interstitial.Destroy();
        }

        string adUnitId = adUnitIdInterstitialAndroid;

        m_interstitial = new InterstitialAd(adUnitId);

        if (adLoadedCalback != null)
        {
            m_interstitial.OnAdLoaded += adLoadedCalback;
        }

        if (adFailedtoLoadCalback != null)
        {
            m_interstitial.OnAdFailedToLoad += adFailedtoLoadCalback;
        }

        if (adOpeningCallback != null)
        {
            m_interstitial.OnAdOpening += adOpeningCallback;
        }

        if (adClosedCallback != null)
        {
            m_interstitial.OnAdClosed += adClosedCallback;
        }

        if (adLeavingCallback != null)
        {
            m_interstitial.OnAdLeavingApplication += adLeavingCallback;
        }

        m_interstitial.LoadAd(createAdRequest());
    }

    public AdRequest createAdRequest()
    {
        AdRequest.Builder builder = new AdRequest.Builder();

        // Each option is applied only when its flag is set; with every flag off, the request
        // carries no targeting and no test devices.
        if (useTesting)
        {
            for (int i = 0; i < testDevices.Length; i++)
            {
                builder = builder.AddTestDevice(testDevices[i]);
            }
        }

        if (useGender)
        {
            builder = builder.SetGender(targetGender);
        }

        if (useBirthday)
        {
            // DateTime throws ArgumentOutOfRangeException for an impossible date, for example
            // targetMonth 2 with targetDay 30, so the three fields must form a real date while
            // useBirthday is on.
            builder = builder.SetBirthday(new DateTime(targetYear, targetMonth, targetDay));
        }

        if (useTagForChildern)
        {
            builder = builder.TagForChildDirectedTreatment(isForChildern);
        }

        if (useKeyword)
        {
            // The keywords and extras arrays are read only under their flags and must then be
            // non-null.
            for (int i = 0; i < keywords.Length; i++)
            {
                builder = builder.AddKeyword(keywords[i]);
            }
        }

        if (useExtra)
        {
            for (int i = 0; i < extras.Length; i++)
            {
                builder = builder.AddExtra(extras[i].key, extras[i].value);
            }
        }

        return builder.Build();
    }

    public bool ShowInterstitial()
    {
        // False here means nothing was shown, so GameManager falls back to Chartboost instead of
        // requesting a new AdMob ad.
        if (m_interstitial == null)
        {
            Debug.LogWarning("Request Interstitial first!");
            return false;
        }

        // A request that is still loading, or one that failed, reports not loaded and returns
        // false.
        if (m_interstitial.IsLoaded())
        {
            m_interstitial.Show();
            return true;
        }
        else
        {
            Debug.LogWarning("Interstitial is not ready yet!");
            return false;
        }
    }
}
