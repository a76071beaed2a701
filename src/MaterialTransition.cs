/*
 * Walks a transform and all its descendants depth-first, handing each Renderer to a
 * MaterialTransitionManager, the global MaterialTransitionManager.main when none is assigned.
 */
using UnityEngine;

/// <summary>
/// MaterialTransition
/// </summary>
public class MaterialTransition : MonoBehaviour
{
    public MaterialTransitionManager vManager;

    void Start()
    {
        if (vManager == null) vManager = MaterialTransitionManager.main;
    }

    void _ApplyTransition(Transform pTransform)
    {
        var renderer = pTransform.gameObject.GetComponent<Renderer>();
        if (renderer != null)
        {
            vManager.TryApplyTransition(renderer);
        }

        foreach (Transform childTransform in pTransform)
        {
            _ApplyTransition(childTransform);
        }
    }
}
