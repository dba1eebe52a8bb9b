/*
 * Shows a short-lived speech balloon. It picks a random sprite for the current stage, lifts the
 * balloon by y, then moves it each frame with a slowing vertical speed while fading it out over
 * two seconds before destruction.
 */
using UnityEngine;

public class DispMiniSerif : MonoBehaviour {

    float timer;
    float time = 2.0f;
    int stage;
    SpriteRenderer sr;
    public float y = 150.0f;
    public float vy = 4.0f;
    public float ay = -0.02f;
    Sprite[] normalSprite;
    static string[] normal = new string[]{
        "Image/mini_serif/serif1,Image/mini_serif/serif2,",
        "Image/mini_serif/serif3,Image/mini_serif/serif4,",
        "Image/mini_serif/serif1,Image/mini_serif/serif2,",
        "Image/mini_serif/serif1,Image/mini_serif/serif2,",
        "Image/mini_serif/serif1,Image/mini_serif/serif2,",
        "Image/mini_serif/serif1,Image/mini_serif/serif2,",
        "Image/mini_serif/serif1,Image/mini_serif/serif2,",
        "Image/mini_serif/serif1,Image/mini_serif/serif2,",
        "Image/mini_serif/serif1,Image/mini_serif/serif2,",
        "Image/mini_serif/serif1,Image/mini_serif/serif2,",
    };

    void Start () {
        sr = GetComponent<SpriteRenderer>();
        string[] split = normal[VelriNex.App.stage-1].Split(","[0]);
        // Random.Range with ints excludes the upper bound. Three pieces give an index of 0 or 1,
        // never the empty last piece.
        sr.sprite = Resources.Load<Sprite>(split[Random.Range(0,split.Length-1)]);

        transform.position += new Vector3(0, y, -1f);// 画面最前面に固定する

        Destroy(gameObject, time);
    }

    void Update () {
        timer += Time.deltaTime;
        // Speed and position change per frame, not per second; after 100 frames vy has fallen from
        // 4 to 2.
        vy += ay;
        var p = transform.position;
        transform.position = new Vector3(p.x, p.y + vy, p.z);
        // Alpha falls linearly from 1 at spawn, reaching 0.5 after one second and 0 as the
        // two-second Destroy fires.
        var a = 1- (timer / time);
        var c = sr.color;
        sr.color = new Color(c.r,c.g,c.b,a);
    }
}
