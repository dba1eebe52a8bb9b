/*
 * Shows Img/src.png as a thumbnail, polling every 0.1 s until Util.GetSprite returns a sprite, and
 * scales it against the screen size.
 */
using UnityEngine;
using System.Collections;

using VelriNex;

public class SharePopupThum : MonoBehaviour
{
    SpriteRenderer sr;

    void Start()
    {
        sr = GetComponent< SpriteRenderer >();
        StartCoroutine(GetImage());

        float scale = 0;

        Debug.Log("w:" + Screen.width + "/h:" + Screen.height);

        if (Screen.width > Screen.height) {
            // A 1920x1080 landscape screen gives 477/1920 ≈ 0.248; a portrait screen divides 403
            // by the height instead.
            scale = 477f / (float)Screen.width;
        } else {
            scale = 403f / (float)Screen.height;
        }

        transform.localScale = new Vector3(scale, scale, 1);
    }

    IEnumerator GetImage()
    {
        while (sr.sprite == null) {
            sr.sprite = Util.GetSprite("Img/src.png", Util.center, true);
            yield return new WaitForSeconds(0.1f);
        }
    }
}
