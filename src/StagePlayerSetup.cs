/*
 * Fills a StagePlayer's references by searching this object's child hierarchy. It runs from Awake
 * in the editor as well, because of ExecuteInEditMode. The animator and effect roots are filled
 * only when they are null, and the renderer array is rebuilt only when its length differs from the
 * count found. Node names are matched against child GameObject names after lowercasing both.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class StagePlayerSetup : MonoBehaviour
{
    public StagePlayer vPlayer;

    /// <summary>
    /// Names of the child nodes used as effect anchors; the match ignores case.
    /// </summary>
    public string vCenterFxNodeName = "PosCenter";
    public string vCenterStackFxNodeName = "PosCenterStack";
    public string vHeadFxNodeName = "PosHead";
    public string vFootsFxNodeName = "PosFoot";
    public string vTrailFxNodeName = "TrailRoot";
    public string vChestFxNodeName = "Bip001 Spine1";

    private void Awake()
    {
        Setup();
    }

    public void Setup()
    {
        vPlayer = GetComponent<StagePlayer>();
        if (vPlayer == null)
        {
            Logger.LogError("can't find vPlayer - " + this);
        }
        
        Transform vTransform = transform;
        // Takes the first Animator found among the descendants; this object itself is not checked.
        if(vPlayer.vAnimator == null)
        {
            vPlayer.vAnimator = _FindChildComponent<Animator>(vTransform);
        }
        
        List<Renderer> vAddRendererList = new List<Renderer>();
        _AddChildComponentList<Renderer>(vTransform, vAddRendererList);
        // Same-length arrays are kept even if they hold different renderers.
        if (vPlayer.vCharacterRenderers.Length != vAddRendererList.Count)
        {
            vPlayer.vCharacterRenderers = new Renderer[vAddRendererList.Count];

            for (int iRenderer = 0; iRenderer < vAddRendererList.Count; ++iRenderer)
            {
                vPlayer.vCharacterRenderers[iRenderer] = vAddRendererList[iRenderer];
            }
        }

        if (vPlayer.vCenterFxRoot == null)
        {
            vPlayer.vCenterFxRoot = _FindChildComponent<Transform>(vTransform, vCenterFxNodeName.ToLower());
        }

        if (vPlayer.vCenterStackFxRoot == null)
        {
            vPlayer.vCenterStackFxRoot = _FindChildComponent<Transform>(vTransform, vCenterStackFxNodeName.ToLower());
        }

        if (vPlayer.vHeadFxRoot == null)
        {
            vPlayer.vHeadFxRoot = _FindChildComponent<Transform>(vTransform, vHeadFxNodeName.ToLower());
        }

        if (vPlayer.vFootsFxRoot == null)
        {
            vPlayer.vFootsFxRoot = _FindChildComponent<Transform>(vTransform, vFootsFxNodeName.ToLower());
        }

        if (vPlayer.vTrailFxRoot == null)
        {
            vPlayer.vTrailFxRoot = _FindChildComponent<Transform>(vTransform, vTrailFxNodeName.ToLower());
        }

        if (vPlayer.vChestFxRoot == null)
        {
            vPlayer.vChestFxRoot = _FindChildComponent<Transform>(vTransform, vChestFxNodeName.ToLower());
        }
    }

    /// <summary>
    /// Depth-first pre-order search: each child is checked, then its subtree, before the next
    /// sibling; the root is not checked. Returns null when nothing matches.
    /// </summary>
    private T_Component _FindChildComponent<T_Component>(Transform pRoot) where T_Component : Component
    {
        foreach (Transform iTransform in pRoot)
        {
            T_Component vFindComponent = iTransform.GetComponent<T_Component>();
            if (vFindComponent != null)
            {
                return vFindComponent;
            }

            vFindComponent = _FindChildComponent<T_Component>(iTransform);
            if (vFindComponent != null)
            {
                return vFindComponent;
            }
        }

        return null;
    }

    /// <summary>
    /// Same order as the overload above, but it returns the first descendant that both has the
    /// component and whose lowercased GameObject name equals pLowerName.
    /// </summary>
    private T_Component _FindChildComponent<T_Component>(Transform pRoot, string pLowerName) where T_Component : Component
    {
        foreach (Transform iTransform in pRoot)
        {
            T_Component vFindComponent = iTransform.GetComponent<T_Component>();
            if (vFindComponent != null)
            {
                if (string.Compare(vFindComponent.gameObject.name.ToLower(), pLowerName) == 0)
                {
                    return vFindComponent;
                }
            }

            vFindComponent = _FindChildComponent<T_Component>(iTransform, pLowerName);
            if (vFindComponent != null)
            {
                if (string.Compare(vFindComponent.gameObject.name.ToLower(), pLowerName) == 0)
                {
                    return vFindComponent;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Appends every matching descendant in depth-first pre-order, excluding the root.
    /// </summary>
    private void _AddChildComponentList<T_Component>(Transform pRoot, List<T_Component> pAddList) where T_Component : Component
    {
        foreach (Transform iTransform in pRoot)
        {
            T_Component vFindComponent = iTransform.GetComponent<T_Component>();
            if (vFindComponent != null)
            {
                pAddList.Add(vFindComponent);
            }

            _AddChildComponentList<T_Component>(iTransform, pAddList);
        }
    }
}
