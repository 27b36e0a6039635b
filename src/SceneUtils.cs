using UnityEngine;

public static class SceneUtils
{
    /// <summary>
    /// The first transform under root, inactive ones included, whose tag matches; null if none.
    /// </summary>
    public static Transform GetTransformByTag(Transform root, string tag)
    {
        foreach (Transform child in root.GetComponentsInChildren<Transform>(true))
        {
            if (child.CompareTag(tag))
            {
                return child;
            }
        }
        return null;
    }
}
