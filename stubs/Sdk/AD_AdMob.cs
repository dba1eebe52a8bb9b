// Stand-in for the AdMob interstitial SDK: requests are printed.
using UnityEngine;

public class AD_AdMob
{
    public static readonly AD_AdMob ins = new AD_AdMob();

    public void RequestInterStitial()
    {
        Debug.Log("[admob] RequestInterStitial");
    }
}
