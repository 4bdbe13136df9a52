// Stand-ins for the ad networks (Google Mobile Ads, Vungle) and Google Play Games: no network,
// no sign-in service. Ads print a line naming their ad unit; Play Games keeps the best score of
// each leaderboard in memory and prints the boards when shown.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GoogleMobileAds.Api
{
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

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition
    {
        Bottom
    }

    public class BannerView
    {
        string adUnitId;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
        }

        /// <summary>
        /// Prints at once with no ad fetched, whereas the real plugin loads the banner
        /// asynchronously and shows it only when an ad arrives.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            Console.WriteLine("banner shown: " + adUnitId);
        }

        public void Destroy()
        {
            Console.WriteLine("banner destroyed: " + adUnitId);
        }
    }

    public class InterstitialAd
    {
        string adUnitId;
        bool loaded;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            // Loaded at once, so IsLoaded is true straight after LoadAd; in the real plugin
            // loading is asynchronous, and IsLoaded stays false until an ad arrives.
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            Console.WriteLine("interstitial shown: " + adUnitId);
        }

        public void Destroy()
        {
            Console.WriteLine("interstitial destroyed: " + adUnitId);
        }
    }
}

public static class Vungle
{
    public static void init(string androidAppId, string iosAppId, string windowsAppId)
    {
        Console.WriteLine("Vungle started: " + androidAppId);
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder RequireGooglePlus()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    // The platform and its local player, who is always signed in.
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        static readonly PlayGamesPlatform instance = new PlayGamesPlatform();
        public static bool DebugLogEnabled;
        SortedDictionary<string, long> best = new();

        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration)
        {
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = instance;
            return instance;
        }

        public ILocalUser localUser { get { return this; } }

        public void Authenticate(Action<bool> callback)
        {
            callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!best.TryGetValue(board, out long old) || score > old)
            {
                best[board] = score;
            }
            callback(true);
        }

        public void ShowLeaderboardUI()
        {
            Console.WriteLine("leaderboards:");
            foreach (var board in best)
            {
                Console.WriteLine("  " + board.Key + ": " + board.Value);
            }
        }
    }
}
