using System;
using System.Collections;
using UnityEngine;
using VelriNex;

/// <summary>
/// Pays for shop purchases with chips through ServerManager.SubChip and applies what was bought.
/// </summary>
public class InputManager : MonoBehaviour
{
    public static InputManager instance;

    public enum GrowCategory
    {
        Weapon
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Weapon purchase: on success the weapon count rises by one.
    /// </summary>
    public IEnumerator CostCheck(string[] item, decimal price, GrowCategory category, Action<bool> callback)
    {
        return Pay(price, () => App.itemNum[App.WEAPON_INDEX]++, callback);
    }

    /// <summary>
    /// Boost purchase (category 10): on success the boost runs for the row's TIME seconds at
    /// its SPEED.
    /// </summary>
    public IEnumerator CostCheck(string[] item, decimal price, int category, Action<bool> callback)
    {
        return Pay(price, () => {
            float.TryParse(item[(int)ITEM_CSV.TIME], out App.boostTimer);
            decimal.TryParse(item[(int)ITEM_CSV.SPEED], out App.prodBoostSpeed);
        }, callback);
    }

    // Pays the price in chips through the server; paid runs only when the payment went through.
    IEnumerator Pay(decimal price, Action paid, Action<bool> callback)
    {
        yield return StartCoroutine(ServerManager.instance.SubChip(res => {
            if (res)
            {
                paid();
            }
            callback(res);
        }, (int)price));
    }
}
