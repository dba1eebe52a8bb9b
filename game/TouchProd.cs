/*
 * Draws the home screen as a background sprite plus an animated character. Update picks the enemy
 * background while App.isEnemyExist is set and the stage event background otherwise. It reloads
 * sprites through UpdateSprite when the background path or App.homeAnimationID changes. The
 * character advances one frame every 10 updates and is hidden while an enemy exists.
 */
using UnityEngine;
using VelriNex;

public class TouchProd : MonoBehaviour
{
	int mode;

	SpriteRenderer sr;
	SpriteRenderer srChara;
	Sprite[] charaSprites;

	float animChangeTimer = 0.0f;
	float fadeTimer = 0.0f;
	float jagTimer = 0.0f;
	int animCnt;

	string spritePathScreen = "";
	string spritePathChara = "";

	int homeAnimationID = 0;

	/// <summary>
	/// Frame counts indexed by [stage - 1, homeAnimationID - 1]. Every entry is 2.
	/// </summary>
	int[,] charaAnimNum = new int[10, 5] {
		{2, 2, 2, 2, 2},
		{2, 2, 2, 2, 2},
		{2, 2, 2, 2, 2},
		{2, 2, 2, 2, 2},
		{2, 2, 2, 2, 2},
		{2, 2, 2, 2, 2},
		{2, 2, 2, 2, 2},
		{2, 2, 2, 2, 2},
		{2, 2, 2, 2, 2},
		{2, 2, 2, 2, 2},
	};

	// Use this for initialization
	void Start()
	{
		sr = GetComponent<SpriteRenderer>();
		srChara = transform.FindDeep("chara").GetComponent<SpriteRenderer>();

		spritePathScreen = "main_bg/eventCG_bg" + (App.stage - 1);
		spritePathChara = "dqn_" + App.stage;

		UpdateSprite();

		fadeTimer = 0.0f;

		mode = 0;
		animCnt = 0;
	}

	void UpdateSprite()
	{
		sr.sprite = Resources.Load<Sprite>("Image/" + spritePathScreen);
		// App.stage and App.homeAnimationID are used as 1-based, covering 10 stages and 5
		// animation IDs.
		charaSprites = new Sprite[charaAnimNum[App.stage - 1, App.homeAnimationID - 1]];
		for (int i = 0; i < charaAnimNum[App.stage - 1, App.homeAnimationID - 1]; i++) {
			charaSprites[i] = Resources.Load<Sprite>(string.Format("Image/chara/DQN{0}_{1}_{2}", (App.stage - 1), App.homeAnimationID, i + 1));
		}
		srChara.sprite = charaSprites[0];
	}

	// Update is called once per frame
	void Update()
	{
		if (!App.isInit) return;
		if (App.isFinish) return;
		if (App.isStoryModeAnim) return;

		string tmpSpritePath = string.Empty;
		if (App.isEnemyExist) tmpSpritePath = string.Format("enemy_bg/enemyCG{0:D2}", App.stage);
		else tmpSpritePath = "main_bg/eventCG_bg" + (App.stage - 1);

		// The local ID starts at 0, so the first frame with a non-zero App.homeAnimationID reloads
		// the sprites.
		if (tmpSpritePath != spritePathScreen || homeAnimationID != App.homeAnimationID) {
			homeAnimationID = App.homeAnimationID;
			spritePathScreen = tmpSpritePath;
			UpdateSprite();
		}

		animCnt++;
		// With 2 frames, animCnt runs from 0 to 19. animCnt / 10 shows frame 0 for 10 updates and
		// then frame 1 for 10.
		if(animCnt >= charaAnimNum[App.stage - 1, App.homeAnimationID - 1] * 10) animCnt = 0;

		if (App.isEnemyExist) {
			// The character is hidden while an enemy is present, and the background stays fully
			// opaque.
			srChara.sprite = null;
			sr.color = new Color(1f, 1f, 1f, 1f);
		}
		else {
			srChara.sprite = charaSprites[animCnt / 10];
			sr.color = new Color(1f, 1f, 1f, 1f);
		}
	}
}
