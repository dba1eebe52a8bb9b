/*
 * Tracks App.storyPage and, on each change while App.isFinish is false, ends story mode through
 * CameraUtility.BackTrans once the page passes App.StoryPageMAX; Start resets both page counters
 * to 0.
 */
using UnityEngine;
using VelriNex;

public class StoryManager : MonoBehaviour {

	int page;

	void Start() {

		App.storyPage = 0;
		App.highStoryPage = 0;

		page = 0;
	}

	void Update() {

		if (App.isFinish) return;

		if (page == App.storyPage)
			return;


		page = App.storyPage;

		UpdatePage();
	}

	void UpdatePage() {

		if (page > App.StoryPageMAX) {

			App.isStoryModeAnim = false;

			CameraUtility.instance.BackTrans();

		}



	}




}
