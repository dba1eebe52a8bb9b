/*
 * Plays the Animator's Popup state on start; NotBuyAnim switches the same Animator to its NotBuy
 * state.
 */
using UnityEngine;
using VelriNex;

public class PopupAnim : MonoBehaviour {

	Animator animator;

	// Use this for initialization
	void Start() {

		animator = GetComponent<Animator>();

		animator.Play("Popup");

	}



	public void NotBuyAnim() {

		animator.Play("NotBuy");

	}


}
