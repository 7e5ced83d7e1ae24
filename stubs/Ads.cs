// Stand-in for the game's ad service (Ads): prints instead of showing ads.
public static class Ads
{
    public static void InitAds()
    {
        System.Console.WriteLine("Ads: init");
    }

    public static void ShowInterstitial()
    {
        System.Console.WriteLine("Ads: interstitial");
    }

    public static void ShowBanner()
    {
        System.Console.WriteLine("Ads: banner");
    }
}
