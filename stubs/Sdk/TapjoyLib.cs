// Stand-in for the Tapjoy offerwall SDK: no points are earned; calls are printed.
using UnityEngine;

public class TapjoyLib
{
    public static readonly TapjoyLib instance = new TapjoyLib();

    // Asks for earned points; none are earned, so the game's stocked points stay as they are.
    public void GetTapPoints()
    {
        Debug.Log("[tapjoy] GetTapPoints: 0");
    }

    public void NotifyPid(string pid)
    {
        Debug.Log("[tapjoy] NotifyPid " + pid);
    }
}
