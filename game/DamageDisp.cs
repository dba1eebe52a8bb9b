/*
 * Shows pooled, floating damage readouts, with one registered instance kept in the static instance
 * field. Start sizes the pool by prefab name: 20 slots for the digit prefab and 1 for the text
 * prefab. Init takes a free slot and fills its children with digit sprites or text. Update raises
 * and fades each active slot, then frees it after two seconds. The static cnt holds the number of
 * active slots and lets Update skip the scan when it is zero.
 */
using UnityEngine;
using UnityEngine.UI;
using VelriNex;

/// <summary>
/// ダメージ数表示を制御するクラス
/// </summary>
public class DamageDisp : MonoBehaviour
{
	public static DamageDisp instance;
	/// <summary>
	/// 同時に表示する数字インスタンス数
	/// </summary>
	private static int max = 20;
	/// <summary>
	/// The two-second lifetime drives both when a slot is freed and how far it has faded.
	/// </summary>
	private static readonly float lifetimeMax = 2f;

	/// <summary>
	/// 同時表示中ダメージ数カウンタ
	/// </summary>
	public static int cnt;

	/// <summary>
	/// プレハブ
	/// </summary>
	public GameObject prefab;

	/// <summary>
	/// オブジェクト配列
	/// </summary>
	private GameObject[] pool;
	/// <summary>
	/// 寿命カウンタ配列
	/// </summary>
	private float[] lifetimer;

	/// <summary>
	/// 初期化
	/// </summary>
	private void Start ()
	{
		// A second instance stops and destroys itself, so the registered one keeps its pool.
		if (instance != null)
		{
			enabled = false;
			Destroy (this);
			return;
		}
		instance = this;

		// 表示モードに応じたインスタンス数設定
		if (prefab.name == "DamageDispNum")
		{
			// A prefab with neither name leaves the static max at its previous value, which is 20
			// on first load.
			max = 20;
		}
		else if (prefab.name == "DamageDispText")
		{
			max = 1;
		}
		// Pool slots are empty holders parented here; prefab instances are added as their children
		// on first use and kept when the slot is reused.
		pool = new GameObject[max];
		lifetimer = new float[max];
		for (int i = 0; i < pool.Length; i++)
		{
			pool [i] = new GameObject ();
			pool [i].SetActive (false);
			pool [i].transform.parent = this.transform;
			lifetimer [i] = 0f;
		}
		// 初期化
		cnt = 0;
	}

	/// <summary>
	/// ダメージ数を表示する
	/// </summary>
	/// <param name="text">ダメージ数文字列</param>
	/// <param name="v">座標</param>
	public void Init (string text, Vector3 v)
	{
		if (cnt > max)
		{
			return;
		}
		int index = 0;
		// 使用可能の番号を探す
		for (index = 0; index < pool.Length; index++)
		{
			if (!pool [index].activeSelf)
			{
				break;
			}
		}

		if (index == pool.Length)
		{
			//余っていないのならば諦める
			return;
		}

		// 使用可能の番号で初期化
		pool [index].SetActive (true);
		pool [index].transform.position = v;
		lifetimer [index] = lifetimeMax;

		// 以下ダメージアニメ
		int num = 0;
		int.TryParse (text.Replace ("-", string.Empty), out num);
		// Each character is 24 units wide. For "123", padding is 3 * 24 / 2 = 36, so the
		// characters sit at x = -36, -12 and 12.
		int padding = text.Length * 24 / 2;
		int textAnimCnt = 0;
		// オブジェクト種別ごと
		if (prefab.name == "DamageDispNum")
		{
			// A reused slot keeps its digit children. As many as the text needs are set and centred
			// again, and any extras are removed.
			foreach (Transform child in pool[index].transform)
			{
				if (textAnimCnt >= text.Length)
				{
					Destroy (child.gameObject);
					continue;
				}
				
				child.localPosition = new Vector3 (textAnimCnt * 24 - padding, 0, -0.01f);
				SpriteRenderer sr = child.GetComponent<SpriteRenderer> ();
				// Every character, including a minus sign, is drawn from a sprite named ui/tap_
				// followed by that character and .png.
				sr.sprite = Util.GetSprite (
					"ui/tap_" + text [textAnimCnt] + ".png", Util.center, false);
				sr.color = new Color (1f, 1f, 1f, 1f);
				textAnimCnt++;
			}
			// ダメージ数が足りない場合は作り出す
			for (; textAnimCnt < text.Length; textAnimCnt++)
			{
				GameObject child_obj = Instantiate (prefab);
				child_obj.transform.parent = pool [index].transform;
				child_obj.transform.localPosition = new Vector3 (
					textAnimCnt * 24 - padding,
					0,
					-0.01f);
				SpriteRenderer sr = child_obj.GetComponent<SpriteRenderer> ();
				sr.sprite = Util.GetSprite (
					"ui/tap_" + text [textAnimCnt] + ".png", Util.center, false);
				sr.color = new Color (1f, 1f, 1f, 1f);
			}
		}
		else if (prefab.name == "DamageDispText")
		{
			// 存在しているオブジェクトの初期化
			foreach (Transform child in pool[index].transform)
			{
				textAnimCnt++;
				Text t = child.GetComponentInChildren<Text> ();
				t.text = text;
			}
			// ない場合は作り出す
			if (textAnimCnt <= 0)
			{
				GameObject child_obj = Instantiate (prefab);
				child_obj.transform.SetParent (pool [index].transform);
				child_obj.transform.localPosition = new Vector3 (0, 0, -0.01f);
				Text t = child_obj.GetComponentInChildren<Text> ();
				t.text = text;
				Color c = t.color;
				t.color = new Color (c.r, c.g, c.b, 1f);
			}
		}
		// Init raises cnt and Update lowers it as each slot expires.
		DamageDisp.cnt++;
	}

	private void Update ()
	{
		if (cnt <= 0)
		{
			return;
		}

		// 一つずつ調べる
		for (int i = 0; i < pool.Length; i++)
		{
			// 表示されていないものは無視
			if (!pool [i].activeSelf)
			{
				continue;
			}
			// 寿命でオブジェクトを破棄させる
			lifetimer [i] -= Time.deltaTime;
			// Once its timer passes below zero, the slot is deactivated and becomes free for Init
			// again.
			if (lifetimer [i] < 0f)
			{
				pool [i].SetActive (false);
				--cnt;
			}
			else
			{
				// 浮き上がる
				Vector3 wkPos = pool [i].transform.position;
				// Slots rise 100 units per second. Alpha is time left over two seconds, so 0.5 s
				// left gives 0.25.
				pool [i].transform.position = new Vector3 (
					wkPos.x, wkPos.y + Time.deltaTime * 100f, wkPos.z);
				foreach (Transform node in pool[i].transform)
				{
					// Instantiated children are named after the prefab with a (Clone) suffix, so
					// Contains matches them. Text-mode children must have children named Image and
					// Text.
					if (node.name.Contains ("DamageDispNum"))
					{
						// 寿命で消えるように
						SpriteRenderer sr = node.GetComponent<SpriteRenderer> ();
						sr.color = new Color (
							1f, 1f, 1f,
							lifetimer [i] / DamageDisp.lifetimeMax);
					}
					else if (node.name.Contains ("DamageDispText"))
					{
						Image img = node.FindChild ("Image").GetComponent<Image> ();
						Color c = img.color;
						img.color = new Color (
							c.r, c.g, c.b,
							lifetimer [i] / DamageDisp.lifetimeMax);
						Text t = node.FindChild ("Text").GetComponent<Text> ();
						c = t.color;
						t.color = new Color (
							c.r, c.g, c.b,
							lifetimer [i] / DamageDisp.lifetimeMax);
					}
				}
			}
		}
	}
}
