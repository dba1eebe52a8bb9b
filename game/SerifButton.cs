/*
 * Runs one speech bubble: it picks an image and a line at start, takes a tap and fades out. A
 * bubble named "AdSerifButton" only looks up its renderer and text at start. A mouse press on it
 * lowers App.adSerifCnt and requests an interstitial ad. Every other bubble shows a tweet image or
 * a talk image with a random line. Holding the left button over it adds to App.tapGage and spawns
 * an effect. Both kinds end in Disappear, which gives back a slot in App.showingSerifNum and
 * destroys the bubble.
 */
using UnityEngine;
using System.Collections;

using VelriNex;

public class SerifButton : MonoBehaviour {
    SpriteRenderer uiimage;
    TextMesh uitext;
    int max = 30;
    int cnt;

    string[] normalSerifPath = new string[] {
        "Image/talk/talk_1,Image/talk/talk_2,",
        "Image/talk/talk_3,Image/talk/talk_4,",
        "Image/talk/talk_5,Image/talk/talk_6,",
        "Image/talk/talk_7,Image/talk/talk_8,",
        "Image/talk/talk_9,Image/talk/talk_10,",
        "Image/talk/talk_1,Image/talk/talk_2,",
        "Image/talk/talk_3,Image/talk/talk_4,",
        "Image/talk/talk_5,Image/talk/talk_6,",
        "Image/talk/talk_7,Image/talk/talk_8,",
        "Image/talk/talk_9,Image/talk/talk_10,",
    };

    int[] tweetPathNum = new int[] {
        8,
        19,
        15,
        13,
        12,
        12,
        17,
        13,
        15,
        17,
    };

    string socialSpreadSerifPath = "bg_tweet";

    void Start()
    {
        if (gameObject.name == "AdSerifButton") {
            uiimage = GetComponent< SpriteRenderer >();
            uitext = transform.FindDeep("Text").GetComponent< TextMesh >();

            isClicked = false;
            return;
        }


        uiimage = GetComponent< SpriteRenderer >();
        uitext = transform.FindDeep("Text").GetComponent< TextMesh >();

        if (App.socialSpreadTimer > 0) {
            // Random.Range on ints excludes its top, so stage 1 (tweetPathNum[0] = 8) picks 1 to
            // 7, giving for example Image/tweet/TL_0/00_03.
            uiimage.sprite = Resources.Load< Sprite >(string.Format("Image/tweet/TL_{0}/{0:D2}_{1:D2}", App.stage - 1, Random.Range(1, tweetPathNum[App.stage - 1])));
            GetComponent< RectTransform >().sizeDelta = new Vector2(uiimage.sprite.textureRect.width, uiimage.sprite.textureRect.height);
            uitext.text = "";

        } else {
            // Each entry ends in a comma, so Split yields a trailing empty string. The exclusive
            // top of Length - 1 picks only the real paths: index 0 or 1 out of three elements.
            string[] temp = normalSerifPath[App.stage - 1].Split(","[0]);
            uiimage.sprite = Resources.Load< Sprite >(temp[Random.Range(0, temp.Length - 1)]);
            GetComponent< RectTransform >().sizeDelta = new Vector2(uiimage.sprite.textureRect.width, uiimage.sprite.textureRect.height);

            if (App.serifs != null
                && App.serifs.GetLength(0) > 1
                && App.serifs[App.stage - 1] != null
                && App.serifs[App.stage - 1].Length > 0) {
                uitext.text = App.Rep(App.serifs[App.stage - 1][Random.Range(0, App.serifs[App.stage - 1].Length)]);
                if (uitext.text == "") {
                    // An empty line after Rep means this bubble has nothing to say, so it removes
                    // itself and gives its place back.
                    App.showingSerifNum--;
                    Destroy(gameObject);
                }
            }
        }

        uiimage.enabled = true;
        uitext.renderer.enabled = true;

        isClicked = false;
    }

    bool isClicked;
    // A fade stopped by the collector's deactivation (an enemy visit) goes on when it comes back.
    void OnEnable()
    {
        if (isClicked) StartCoroutine(Disappear());
    }

    void OnMouseDown()
    {
        if (gameObject.name != "AdSerifButton") {
            return;
        }

        if (gameObject.name == "AdSerifButton") {
            App.adSerifCnt--;
            if (App.adSerifCnt < 0) {
                App.adSerifCnt = 0;
            }
        }

        AD_AdMob.ins.RequestInterStitial();

        if (isClicked) {
            StartCoroutine(Disappear());
            return;
        }

        isClicked = true;
        App.isTapClock = true;
        StartCoroutine(Disappear());
    }

    void OnMouseOver()
    {
        if (gameObject.name == "AdSerifButton") {
            return;
        }

        // This fires on each frame the pointer is over the bubble while the left button is down,
        // so dragging across bubbles collects every one of them.
        if (!Input.GetMouseButtonDown(0) && !Input.GetMouseButton(0)) {
            return;
        }

        // Guard so one bubble adds to the gauge and fades only once.
        if (isClicked) {
            return;
        }

        isClicked = true;
        App.isTapClock = true;

        TouchAddProd();
        StartCoroutine(Disappear());
    }


    void TouchAddProd()
    {
        // Setting cnt = max starts the fade at full opacity. Only this method sets cnt, so an ad
        // bubble's Disappear finds cnt at 0 and destroys it without a fade.
        cnt = max;

        if (App.tapGage < App.tapGageMax) {
            if (App.socialSpreadTimer > 0) {
                // The boost speed is truncated to an int and the gauge is capped: gauge 95 of 100
                // with speed 10 ends at 100.
                App.tapGage += (int)App.prodBoostSpeed;
            } else {
                App.tapGage += (int)App.prodBoostSpeed;
            }

            if (App.tapGage > App.tapGageMax) {
                App.tapGage = App.tapGageMax;
            }
        }

        // プロダクト獲得時のエフェクト
        CreateEffect();
    }

    void CreateEffect()
    {
        GameObject effectObj = Util.CreateGameObject("Prefab/effect_get_anger", "effect_get_anger", App.effectGetAngerCollector.transform);
        Vector3 p = transform.position;
        // Init receives the bubble's x,y first and then the gauge icon's x,y from
        // App.iconGageFatherPos.
        effectObj.GetComponent< EffectGetAnger >().Init(p.x, p.y, App.iconGageFatherPos.x, App.iconGageFatherPos.y);
    }


    IEnumerator Disappear()
    {
        while (cnt > 0) {
            // Alpha falls with the square of the remaining count: cnt 15 of 30 gives 225/900 =
            // 0.25. Each step waits at least one frame.
            float alpha = (float)(cnt * cnt) / (float)(max * max);
            uiimage.color = new Color(1f, 1f, 1f, Mathf.Clamp01(alpha));
            uitext.color = new Color(0f, 0f, 0f, Mathf.Clamp01(alpha));
            yield return new WaitForSeconds(0.001f);
            cnt--;
        }

        // The shared bubble count is floored at zero, because bubbles that delete themselves in
        // Start also lower it.
        App.showingSerifNum--;
        if (App.showingSerifNum < 0) {
            App.showingSerifNum = 0;
        }

        Destroy(gameObject);
    }
}
