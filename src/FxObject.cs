/*
 * Drives one effect instance. On Start and on each later re-enable, it starts a per-frame update
 * callback. After vAnimationLength seconds it marks the effect ended, which stops the update loop,
 * and fires the end callback. Callbacks must be assigned before the object starts or is enabled,
 * because coroutines are started only for callbacks present at that moment.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// FxObject
/// </summary>
public class FxObject : MonoBehaviour
{
    public delegate void OnFxEventDelegate(FxObject pFxObject, float pEventValue);
    public delegate void OnFxUpdateDelegate(FxObject pFxObject);
    public delegate void OnFxEndDelegate(FxObject pFxObject);
    public Animation vAnimation;
    public GameObject vMessageObject;
    public float vAnimationLength = 5f;

    private Transform mTransform;
    private bool mIsStarted;
    private bool mIsEnded = false;

    private OnFxEventDelegate mOnFxEventDelegate;
    private OnFxUpdateDelegate mOnFxUpdateDelegate;
    private OnFxEndDelegate mOnFxEndDelegate;

    public Transform aTransform { get { return mTransform; } }
    public OnFxEventDelegate aOnFxEvent { get { return mOnFxEventDelegate; } set { mOnFxEventDelegate = value; } }
    public OnFxUpdateDelegate aOnFxUpdate { get { return mOnFxUpdateDelegate; } set { mOnFxUpdateDelegate = value; } }
    public OnFxEndDelegate aOnFxEnd { get { return mOnFxEndDelegate; } set { mOnFxEndDelegate = value; } }

    void Awake()
    {
        if (vAnimation == null)
        {
            vAnimation = GetComponent<Animation>();
            // The clip length replaces vAnimationLength only when the Animation is found here
            // rather than assigned.
            if (vAnimation != null) vAnimationLength = vAnimation.clip.length;
        }

        mTransform = transform;
    }

    void Start()
    {
        mIsStarted = true;
        _StartFx();
    }

    void OnEnable()
    {
        // On first activation OnEnable runs before Start while mIsStarted is still false, so Start
        // alone launches the effect and it is not started twice.
        if (mIsStarted) _StartFx();
    }

    public void SetEvent(float pEventValue)
    {
        if (mOnFxEventDelegate != null) mOnFxEventDelegate(this, pEventValue);
    }

    void _StartFx()
    {
        mIsEnded = false;
        if (mOnFxUpdateDelegate != null) StartCoroutine(_UpdateFx());
        if (mOnFxEndDelegate != null && vAnimationLength > 0f) StartCoroutine(_EndFx(vAnimationLength));
    }

    IEnumerator _UpdateFx()
    {
        while (true)
        {
            // Without an end callback mIsEnded is never set, so this loop runs until the object is
            // disabled or destroyed.
            if (mIsEnded) yield break;
            if (mOnFxUpdateDelegate != null) mOnFxUpdateDelegate(this);

            yield return null;
        }
    }

    IEnumerator _EndFx(float pEndDelay)
    {
        yield return new WaitForSeconds(pEndDelay);
        mIsEnded = true;
        if (mOnFxEndDelegate != null) mOnFxEndDelegate(this);
    }
}
