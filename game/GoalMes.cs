/*
 * Shows column 3 of the App.goaldata row for App.goalCnt at Start, and again whenever App.goalCnt
 * differs from the cached goalcnt.
 */
using UnityEngine;
using UnityEngine.UI;
using VelriNex;

public class GoalMes : MonoBehaviour
{
    
	private Text textRank;
	private Image gage;
	private int goalcnt;

	private void Start ()
	{
		textRank = GetComponent<Text> ();
		goalcnt = 0; //発掘家のランク指定用
		textRank.text = App.goaldata [App.goalCnt] [3];
	}
        
	private void Update ()
	{
		if (goalcnt != App.goalCnt)
		{
			goalcnt = App.goalCnt;
			textRank.text = App.goaldata [App.goalCnt] [3];
		}
	}
}
