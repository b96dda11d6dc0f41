// Stand-in for Google's AdMob Unity plug-in (GoogleMobileAds.Api): ads load at once and play to their end; offline they fail to load.
using System;
using Host;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs { }

    /// <summary>
    /// Reward carries no type or amount here, unlike the plug-in's, which reports both.
    /// </summary>
    public class Reward : EventArgs { }

    /// <summary>What both ad kinds share: loading, and showing a loaded ad once.</summary>
    public abstract class AdBase
    {
        const float PlaySeconds = 1f;
        bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        protected abstract string Kind { get; }

        protected void Load()
        {
            Frames.Post(() =>
            {
                if (Device.Offline)
                {
                    Device.Print("ad", Kind + " failed to load: no network");
                    OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs());
                    return;
                }
                loaded = true;
                Device.Print("ad", Kind + " loaded");
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() => loaded;

        // The scripts show only a loaded ad.
        public void Show()
        {
            loaded = false;
            Device.Print("ad", Kind + " shown");
            // Every ad closes by itself after PlaySeconds of game time, and a rewarded video
            // always rewards first; a real ad closes when the person closes it.
            Frames.Post(() =>
            {
                Ended();
                Device.Print("ad", Kind + " closed");
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            }, PlaySeconds);
        }

        protected virtual void Ended() { }
    }

    public class InterstitialAd : AdBase
    {
        /// <summary>
        /// The ad unit id is ignored, unlike the plug-in, which loads ads from that unit.
        /// </summary>
        public InterstitialAd(string adUnitId) { }

        protected override string Kind => "interstitial";

        public void LoadAd(AdRequest request) => Load();

        public void Destroy() { }
    }

    public class RewardBasedVideoAd : AdBase
    {
        static RewardBasedVideoAd instance;

        static RewardBasedVideoAd()
        {
            Frames.Reset += () => instance = null;
        }

        public static RewardBasedVideoAd Instance => instance ??= new RewardBasedVideoAd();

        public event EventHandler<Reward> OnAdRewarded;

        protected override string Kind => "rewarded video";

        public void LoadAd(AdRequest request, string adUnitId) => Load();

        protected override void Ended()
        {
            Device.Print("ad", "rewarded video watched to the end");
            OnAdRewarded?.Invoke(this, new Reward());
        }
    }
}
