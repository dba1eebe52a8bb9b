using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using VelriNex;

/// <summary>
/// Shows submit dialogs built under this object. The one button closes the dialog and calls
/// back with true.
/// </summary>
public class DialogManager : MonoBehaviour
{
    public static DialogManager instance;

    // Button label of the next dialog; it goes back to "OK" once shown.
    private string label = "OK";

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Sets the button labels of the next dialog. It has one button, which shows the first.
    /// </summary>
    public void SetLabel(string a, string b, string c)
    {
        label = a;
    }

    public void ShowSubmitDialog(string mes, Action<bool> callback)
    {
        ShowSubmitDialog(string.Empty, mes, callback);
    }

    public void ShowSubmitDialog(string title, string mes, Action<bool> callback)
    {
        Debug.Log("[dialog] " + title + Environment.NewLine + mes + Environment.NewLine + "[" + label + "]");

        GameObject dialog = new GameObject("Dialog");
        dialog.transform.SetParent(transform);
        AddText(dialog.transform, "Title", title, new Vector3(0f, 100f, 0f));
        AddText(dialog.transform, "Message", mes, Vector3.zero);

        GameObject btnObj = new GameObject("Button");
        btnObj.transform.SetParent(dialog.transform);
        btnObj.transform.localPosition = new Vector3(0f, -100f, 0f);
        Button btn = btnObj.AddComponent<Button>();
        AddText(btnObj.transform, "Text", label, Vector3.zero);
        btn.onClick.AddListener(() => {
            Destroy(dialog);
            callback(true);
        });

        label = "OK";
    }

    /// <summary>
    /// Adds chip to the user's chips as the server holds them, sends them back and shows title.
    /// </summary>
    public void AddChip(int chip, string title)
    {
        StartCoroutine(AddChipToServer(chip));
        ShowSubmitDialog(title, b => {});
    }

    IEnumerator AddChipToServer(int chip)
    {
        yield return StartCoroutine(ServerManager.instance.ServerToLocal());
        User.chip += chip;
        yield return StartCoroutine(ServerManager.instance.LocalToServer());
    }

    void AddText(Transform parent, string name, string text, Vector3 pos)
    {
        GameObject obj = new GameObject(name);
        Text uitext = obj.AddComponent<Text>();
        uitext.text = text;
        obj.transform.SetParent(parent);
        obj.transform.localPosition = pos;
    }
}
