// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): ads load without network; live banners are described on the text screen.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    // As over a network, a requested banner is loaded, and AdLoaded raised, from the next frame on.
    public class BannerView
    {
        static readonly List<BannerView> live = new List<BannerView>();

        readonly AdPosition position;
        bool loaded;
        int loadFrame = -1;
        bool visible = true;

        public event EventHandler<EventArgs> AdLoaded;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            this.position = position;
            live.Add(this);
        }

        public void LoadAd(AdRequest request)
        {
            loadFrame = Time.frameCount;
        }

        // Called at the start of each frame by the engine loop.
        internal static void deliverLoads()
        {
            foreach (BannerView banner in live.ToArray())
            {
                if (banner.loadFrame < 0 || Time.frameCount <= banner.loadFrame)
                    continue;
                banner.loadFrame = -1;
                banner.loaded = true;
                if (banner.AdLoaded != null)
                    banner.AdLoaded(banner, EventArgs.Empty);
            }
        }

        public void Show()
        {
            visible = true;
        }

        public void Hide()
        {
            visible = false;
        }

        public void Destroy()
        {
            live.Remove(this);
        }

        internal static string describeForScreen()
        {
            return string.Join("\n", live.Select(b => "banner ad: " + (b.loaded && b.visible ? "shown" : "hidden") + " (" + b.position + ")"));
        }

        internal static void reset()
        {
            live.Clear();
        }
    }

    // As over a network, a requested interstitial is loaded from the next frame on.
    public class InterstitialAd
    {
        int loadFrame = -1;

        public event EventHandler<EventArgs> AdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            loadFrame = Time.frameCount;
        }

        public bool IsLoaded()
        {
            return loadFrame >= 0 && Time.frameCount > loadFrame;
        }

        public void Show()
        {
            if (!IsLoaded())
                return;
            loadFrame = -1;
            Debug.Log("interstitial ad: shown");
            if (AdClosed != null)
                AdClosed(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            loadFrame = -1;
        }
    }
}
