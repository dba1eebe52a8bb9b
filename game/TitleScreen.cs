/*
 * Keeps an opaque title sprite across scene loads. Once App.isInit is seen, the fade latches on
 * and alpha becomes 1 - timer/3. The object is destroyed after 2 seconds, when alpha is still
 * about 0.33.
 */
using UnityEngine;

using VelriNex;

public class TitleScreen : MonoBehaviour
{
    SpriteRenderer sr;
    float a;
    bool isDisappear;
    float timer;

    void Start()
    {
        DontDestroyOnLoad(gameObject);

        isDisappear = false;
        a = 1;

        sr = GetComponent< SpriteRenderer >();
        sr.color = new Color(1f, 1f, 1f, a);
    }

    void Update()
    {
        if (App.isInit) {
            isDisappear = true;
        }

        if (!isDisappear) {
            return;
        }

        timer += Time.deltaTime;

        if (timer > 2) {
            Destroy(gameObject);
        }

        sr.color = new Color(1f, 1f, 1f, a - timer / 3);
    }
}
