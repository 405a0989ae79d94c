// Stand-in for the Heyzap ad service, not rebuilt: it shows nothing and logs each fetch.
using UnityEngine;

public static class HZVideoAd
{
	public static void fetch(string tag) { Debug.Log("HZVideoAd.fetch: " + tag); }
}

public static class HZInterstitialAd
{
	public static void fetch(string tag) { Debug.Log("HZInterstitialAd.fetch: " + tag); }
}
