/*
 * Keeps the player's chip balance in step with the game server and downloads the config and asset
 * files the game needs. On wake it starts the ad SDK, makes itself the single persistent instance,
 * derives a device password and runs Init, which pulls the balance, downloads the config, waits
 * for it, then fetches a share icon. File downloads run one at a time: Download starts a request
 * in the www field and sets status, and Update polls it each frame, writes the result by data type
 * and sets status back to Stop. Balance syncs first ask the server for the time, then hold the
 * static isLock so only one sync runs at once.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using VelriNex;

public class ServerManager : MonoBehaviour
{
    public static ServerManager instance;

	/// <summary>
	/// Holds only the request started by Download. The coroutines use their own local requests,
	/// which Update never sees.
	/// </summary>
	private WWW www;

    /// <summary>
    /// A ProcStatus value stored as int: Stop when idle, Download while the www field is in flight.
    /// </summary>
    [HideInInspector]
    public int status;

	private string uid = string.Empty;
    private string pass = string.Empty;
    private string device = string.Empty;
    /// <summary>
    /// Last server time text. GetNowTime and GetNowTimeFormat both overwrite it, and the sync and
    /// share-limit code read it.
    /// </summary>
    public string time = string.Empty;

    public string igaworks_appkey = string.Empty;
    public string igaworks_hashkey = string.Empty;

	/// <summary>
	/// Both strings are UTF-8 encoded for the 256-bit key and block sizes set in EncryptRJ256, so
	/// each must encode to exactly 32 bytes.
	/// </summary>
	private string sKey = "REPLACE_WITH_32_CHARACTER_KEY___";
    private string sIV = "REPLACE_WITH_32_CHARACTER_IV____";

	private string filename;
	private string dataType;

	[HideInInspector]
	public float progress;
    /// <summary>
    /// Part number of the current download; Update extracts an archive right away only when this is
    /// 0.
    /// </summary>
    public int splitcnt;

	 public GameObject Splash;
     public GameObject Systems;
     public GameObject GameContents;

	public GameObject AD_IGAWorks;
		
    
    public float waitTimer;
    /// <summary>
    /// Shared by ServerToLocal and LocalToServer; while it is set, a second sync exits at once.
    /// </summary>
    public static bool isLock = false;

    public float waitTime;

    /// <summary>
    /// The SDK calls come before the duplicate check, so they run on every instance that wakes,
    /// including one that is then destroyed.
    /// </summary>
    void Awake()
    {
		//iGAworks SDK start
		IgaworksUnityAOS.IgaworksUnityPluginAOS.InitPlugin();
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.startApplication();
		
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.startSession();

        if(instance != null)
        {
            Destroy(this.gameObject);
            return;
        }else{
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }

	    Splash.SetActive(true);
	    Systems.SetActive(false);
		GameContents.SetActive(false);
        status = (int)ProcStatus.Stop;
        progress = 0;

        uid = SystemInfo.deviceUniqueIdentifier;
        // pass is uid encrypted with the fixed key and IV, so a device always sends the same pass.
        pass = EncryptRJ256(sKey, sIV, uid);
        device = SystemInfo.operatingSystem;

        // The zip folder receives downloaded archives and parts; CreateDirectory leaves existing
        // folders as they are.
        Directory.CreateDirectory( Application.persistentDataPath + "/Img");
        Directory.CreateDirectory( Application.persistentDataPath + "/zip");


        App.Init();

		StartCoroutine(Init());


    }
	
    public IEnumerator Init(){

        yield return StartCoroutine(ServerToLocal());

	    Download( Server.AMS_DOWNLOAD , App.confFileName , "conf" , 5);

        // Download sets status to Download before it returns, since conf has no cache check. This
        // loop therefore waits until Update has written the config or given up on it.
        while( status != (int)ProcStatus.Stop){
            yield return null;
        }
		
	    // The icon is fetched only after the config wait. A failure here is logged, with no
	    // dialog.
	    using( WWW www = new WWW( Server.APP_ROOT + "/screenshot/share_icon.png")){
            yield return www;
            if( www.error != null){
                Debug.Log( Server.APP_ROOT + "/screenshot/share_icon.png" );
                Debug.Log( www.error );
            }else{
                
	            File.WriteAllBytes( Application.persistentDataPath + "/share_icon.png" , www.bytes );
			}
        }

    }

    /// <summary>
    /// Does work only while a Download request is pending; download_complete and Stop both skip the
    /// frame.
    /// </summary>
    void Update()
    {
        if(status == (int)ProcStatus.download_complete || 
			status == (int)ProcStatus.Stop || 
			this.www == null)return;

        //失敗なら
        if(www.error != null){
            
            //デバッグ用リクエスト失敗のログ出力
            Debug.Log("Failed : " + www.error);
            www.Dispose();
            status = (int)ProcStatus.Stop;



            string title = App.Rep(App.GetLang("server_error_title") , null );
            string mes = App.Rep(App.GetLang("server_error_mes") , null );


            if(DialogManager.instance != null)
                DialogManager.instance.ShowSubmitDialog(
                    title , mes , b =>{  }
                );


            // Start-up finishes even when the config fails: SetBind runs and the game objects are
            // shown, so the game opens without a new config file.
            if(dataType == "conf"){
                Server.SetBind();
							App.isInit = true;
				Systems.SetActive(true);
				GameContents.SetActive(true);
            }

                
            
            
            //成功ならば
        }else {

            //ダウンロードの進捗率 進捗
            progress = www.progress;
            // waitTimer counts seconds since Download reset it and is only logged.
            waitTimer += Time.deltaTime;

            // ダウンロード完了判定 進捗
            if (www.isDone)
            {
                Debug.Log(App.Rep("Download Success : filename: " + filename + "%newline%waittime: " + waitTimer , null));
				
				// Config and txt results are saved as text, zip archives and parts as bytes under
				// /zip, and anything else as bytes in the data root.
				if(dataType == "conf"){
	                File.WriteAllText(Application.persistentDataPath + "/" + filename, www.text);
					Debug.Log(www.text);

                    Server.SetBind();
					App.isInit = true;
					Systems.SetActive(true);
					GameContents.SetActive(true);
				}else if(dataType == "txt"){
	                File.WriteAllText(Application.persistentDataPath + "/" + filename, www.text);
				}else if( dataType == "zip"){
                    File.WriteAllBytes(Application.persistentDataPath + "/zip/" + filename, www.bytes);

                    // A split part is only written here; it is not extracted.
                    if( splitcnt == 0 ){
                        Zipper.UnZip( Application.persistentDataPath + "/zip/" + filename );
                    }

                }else{
                    File.WriteAllBytes( Application.persistentDataPath + "/" + filename, www.bytes);
                }

	            
	            // status goes back to Stop only after the file is written, and Init's wait loop
	            // watches for that.
	            www.Dispose();
	            status = (int)ProcStatus.Stop;

                
                
            }
        }

    }

    /// <summary>
    /// Returns false only when a request is already in flight. Otherwise it returns true after
    /// either finding a cached result without any request, or starting a new request.
    /// </summary>
    public bool Download(string url , string name , string type , float wait , int split = 0){
        
        if(status == (int)ProcStatus.Download){
            return false;
        }

        if(type == "conf"){

        }else if(type == "zip"){
            
            // For name foo.zip this checks persistentDataPath/foo, the folder an extraction
            // leaves. If it exists, status becomes download_complete, which Update ignores.
            string p = Application.persistentDataPath + "/" + name.Replace(".zip" , string.Empty);
            

            if(Directory.Exists( p ) ){
                status = (int)ProcStatus.download_complete;
                return true;
            }else{
                // An archive already saved but not yet extracted is unpacked here instead of
                // downloaded again.
                if(File.Exists( Application.persistentDataPath + "/zip/" + name )){
                    status = (int)ProcStatus.Stop;
                    Zipper.UnZip( Application.persistentDataPath + "/zip/" + name );
                    return true;
                }
            }


        }else{
              // Other types are skipped when the file is already in the data root; conf has no
              // such check and is always fetched.
              if( File.Exists( Application.persistentDataPath + "/" + name ) ){
                    status = (int)ProcStatus.Stop;
                    return true;
                }
              
        }
		
        WWWForm form = new WWWForm();
        form.AddField("appname" ,  App.name );
        // Parts are numbered from 1: url X with split 2 becomes X_2.downloadfile, the name
        // Zipper.UnZip looks for. A part already on disk is not fetched again.
        if( type == "zip" && split > 0 ){
            url = string.Format(url + "_{0}.downloadfile" , string.Empty + split);
            name = string.Format(name + "_{0}.downloadfile" , string.Empty + split);
            if( File.Exists( Application.persistentDataPath + "/zip/" + name ) ){
                status = (int)ProcStatus.Stop;
                return true;
            }
        }
	    form.AddField("filename" , name);
	    form.AddField("datatype" , type);
        form.AddField("platform" , "Android");

        www = new WWW(url, form);
        // filename and dataType are stored with the request because Update reads them when it
        // finishes.
        filename = name;
        dataType = type;
        waitTimer = 0;


        status = (int)ProcStatus.Download;
	    progress = 0;

        splitcnt = split;

        return true;

    }

    /// <summary>
    /// Pulls the balance, deducts price locally, then pushes it. If the push fails or returns
    /// without reporting (locked or no time), isUploaded stays false and the price is added back.
    /// Example: chip 100 and price 30 sends 70; on failure chip returns to 100.
    /// </summary>
    public IEnumerator SubChip(Action<bool> callback , int price){
        yield return StartCoroutine(ServerToLocal());

        if(  User.chip >= price){
            User.chip -= price;
            bool isUploaded = false;
            yield return StartCoroutine( LocalToServer( res => isUploaded = res ) );
            if( !isUploaded ) User.chip += price;
            callback(isUploaded);
        }else{
            callback(false);
        }
    }

    public IEnumerator LocalToServer(Action<bool> callback = null)
    {
        
        // The callback's result is ignored; what matters is whether time ends up non-empty.
        yield return StartCoroutine( GetNowTime ( res2 => {} ));
        
        // Leaving here, or at the lock check below, never calls the callback.
        if(time == string.Empty)
            yield break;
        
        if(isLock){
            Debug.Log( "同期がロックされています." );
            yield break;
        }

        isLock = true;

        TapjoyLib.instance.GetTapPoints();

        // The stock is read after a fixed half-second wait following GetTapPoints. It is then
        // moved into the balance and cleared, so each point is added once.
        yield return new WaitForSeconds(0.5f);

        User.chip += App.stockTapPoints;
        Debug.Log("get tapjoy point :" + App.stockTapPoints);
        int tapPoints = App.stockTapPoints;
        App.stockTapPoints = 0;

		// The key combines uid, pass, the server time and a fixed suffix, so it changes with every
		// time value.
		string key = EncryptRJ256(sKey,sIV,uid+pass+ time + "sylaria");
        WWWForm form = new WWWForm();

        form.AddField("uid" , uid);

        form.AddField("pass" , pass);
        form.AddField("time" , time);
        form.AddField("key" , key);
        form.AddField("device" , device);

        form.AddField("chip" , User.chip );

        using (WWW www = new WWW( Server.AMS_LOCAL_TO_SERVER , form )) {
            yield return www;

            //失敗
            if (www.error != null) 
            {
                //処理終わり
                www.Dispose();
                status = (int)ProcStatus.Stop;

                string title = App.Rep(App.GetLang("server_error_title") , null );
                string mes = App.Rep(App.GetLang("server_error_mes") , null );
                DialogManager.instance.ShowSubmitDialog( title , mes , b => {}  );
                
                // On failure the tap points come back out of the balance and return to the stock,
                // so the next sync sends them again.
                User.chip -= tapPoints;
                App.stockTapPoints += tapPoints;
                isLock = false;

                if(callback != null)callback(false);

                yield break;
            }
			
			
            Debug.Log( string.Empty + www.text );

        }
        
        isLock = false;

        if(callback != null)callback(true);
    }


    /// <summary>
    /// Replaces User.chip with the server's count. With isShowRenewInfo set, a rise in the count
    /// shows the chip notice.
    /// </summary>
    public IEnumerator ServerToLocal(bool isShowRenewInfo = false)
    {
        
        yield return StartCoroutine( GetNowTime ( res2 => {} ));
        
        if(time == string.Empty)
            yield break;
        
        if(isLock){
            Debug.Log( "同期がロックされています." );
            yield break;
        }

        isLock = true;
 
        string key = EncryptRJ256(sKey,sIV,uid+pass+ time + "sylaria");

        WWWForm form = new WWWForm();
        


        form.AddField("uid" , uid);
        form.AddField("pass" , pass);
        form.AddField("time" , time);
        form.AddField("key" , key);
        form.AddField("device" , device);

        form.AddField("p" , "0");
        form.AddField("appc" , "0");

        using (WWW www = new WWW( Server.AMS_SERVER_TO_LOCAL , form )) {
            yield return www;

            //失敗
            if (www.error != null) 
            {
                //処理終わり
                www.Dispose();
                status = (int)ProcStatus.Stop;
                
                string title = App.Rep(App.GetLang("server_error_title") , null );
                string mes = App.Rep(App.GetLang("server_error_mes") , null );
                DialogManager.instance.ShowSubmitDialog( title , mes , b => {} );
                
                isLock = false;

                yield break;
            }
            int oldchip = User.chip;
            Debug.Log("---before:" + oldchip);
            // A failed TryParse writes 0 into the out field, so the earlier balance is put back.
            if( !int.TryParse(www.text , out User.chip) ) User.chip = oldchip;
            int newchip = User.chip;
            Debug.Log("---after:" + newchip);
            if( newchip > oldchip && isShowRenewInfo ){
                string title = App.Rep(App.GetLang("chip_get_mes") , null );
                DialogManager.instance.AddChip(0 , title );
            }
        }
        
        isLock = false;
    }

    /// <summary>
    /// Allows at most limitShare_limit shares per period and keeps the count and a time marker in
    /// PlayerPrefs. Both times are formatted with the limitShare_diff pattern and parsed as numbers
    /// so their periods can be compared.
    /// </summary>
    public IEnumerator limitCallShare( Action<bool> callback ){
        yield return StartCoroutine( GetNowTime ( res => {} ));


        if(time == string.Empty){
            Debug.Log("時間取得に失敗.");
            callback(false);
            yield break;
        }

        int nowCallCnt = 0;
        if(PlayerPrefs.HasKey("nowCallCnt"))
            nowCallCnt = PlayerPrefs.GetInt("nowCallCnt");
        
        long nowTime = 0;
        long.TryParse( time , out nowTime );

        long oldTime = 0;
        if(PlayerPrefs.HasKey("oldTime"))
            long.TryParse( PlayerPrefs.GetString("oldTime") , out oldTime );

        int callLimit = 0;
        int.TryParse(Server.GetBind("limitShare_limit") , out callLimit);

        long nowPeriod = 0;
        long oldPeriod = 0;
        long.TryParse(UNIX_EPOCH.AddSeconds( nowTime ).ToString( Server.GetBind("limitShare_diff")) , out nowPeriod );
        long.TryParse(UNIX_EPOCH.AddSeconds( oldTime ).ToString( Server.GetBind("limitShare_diff")) , out oldPeriod );

        // If either period is zero or fails to parse, the call is refused and the count is not
        // saved.
        if( nowPeriod == 0 || oldPeriod == 0 ){
            Debug.Log("データの取得に失敗");
            callback(false);
            yield break;
        }


        Debug.Log("nowPeriod:" + nowPeriod + "/oldPeriod:" + oldPeriod + string.Empty );
        // Once now reaches the marker's period, the count resets. Example: limit 3 and stored
        // count 3; when now formats to a period at or past the marker's, the count restarts at 0
        // and the call passes.
        if( nowPeriod >= oldPeriod ){
          nowCallCnt = 0;
        }

        long dt = 0;
        if(nowCallCnt < callLimit ){
            nowCallCnt += 1;
            callback(true);
            long.TryParse(Server.GetBind("limitShare_diff_time") , out dt);
            // Each allowed call moves the marker to now plus limitShare_diff_time seconds, so the
            // count resets only once the current period reaches the marker's period.
            PlayerPrefs.SetString("oldTime" , string.Empty + (nowTime + dt));
        }else{
            callback(false);
            // The refusal text depends on postboostMode 2 and on la_JP; %next_time% is filled from
            // the marker time.
            if( App.postboostMode == 2 ){
                if( App.LANGUAGE_ROOT == "la_JP" ){
                    DialogManager.instance.ShowSubmitDialog(
                        Server.GetBind("limitShare_SNSBoost_limit_mes_jp").Replace("%next_time%" , UNIX_EPOCH.AddSeconds ( oldTime ).ToString( Server.GetBind("limitShare_next_time_range" ))).Replace("%newline%" , Environment.NewLine) , res => {});
                }else{
                    DialogManager.instance.ShowSubmitDialog(
                        Server.GetBind("limitShare_SNSBoost_limit_mes_en").Replace("%next_time%" , UNIX_EPOCH.AddSeconds ( oldTime ).ToString( Server.GetBind("limitShare_next_time_range" ))).Replace("%newline%" , Environment.NewLine) , res => {});
                }
            }else{
                if( App.LANGUAGE_ROOT == "la_JP" ){
                    DialogManager.instance.ShowSubmitDialog(
                        Server.GetBind("limitShare_limit_mes_jp").Replace("%next_time%" , UNIX_EPOCH.AddSeconds ( oldTime ).ToString( Server.GetBind("limitShare_next_time_range" ))).Replace("%newline%" , Environment.NewLine) , res => {});
                }else{
                    DialogManager.instance.ShowSubmitDialog(
                        Server.GetBind("limitShare_limit_mes_en").Replace("%next_time%" , UNIX_EPOCH.AddSeconds ( oldTime ).ToString( Server.GetBind("limitShare_next_time_range" ))).Replace("%newline%" , Environment.NewLine) , res => {});
                }
            }
        }

        PlayerPrefs.SetInt("nowCallCnt" , nowCallCnt );
    }

    /// <summary>
    /// Leaves time empty on a network error; otherwise it holds the raw response.
    /// </summary>
    public IEnumerator GetNowTimeFormat(){
        
        time = string.Empty;
        using( WWW www = new WWW( Server.AMS_TIMEFORMAT)){
            yield return www;
            
            if( www.error != null){
                yield break;
            }
            
            time = www.text;
			
			
        }
    }

    /// <summary>
    /// The base instant is 09:00 on 1 January 1970 UTC, so each converted server second count falls
    /// nine hours later than plain Unix time.
    /// </summary>
    private static DateTime UNIX_EPOCH = new DateTime( 1970 , 1 , 1 , 9 , 0 , 0 , DateTimeKind.Utc);

    /// <summary>
    /// Calls back true only when the response parses to a positive number, which also goes to
    /// App.resumeTimer while the previous value moves to oldResumeTimer. A non-numeric response
    /// calls back false; a network error returns without calling back. time holds whatever text was
    /// received, and stays empty on error.
    /// </summary>
    public IEnumerator GetNowTime( Action<bool> callback  )
    {
        Debug.Log("GetNowTime");
        time = string.Empty;

        using( WWW www = new WWW( Server.AMS_TIME)){
            yield return www;
            
            if( www.error != null){
                yield break;
            }
            
            time = www.text;
            
            long timer = 0;
                    
            if(long.TryParse( time , out timer) && timer > 0){
                
                App.oldResumeTimer = App.resumeTimer;
                App.resumeTimer = timer;
                
                callback(true);
                yield break;
            }
        }

        callback(false);
    }

    /// <summary>
    /// Pulls before pushing, so the notice compares against the server count and the push then adds
    /// any stocked tap points.
    /// </summary>
    public IEnumerator Renew()
    {
        Debug.Log("仮想通貨データを更新します。");
        yield return StartCoroutine( ServerToLocal(true) );
        yield return StartCoroutine( LocalToServer() );
    }

    /// <summary>
    /// The reward dialog appears after the URL opens and the balance refreshes; an unparsable
    /// popupReviewChip gives 0.
    /// </summary>
    public IEnumerator RenewPopupReviewChip(){
        Application.OpenURL( Server.GetBind("popupReviewURL") );
        
        yield return StartCoroutine( ServerToLocal() );

        int chip = 0;
        int.TryParse( Server.GetBind("popupReviewChip") , out chip );
        string title = App.Rep(App.GetLang("chip_get_mes") , null );
        DialogManager.instance.AddChip(chip , title  );
    }


    /// <summary>
    /// Rijndael with a 256-bit block, CBC mode and zero padding, returned as base64. Because the
    /// key and IV are fixed, the output depends only on the text: a 36-byte input pads to 64 bytes
    /// and comes out as 88 base64 characters.
    /// </summary>
    public static string EncryptRJ256(string prm_key, string prm_iv, string prm_text_to_encrypt){
        
        RijndaelManaged myRijndael = new RijndaelManaged();
        myRijndael.Padding = PaddingMode.Zeros;
        myRijndael.Mode = CipherMode.CBC;
        myRijndael.KeySize = 256;
        myRijndael.BlockSize = 256;
        
        byte[] encrypted;
        
        byte[] toEncryptedArray;
        
        //Set secret key For myRijndael object
        byte[] key = Encoding.UTF8.GetBytes(prm_key);
        byte[] iv = Encoding.UTF8.GetBytes(prm_iv);
        
        ICryptoTransform encryptor = myRijndael.CreateEncryptor(key, iv);
        
        MemoryStream msEncrypt = new MemoryStream();
        CryptoStream csEncrypt = new CryptoStream(  msEncrypt,
                                encryptor, CryptoStreamMode.Write);
                                
        toEncryptedArray = Encoding.UTF8.GetBytes (prm_text_to_encrypt);
        
        csEncrypt.Write(toEncryptedArray, 0, toEncryptedArray.Length);
        csEncrypt.FlushFinalBlock();
        
        encrypted = msEncrypt.ToArray();
        
        return Convert.ToBase64String (encrypted); 
    }

}

/// <summary>
/// download_complete is set only when a zip's extracted folder already exists.
/// </summary>
public enum ProcStatus{
    Stop,
    Download,
    download_complete
}
