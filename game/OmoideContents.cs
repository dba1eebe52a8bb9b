/*
 * Builds one icon button per App.omoide entry in the RowOmoide container and keeps a copy of the
 * values. Each frame it redraws only the entries whose value has changed.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using VelriNex;

public class OmoideContents : MonoBehaviour
{
	Dictionary<string, GameObject> obj;

	/// <summary>
	/// Snapshot of App.omoide, used to detect changes.
	/// </summary>
	int[] omoide;

	// Use this for initialization
	void Start()
	{
		obj = new Dictionary<string, GameObject>();
		obj.Add("RowOmoide", transform.FindDeep("RowOmoide").gameObject);

		omoide = new int[App.omoide.Length];
		for (int i = 0; i < omoide.Length - 1; i++) {
			Util.CreateGameObject("Prefab/StatusImage", "Row" + (i + 1), obj["RowOmoide"].transform);
            omoide[i] = App.omoide[i];
            UpdateOmoide(i);
		}

	}

	// Update is called once per frame
	void Update()
	{
        if (App.isFinish) return;
		for (int i = 0; i < omoide.Length - 1; i++) {
			if (omoide[i] == App.omoide[i]) continue;
			omoide[i] = App.omoide[i];
			UpdateOmoide(i);
		}
	}

	void UpdateOmoide(int n)
	{
		if (n >= omoide.Length || n < 0) return;

		// Row objects and icon paths are 1-based, so index 0 maps to Row1 and event_icon1.
		n = n + 1;
		Image rctImg = obj["RowOmoide"].FindDeep("Row" + n).GetComponent<Image>();
        Button btn = obj["RowOmoide"].FindDeep("Row" + n).GetComponent<Button>();
        // The listener is added only when the button has no persistent listeners. It captures the
        // 1-based n as the selected ID before opening the popup.
        if (btn.onClick.GetPersistentEventCount() == 0) {
            btn.onClick.AddListener(() => {
                App.selectOmoideID = n;
                Util.CreatePopup("Prefab/OmoidePopup", "OmoidePopup");
            });
        }
        // A value of 0 or more shows the icon and enables the button. A negative value clears the
        // icon and disables the button.
        if (omoide[n - 1] >= 0) {
			rctImg.sprite = Resources.Load<Sprite>("Image/event_icon/event_icon" + n);
            btn.enabled = true;
        }
		else {
			rctImg.sprite = null;
            btn.enabled = false;
        }
    }
}
