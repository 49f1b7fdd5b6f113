// Stand-in for the AdBuddiz ad SDK (ads): logs that an ad was shown.
public static class AdBuddizBinding
{
    public static void ShowAd() => UnityEngine.Debug.Log("AdBuddiz: ad shown");
}
