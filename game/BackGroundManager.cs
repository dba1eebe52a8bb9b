/*
 * Keeps one copy of this object alive across scene loads and turns the app's time away into game
 * events. Start gathers numbered language entries into a string. A pause schedules local
 * notifications sized from the current stage and weapon count. A resume first asks ServerManager
 * for the current time, and only on success replays the missed rounds with OnBackGroundCalc. Both
 * paths read and write the static App state, and every entry point returns early while the app is
 * uninitialised, finished or in a loading animation.
 */
using UnityEngine;
using System.Text;
using VelriNex;
using UnityEngine.UI;

public class BackGroundManager : MonoBehaviour {

    /// <summary>
    /// Set by the first object to run Start; any later copy destroys itself.
    /// </summary>
    public static BackGroundManager instance;
    string param;
    bool isCalcOnPause;

	void Start () {
        //Destroy処理
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        //Destroyする必要の無いものだけを行う
        instance = this;
        DontDestroyOnLoad(gameObject);

        int index = 0;
        StringBuilder sb = new StringBuilder();
        string[] titles = new string[]{
            "mes_statusbar_",
            "mes_title_",
            "mes_subtitle_"
        };
        // For each prefix, keys are tried from 1 upward until GetLang with true returns empty.
        // Each key found adds "key:text,". For example, if mes_title_1 and mes_title_2 exist but
        // mes_title_3 does not, the title part is "mes_title_1:…,mes_title_2:…,".
        for(int t=0;t<titles.Length;t++){
            index = 1;
            while(VelriNex.App.GetLang(titles[t]+index,true) != string.Empty){
                sb.Append(titles[t]+index+":"+VelriNex.App.GetLang(titles[t]+index,false)+",");
                index++;
            }
        }
        param = sb.ToString();
        Debug.Log("--param:"+param);
    }

    void OnApplicationPause (bool pauseStatus) 
    {
        if(!App.isInit){return;}
        if(App.isFinish){return;}
        if(App.isLoadingAnim){return;}
        // A pause or resume without a stored "resumeTimer" value does nothing.
        if(User.GetData("resumeTimer") == string.Empty){return;}

        isCalcOnPause = false;
        // long.TryParse writes 0 when the server value does not parse; OnBackGroundCalc later
        // returns on a zero interval.
        long.TryParse(Server.GetBind("notification_interval"),out App.notificationInterval);

        if (pauseStatus)
        {
            OnBackGroundSchedule();
        }
        else
        {
            // The recalculation waits for the server time, and it is skipped if that request
            // reports failure.
            StartCoroutine(ServerManager.instance.GetNowTime((res) => {
                if(res){
                    OnBackGroundCalc();
                }
            }));
        }
    }

    void OnBackGroundSchedule () {

        if(!App.isInit){return;}
        if(App.isFinish){return;}
        if(App.isLoadingAnim){return;}

        Color32 color = new Color32(255, 68, 68, 255);
        //単発敵（武器支給通知）
        Debug.Log("--------------------------------");
        Debug.Log("通知が開始されます.");
        Debug.Log("--------------------------------");

        // Notification 1 first fires after one interval and then repeats every interval.
        LocalNotification.SendRepeatingNotification (1, App.notificationInterval, App.notificationInterval, App.GetLang ("mes_title_1", false), App.GetLang ("mes_subtitle_1", false), color, true, true, true, string.Empty);

        //連続敵
        var sendTimer = (long)App.levelDesign[App.stage-1][9];
        Debug.Log("武器を"+App.itemNum[App.WEAPON_INDEX]+"個もっています");
        // One notification 2 is sent per weapon, each one stage delay apart. With a delay of 600
        // and 3 weapons they come at 600, 1200 and 1800, and sendTimer ends at 2400.
        for(var i=0;i<App.itemNum[App.WEAPON_INDEX];i++){
            LocalNotification.SendNotification (2, sendTimer, App.GetLang ("mes_title_2", false), App.GetLang ("mes_subtitle_2", false), color, true, true, true, string.Empty);
            sendTimer += (long)App.levelDesign[App.stage-1][9];
        }

        //常駐敵
        LocalNotification.SendRepeatingNotification (3, sendTimer, (long)App.levelDesign[App.stage-1][9], App.GetLang ("mes_title_3", false), App.GetLang ("mes_subtitle_3", false), color, true, true, true, string.Empty);

        isCalcOnPause = true;
    }

    //アプリがアクティブになった時の再計算
    public void OnBackGroundCalc () {

        if(!App.isInit){return;}
        if(App.isFinish){return;}
        if(App.isLoadingAnim){return;}

        //スケジュールが立ち上がっているかどうか
        if(App.oldResumeTimer == 0){
            return;
        }
        Debug.Log ("now:" + App.resumeTimer + System.Environment.NewLine +
            "old:" + App.oldResumeTimer + System.Environment.NewLine);
        
        //経過時間を計算
        var subTime = App.resumeTimer - App.oldResumeTimer;
        if(subTime < App.notificationInterval){
            return;
        }

        //何回ダメージが入るのか
        App.enemyAppearCheckCnt = 0;
        decimal enemyDamageDec = 0;
        // The damage rate comes from column 6 of the first enemy row; text that does not parse
        // leaves it at 0.
        decimal.TryParse(App.enemy[0][6], out enemyDamageDec);

        //0除算
        if(App.notificationInterval <= 0){
            return;
        }
        // For example, 3500 elapsed over an interval of 600 gives 5 rounds; the clamp below caps a
        // long absence at 10.
        int loopCnt = (int)(subTime / App.notificationInterval);
        decimal sumProd = App.prod;
        Debug.Log ("loopcnt:" + loopCnt);
        loopCnt = Mathf.Clamp(loopCnt,0,10);

        decimal calcDamage = 0;
        // Rounds below the weapon count log "no damage" and add prod. Later rounds deal sumProd
        // times the rate, subtract it and save. With prod 100, rate 0.1 and one weapon: round 0
        // gives sumProd 200; round 1 deals 20 (sumProd 320); round 2 deals 32 (sumProd 452).
        for(var i=0;i<loopCnt;i++){
            var nowTime = System.DateTime.Now;

            //通知数をカウント
            App.showingSerifNum++;
            if(i >= App.itemNum[App.WEAPON_INDEX]){
                calcDamage = sumProd * enemyDamageDec;
                sumProd += App.prod + calcDamage;
                // The timestamp is the time round i would have happened: now minus the elapsed
                // time plus (i+1) intervals.
                App.RegistEnemy (0,string.Empty,string.Empty + (int)calcDamage, nowTime.AddSeconds(-subTime + (i+1) * App.notificationInterval).ToString("MM/dd HH:mm"));
                App.enemyDamageSum = calcDamage;
                App.SubProd(calcDamage);
                UserDataManager.AppToUser();
            }else{
                sumProd += App.prod;
                App.RegistEnemy (0,"被害なし","0", nowTime.AddSeconds(-subTime + (i+1) * App.notificationInterval).ToString("MM/dd HH:mm"));
            }
            
            //クリアしてたら、もう計算する必要ないぜ
            if(sumProd < 0){
                break;
            }
        }
        //回数分武器を減らす必要がある
        App.itemNum[App.WEAPON_INDEX] = Mathf.Clamp(App.itemNum[App.WEAPON_INDEX] - loopCnt,0,999);
        isCalcOnPause = true;
    }
}
