// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): no ad service is reached. A load
// succeeds at once and raises OnAdLoaded; an interstitial that is shown then closes, and, as in the
// SDK, is used up: it cannot load again.
using System;

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Bottom
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }


    public class BannerView
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public bool IsShowing { get; private set; }

        public void LoadAd(AdRequest request) => OnAdLoaded?.Invoke(this, EventArgs.Empty);
        public void Show() => IsShowing = true;
        public void Hide() => IsShowing = false;
    }

    public class InterstitialAd
    {
        private bool loaded, used;

        public InterstitialAd(string adUnitId)
        {
            UnitId = adUnitId;
        }

        /// <summary>How many interstitials were shown since the world was reset.</summary>
        public static int ShownCount { get; set; }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        public string UnitId { get; }

        public void LoadAd(AdRequest request)
        {
            if (used)
            {
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs());
                return;
            }
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            ShownCount++;
            UnityEngine.Debug.Log("[admob] interstitial " + UnitId + " shown");
            loaded = false;
            used = true;
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
