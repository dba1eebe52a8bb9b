/*
 * Switches the Animator between the dqn_1 state and None as App.isDestroyedBGChange turns on and
 * off. isChange keeps the last value seen, so Play runs only on a change.
 */
using UnityEngine;
using VelriNex;

public class CharaAnim : MonoBehaviour
{
	private Animator anim;
	private bool isChange;

	// Use this for initialization
	private void Start ()
	{
		anim = GetComponent<Animator> ();
		anim.Play ("dqn_1");
	}
	
	// Update is called once per frame
	private void Update ()
	{
		if (isChange != App.isDestroyedBGChange)
		{
			if (!isChange && App.isDestroyedBGChange)
			{
				anim.Play ("None");
			}
			else if (isChange && !App.isDestroyedBGChange)
			{
				anim.Play ("dqn_1");
			}
			isChange = App.isDestroyedBGChange;
		}
	}
}
