/*
 * Forwards the touch panel's drag and zoom events to the quarter-view camera set. Handlers are
 * subscribed on enable and removed on disable, so each enable cycle holds exactly one
 * subscription. Clicks are received but do nothing.
 */
using UnityEngine;

/// <summary>
/// Map control.
/// </summary>
public class MapControl : MonoBehaviour
{
    #region instance
    public TouchPanel vTouchPanel;

    public QuaterViewCameraSet vQuaterViewCameraSet;
    #endregion


    #region MonoBehaviour methods
    void Awake()
    {
    }

    void OnEnable()
    {
        if (vTouchPanel == null)
        {
            Logger.LogError("vTouchPanel is empty - " + this);
        }

        if (vQuaterViewCameraSet == null)
        {
            Logger.LogError("vQuaterViewCameraSet is empty - " + this);
        }

        // These five handlers must match the five removed in OnDisable, or re-enabling would add
        // duplicates.
        vTouchPanel.aOnDragStartDelegate += _OnDragStart;
        vTouchPanel.aOnDragMoveDelegate += _OnDragMove;
        vTouchPanel.aOnDragEndDelegate += _OnDragEnd;
        vTouchPanel.aOnClickDelegate += _OnClick;
        vTouchPanel.aOnZoomDelegate += _OnZoom;
    }

    void OnDisable()
    {
        vTouchPanel.aOnDragStartDelegate -= _OnDragStart;
        vTouchPanel.aOnDragMoveDelegate -= _OnDragMove;
        vTouchPanel.aOnDragEndDelegate -= _OnDragEnd;
        vTouchPanel.aOnClickDelegate -= _OnClick;
        vTouchPanel.aOnZoomDelegate -= _OnZoom;
    }

    void _OnDragStart(Plane pDragPlane, Vector2 pDragStartPoint)
    {
        vQuaterViewCameraSet.DragStart(pDragPlane, pDragStartPoint);
    }

    /// <summary>
    /// Every argument, including delay and touch count, is passed on unchanged.
    /// </summary>
    void _OnDragMove(Plane pDragPlane, Vector2 pDragLastPoint, Vector2 pDragMovePoint, float pDragDelay, int pTouchCount)
    {
        vQuaterViewCameraSet.DragMove(pDragPlane, pDragLastPoint, pDragMovePoint, pDragDelay, pTouchCount);
    }

    void _OnDragEnd(Plane pDragPlane, Vector2 pDragEndPoint)
    {
        vQuaterViewCameraSet.DragEnd(pDragPlane, pDragEndPoint);
    }

    /// <summary>
    /// Clicks are received but trigger no action.
    /// </summary>
    void _OnClick(Plane pClickPlane, Vector2 pClickPoint, bool pIsHolded)
    {
    }

    void _OnZoom(Plane pZoomPlane, Vector2 pZoomCenterPoint, float pZoomDelta)
    {
        // The zoom center and delta go straight to the camera set, which decides how to apply
        // them.
        vQuaterViewCameraSet.Zoom(pZoomPlane, pZoomCenterPoint, pZoomDelta);
    }
    #endregion
}
