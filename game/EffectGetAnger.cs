/*
 * Moves an effect image from a start point to a goal point, then plays a vanish animation. Init
 * sets the route, and Update moves the image and cycles flight frames until it is within 100 units
 * of the goal. The Disappear coroutine then shows the vanish frames and destroys the object. Both
 * sprite sets are static, loaded once and shared by every instance.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using VelriNex;

public class EffectGetAnger : MonoBehaviour
{

	private Image uiimage;
	private static Sprite[] sprites = null;
	private static Sprite[] disappears = null;
	private float rot;
	private float sx, sy;
	private float gx, gy;
	private float vx, vy;
	private float speed;
	private float animTimer;
	private int animCnt;
	private bool isInit;

	// Use this for initialization
	void Start ()
	{
		uiimage = GetComponent<Image> ();
		if (sprites == null)
		{
			sprites = Resources.LoadAll<Sprite> ("Image/effect/get_anger_effect");
		}
		if (disappears == null)
		{
			disappears = Resources.LoadAll<Sprite> ("Image/effect/disappear_anger_effect");
		}
		uiimage.sprite = sprites [0];
	}

	public void Init (float _sx, float _sy, float _gx, float _gy)
	{
		sx = _sx;
		sy = _sy;
		gx = _gx;
		gy = _gy;
		// rot points from start to goal. speed starts at -3 and grows by 1.1 each frame, so the
		// effect first backs away in steps of 3, 1.9 and 0.8, then moves toward the goal from the
		// fourth frame.
		rot = Mathf.Atan2 (gy - sy, gx - sx);
		transform.position = new Vector3 (sx, sy, -5f);
		speed = -3f;
		vx = speed * Mathf.Cos (rot);
		vy = speed * Mathf.Sin (rot);
		isInit = true;
		// The object is destroyed after ten seconds even if it never reaches the goal.
		Destroy (gameObject, 10f);
	}

	private void Update ()
	{
		if (!isInit)
		{
			return;
		}

		Vector3 current = transform.position;
		float dis = Vector2.Distance (
			new Vector2 (current.x, current.y),
			new Vector2 (gx, gy)
		);
		if (dis <= 100f)
		{
			// Clearing isInit stops movement and keeps the coroutine from being started again.
			isInit = false;
			StartCoroutine (Disappear ());
		}
		else
		{
			current += new Vector3 (vx, vy, 0f);
			speed += 1.1f;
			vx = speed * Mathf.Cos (rot);
			vy = speed * Mathf.Sin (rot);
			transform.position = current;

			// エフェクトアニメ
			animTimer += Time.deltaTime;
			if (animTimer > 0.02f)
			{
				animTimer = 0f;
				++animCnt;
				if (animCnt >= sprites.Length)
				{
					animCnt = 0;
				}
				uiimage.sprite = sprites [animCnt];
			}
		}
	}
    
	/// <summary>
	/// ステータス画面に到着して、消失するまで（画像表示を切り替えるだけ）のフェーズ.
	/// </summary>
	/// <returns></returns>
	private IEnumerator Disappear ()
	{
		int animCnt = 0;
		// Reparents the object under App.effectDisappearCollector, then shows each vanish frame
		// for 0.02 s using its own counter starting at 0.
		transform.SetParent (App.effectDisappearCollector.transform);
		while (animCnt < disappears.Length)
		{
			uiimage.sprite = disappears [animCnt];
			yield return new WaitForSeconds (0.02f);
			++animCnt;
		}
		Destroy (gameObject);
	}
}
