/*
 * Runs the tutorial as a chain of steps stored in user data: "T{n}S" marks step n as started and
 * "T{n}G" marks that its popup and arrow have been shown. Each frame when no loading animation
 * plays, Update tests the steps from the highest down. When the current step's condition holds, it
 * starts the next step and grants or removes feature flags. TutorialTrigger reacts the first time
 * it sees a started step, and TutorialArrow places the pointer. Storing "tutorial_complete"
 * destroys the controller on the next frame.
 */
using UnityEngine;

using VelriNex;

public class TutorialController : MonoBehaviour
{
	GameObject arrow;
	float timer;
	bool isInit;

	string[] arrow_pos = new string[] {
		"305,-758,-10.2,0",
		"305,-758,-10.2,0",
		"1700,-2381,-10.2,0",
		"1419,-2769,-10.2,0",
		"150,-873,-10.2,0",
		"296,-180,-10.2,0",
		"296,-411,-10.2,0",
		"619,-147,-10.0,0",
		"305,-758,-10.2,0",
		"1700,-2381,-10.2,0",
		"1419,-2769,-10.2,0",
		"150,-873,-10.2,0",
		"296,-411,-10.2,0",
		"296,-411,-10.2,0",
		"594,-769,-10.2,0",
		"320,-503,0,0",
		"305,-758,-10.2,0",
		"1700,-2381,-10.2,0",
		"1419,-2769,-10.2,0",
		"150,-873,-10.2,0",
		"150,-873,-10.2,0",
	};

	void Init()
	{
		// Init runs once per controller. An unfinished tutorial is wiped back to step 1 each time,
		// with every step and feature flag removed.
		if (isInit) {
			return;
		}

		if (User.IsUserData("tutorial_complete")) {
			Destroy(gameObject);
			return;
		}

		for (int i = 1; i <= 19; i++) {
			User.DeleteData("T" + i + "S");
			User.DeleteData("T" + i + "G");
		}

		User.DeleteData("enable_sns_boost");
		User.DeleteData("enable_enemy_touch");
		User.DeleteData("enable_shop_boost");
		User.DeleteData("enable_exp_touch");

		TutorialArrow(0);

		isInit = true;
	}

	void Update()
	{
		if (App.isLoadingAnim) {
			return;
		}

		Init();

		if (User.IsUserData("tutorial_complete")) {
			Destroy(gameObject);
			return;
		}

		if (timer > 0) {
			timer -= Time.deltaTime;
		}

		// T19：チュートリアル終了
		if (TutorialTrigger(19) && App.prod >= 20) {
			// Steps are tested from the highest down, so the latest started step's condition is
			// checked first. TutorialTrigger(19) is evaluated every frame, and each lower trigger
			// only when every branch above it fails.
			User.SetData< int >("tutorial_complete", 1);

		} else if (TutorialTrigger(18) && App.sceneName == "HomeScene") {
			// ここだけ裏で！
			User.SetData< int >("enable_exp_touch", 1);

			// T18：はてなマーク
			User.SetData< int >("T19S", 1);

		// T17：プロダクト獲得完了
		} else if (TutorialTrigger(17) && App.tapGage >= 30) {
			User.SetData< int >("T18S", 1);

		// T16：プロダクト獲得
		} else if (TutorialTrigger(16) && App.sceneName == "TapScene") {
			User.SetData< int >("T17S", 1);

		} else if (TutorialTrigger(15) && App.boostTimer > 0) {
			User.SetData< int >("T16S", 1);

		// T15：ブースト使用
		} else if (TutorialTrigger(14) && App.nowWindowObj != null && App.nowWindowObj.name == "WindowShop") {
			User.SetData< int >("T15S", 1);

		// T14：ブースト開放
		} else if (TutorialTrigger(13) && !App.isEnemyExist) {
			User.SetData< int >("T14S", 1);
			// Steps 6 and 13 grant a boost feature and remove "enable_exp_touch"; steps 3, 10 and
			// 18 grant it back.
			User.SetData< int >("enable_shop_boost", 1);

			User.DeleteData("enable_exp_touch");

		// T12：プロダクト50％　蓄積
		} else if (TutorialTrigger(11) && App.prod >= 15) {

			Debug.Log("gagegoal;" + App.gageGoal * 3 / 4);
			User.SetData< int >("T13S", 1);

		// T11：舞台探索
		} else if (TutorialTrigger(10) && App.sceneName == "HomeScene") {
			User.SetData< int >("T11S", 1);
			User.SetData< int >("enable_exp_touch", 1);

		// T9：プロダクト獲得完了
		} else if (TutorialTrigger(9) && App.tapGage > 10) {
			User.SetData< int >("T10S", 1);

		// T8：プロダクト獲得開始
		} else if (TutorialTrigger(8) && App.sceneName == "TapScene") {
			User.SetData< int >("T9S", 1);

		} else if (TutorialTrigger(7) && App.socialSpreadTimer > 0) {
			User.SetData< int >("T8S", 1);

		// T7：ソーシャル拡散開放
		} else if (TutorialTrigger(6) && !App.isEnemyExist) {
			User.SetData< int >("T7S", 1);
			User.SetData< int >("enable_sns_boost", 1);
			User.DeleteData("enable_exp_touch");

		// T5：プロダクト10％　蓄積
		} else if (TutorialTrigger(4) && App.prod >= 10) {
			User.SetData< int >("T6S", 1);

		// T4：ボスの風貌　出現
		} else if (TutorialTrigger(3) && App.sceneName == "HomeScene") {
			User.SetData< int >("T4S", 1);
			User.SetData< int >("enable_exp_touch", 1);

		} else if (TutorialTrigger(2) && App.tapGage > 10) {
			User.SetData< int >("T3S", 1);

		// T2：舞台到着
		} else if (TutorialTrigger(1) && App.sceneName == "TapScene") {
			User.SetData< int >("T2S", 1);

		// T1：舞台探索
		} else {
			// This branch is reached whenever no branch above matched, so T1S is set on the first
			// frame and stays set.
			User.SetData< int >("T1S", 1);
		}
	}

	bool TutorialTrigger(int n)
	{
		// In StoryModeScene every trigger reads false, so no step advances and no popup appears
		// there.
		if (App.sceneName == "StoryModeScene") {
			return false;
		}

		bool res = User.IsUserData("T" + n + "S");

		// On first sight of a started step, this marks it shown and opens the "tutorial_n" popup
		// 15 units in z from the current scene's camera position. It also moves the arrow; step 3
		// uses arrow_pos[3].
		if (res && !User.IsUserData("T" + n + "G")) {
			Debug.LogWarning("tutorial_" + n + " complete!!");
			User.SetData< int >("T" + n + "G", 1);

			GameObject obj = Util.CreateSimplePop("tutorial_" + n);
			if (obj != null) {
				obj.transform.position =
					CameraUtility.instance.scenePos[App.sceneName] + new Vector3(0, 0, 15);
			}

			TutorialArrow(n);
		}

		return res;
	}

	void TutorialArrow(int n)
	{
		// Only one arrow exists at a time: the previous arrow is destroyed before a new one is
		// made under this object.
		Destroy(arrow);
		arrow = Util.CreateGameObject("Prefab/tutorial_arrow", "tutorial_arrow", transform);

		// Each entry reads "x,y,z,angle", and the angle turns the arrow about the z axis in
		// degrees. Entry 7 places it at (619, -147, -10) with no rotation.
		string[] pos = arrow_pos[n].Split(","[0]);
		float x = float.Parse(pos[0]);
		float y = float.Parse(pos[1]);
		float z = float.Parse(pos[2]);
		float r = float.Parse(pos[3]);
		arrow.transform.position = new Vector3(x, y, z);
		arrow.transform.Rotate(new Vector3(0, 0, 1), r);
	}
}
