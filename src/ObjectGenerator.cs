/*
 * Spawns a copy of the prefab wherever a touch-panel click, cast from the main camera, hits the
 * clicked plane, using one fixed Euler rotation, and shows a running count on a label.
 */
using System;
using UnityEngine;

/// <summary>
/// ObjectGenerator
/// </summary>
public class ObjectGenerator : MonoBehaviour
{
    public UILabel vInfoLabel;
    public TouchPanel vTouchPanel;
    public GameObject vObjectPrefab;
    public Vector3 vObjectRotation = new Vector3(0f, 0f, 0f);

    private int mObjectCount;

    void Start()
    {
        if (vInfoLabel == null)
        {
            vInfoLabel = GetComponent<UILabel>();
            if (vInfoLabel == null) Debug.LogError("can't find vInfoLabel - " + this);
        }

        if (vTouchPanel == null) Debug.LogError("vTouchPanel is empty - " + this);
        if (vObjectPrefab == null) Debug.LogError("vObjectPrefab is empty - " + this);

        vTouchPanel.aOnClickDelegate = _OnClick;
        // The count starts at 1, so the label reads 2 after the first spawned object.
        mObjectCount = 1;
    }

    /// <summary>
    /// _OnClick()
    /// </summary>
    void _OnClick(Plane pClickPlane, Vector2 pClickPoint, bool pIsHolded)
    {
        var objectRotation = Quaternion.Euler(vObjectRotation);

        Vector3 touchPoint;
        // Clicks that do not map to a point on the plane spawn nothing and leave the count
        // unchanged.
        if (CameraUtil.GetTouchPosition(Camera.main, pClickPlane, pClickPoint, out touchPoint))
        {
            Instantiate(vObjectPrefab, touchPoint, objectRotation);

            ++mObjectCount;
            vInfoLabel.text = "Object Count : " + mObjectCount;
        }
    }
}
