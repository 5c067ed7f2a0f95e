using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ChartboostSDK;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

public class AdTests
{
    readonly StringWriter output = new StringWriter();
    readonly SoltebexGoogleMobileAds adMob = ScriptableObject.CreateInstance<SoltebexGoogleMobileAds>();
    GameManager manager;

    public AdTests()
    {
        Console.SetOut(output);
        Engine.Reset();
        // Chartboost keeps its state in static fields, so each is reset: the cache gets a fresh
        // empty set, and every other field, including the event handlers, is set to null.
        foreach (FieldInfo field in typeof(Chartboost).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
        {
            field.SetValue(null, field.Name == "cached" ? Activator.CreateInstance(field.FieldType) : null);
        }
        adMob.adUnitIdBannerAndroid = "banner";
        adMob.adUnitIdInterstitialAndroid = "interstitial";
    }

    /// <summary>
    /// Creates GameManager with the asset in its serialized field, as Unity's loader does, and runs
    /// the first frame.
    /// </summary>
    void Start()
    {
        manager = new GameObject("GameManager").AddComponent<GameManager>();
        typeof(GameManager).GetField("m_adMob", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, adMob);
        Engine.Frame(0.02f);
    }

    string Calls(int count)
    {
        // Clearing first makes the returned text cover only these calls.
        output.GetStringBuilder().Clear();
        for (int i = 0; i < count; i++)
        {
            manager.TryToShowInterstitial();
        }
        return output.ToString();
    }

    /// <summary>
    /// Past the delay, one call more than the count: what that turn showed.
    /// </summary>
    string Turn()
    {
        // Advancing unscaled time one second past adDelay and making one call more than
        // interstitialEveryCount meets both limits the interstitial waits for.
        Engine.Frame(manager.adDelay + 1f);
        return Calls(manager.interstitialEveryCount + 1);
    }

    [Fact]
    public void StartRequestsAHiddenBannerAndInitiatesEvenWhenLoadsFail()
    {
        adMob.adUnitIdBannerAndroid = adMob.adUnitIdInterstitialAndroid = "";
        Start();
        Assert.True(manager.isInitiated);
        manager.ShowBanner();
        manager.HideBanner();
        // The first hidden line comes from Start: the banner is still set up and hidden even
        // though its load fails on the empty id.
        Assert.Equal("AdMob banner hidden\nAdMob banner shown\nAdMob banner hidden\n", output.ToString());
    }

    [Fact]
    public void InterstitialTurnsGoAdMobThenChartboostFallingBackToAdMob()
    {
        Start();
        Assert.Equal("AdMob interstitial shown\n", Turn());
        Assert.Equal("AdMob interstitial shown\n", Turn());
        // The Chartboost stub fails its first show at a location and caches an ad for the next
        // one. The expected order therefore has AdMob standing in on the second turn before
        // Chartboost shows on the third.
        Assert.Equal("Chartboost interstitial shown\n", Turn());
        Assert.Equal("AdMob interstitial shown\n", Turn());
    }

    [Fact]
    public void InterstitialWaitsForBothLimitsAndEachAttemptResetsThem()
    {
        Start();
        // Ten calls before adDelay has passed show nothing. Past the delay, one call is enough.
        // After the next delay, interstitialEveryCount calls are not enough but one more is, and
        // the limits then block again.
        Assert.Equal("", Calls(10));
        Engine.Frame(manager.adDelay + 1f);
        Assert.Equal("AdMob interstitial shown\n", Calls(1));
        Engine.Frame(manager.adDelay + 1f);
        Assert.Equal("", Calls(manager.interstitialEveryCount));
        Assert.Equal("AdMob interstitial shown\n", Calls(1));
        Assert.Equal("", Calls(10));
    }

    [Fact]
    public void AdMobNotLoadedHandsTheTurnToChartboost()
    {
        adMob.adUnitIdInterstitialAndroid = "";
        Start();
        // With no AdMob ad loaded, each turn warns once. On the first turn Chartboost also fails
        // and the fallback warns again; on the second turn Chartboost's cached ad shows.
        Assert.Equal("Warning: Interstitial is not ready yet!\nWarning: Interstitial is not ready yet!\n", Turn());
        Assert.Equal("Warning: Interstitial is not ready yet!\nChartboost interstitial shown\n", Turn());
    }

    [Fact]
    public void RatingComesOnceInEachCycleAndLinksOpenTheMarket()
    {
        Start();
        for (int cycle = 0; cycle < 20; cycle++)
        {
            // ratemeEveryCount + 2 calls span one cycle; the first answer is false and exactly one
            // answer is true, checked over twenty cycles.
            bool[] answers = Enumerable.Range(0, manager.ratemeEveryCount + 2).Select(i => manager.IsTimeForRating()).ToArray();
            Assert.False(answers[0]);
            Assert.Single(answers, true);
        }

        output.GetStringBuilder().Clear();
        manager.OpenRateMeLink();
        manager.OpenMoreGameLink();
        // Both links are built from the stub's fixed bundle identifier and company name.
        Assert.Equal("Open URL market://details?id=com.Company.ProductName\nOpen URL market://search?q=pub:DefaultCompany\n", output.ToString());
    }

    [Fact]
    public void AdRequestCarriesEnabledOptionsOnly()
    {
        // A fresh asset adds one test device. With useTesting and every use flag off, the keywords
        // and extras set on the asset are left out.
        Assert.Equal(new[] { "SIMULATOR" }, adMob.createAdRequest().TestDevices);
        adMob.useTesting = false;
        adMob.keywords = new[] { "game" };
        adMob.extras = new[] { new SoltebexGoogleMobileAds.Extra { key = "k", value = "v" } };
        AdRequest none = adMob.createAdRequest();
        Assert.Empty(none.TestDevices);
        Assert.Empty(none.Keywords);
        Assert.Empty(none.Extras);
        Assert.Null(none.Gender);
        Assert.Null(none.Birthday);
        Assert.Null(none.TagForChildDirectedTreatment);

        adMob.useKeyword = adMob.useExtra = adMob.useGender = adMob.useBirthday = adMob.useTagForChildern = adMob.isForChildern = true;
        adMob.targetGender = Gender.Female;
        AdRequest all = adMob.createAdRequest();
        Assert.Equal(new[] { "game" }, all.Keywords);
        Assert.Equal("v", all.Extras["k"]);
        Assert.Equal(Gender.Female, all.Gender);
        // The test sets no birthday, so this is the value the asset supplies by default.
        Assert.Equal(new DateTime(1970, 1, 1), all.Birthday);
        Assert.True(all.TagForChildDirectedTreatment);
    }

    [Fact]
    public void RequestInterstitialReplacesTheEarlierAdAndShowsOnlyALoadedOne()
    {
        // Before any request, ShowInterstitial returns false and warns to request first.
        Assert.False(adMob.ShowInterstitial());
        adMob.adUnitIdInterstitialAndroid = "";
        string events = "";
        adMob.RequestInterstitial(null, (o, e) => events += "failed ", (o, e) => events += "opening ");
        Assert.False(adMob.ShowInterstitial());

        InterstitialAd first = adMob.interstitial;
        adMob.adUnitIdInterstitialAndroid = "interstitial";
        adMob.RequestInterstitial((o, e) => events += "loaded ", null, (o, e) => events += "opened ");
        // The test expects the replaced ad to have been destroyed: loading it again then returns
        // early in the stub, so its "failed" handler does not fire a second time.
        first.LoadAd(null);
        Assert.True(adMob.ShowInterstitial());

        Assert.Equal("failed loaded opened ", events);
        Assert.Equal("Warning: Request Interstitial first!\nWarning: Interstitial is not ready yet!\nAdMob interstitial shown\n", output.ToString());
    }
}
