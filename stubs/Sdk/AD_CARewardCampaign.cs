// Stand-in for the CA Reward campaign SDK: achievement posts are printed.
using UnityEngine;

public class AD_CARewardCampaign
{
    public static readonly AD_CARewardCampaign ins = new AD_CARewardCampaign();

    public void NotifyPid(string pid, string cpi)
    {
        Debug.Log("[careward] NotifyPid " + pid + " " + cpi);
    }
}
