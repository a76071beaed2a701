/*
 * Animates one reward token. Init stores the manager, id, target position and settings, shows the
 * child object for the reward type and starts StartSpread. StartSpread pushes the token with a
 * random force and torque and, after a random delay, starts EndSpread. EndSpread freezes the token
 * for fStopTime, then moves it each frame along a Bezier curve from its current position to the
 * target, shrinking it near the end, and reports its id to the manager on arrival.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class RewardEffectItem : MonoBehaviour {

    public GameObject vDisappearEffect;
    public GameObject[] vRewardTypeObj;

    private Rigidbody rb;
    private ConstantForce cf;
    private float fForceMin;
    private float fForceMax;
    private float fDisappearTimeMin;
    private float fDisappearTimeMax;
    private float fV1Power;
    private float fV1Angle;
    private float fV2Power;
    private float fV2Angle;
    private float fRefreshTime;
    private float fAngleMin;
    private float fAngleMax;
    private float fStopTime;

    private Vector3 vTarget;
    private Bezier myBezier;

    private RewardEffectSetupInfo aSetupInfo;
    private int aID;
    private RewardEffect mMgr;

	public void Init(RewardEffect pMgr, int pID, Vector3 pTarget, RewardEffectSetupInfo pSetupInfo, int pType)
    {
        mMgr = pMgr;
        aID = pID;
        vTarget = pTarget;
        aSetupInfo = pSetupInfo;

        if (SceneManager.GetActiveScene().name == "Matching")
        {
            ObjectUtil.ChangeLayersRecursively(this.transform, 15);
        }

        // Both components are expected on the prefab; StartSpread uses them without checks.
        rb = this.GetComponent<Rigidbody>();
        cf = this.GetComponent<ConstantForce>();

        // vRewardTypeObj needs an entry for every type passed in. With the manager's targets and
        // sounds, 0 is gold and 1 is cash.
        vRewardTypeObj[pType].SetActive(true);

        _StartMove();
    }

    /// <summary>
    /// Fires when the manager destroys this token, and also when the whole effect is destroyed with
    /// its children. EffectDestroy ignores ids it no longer holds.
    /// </summary>
    private void OnDestroy()
    {
        mMgr.EffectDestroy(aID);
    }

    void _StartMove()
    {
        StartCoroutine(StartSpread());
    }

    IEnumerator StartSpread()
    {
        // Mathf.Cos and Mathf.Sin take radians, so this value acts as a random angle spanning many
        // turns. The push has length lRandomPower in the x-y plane, e.g. power 10 at angle 0 gives
        // (10, 0).
        float lRandomTheta = Random.Range(0f, 360f);
        float lRandomPower = Random.Range(aSetupInfo.fStartPowerMin, aSetupInfo.fStartPowerMax);

        float lRandomPosX = lRandomPower * Mathf.Cos(lRandomTheta);
        float lRandomPosY = lRandomPower * Mathf.Sin(lRandomTheta);
        float lRandomAngleX = Random.Range(aSetupInfo.fAngleMin, aSetupInfo.fAngleMax);
        float lRandomAngleY = Random.Range(aSetupInfo.fAngleMin, aSetupInfo.fAngleMax);

        Vector3 lRandomTargetVec = new Vector3(lRandomPosX, lRandomPosY);
        Vector3 lRandomAngleVec = new Vector3(lRandomAngleX, lRandomAngleY);

        rb.AddForce(lRandomTargetVec);
        // ConstantForce keeps applying this torque every physics step, so the token spins for the
        // rest of its life.
        cf.torque = lRandomAngleVec;

        float lRandomSec = Random.Range(aSetupInfo.fDisappearTimeMin, aSetupInfo.fDisappearTimeMax);

        yield return new WaitForSeconds(lRandomSec);

        StartCoroutine(EndSpread());
    }

    /// <summary>
    /// Returns an offset, not a position: the direction of vDist, scaled in x and y by fPower and
    /// rotated about z. For vDist (3, 4, 0), power 10 and angle 0 this gives (6, 8, 0). The z of
    /// the normalized direction is left unscaled.
    /// </summary>
    private Vector3 GetPoint(Vector3 vDist, float fPower, Quaternion quat)
    {
        var vec = Vector3.Normalize(vDist);
        vec.x *= fPower;
        vec.y *= fPower;
        vec = quat * vec;
        return vec;
    }

    IEnumerator EndSpread()
    {
        // Turning gravity off and freezing position holds the token still during fStopTime;
        // rotation stays free.
        rb.useGravity= false;
        rb.constraints = RigidbodyConstraints.FreezePosition;

        yield return new WaitForSeconds(aSetupInfo.fStopTime);

        Vector3 lTargetVec = vTarget;
        Vector3 lMyPos = this.transform.position;
        Vector3 lResultPos = lTargetVec - lMyPos;

        // The integer Random.Range excludes its upper bound, so this is 0 or 1. It mirrors both
        // control-point angles to one side or the other.
        int nRandDir = Random.Range(0, 2);

        float lResultDir = -1f;
        if (nRandDir == 1)
        {
            lResultDir = 1f;
        }

        Vector3 v1 = GetPoint(lResultPos, aSetupInfo.fV1Power, Quaternion.Euler(new Vector3(0, 0, aSetupInfo.fV1Angle * lResultDir)));
        Vector3 v2 = GetPoint(lResultPos, aSetupInfo.fV2Power, Quaternion.Euler(new Vector3(0, 0, aSetupInfo.fV2Angle * lResultDir)));
            
        myBezier = new Bezier(lMyPos, v1, v2, lTargetVec);
        
        float t = 0;
        float lDeltaValue = Random.Range(aSetupInfo.fDeltaTimeMin, aSetupInfo.fDeltaTimeMax);
        Vector3 lOriginalScale = this.transform.localScale;
        Vector3 lTargetScale = new Vector3(aSetupInfo.fDeltaScaleTargetSize, aSetupInfo.fDeltaScaleTargetSize, aSetupInfo.fDeltaScaleTargetSize);

        // Positions are written to the transform directly, which the frozen Rigidbody position
        // does not block.
        while (true)
        {
            Vector3 lNowPosVec = myBezier.GetPointAtTime(t);

            this.transform.position = lNowPosVec;

            // t advances with frame time, so speed does not depend on frame rate. With lDeltaValue
            // 0.05, each second adds 0.05 * 40 = 2, so the trip takes about half a second.
            t += lDeltaValue * Time.deltaTime * 40;

            if (t > aSetupInfo.fDeltaScaleStartFactor)
            {
                // Shrinking uses only the part of t past the start factor, e.g. a factor of 0.7 at
                // t = 0.85 gives 0.15 of the way to the target size. Since the loop stops just
                // past t = 1, the last scale is about (1 - factor) of the way there.
                float lFactorVal = t - aSetupInfo.fDeltaScaleStartFactor;
                transform.localScale = Vector3.Lerp(lOriginalScale, lTargetScale, lFactorVal);
            }
            
            // On arrival the disappear effect is shown and the id is reported; the manager then
            // removes and destroys this token.
            if (t > 1)
            {
                if (vDisappearEffect != null)
                {
                    vDisappearEffect.SetActive(true);
                }

                t = 0;
                mMgr.EffectDestroy(aID);

                break;
            }

            yield return null;
        }
    }
}
