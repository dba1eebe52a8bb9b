/*
 * Buys the weapon item. If the owned count has reached its limit, it sends NotBuyAnim to
 * SimplePopup and stops. Otherwise a single click runs InputManager.CostCheck with the item row
 * and cost, and the callback closes the current popup on success or plays NotBuyAnim on failure.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using VelriNex;

public class WeaponBuyButton : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventdata)
    {
        // The stock limit is checked on every click, before the single-click test.
        if (App.itemNum[App.WEAPON_INDEX] >= App.itemLimit[App.WEAPON_INDEX]) {
            GameObject.Find("SimplePopup").SendMessage("NotBuyAnim");
            return;
        }
        string[] weaponParam = App.item[App.WEAPON_INDEX];
        decimal weaponAddGage = 0;
        decimal.TryParse(weaponParam[(int)ITEM_CSV.COST], out weaponAddGage);

        if (eventdata.clickCount == 1) {
            StartCoroutine(InputManager.instance.CostCheck(
                weaponParam,
                App.itemCost[App.WEAPON_INDEX],
                InputManager.GrowCategory.Weapon,
                delegate(bool res)
                {
                    if (res) {
                        Destroy(App.nowPopupObj);
                    } else {
                        GameObject.Find("SimplePopup").SendMessage("NotBuyAnim");
                        Debug.Log("購入できませんでした.");
                    }
                }));
        }
    }
}
