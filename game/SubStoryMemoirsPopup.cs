/*
 * Fills the popup text with the selected story's lines, each followed by a blank line. It destroys
 * itself when no story is selected (selectStoryID 0 or below), and OnClose clears the selection.
 */
using UnityEngine;

using VelriNex;
using System.Text;

public class SubStoryMemoirsPopup : MonoBehaviour
{
    void Start()
    {
        GameObject textobj = transform.FindDeep("Text").gameObject;
        UnityEngine.UI.Text uitext = textobj.GetComponent< UnityEngine.UI.Text >();

        if (App.selectStoryID <= 0) {
            Destroy(gameObject);
            return;
        }

        var sb = new StringBuilder();
        // The story ID is 1-based, so selectStoryID 2 reads storyTexts[1].
        foreach (string str in App.storyTexts[App.selectStoryID - 1]) {
            sb.Append(str + System.Environment.NewLine + System.Environment.NewLine);
        }

        uitext.text = sb.ToString();
    }

    public void OnClose()
    {
        App.selectStoryID = 0;
        Destroy(gameObject);
    }
}
