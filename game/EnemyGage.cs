/*
 * Each frame while an enemy exists, sets the image fill to enemy HP over max HP, clamped to 0–1;
 * for example, 30 of 120 HP gives a fill of 0.25.
 */
using UnityEngine;
using UnityEngine.UI;
using VelriNex;

public class EnemyGage : MonoBehaviour
{

	private Image uiimage;

	private void Start ()
	{
		uiimage = GetComponent<Image> ();
	}

	private void Update ()
	{
		if (App.isEnemyExist)
		{
			if (App.enemyHP < 0f)
			{
				uiimage.fillAmount = 0f;
			}
			else if (App.enemyHPMAX < 0f)
			{
				uiimage.fillAmount = 1f;
			}
			uiimage.fillAmount = Mathf.Clamp01 (App.enemyHP / App.enemyHPMAX);
		}
	}
}
