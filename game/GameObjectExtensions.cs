using UnityEngine;

/// <summary>
/// Depth-first search of the descendants by name. Inactive descendants and their subtrees are
/// skipped unless includeInactive is set. Returns null when nothing matches.
/// </summary>
public static class GameObjectExtensions
{
    public static GameObject FindDeep(this GameObject self, string name, bool includeInactive = false)
    {
        return self.transform.FindDeep(name, includeInactive);
    }

    public static GameObject FindDeep(this Transform self, string name, bool includeInactive = false)
    {
        for (int i = 0; i < self.childCount; i++)
        {
            Transform child = self.GetChild(i);
            if (!includeInactive && !child.gameObject.activeSelf)
            {
                continue;
            }
            if (child.name == name)
            {
                return child.gameObject;
            }
            GameObject found = child.FindDeep(name, includeInactive);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
