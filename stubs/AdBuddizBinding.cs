// Stand-in for the AdBuddiz ad service's binding, which can't be had here: no network. It keeps the
// publisher key and whether ads were cached, and counts and prints each ad shown.
using System;

public static class AdBuddizBinding
{
    public static string publisherKey;
    public static bool adsCached;
    public static int adsShown;

    public static void SetAndroidPublisherKey(string key) { publisherKey = key; }

    public static void CacheAds() { adsCached = true; }

    public static void ShowAd()
    {
        adsShown++;
        Console.WriteLine("Ad shown (" + adsShown + " so far)");
    }
}
