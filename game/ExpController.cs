/*
 * Runs the experience boost countdown and its display every frame. App.expBoostTimer drops by one
 * once per second, and App.isExpBoost is cleared when the timer goes below zero. While the boost
 * is on, it shows the mm:ss remainder with a two-frame flashing effect. With no boost, it shows a
 * shop hint while User.chip is under 10.
 */
using UnityEngine;
using UnityEngine.UI;
using VelriNex;

/// <summary>
/// 経験値バー制御クラス
/// </summary>
public class ExpController : MonoBehaviour
{
	private Text uitext = null;
	private SpriteRenderer sr = null;
	private SpriteRenderer effectSR = null;
	/// <summary>
	/// メインループで使用するタイマー
	/// </summary>
	private float timer = 0f;
	private int effectAnimCnt = 0;
	private Sprite[] sprites = null;

	/// <summary>
	/// 初期化
	/// </summary>
	private void Start ()
	{
		uitext = transform.FindDeep ("ExpDisp").GetComponent<Text> ();
		sr = transform.FindDeep ("ExpFrame").GetComponent<SpriteRenderer> ();
		effectSR = transform.FindDeep ("ExpBoostEffect").GetComponent<SpriteRenderer> ();
		sprites = new Sprite[2];
		sprites [0] = Resources.Load<Sprite> ("Image/frame_effect/effect_1_1");
		sprites [1] = Resources.Load<Sprite> ("Image/frame_effect/effect_1_2");
	}

	private void Update ()
	{
		// 経験値ブースト時間処理
		timer += Time.deltaTime;
		if (timer > 1.0f) {
			timer = 0f;
			App.expBoostTimer -= 1;
			// The boost ends only once the counter goes below zero, so it stays on during the
			// second when the counter reads exactly 0.
			if (App.expBoostTimer < 0) {
				App.isExpBoost = false;
			}
		}

		if (App.isExpBoost) {
			effectSR.enabled = true;
			effectAnimCnt += 1;
			// effectAnimCnt / 10 is 0 for counts 0–9 and 1 for 10–19, and reaching 20 resets it,
			// so the two sprites alternate every 10 frames.
			if (effectAnimCnt / 10 >= 2) {
				effectAnimCnt = 0;
			}
			effectSR.sprite = sprites [effectAnimCnt / 10];
			// For example, 95 seconds shows as 01:35. At 0 the text and frame are hidden although
			// the boost is still on.
			int minute = App.expBoostTimer / 60;
			int second = App.expBoostTimer % 60;
			if (minute == 0 && second == 0) {
				uitext.text = string.Empty;
				sr.enabled = false;
			} else {
				uitext.text = "経験値2倍\nあと" + string.Format ("{0:D2}:{1:D2}", minute, second);
				sr.enabled = true;
			}
		} else {
			effectSR.enabled = false;
			if (User.chip < 10) {
				// チップが10未満ならば表示する
				uitext.text = "店でドラゴン育成マニュアルをGET!!";
				sr.enabled = true;
			} else {
                // さもなくば見えなく
				uitext.text = string.Empty;
				sr.enabled = false;
			}
		}
	}
}
