/*
 * Holds the game's global state as static fields shared by every script, and adds a few helpers
 * around it. AddProd, SubProd and ResetProd keep prod, its running total and its peak consistent.
 * RegistEnemy pushes entries into a four-row enemy log. Init must run before the text helpers: it
 * builds confPath, runs User.Init, which sets User.language, and then SetLang loads the language
 * table that GetLang reads. Rep fills placeholders in text from fixed tokens, User save data and
 * caller values.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VelriNex
{
    public static class App
    {
        // プロジェクト名
        public static string name = "zombiegirl";

        // 画面に表示するプロジェクト名
        public static string displayName = string.Empty;

        public static string bundleid = "com.example.zombiegirl";

        public static string confPath = string.Empty;

        public static string confFileName = "zombiegirl.txt";

        // ブースト状態
        public static bool isPostBoost = false;

        // ブーストモード１＝イノタッチ、２＝スタミナ回復
        public static int postboostMode = 0;

        /// <summary>
        /// 現在のシーン名
        /// </summary>
        public static string sceneName = "LoadingScene";

        /// <summary>
        /// タップゲーム実行中に獲得したポイントの一時保存
        /// </summary>
        public static int stockTapPoints = 0;

        public const int TAPSCREEN_MAX = 24;
        public const int DAILYWORK_MAX = 10;
        public const int OMOIDE_MAX = 11;
        public const int STORY_MAX = 12;

        /// <summary>
        /// タップゲーム中のタップを検知
        /// </summary>
        public static bool isTapClock = false;

        /// <summary>
        /// タップされてるGameobject
        /// </summary>
        public static GameObject uiEventTouchObj = null;

        //---------ステージ関連
        public static int stage = 1;
        public static int loopcnt = 0;
        public static string[][] storyTexts; //ゾンビ、炭鉱夫、画家、研究者、病院、生物病院、都心の科学技術、
        public static GameObject effectGetAngerCollector;
        public static GameObject effectDisappearCollector;
        public static Vector3 iconGageFatherPos;
        public static string[][] serifs;
        public static bool isTouchAble = false;
        public static GameObject nowPopupObj;
        public static GameObject nowWindowObj;

        //--------ゲーム内情報
        /// <summary>
        /// 各キャラの拡散員
        /// </summary>
        public static int[] charaNum;
        /// <summary>
        /// キャラ雇用時のコスト
        /// </summary>
        public static decimal[] charaCost;
        public static int[] borrowNum;
        /// <summary>
        /// 想定ダメージ
        /// </summary> 
        public static decimal prod = 0;
        public static decimal highProd = 0;
        public static int[] omoide;
        public static int[] dailywork;
        public static int tapGage;
        /// <summary>
        /// 各キャラの速度
        /// </summary> 
        public static decimal[] charaSpeed;
        /// <summary>
        /// キャラ名
        /// </summary>
        public static string[][] chara;
        /// <summary>
        /// 敵名
        /// </summary>
        public static string[][] enemy;
        public static int[] nowtapscreen;
        public static int[] itemNum;
        public static bool[][] isAnnotation;
        public static string[][] item;
        public static decimal[] itemCost;
        public static int[] itemLimit;
        public static float[][] levelDesign;
        public static float boostTimer = 0f;
        public static float socialSpreadTimer = 0f;

        public static decimal ruikeiProd = 0;
        public static decimal enemyDamage = -1;
        public static float enemyDwell = 999;
        public static float enemyHP = 10;
        public static float enemyHPMAX = 10;
        public static int selectOmoideID = 0;
        public static float SocialSpreadTime = 10;
        public static int ShowingSerifNumMAX = 50;
        public static int showingSerifNum = 0;
        public static float FOOTER_POSITION_Y = 0;

        //--------演出制御
        public static bool isDestroyedBGChange = false;
        public static bool isClearAnim = false;
        public static bool isGameOverAnim = false;
        public static bool isStoryModeAnim = false;
        public static bool isEffectAnim = false;
        public static bool isTouchAnim = false;
        public static bool isCoinGetAnim = false;
        public static bool isNextStageAnim = false;
        public static bool isRetryStageAnim = false;
        public static bool isLoadingAnim = false;

        //--------ポップアップ内データ群
        public static int selectPopupCharaID = 0;
        public static string selectPopupCharaMode = "walk";
        public static int selectPopupCharaType = 0;
        public static int selectPopupItemID = 0;
        public static int selectStoryID = 0;
        public static string selectPopupTapScreenAnim = string.Empty;

        //--------タイマー
        public static float timerEnemyDwell = 0.0f; // 敵が表示され続ける時間

        //--------タップ関連

        /// <summary>
        /// タップゲームの分母
        /// </summary>
        public static int tapGageMax = 10;

        /// <summary>
        /// タップした回数
        /// </summary>
        public static int tapCnt = 0;

        public static int touchID = 0;

        /// <summary>
        /// タップの想定ダメージ
        /// </summary>
        public static decimal touchPower = 1;
        public static bool isTouchClock = false;

        public static Dictionary<int, string> tapUnlockList = new Dictionary<int, string>();

        public static int spAttackID = 1;
        public static decimal prodBoostSpeed = 0;

        //--------敵関連
        public static int enemyID = 0;
        public static int enemyGold = 0;
        public static float enemyScale = 0;
        public static float enemySpeed = 0;
        public static int enemySpriteID = 0;
        public static bool isEnemyAnimLock = false;
        /// <summary>
        /// RegistEnemy fills this table: rows are log entries with the newest at row 0, and columns
        /// are id, status, damage and start time.
        /// </summary>
        public static string[,] enemyLog = new string[4, 4];
        public static bool isEnemyExist = false;
        public static int enemyAppearCheckCnt = 0;
        public static float appearPerSec = 10f;
        public static float dwellTime = 10f;
        public static decimal enemyDamageSum = 0;

        //-------アプリ関連
        public static long resumeTimer = 0;
        public static long oldResumeTimer = 0;
        public static long notificationInterval = 7200;
        public static int WEAPON_INDEX = 0;
        public static int[] cntLookedStory = new int[10];

        public static int storyPage = 0;
        public static int highStoryPage = 0;
        public static int StoryPageMAX = 1;

        public static bool isMesBoxClick = false;
        public static int backgroundID = 1;
        public static int BGM_ID = -1;

        public static int[] enemyIDs = new int[1];

        public static bool isDebug = false;
        public static bool isInit = false;

        public static bool isFinish = false;

        public static int level = 0;
        public static string username = string.Empty;
        public static bool isInputWait = false;
        public static int tpsCnt = 0;
        public static decimal tpsSum = 0;
        public static decimal tpsAve = 0;
        public static decimal uriage = 0;

        public static decimal gageGoal = 0;
        public static int goalCnt = 0;

        public static int rankMax = 50;

        public static int tapscreenLV = 0;
        public static int animRand = 0;

        public static int MAX_FPS = 30;

        public static bool isTutorialShare = false;

        public static bool isEventClickTrigger = false;

        public static int adSerifCnt = 0;

        /// <summary>
        /// Index 0 is an empty suffix. The next entries are the Japanese myriad units, with 万 for
        /// 10^4, 億 for 10^8 and 兆 for 10^12, and the later ones are the game's own names.
        /// </summary>
        public static string[] unit = {
            string.Empty, //0
            "万", //1
            "億", //2
            "兆", //3
            "京", //4
            "垓", //5
            "撃", //6
            "滅", //7
            "醒", //8
            "狂", //9
            "豪", //10
            "皇", //11
            "鬼", //12
            "龍", //13
            "羅", //14
            "仙", //15
            "聖", //16
            "神", //17
            "月", //18
            "星", //19
            "獄", //20
            "天", //21
            "宙", //22
            "幻", //23
            "?", //24
        };

        public static bool isExpBoost = false;
        public static int expCoolTimer = 0;
        public static int expBoostTimer = 0;
        public static int expCoolTime = 3600;
        public static int expBoostTime = 180;
        /// <summary>
        /// ruikeiProd receives the full delta even when prod is clamped below.
        /// </summary>
        public static void AddProd(decimal delta)
        {
            prod += delta;
            ruikeiProd += delta;

            // The peak is updated before the gageGoal clamp. With prod 90, gageGoal 100 and delta
            // 20, highProd becomes 110 while prod ends at 100.
            if (prod > highProd)
            {
                highProd = prod;
            }

            // While gageGoal keeps its initial 0, any positive prod is reset to 0 here.
            if (prod > gageGoal)
            {
                prod = gageGoal;
            }
        }

        /// <summary>
        /// The delta is added as given, so a negative value lowers prod; the result never goes
        /// below zero, and neither ruikeiProd nor highProd changes.
        /// </summary>
        public static void SubProd(decimal delta)
        {
            prod += delta;

            if (prod < 0)
            {
                prod = 0;
            }
        }

        public static void ResetProd()
        {
            prod = 0;
            highProd = 0;
        }

        public static string[] stringSet =
        {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9"
        };

        public static string charSet = "0123456789";
        /// <summary>
        /// This accepts an optional sign, digits with an optional decimal point ending in at least
        /// one digit, and an optional exponent. For example, "-1.5e3" and ".5" match, but "1." does
        /// not.
        /// </summary>
        public static string floatingpointCheckPattern = @"^[-+]?[0-9]*\.?[0-9]+([eE][-+]?[0-9]+)?$";

        public static int homeAnimationID = 0;

        //----------Text
        public static string LANGUAGE_ROOT = "la_JP";

        public static Dictionary<string, string[]> simplePopup;
        public static string[][] goaldata;
        /// <summary>
        /// This stays null until SetLang runs, and GetLang would throw before then.
        /// </summary>
        private static Dictionary<string, string> lang;

        /// <summary>
        /// Replacements run in sequence, so text inserted by an earlier step is scanned by later
        /// ones. For example, "%0% pts" with vals {5} gives "5 pts".
        /// </summary>
        public static string Rep(string str, decimal[] vals = null)
        {
            str = str.Replace("%newline%", System.Environment.NewLine);
            str = str.Replace("%conma%", ",");
            str = str.Replace("%comma%", ",");
            str = str.Replace("%pipe%", "|");
            str = str.Replace("%chip%", string.Empty + User.chip);

            // Each save-data key becomes a %key% token. The key "prod" is an exception: it shows
            // the live App.prod, converted to float and floored, instead of the stored value, and
            // only while save data holds that key.
            foreach (KeyValuePair<string, string> pair in User.CheckData())
            {
                str = str.Replace("%" + pair.Key + "%", pair.Key == "prod" ? string.Empty + Mathf.Floor((float) prod) : pair.Value);
            }
            if (vals != null)
            {
                for(int i = 0; i < vals.Length; i++)
                {
                    str = str.Replace("%" + i + "%", string.Empty + vals[i]);
                }
            }
            return str;
        }

        // 敵の情報を取得してenemyLogに記録する
        public static void RegistEnemy(int id, string status, string damage, string starttime)
        {
            Debug.Log("regist enemy" + System.Environment.NewLine
            + "id:" + id + System.Environment.NewLine
            + "status:" + status + System.Environment.NewLine
            + "starttime:" + starttime + System.Environment.NewLine
            );

            // Rows are copied from the bottom up, 2 to 3, then 1 to 2, then 0 to 1, so no row is
            // overwritten before it is copied. The oldest row 3 is dropped and row 0 is freed.
            for (int i = 2; 0 <= i; i--)
            {
                enemyLog[i + 1, 0] = enemyLog[i, 0];
                enemyLog[i + 1, 1] = enemyLog[i, 1];
                enemyLog[i + 1, 2] = enemyLog[i, 2];
                enemyLog[i + 1, 3] = enemyLog[i, 3];
            }

            // Only this status sets the current enemy; other statuses leave enemyID and
            // isEnemyExist unchanged.
            if (status == "出現中")
            {
                enemyID = id;
                isEnemyExist = true;
            }
            enemyLog[0, 0] = string.Empty + id;
            enemyLog[0, 1] = status;
            enemyLog[0, 2] = damage;
            enemyLog[0, 3] = starttime;
        }

        public static void Init()
        {
            confPath = Application.persistentDataPath + "/" + confFileName;

            Util.texAmountSize = 0;

            // User.Init sets User.language, which SetLang reads next, so this order is required.
            User.Init();
            SetLang();
        }
        
        ///<summary>
        ///多言語化のロード
        ///</summary>
        public static void SetLang()
        {
            // Application.systemLanguage.ToString() yields "Japanese" on Japanese systems; every
            // other language falls back to the English table.
            if (User.language == "Japanese")
            {
                LANGUAGE_ROOT = "la_JP";
            }
            else
            {
                LANGUAGE_ROOT = "la_EN";
            }
            // The asset path repeats the folder name, for example la_JP/la_JP. If the asset is
            // missing, the as-cast gives null and .text throws.
            string txt = (Resources.Load(LANGUAGE_ROOT + "/" + LANGUAGE_ROOT) as TextAsset).text;
            lang = new Dictionary<string, string>();

            string[] lineArray = txt.Replace("\r", string.Empty).Split("\n" [0]);
            foreach (string lineStr in lineArray)
            {
                // Commas split the fields and only the second field is kept, so a value can show a
                // comma only as the %comma% token that Rep expands. A non-empty line with no comma
                // throws on [1].
                string[] sliceArray = lineStr.Split("," [0]);
                string key = sliceArray [0];
                if (key == string.Empty)
                {
                    continue;
                }
                // Add throws ArgumentException on a duplicate key, which stops loading the rest of
                // the file.
                lang.Add(key, sliceArray [1]);
            }
        }

        /// <summary>
        /// A missing key yields an empty string; isVeilLog only suppresses the log line.
        /// </summary>
        public static string GetLang(string key, bool isVeilLog = false)
        {
            if (lang.ContainsKey(key))
            {
                return lang [key];
            }

            if (!isVeilLog)
                Debug.Log("Failed Get Lang:" + key);

            return string.Empty;
        }
    }
}
