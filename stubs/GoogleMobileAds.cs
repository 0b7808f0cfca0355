// Stand-in for the mobile ads SDK (ad service, not rebuilt): no network, it only says what it would show.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public const string TestDeviceSimulator = "SIMULATOR";

        public class Builder
        {
            public Builder AddTestDevice(string deviceId) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Top }

    public class BannerView
    {
        public BannerView(string adUnitId, AdSize size, AdPosition position) { }
        public void LoadAd(AdRequest request) { }
        public void Show() { Console.WriteLine("banner ad shown"); }
    }

    public class InterstitialAd
    {
        bool loaded;
        public InterstitialAd(string adUnitId) { }
        /// <summary>
        /// In this stub the ad counts as loaded at once. The real SDK loads it over the network,
        /// and IsLoaded stays false until it arrives.
        /// </summary>
        public void LoadAd(AdRequest request) { loaded = true; Console.WriteLine("interstitial ad requested"); }
        public bool IsLoaded() { return loaded; }
        public void Show() { Console.WriteLine("interstitial ad shown"); }
    }
}
