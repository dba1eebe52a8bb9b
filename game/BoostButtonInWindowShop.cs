/*
 * Every frame, disables the attached button while prodBoostSpeed is above 1, and enables it
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoostButtonInWindowShop : MonoBehaviour {

    Button uibutton;

    /// <summary>
    /// The Button is fetched lazily on the first Update and then reused.
    /// </summary>
    void Init(){
        if(uibutton == null)
        {
            uibutton = GetComponent<Button>();
        }
    }

	void Update () {
        Init();

        //ボタン操作(ブースター率)
        if(VelriNex.App.prodBoostSpeed > 1){
            uibutton.interactable = false;
        }else{
            uibutton.interactable = true;
        }
    }
}
