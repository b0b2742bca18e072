// Stand-in for the Pokkt video-ad SDK: no ad network; caching needs the (host-set) internet
// reachability, showing a cached ad raises its events at once, and each call prints a line.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pokkt
{
    public static class PokktAds
    {
        public static void SetPokktConfig(string appId, string publisherId, object extension, bool useExtension) =>
            Debug.Log("Pokkt: configured " + appId + " / " + publisherId);

        public static class Debugging
        {
            public static void ShouldDebug(bool debug) => Debug.Log("Pokkt: debugging " + debug);
        }

        public static class VideoAd
        {
            public static event Action<string, bool> AdCompletedEvent;
            public static event Action<string, bool> AdSkippedEvent;
            public static event Action<string, bool> AdDisplayedEvent;
            public static event Action<string, bool, string> AdFailedToShowEvent;
            static readonly HashSet<(string, bool)> cached = new HashSet<(string, bool)>();

            /// <summary>
            /// This stub never raises AdSkippedEvent, and a cached ad shown here always completes
            /// at once, while the SDK plays a real video that the user may skip.
            /// </summary>
            public static void CacheRewarded(string screenName) => Cache(screenName, true);
            public static void CacheNonRewarded(string screenName) => Cache(screenName, false);
            public static void ShowRewarded(string screenName) => Show(screenName, true);
            public static void ShowNonRewarded(string screenName) => Show(screenName, false);

            static void Cache(string screenName, bool rewarded)
            {
                bool online = Application.internetReachability != NetworkReachability.NotReachable;
                if (online)
                    cached.Add((screenName, rewarded));
                Debug.Log("Pokkt: cache " + screenName + (online ? "" : " failed, no network"));
            }

            static void Show(string screenName, bool rewarded)
            {
                Debug.Log("Pokkt: show " + screenName);
                if (!cached.Remove((screenName, rewarded)))
                {
                    AdFailedToShowEvent?.Invoke(screenName, rewarded, "no ad cached");
                    return;
                }
                AdDisplayedEvent?.Invoke(screenName, rewarded);
                AdCompletedEvent?.Invoke(screenName, rewarded);
            }

            internal static void Reset()
            {
                cached.Clear();
                AdCompletedEvent = AdSkippedEvent = AdDisplayedEvent = null;
                AdFailedToShowEvent = null;
            }
        }
    }
}

namespace Pokkt.Extensions
{
    public static class PokktExtensionProvider
    {
        public static object GetExtension() => "unity";
    }
}
