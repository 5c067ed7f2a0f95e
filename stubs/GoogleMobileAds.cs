// Stand-in for the Google Mobile Ads plugin: no network and no real ads. An ad with an ad unit id
// loads at once, one without fails; what would appear on screen writes one line to the console.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public enum Gender
    {
        Male,
        Female
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition
    {
        Bottom
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class AdRequest
    {
        public List<string> TestDevices { get; } = new List<string>();
        public List<string> Keywords { get; } = new List<string>();
        public Dictionary<string, string> Extras { get; } = new Dictionary<string, string>();
        public Gender? Gender { get; private set; }
        public DateTime? Birthday { get; private set; }
        public bool? TagForChildDirectedTreatment { get; private set; }

        public class Builder
        {
            readonly AdRequest request = new AdRequest();

            public Builder AddTestDevice(string deviceId)
            {
                request.TestDevices.Add(deviceId);
                return this;
            }

            public Builder AddKeyword(string keyword)
            {
                request.Keywords.Add(keyword);
                return this;
            }

            public Builder AddExtra(string key, string value)
            {
                request.Extras[key] = value;
                return this;
            }

            public Builder SetGender(Gender gender)
            {
                request.Gender = gender;
                return this;
            }

            public Builder SetBirthday(DateTime birthday)
            {
                request.Birthday = birthday;
                return this;
            }

            public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment)
            {
                request.TagForChildDirectedTreatment = tagForChildDirectedTreatment;
                return this;
            }

            public AdRequest Build() => request;
        }
    }

    /// <summary>
    /// What banners and interstitials share here: their events, loading and destroying.
    /// </summary>
    public abstract class Ad
    {
        readonly string adUnitId;
        protected bool loaded, destroyed;

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        protected Ad(string adUnitId) => this.adUnitId = adUnitId;

        /// <summary>
        /// The real plugin requests an ad over the network and raises its events later; this stub
        /// ignores the request and decides at once from the ad unit id alone.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            if (destroyed)
            {
                return;
            }
            loaded = !string.IsNullOrEmpty(adUnitId);
            if (loaded)
            {
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No ad unit id" });
            }
        }

        public void Destroy() => destroyed = true;

        protected void Open() => OnAdOpening?.Invoke(this, EventArgs.Empty);
    }

    public class BannerView : Ad
    {
        /// <summary>
        /// Size and position are ignored here, whereas the real banner uses them to size and place
        /// itself.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) : base(adUnitId)
        {
        }

        public void Show() => Console.WriteLine("AdMob banner shown");

        public void Hide() => Console.WriteLine("AdMob banner hidden");
    }

    public class InterstitialAd : Ad
    {
        public InterstitialAd(string adUnitId) : base(adUnitId)
        {
        }

        public bool IsLoaded() => loaded && !destroyed;

        /// <summary>
        /// Showing here raises only OnAdOpening; this stub never raises OnAdClosed or
        /// OnAdLeavingApplication, which the real plugin raises when the user closes the ad or
        /// leaves the app.
        /// </summary>
        public void Show()
        {
            if (IsLoaded())
            {
                loaded = false;
                Console.WriteLine("AdMob interstitial shown");
                Open();
            }
        }
    }
}
