// Stand-in for the Chartboost SDK: no network and no real ads. A location has no ad until a failed
// show caches one (with auto-cache on); what would appear on screen writes one line to the console.
using System;
using System.Collections.Generic;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation();
    }

    public enum CBImpressionError
    {
        NoAdFound
    }

    public enum CBMediation
    {
        AdMob
    }

    public static class Chartboost
    {
        static bool initialized, autoCache;
        static HashSet<CBLocation> cached = new HashSet<CBLocation>();

        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didDisplayInterstitial;

        public static void Create() => initialized = true;

        public static bool isInitialized() => initialized;

        public static void setShouldPauseClickForConfirmation(bool shouldPause)
        {
        }

        public static void setAutoCacheAds(bool autoCacheAds) => autoCache = autoCacheAds;

        public static void setMediation(CBMediation mediator, string version)
        {
        }

        public static void showInterstitial(CBLocation location)
        {
            bool shown = cached.Remove(location);
            if (autoCache)
            {
                cached.Add(location);
            }
            if (shown)
            {
                Console.WriteLine("Chartboost interstitial shown");
                didDisplayInterstitial?.Invoke(location);
            }
            else
            {
                didFailToLoadInterstitial?.Invoke(location, CBImpressionError.NoAdFound);
            }
        }
    }
}
