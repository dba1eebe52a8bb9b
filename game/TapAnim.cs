/*
 * Mirrors App.isTouchAnim on this Animator, replaying tap_anim when the flag turns true and Stop
 * when it turns false; ResetTapAnim clears the flag.
 */
using UnityEngine;
using VelriNex;

public class TapAnim : MonoBehaviour {


	bool isTouch;

	Animator animator;

	// Use this for initialization
	void Start() {

		animator = GetComponent<Animator>();

		animator.Play("Stop");

	}

	void Update() {

		if (isTouch == App.isTouchAnim)
			return;

		isTouch = App.isTouchAnim;

		if (!isTouch) 
			animator.Play("Stop");
		 else 
			animator.Play("tap_anim");

		
	}



	public void ResetTapAnim() {
		App.isTouchAnim = false;
	}



}
