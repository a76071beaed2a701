/*
 * GetActive reports false whenever the object or any ancestor is inactive.
 */
using UnityEngine;

public static class GameObjectExtensions
{
    public static bool GetActive(this GameObject target)
    {
        return target.activeInHierarchy;
    }
}
