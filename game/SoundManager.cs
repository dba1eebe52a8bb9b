/*
 * Plays music and sound effects from one persistent object. Update picks a background track from
 * game state each frame. Play loads clips by path from persistent storage into a shared cache,
 * then passes them to PlayBGM for loops or PlaySE for one-shots. One looping source carries music,
 * three sources share effects and four are created for voices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VelriNex;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    private AudioSource BGMsource;

    /// <summary>
    /// An effect takes the first idle source, so at most three effects play at once.
    /// </summary>
    private AudioSource[] SEsources = new AudioSource[3];
    private AudioSource[] VoiceSources = new AudioSource[4];
    public AudioClip[] BGM;
    public AudioClip[] SE;
    public AudioClip[] Voice;

    int bgmID;


    /// <summary>
    /// Running total of bytes loaded by GetAudioClip.
    /// </summary>
    [System.NonSerialized]
    public static decimal soundAmountSize = 0;

    public SoundVolume volume = new SoundVolume();


    /// <summary>
    /// A null value marks a path whose load is still running.
    /// </summary>
    private static Dictionary<string , AudioClip> clips = new Dictionary<string , AudioClip>();

    void Update(){

        // Priority: an enemy picks 1; otherwise a story animation picks 3 in HomeScene or 2 in
        // StoryModeScene; otherwise 0.
        int oldID = bgmID;
        bgmID = 0;
        if( App.isEnemyExist )
            bgmID = 1;
        else if( App.isStoryModeAnim && App.sceneName == "HomeScene" )
            bgmID = 3;
        else if( App.isStoryModeAnim && App.sceneName == "StoryModeScene" )
            bgmID = 2;

        // A clip played with PlayBGM stays until the game state asks for another track.
        if( BGMsource.clip == BGM[ bgmID ] || ( oldID == bgmID && BGMsource.clip != null ))return;
        BGMsource.Stop();
        BGMsource.clip = BGM[ bgmID ];
        BGMsource.Play();

    }


    public void Play(string path , bool isLoop , bool isOverWrite = false){


        // A cached or loading path is not loaded again unless isOverWrite is set. A request for a
        // path still loading is dropped, not queued.
        if( !isOverWrite && clips.ContainsKey( path )){
            if( clips[ path ] == null){
                Debug.Log("読み込み中:" + path );
            }else{
                if(isLoop){
                    PlayBGM(path);
                }else{
                    PlaySE( path );
                }
            }
            return;
        }
        StartCoroutine( GetAudioClip( path , isLoop ));
    }

    IEnumerator GetAudioClip(string path , bool isLoop)
    {
        // The null placeholder makes later Play calls wait instead of starting a second load.
        if(!clips.ContainsKey(path))clips.Add(path , null);

        using( WWW www = new WWW("file://" + Application.persistentDataPath + "/" + path) ){
            yield return www;
            if( www.error != null){
                Debug.Log( www.error );
                // Removing the entry on error lets a later Play try again.
                clips.Remove(path);
                
            }else{

                soundAmountSize += www.bytesDownloaded;
                // Loaded as a 2D streamed clip and named by its path.
                AudioClip clip = www.GetAudioClip( false , true );
                clip.name = path;
                clips[path] = clip;
                
                if(isLoop){
                    PlayBGM(path);
                }else{
                    PlaySE( path );
                }
            }
        }
    }


    void Awake()
    {
        if(instance != null){
            Destroy(gameObject);
            return;
        }else{
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        
        BGMsource = gameObject.AddComponent<AudioSource>();
        BGMsource.loop = true;

        for(int i = 0 ; i < SEsources.Length ; i++)
            SEsources[i] = gameObject.AddComponent<AudioSource>();

        for(int i = 0 ; i < VoiceSources.Length ; i++)
            VoiceSources[i] = gameObject.AddComponent<AudioSource>();
    }

    public void PlayBGM( string key ){
        // The key must already hold a loaded clip; a missing key throws.
        if( BGMsource.clip == clips[key] )return;
        BGMsource.Stop();
        BGMsource.clip = clips[key];
        BGMsource.Play();
    }

    public void StopBGM(){
        BGMsource.Stop();
        BGMsource.clip = null;
    }

    /// <summary>
    /// If all three sources are busy, the sound is skipped.
    /// </summary>
    public void PlaySE( string key ){

        foreach( AudioSource source in SEsources){
            if(!source.isPlaying){
                source.clip = clips[key];
                source.Play();
                return;
            }
        }

            
    }

    /// <summary>
    /// Same as above, but with a clip from the inspector's SE array by index.
    /// </summary>
    public void PlaySE( int id ){

        foreach( AudioSource source in SEsources){
            if(!source.isPlaying){
                source.clip = SE[id];
                source.Play();
                return;
            }
        }
    }

    public void StopSE(){
        foreach( AudioSource source in SEsources){
            source.Stop();
            source.clip = null;
        }
    }
}

[Serializable]
public class SoundVolume{
    public float BGM = 1;
    public float Voice = 1;
    public float SE = 1;
    public bool Mute = false;

    /// <summary>
    /// Restores full volume and unmutes.
    /// </summary>
    public void Init(){
        BGM = 1;
        Voice = 1;
        SE = 1;
        Mute = false;
    }



}
