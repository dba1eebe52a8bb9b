/*
 * Gives each MonoBehaviour type T a shared Instance: while the cached field is null, each access
 * searches loaded objects with FindObjectOfType and caches whatever it finds.
 */
using UnityEngine;
using VelriNex;
using LitJson;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour {
    private static T instance;

    public static T Instance
    {
        get {
            if( instance == null )
            {
                instance = (T)FindObjectOfType(typeof(T));
                Debug.Log(typeof(T) + " is nothing");
            }
            return instance; }
    }
}
