using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SaveProperties
{
    public int money;
    public List<WrestlerSaveData> wrestlerData = new List<WrestlerSaveData>();
    /// <summary>
    /// How many of each item id are owned.
    /// </summary>
    public Dictionary<int, int> items = new Dictionary<int, int>();

    /// <summary>
    /// The item's icon while at least one is owned, otherwise null.
    /// </summary>
    public Sprite GetItemSprite(int id)
    {
        int count;
        if (!items.TryGetValue(id, out count) || count <= 0)
        {
            return null;
        }
        Item item = Database.Instance.GetItem(id);
        return item != null ? item.Icon : null;
    }

    /// <summary>
    /// Spends one owned item; false when none is left.
    /// </summary>
    public bool UseItem(int id)
    {
        int count;
        if (!items.TryGetValue(id, out count) || count <= 0)
        {
            return false;
        }
        items[id] = count - 1;
        return true;
    }
}
