using UnityEngine;

/// <summary>
/// ゲージ位置制御クラス
/// </summary>
public class GageSuspend : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
		// ゲージは位置が固定なので、
		// ズレてしまう端末向けに位置をセットしておく仕様
		Vector3 pos = transform.position;
		int barHeight = 20;
		transform.position = new Vector3 (
			pos.x,
		 	480 - ((Screen.height - barHeight) * 960 / Screen.height),
		 	pos.z);
		
	}
	
}
