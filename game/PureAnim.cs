/*
 * Plays the stage-clear animation and then moves the game on to the next stage. Start blanks the
 * screen sprite, marks the story animation as running and removes "enable_exp_touch" before it
 * plays "pure_anim". LoadSprite swaps in event images while the animation runs. AnimEnd records
 * the cleared stage, sends campaign notices, advances and saves App.stage, clears the speech
 * bubbles and enables "bt_next". ButtonNextLoading then loads the event images and changes scenes
 * into story mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using VelriNex;

public class PureAnim : MonoBehaviour
{
    Animator animator;
    public SpriteRenderer pure_anim_screen;

    string path;
    string oldpath;

    string[] stageFileName = new string[] { "", "_debu", "_gakusei", "_zamasu", "_shinbun", "_syokuji", "_kesyou", "_kintore", "_katahaba", "_kappuru" };

    void Start()
    {
        pure_anim_screen.sprite = null;

        App.isStoryModeAnim = true;

        User.DeleteData("enable_exp_touch");

        animator = GetComponent< Animator >();
        animator.Play("pure_anim");
        path = "Image/bg/bg_white";
        oldpath = "";
    }

    void AnimEnd()
    {
        // 準備アニメを終えたということでフラグを立てる
        if (App.omoide.Length > App.stage - 1) {
            // Each length check keeps the write inside the array. Index stage-1 is the stage just
            // finished and index stage is the next one: stage 3 sets omoide[2] = 1 and omoide[3] =
            // 0.
            App.omoide[App.stage - 1] = 1;
        }

        if (App.omoide.Length > App.stage) {
            App.omoide[App.stage] = 0;
        }

        if (App.dailywork.Length > App.stage - 1) {
            App.dailywork[App.stage - 1] = 1;
        }

        // 経過ステージ数を記録
        if (App.cntLookedStory.Length > App.stage - 1) {
            App.cntLookedStory[App.stage - 1] = 1;
        }

        if (App.cntLookedStory.Length > App.stage) {
            App.cntLookedStory[App.stage] = 1;
        }

        // CA post
        if (Server.GetBind("is_careward_cpa") == "1") {
            Debug.Log("careward:" + Server.GetBind("careward_stage") + "/" + App.stage);
            // Each campaign notice fires only on the stage number the server binds for it.
            // int.Parse throws if that bound value is not numeric, which ends AnimEnd before the
            // stage advances.
            if (int.Parse(Server.GetBind("careward_stage")) == App.stage) {
                AD_CARewardCampaign.ins.NotifyPid(Server.GetBind("careward_pid"), Server.GetBind("careward_cpi"));
            }
        }

        // TJ post
        if (Server.GetBind("is_tapjoy_cpe") == "1") {
            Debug.Log("tapjoy:" + Server.GetBind("tapjoy_stage_cpe") + "/" + App.stage);
            if (int.Parse(Server.GetBind("tapjoy_stage_cpe")) == App.stage) {
                TapjoyLib.instance.NotifyPid(Server.GetBind("tapjoy_stage_cpe_id"));
            }
        }

        App.ResetProd();
        // The increment comes after ResetProd and the notices above, so all of them still see the
        // cleared stage number.
        App.stage++;
        // The rank (one tableGoal row per stage) rises with each cleared stage, up to the last row.
        if (App.goalCnt < App.goaldata.Length - 1) App.goalCnt++;
        PlayerPrefs.SetInt("stage", App.stage);
        App.selectStoryID = App.stage;

        // Clearing stage 9 gives stage 10, which wraps back to 1. The preference is written again
        // so that 10 is not left stored.
        if (App.stage > 9) {
            // EXもエピは見たことにしておく
            App.cntLookedStory[10] = 1;
            App.cntLookedStory[11] = 1;

            App.stage = 1;
            PlayerPrefs.SetInt("stage", App.stage);
        }

        App.enemyAppearCheckCnt = 0;
        App.isEnemyExist = false;

        User.Save();

        GameObject[] objs = GameObject.FindGameObjectsWithTag("Serif");
        foreach (GameObject obj in objs) {
            Destroy(obj);
        }
        App.adSerifCnt = 0;
        App.showingSerifNum = 0;

        // The "enable_exp_touch" flag removed in Start comes back only now that the animation has
        // ended.
        User.SetData< int >("enable_exp_touch", 1);

        Util.ResetSprite();

        Resources.UnloadUnusedAssets();

        // bt_next is made interactable and its label shown only here, at the end of AnimEnd.
        GameObject btObj = transform.FindDeep("bt_next").gameObject;
        UnityEngine.UI.Button bt = btObj.GetComponent< UnityEngine.UI.Button >();
        bt.interactable = true;

        GameObject textObj = btObj.transform.FindDeep("text").gameObject;
        UnityEngine.UI.Text uitext = textObj.GetComponent< UnityEngine.UI.Text >();
        uitext.enabled = true;
    }

    public void ButtonNextLoading()
    {
        App.isStoryModeAnim = false;
        StartCoroutine(NextLoading());
    }

    IEnumerator NextLoading()
    {
        CameraUtility.instance.SceneTrans("LoadingScene");
        string[] fileName = new string[1];
        // When AnimEnd has already advanced App.stage to 4, this loads eventcg_3.
        fileName[0] = "eventcg_" + (App.stage - 1);
        yield return StartCoroutine(LoadingScene.instance.LoadProcess(fileName));
        while (App.isLoadingAnim) {
            yield return null;
        }
        CameraUtility.instance.SceneTrans("HomeScene");

        StoryController.instance.StoryInit(App.selectStoryID);
        CameraUtility.instance.SceneTrans("StoryModeScene");

        Destroy(App.nowWindowObj);
    }

    public void LoadSprite(int animPoint)
    {
        path = "Image/bg/bg_white";
        // Any positive animPoint picks an event image from the folder of index stage-1. Stage 2
        // with point 5 gives eventcg_1/eventCG_1_5.png; zero or below keeps the white background.
        if (animPoint >= 11) {
            path = string.Format("eventcg_{0}/eventCG_{0}_{1}.png", App.stage - 1, animPoint);
        } else if (animPoint > 0) {
            path = string.Format("eventcg_{0}/eventCG_{0}_{1}.png", App.stage - 1, animPoint);
        }

        pure_anim_screen.sprite = Util.GetSprite(path, Util.center);
    }
}
