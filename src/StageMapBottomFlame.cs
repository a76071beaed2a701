/*
 * Moves the bottom flame to follow a JumpMapBottomFlame. Each frame its y is the flame's aCoordY
 * in thousandths plus an offset chosen by scroll state. Init binds the flame, places it and
 * subscribes to state changes. The handler shows the object only while the state is not None and
 * sets the offset.
 */
using UnityEngine;

public class StageMapBottomFlame : MonoBehaviour
{
    public StageMap vMap;
    public float vHideCoordYOffset = -10f;

    public Transform aTransform { get; private set; }
    public JumpMapBottomFlame aJumpMapBottomFlame { get; private set; }

    Vector3 mUpdatePosition;
    float mStateCoordYOffset;

    #region Unity API
    void Awake()
    {
        if (vMap == null)
        {
            Logger.Log("vMap is empty - " + this);
        }

        aTransform = transform;
        mUpdatePosition = aTransform.position;
    }

    void Update()
    {
        if (aJumpMapBottomFlame != null)
        {
            // Example: aCoordY 2500 in Hide state with the default offset gives y 2.5 - 10 = -7.5.
            mUpdatePosition.y = ((float)aJumpMapBottomFlame.aCoordY * 0.001f) + mStateCoordYOffset;
            aTransform.position = mUpdatePosition;
        }
    }
	#endregion Unity API

    public void Init(JumpMapBottomFlame pJumpMapBottomFlame)
    {
        aJumpMapBottomFlame = pJumpMapBottomFlame;
        // Init places the flame without the state offset; any offset from an earlier state is
        // applied again from the next Update.
        mUpdatePosition.y = (float)aJumpMapBottomFlame.aCoordY * 0.001f;
        aTransform.position = mUpdatePosition;

        gameObject.SetActive(aJumpMapBottomFlame.aScrollState != JumpMapBottomFlame.ScrollState.None);

        aJumpMapBottomFlame.aOnChangeScrollStateDelegate += _OnChangeScrollState;
    }

    private void _OnChangeScrollState(JumpMapBottomFlame.ScrollState pScrollState)
    {
        bool lIsEnableScroll = (aJumpMapBottomFlame.aScrollState != JumpMapBottomFlame.ScrollState.None);
        if (gameObject.activeInHierarchy != lIsEnableScroll)
        {
            gameObject.SetActive(lIsEnableScroll);
        }

        switch (pScrollState)
        {
            // None keeps the current offset, and the object is inactive in that state.
            case JumpMapBottomFlame.ScrollState.None:
            break;

            case JumpMapBottomFlame.ScrollState.Hide:                
                mStateCoordYOffset = vHideCoordYOffset;
            break;

            case JumpMapBottomFlame.ScrollState.Show:
                mStateCoordYOffset = 0f;
            break;

            case JumpMapBottomFlame.ScrollState.SlowScroll:
                mStateCoordYOffset = 0f;
            break;

            case JumpMapBottomFlame.ScrollState.FastScroll:
                mStateCoordYOffset = 0f;
            break;
        }
    }
}
