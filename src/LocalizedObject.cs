using System.Collections.Generic;
using UnityEngine;

public class LocalizedObject : ScriptableObject
{
    public List<LocalizedItem> items;

    /// <summary>
    /// The text of the item with that id, or null when there is none.
    /// </summary>
    public LocalizedString GetLocalText(int id)
    {
        foreach (LocalizedItem item in items)
        {
            if (item.id == id)
            {
                return item.text;
            }
        }
        return null;
    }
}
