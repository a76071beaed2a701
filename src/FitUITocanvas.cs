/*
 * Caches its own RectTransform on Awake and logs the width and height of canvasRect, which must be
 * assigned before Awake runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class FitUIToCanvas : MonoBehaviour
{
    private RectTransform rect;
    public CanvasScaler canvasScaler;
    public RectTransform canvasRect;

    private void Awake()
    {
        rect = GetComponent<RectTransform>();

        DoFitScale();
    }

    void DoFitScale()
    {
        Rect lRectVal = canvasRect.rect;

        Logger.Log(lRectVal.width);
        Logger.Log(canvasRect.rect.height);
    }
}
