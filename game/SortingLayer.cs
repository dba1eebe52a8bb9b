/*
 * When the field is changed in the editor, copies it to the MeshRenderer's sortingOrder.
 */
using UnityEngine;

/// <summary>
/// 描画レイヤーを指定して返すクラス
/// </summary>
[ExecuteInEditMode]
public class SortingLayer : MonoBehaviour {
	[SerializeField]public int sortinglayer;

	private void OnValidate() {
		GetComponent<MeshRenderer>().sortingOrder = sortinglayer;
	}
}
