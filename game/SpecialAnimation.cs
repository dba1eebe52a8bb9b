using UnityEngine;
using VelriNex;

public class SpecialAnimation : MonoBehaviour
{

	/// <summary>
	/// Holds the last seen App.isEffectAnim so the animator is only replayed when the flag changes,
	/// not every frame.
	/// </summary>
	bool isAnim = false;

	Animator animator;

	// Use this for initialization
	void Start()
	{
		animator = GetComponent<Animator>();
		isAnim = App.isEffectAnim;
		animator.Play("Stop");
	}

	// Update is called once per frame
	void Update()
	{
		if (isAnim == App.isEffectAnim) return;
		isAnim = App.isEffectAnim;
		UpdateAnim();
	}

	void UpdateAnim()
	{
		if (isAnim) animator.Play("effect_1");
		else animator.Play("Stop");
	}
}
