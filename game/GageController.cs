/*
 * Draws the progress gauge every frame from App.prod against App.gageGoal. It fills the surface
 * image, writes the count, and picks the icon sprite from the fill rate and stage. The icon button
 * is enabled only when the gauge is full, and the enemy gauge children are shown or hidden when
 * App.isEnemyExist changes.
 */
using UnityEngine;
using UnityEngine.UI;
using VelriNex;

/// <summary>
/// 化石ゲージ制御クラス
/// </summary>
public class GageController : MonoBehaviour
{

	private GameObject icon_gage_father;
	/// <summary>
	/// ゲージのレベル.
	/// </summary>
	private GameObject gage_level;
	private GameObject gage_surface;
	private GameObject bg_gage;
	private GameObject enemy_gage;

	// ボタンコンポーネントのキャッシュ
	private Button bt_icon_gage_father;
	// GameObjectにアタッチされたUIコンポーネントへのアクセスを生でしたいので追加
	// (FindObjectOfType<Image>();だと表示に関係なく全コンポーネントを検索にかけるので重い可能性がある為)
	private Image uiimageIconFather;
	private Text uitextLevel;
	private Image uiimageGageSurface;

	/// <summary>
	/// isEnemyExist holds the last App value seen and starts false, so the enemy gauge children are
	/// toggled only on a change.
	/// </summary>
	private bool isEnemyExist;
	private decimal prod;
	private string spritePathGageFather = string.Empty;

    /// <summary>
    /// 初期化
    /// </summary>
    private void Start ()
	{
		icon_gage_father = transform.FindDeep ("icon_gage_father").gameObject;
		gage_level = transform.FindDeep ("gage_level").gameObject;
		gage_surface = transform.FindDeep ("gage_surface").gameObject;
		bg_gage = transform.FindDeep ("bg_gage").gameObject;
		enemy_gage = transform.FindDeep ("enemy_gage").gameObject;

		uiimageIconFather = icon_gage_father.GetComponent<Image> ();
		uitextLevel = gage_level.GetComponent<Text> ();
		uiimageGageSurface = gage_surface.GetComponent<Image> ();

		bt_icon_gage_father = icon_gage_father.GetComponent<Button> ();

		uiimageGageSurface.fillAmount = 0f;
	}

    /// <summary>
    /// 描画
    /// </summary>
    private void Update ()
	{
		// エネミーの有無
		if (this.isEnemyExist != App.isEnemyExist)
		{
			if (!this.isEnemyExist && App.isEnemyExist)
			{
				// 非表示を表示へ
				foreach (Transform child in enemy_gage.transform)
				{
					child.gameObject.SetActive (true);
				}
			}
			else if (this.isEnemyExist && !App.isEnemyExist)
			{
				// 表示を非表示へ
				foreach (Transform child in enemy_gage.transform)
				{
					child.gameObject.SetActive (false);
				}
			}
			this.isEnemyExist = App.isEnemyExist;
		}

		// prodの変更を記録する
		if (this.prod != App.prod)
		{
			this.prod = App.prod;
		}

		// Prod 450.7 with goal 1000 gives a rate of 0.4507 and the text 450/1000, because the int
		// cast truncates.
		float gageRate = Mathf.Clamp01 ((float)(App.prod / App.gageGoal));
		this.uitextLevel.text = string.Empty + (int)App.prod + "/" + App.gageGoal;
		this.uiimageGageSurface.fillAmount = gageRate;

		string sprite = string.Empty;
		int stage = 0;
		// Stages 0 and 1 share icon set 0 and higher stages use stage - 2, so stage 3 uses icon
		// set 1.
		if (App.stage == 0 || App.stage == 1)
		{
			stage = 0;
		}
		else
		{
			stage = App.stage - 2;
		}
		// The suffix is _3 from 0.999, _2 from 0.6 and _1 below that; a rate of 0.4507 gives _1.
		if (gageRate >= 0.999f)
		{
			sprite = "icon_gage_Father" + stage + "_3";
		}
		else if (gageRate >= 0.6f)
		{
			sprite = "icon_gage_Father" + stage + "_2";
		}
		else
		{
			sprite = "icon_gage_Father" + stage + "_1";
		}

		// While an enemy exists, the icon stays at _1 whatever the fill.
		if (App.isEnemyExist)
		{
			sprite = "icon_gage_Father" + stage + "_1";
		}

		// The sprite is loaded from Resources only when the chosen name differs from the last one.
		if (sprite != this.spritePathGageFather)
		{
			this.spritePathGageFather = sprite;
			this.uiimageIconFather.sprite = Resources.Load<Sprite> ("Image/gage_icon/" + sprite);
		}

		// ボタン制御
		if (gageRate > 0.999f)
		{
			// The button needs a rate strictly above 0.999, while the full icon already appears at
			// exactly 0.999.
			bt_icon_gage_father.interactable = true;
		}
		else
		{
			bt_icon_gage_father.interactable = false;
		}
	}
}
