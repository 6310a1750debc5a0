// Stand-in for the AdMob plug-in (GoogleMobileAds.Api): no ad network is reached. Show() prints that
// the interstitial was shown and raises OnAdClosed, as when the player closes it.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class InterstitialAd
    {
        readonly string unitId;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) => unitId = adUnitId;
        public void LoadAd(AdRequest request) { }
        public void Destroy() { }

        public void Show()
        {
            Engine.Print("[ad] interstitial " + unitId + " shown");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
