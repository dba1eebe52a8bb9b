/*
 * Fills the attached UI Text once with the localized share-popup message. It uses the tutorial
 * variant until "tutorial_complete" is stored.
 */
using UnityEngine;

using VelriNex;

public class SharePopupTextOnTutorial : MonoBehaviour {
    UnityEngine.UI.Text uitext;

    void Start()
    {
        uitext = GetComponent< UnityEngine.UI.Text >();

        if (User.IsUserData("tutorial_complete")) {
            uitext.text = App.Rep(App.GetLang("share_popup_text"));
        } else {
            uitext.text = App.Rep(App.GetLang("share_popup_text_for_tutorial"));
        }
    }
}
