/*
 * Slides the footer away while App.isStoryModeAnim is set and brings it back when it clears, by
 * polling the animator's base-layer state each frame. Start indexes the children and grandchildren
 * by name. Dictionary.Add throws on a repeated name.
 */
using UnityEngine;
using System.Collections.Generic;
using VelriNex;

public class Footer : MonoBehaviour
{
	Animator animator;
	Dictionary<string, GameObject> obj;
	bool isShow = false;
	private SpriteRenderer srItemMark;

	// Use this for initialization
	void Start()
	{
		animator = GetComponent<Animator>();

		obj = new Dictionary<string, GameObject>();
		foreach (Transform child in transform) {
			obj.Add(child.gameObject.name, child.gameObject);
			foreach (Transform grandson in child) {
				obj.Add(grandson.gameObject.name, grandson.gameObject);
			}
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
		// Plays a transition only from a resting state, so an exit or entry already in progress is
		// not restarted.
		if (state.IsName("Base Layer.FooterStay") && App.isStoryModeAnim) {
			animator.Play("FooterLeave");
		}else if (state.IsName("Base Layer.FooterDisappear") && !App.isStoryModeAnim) {
			animator.Play("FooterCome");
		}
	}
}
