using UnityEngine;


//メインカメラに頭の位置を教える機能(ゲーム用UIを壊さないために)現在削除されている
//メインカメラ(固定枠付き)と分裂したため移動させる作業が無かったことに、
public class SubCameraController : MonoBehaviour {

	public SubCameraController() { }

	// Use this for initialization
	void Start () {
	
	}

}
