/*
 * Shows a distance-to-record label above or below the player. UpdateDistance compares an offset
 * against two thresholds to pick the upper or lower side, writes the absolute distance into that
 * side's label, toggles the direction objects and reparents this object under the matching root.
 * ShowIndicator tracks the shown state so it can skip redundant SetActive calls.
 */
using System.Text;
using UnityEngine;

public class StagePlayerIndicator : MonoBehaviour
{
    public UILabel vUpperDistanceLabel;
    public UILabel vLowerDistanceLabel;

    public GameObject vUpperDirectionObject;
    public GameObject vLowerDirectionObject;

    public Transform vUpperPlayerIndicatorRoot;
    public Transform vLowerPlayerIndicatorRoot;

    /// <summary>
    /// Offsets between these two thresholds show neither side; the defaults make that band -0.1 to
    /// 0.1.
    /// </summary>
    public float vUppderShowDistance = 0.1f;
    public float vLowerShowDistance = -0.1f;

    public Transform aTransform { get; private set; }
    public bool aIsShowIndicator { get; private set; }
    
    private StringBuilder mStringBuilder;

    private void Awake()
    {
        if (vUpperDistanceLabel == null)
        {
            Logger.LogError("vUpperDistanceLabel is empty - " + this);
        }
        if (vLowerDistanceLabel == null)
        {
            Logger.LogError("vLowerDistanceLabel is empty - " + this);
        }
        if (vUpperDirectionObject == null)
        {
            Logger.LogError("vUpperDirectionObject is empty - " + this);
        }
        if (vLowerDirectionObject == null)
        {
            Logger.LogError("vLowerDirectionObject is empty - " + this);
        }
        if (vUpperPlayerIndicatorRoot == null)
        {
            Logger.LogError("vUpperPlayerIndicatorRoot is empty - " + this);
        }
        if (vLowerPlayerIndicatorRoot == null)
        {
            Logger.LogError("vLowerPlayerIndicatorRoot is empty - " + this);
        }

        aTransform = transform;

        // One builder is reused by every _GetDistanceString call.
        mStringBuilder = new StringBuilder();
    }

    public void Init()
    {
        // Forcing false first keeps ShowIndicator(true) from returning early, so the object is
        // activated.
        aIsShowIndicator = false;
        ShowIndicator(true);
    }

    public void UpdateDistance(float pIndicatorDistance, int pRecordDistance)
    {
        // With the defaults, an offset of 0.5 picks the upper side and -0.5 the lower side. A
        // record distance of 0 hides both sides.
        bool vIsShowDistance = pIndicatorDistance > vUppderShowDistance || pIndicatorDistance < vLowerShowDistance;
        if (pRecordDistance == 0)
        {
            vIsShowDistance = false;
        }

        bool vIsShowUpperDistance = vIsShowDistance && pIndicatorDistance > vUppderShowDistance;
        bool vIsShowLowerDistance = vIsShowDistance && pIndicatorDistance < vLowerShowDistance;

        if (vIsShowUpperDistance)
        {
            vUpperDistanceLabel.text = _GetDistanceString(pRecordDistance);
        }
        if (vIsShowLowerDistance)
        {
            vLowerDistanceLabel.text = _GetDistanceString(pRecordDistance);
        }

        if (vUpperDirectionObject.activeInHierarchy != vIsShowUpperDistance)
        {
            vUpperDirectionObject.SetActive(vIsShowUpperDistance);
        }
        if (vLowerDirectionObject.activeInHierarchy != vIsShowLowerDistance)
        {
            vLowerDirectionObject.SetActive(vIsShowLowerDistance);
        }

        // When neither side is shown, the transform keeps whatever parent it had last.
        if (vIsShowUpperDistance)
        {
            aTransform.parent = vUpperPlayerIndicatorRoot;
            aTransform.localPosition = Vector3.zero;
        }
        else if (vIsShowLowerDistance)
        {
            aTransform.parent = vLowerPlayerIndicatorRoot;
            aTransform.localPosition = Vector3.zero;
        }
    }

    public void ShowIndicator(bool pIsShow)
    {
        if (aIsShowIndicator == pIsShow)
        {
            return;
        }

        aIsShowIndicator = pIsShow;

        gameObject.SetActive(pIsShow);
    }

    /// <summary>
    /// -12345 becomes "12,345m". The sign is dropped, and the group separator follows the current
    /// culture.
    /// </summary>
    private string _GetDistanceString(int pRecordDistance)
    {
        mStringBuilder.Length = 0;
        mStringBuilder.Append(Mathf.Abs(pRecordDistance).ToString("#,##0"));
        mStringBuilder.Append("m");
        return mStringBuilder.ToString();
    }
}
