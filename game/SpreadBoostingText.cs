/*
 * Sets a fixed label at start, then each frame shows it only while App.socialSpreadTimer is above
 * zero.
 */
using UnityEngine;

using VelriNex;

public class SpreadBoostingText : MonoBehaviour
{
    UnityEngine.UI.Text uitext;

    void Start()
    {
        uitext = GetComponent< UnityEngine.UI.Text >();
        uitext.text = "拡散中・・・";
    }

    void Update()
    {
        if (App.socialSpreadTimer > 0) {
            uitext.enabled = true;
        } else {
            uitext.enabled = false;
        }
    }
}
