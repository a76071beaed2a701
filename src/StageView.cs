/*
 * Positions the stage camera. UpdateScrollView follows a target height in the given scroll
 * direction and passes a smoothed height to the map's scroll layers and to each object in
 * vScrollObjects. SetEventCamera and ResetEventCamera start coroutines that move
 * mEventCameraFactor between 0 and 1. Update then places the camera between the saved scroll pose
 * and an event pose by that factor. While the factor is above 0, scrolling updates only the saved
 * pose, which the reset writes back. ScaleView shifts the view on screens narrower than
 * vBaseAspectRatio.
 */
using System.Collections;
using UnityEngine;
using UMath = UnityEngine.Mathf;
using Slate;

//======================================================================================================
/*
	* 게임 화면을 처리하는 클래스다.
	
	카메라를 오브젝트를 처리한다.
*///==============================================================================================
public class StageView : MonoBehaviour
{
    public Stage vStage;
    public StageScrollCamera vScrollCamera;
    public float vControlViewHeightOffset;

    public Transform[] vScrollObjects;
	
	public float vPlatformScrollViewOffset		= 1.6f;
	public float vViewAreaTopOffset				= 1.0f;
	public float vViewAreaBottomOffset			= -1.0f;
	/// <summary>
	/// Holds one offset per block layer; Awake logs an error if the length differs from
	/// GameConfig's block layer count.
	/// </summary>
	public float[] vLayerScrollViewOffsets		= { 1.6f, 0f, 3.0f };
	public float vScrollViewApproachSpeed		= 0.5f;
	public float vBaseAspectRatio				= 0.5625f;
	public float vScaleAspectRatio				= 0.5f;
	public Vector3 vScalePositionOffset			= new Vector3(0f, 0.14f, -0.35f);

    public StageFading vPlayerSkillFading;
    public StageFading vOpponentSkillFading;
    public enum FadingScreen
    {
        PlayerSkill,
        OpponentSkill
    }
    public StageFading vTopLight;

    public Transform[] vStaticDepthObjects;
	
	public DirectorCameraManager		vDirectorCameraManager;
	public ShakeObject					vGameCameraShakeObject;
	public ShakeObject					vDirectorCameraShakeObject;
	public GameObject					vCameraModule;
    
    
	public Camera 						aMainCamera	{ get; private set; }
    public Camera aBackgroundCamera { get; private set; }
	public Transform					aCameraTransform	{ get; private set; }
	
    /// <summary>
    /// Camera height at Awake; while no event camera is blended in, scrolling never moves the
    /// camera below it.
    /// </summary>
    public float aScrollHeight { get; private set; }
    public float aViewAreaTop { get; private set; }
    public float aViewAreaBottom { get; private set; }
    public bool aIsFadeOut { get; private set; }
	
	private float						mLastUpdateViewY;
	private Vector3						mActiveCameraPosition;
	private Quaternion					mActiveCameraRotation;
	private Vector3						mEventCameraPosition;
	private Quaternion					mEventCameraRotation;
	private Transform					mEventCameraParent;
	private Transform					mEventCameraPositionRoot;
	private Transform					mEventCameraDirectionRoot;
	/// <summary>
	/// Blend weight of the event camera: 0 means the scroll pose owns the transform, and 1 means
	/// the event pose is applied fully.
	/// </summary>
	private float						mEventCameraFactor;
	
	/// <summary>
	/// World z of each static-depth object captured in Awake, so ScaleView can restore it after
	/// moving this object.
	/// </summary>
	private float[]						mStaticDepthObjectDepths;

	/*************************************************************************/
	/*!
		@brief        	스크롤 방향
	*/
	/**************************************************************************/
	public enum ScrollDirection
	{		
		Up,				//!< 상
		Down			//!< 하
	}

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    void Awake()
    {
        // 참조 객체의 유효성을 검사한다.
        if (null == vStage)
        {
            Logger.LogError("vStage is empty - " + this);
        }

        if (null == vScrollCamera)
        {
            Logger.LogError("vScrollCamera is empty - " + this);
        }

		if(vLayerScrollViewOffsets.Length != GameConfig.get.aBlockLayerCount)
		{
			Logger.LogError("vLayerScrollViewOffsets.Length mismatch - " + this);
		}
        
        if (null == vPlayerSkillFading)
        {
            Logger.LogError("vPlayerSkillFading is empty - " + this);
        }

        if (null == vOpponentSkillFading)
        {
            Logger.LogError("vOpponentSkillFading is empty - " + this);
        }
        
        vPlayerSkillFading.gameObject.SetActive(false);
        vOpponentSkillFading.gameObject.SetActive(false);
		
		if(null == vDirectorCameraManager)
		{
			Logger.LogError("vDirectorCameraManager is empty - " + this);
		}
		
		if(null == vGameCameraShakeObject)
		{
			Logger.LogError("vGameCameraShakeObject is empty - " + this);
		}
		
		if(null == vDirectorCameraShakeObject)
		{
			Logger.LogError("vDirectorCameraShakeObject is empty - " + this);
		}
		
		if(null == vCameraModule)
		{
			Logger.LogError("vCameraModule is empty - " + this);
		}
        
		if (null == vTopLight)
		{
			Logger.LogError("vTopLight is empty - " + this);
		}

        // 카메라의 초기값을 설정한다.
        vScrollCamera.ValidateTransform();
        aScrollHeight = vScrollCamera.aTransform.position.y;
		// The tiny offset makes the first UpdateScrollView see a changed height and push the
		// scroll state once.
		mLastUpdateViewY = aScrollHeight + 0.0001f;
        aIsFadeOut = false;
		
		mStaticDepthObjectDepths = new float[vStaticDepthObjects.Length];
		
		for(int i = 0; i < vStaticDepthObjects.Length; ++i)
		{
			if(null != vStaticDepthObjects[i])
			{
				mStaticDepthObjectDepths[i] = vStaticDepthObjects[i].position.z;
			}
		}
		
		SelectScrollCamera();
		_UpdateViewArea();
    }
	
	void Start()
	{
		ScaleView();
	}

	/// <summary>
	/// Update is called once per frame.
	/// </summary>
	void Update()
	{
		// With no event blend there is nothing to interpolate, because UpdateScrollView moves the
		// transform directly.
		if(0f == mEventCameraFactor)
        {
            return;
        }
		
		// The position root is taken relative to the parent and then turned by the inverse of the
		// parent's rotation, so the event pose ignores how the parent is currently rotated.
		Quaternion lInverseRotation = Quaternion.Inverse(mEventCameraParent.rotation);
		Vector3 lRelativePosition = mEventCameraPositionRoot.position - mEventCameraParent.position;
		
		mEventCameraPosition = mEventCameraParent.position + lInverseRotation * lRelativePosition;

		Quaternion	lDirectionRotation	= Quaternion.LookRotation(mEventCameraDirectionRoot.position -
				mEventCameraPositionRoot.position);
		mEventCameraRotation	= lInverseRotation * lDirectionRotation;
        
        // 보간값이 지정되있지 않을 경우 최대값으로 설정한다   
		if(1f == mEventCameraFactor)
		{
			aCameraTransform.position = mEventCameraPosition;
			aCameraTransform.rotation = mEventCameraRotation;
		}
        else
        {
			// Between 0 and 1 the camera is interpolated from the saved scroll pose; a factor of
			// 0.25 puts it a quarter of the way to the event position.
			aCameraTransform.position = Vector3.Lerp(mActiveCameraPosition,
					mEventCameraPosition, mEventCameraFactor);
			aCameraTransform.rotation = Quaternion.Slerp(mActiveCameraRotation,
					mEventCameraRotation, mEventCameraFactor);
        }
    }
	
	public void ScaleView()
	{
		float lAspect = (float)Screen.width / (float)Screen.height;
		
		if(lAspect >= vBaseAspectRatio)
		{
			return;
		}
		
		// Gives 0 at the base ratio and 1 at vScaleAspectRatio; with the defaults, an aspect of
		// 0.53125 gives (0.5625 − 0.53125) / 0.0625 = 0.5. Vector3.Lerp clamps, so narrower
		// screens still get the full offset.
		float lLerpFactor = (vBaseAspectRatio - lAspect) / (vBaseAspectRatio - vScaleAspectRatio);
		Logger.Log("lLerpFactor=" + lLerpFactor);
		
		Vector3 lOffset = Vector3.Lerp(Vector3.zero, vScalePositionOffset, lLerpFactor);
		// The static-depth objects then get their Awake world z back, so this shift cannot change
		// their depth.
		transform.localPosition += lOffset;
		
		for(int i = 0; i < vStaticDepthObjects.Length; ++i)
		{
			if(null != vStaticDepthObjects[i])
			{
				Vector3 lPosition = vStaticDepthObjects[i].position;
				lPosition.z = mStaticDepthObjectDepths[i];
				vStaticDepthObjects[i].position = lPosition;
			}
		}
		
		vDirectorCameraManager.aEventCameraOffset = lOffset;
	}
	
    /// <summary>
    /// 화면 카메라를 지정한다.
    /// </summary>
	public void SelectScrollCamera()
    {
        aMainCamera = vScrollCamera.vMainCamera;
        aCameraTransform = vScrollCamera.transform;
        mActiveCameraPosition = aCameraTransform.position;
		mActiveCameraRotation = aCameraTransform.rotation;
		mEventCameraPosition = mActiveCameraPosition;
		mEventCameraRotation = mActiveCameraRotation;
		mEventCameraFactor = 0f;
        aBackgroundCamera = vScrollCamera.vBackgroundCamera;
    }
	
	public void UpdateScrollView(float pUpdateViewY, ScrollDirection pScrollDirection,
			bool pIsReset)
	{
        float lCameraPositionY = pUpdateViewY;

		// With no event blend, the camera moves only if it lags the target in the scroll
		// direction, or on reset. For example, with an offset of 2, a target of 10 and the camera
		// at 11 scrolling Up, 11 < 12, so y becomes 12 if aScrollHeight is lower.
		if(0f == mEventCameraFactor)
        {
			if((ScrollDirection.Up == pScrollDirection &&
					aCameraTransform.position.y < lCameraPositionY + vControlViewHeightOffset) ||
					(ScrollDirection.Down == pScrollDirection &&
					aCameraTransform.position.y > lCameraPositionY + vControlViewHeightOffset) ||
					pIsReset)
			{
				Vector3 lPosition = aCameraTransform.position;
				lPosition.y = UMath.Max(lCameraPositionY + vControlViewHeightOffset, aScrollHeight);
				aCameraTransform.position = lPosition;
			}
	
			mActiveCameraPosition = aCameraTransform.position;
		}
		else if(mActiveCameraPosition.y < lCameraPositionY +
				vControlViewHeightOffset || pIsReset)
		{
			// During an event blend, only the saved pose moves, and only upward or on reset, so
			// after ResetEventCamera the camera returns at a current height.
			Vector3 lPosition = mActiveCameraPosition;
			lPosition.y = lCameraPositionY + vControlViewHeightOffset;
			mActiveCameraPosition = lPosition;
        }
		
        _UpdateViewArea();
		
		// Skips the work when the height is unchanged, but keeps updating while the viewed
		// player's map reports aIsConstructed.
		if(mLastUpdateViewY == mActiveCameraPosition.y &&
				!vStage.aViewPlayer.aJumpRoom.aMap.aIsConstructed)
		{
			return;
		}

		// Time.timeScale is the lerp weight: at 1 the height jumps to the camera y, at 0.5 it
		// closes half the gap per call, and at 0 it stays where it is.
		mLastUpdateViewY = UMath.Lerp(mLastUpdateViewY, mActiveCameraPosition.y, Time.timeScale);

		vStage.vMap.UpdateScroll(mLastUpdateViewY, vPlatformScrollViewOffset,
				vLayerScrollViewOffsets);
		
		for(int i = 0; i < vScrollObjects.Length; ++i)
		{
			Vector3 lPosition = vScrollObjects[i].position;
			lPosition.y = mLastUpdateViewY;
			vScrollObjects[i].position = lPosition;
		}
	}
	
	public void SetEventCamera(Transform pEventCameraParent, Transform pPositionRoot,
			Transform pDirectionRoot, float pSetTime)
	{
		StartCoroutine(_SetEventCamera(pEventCameraParent, pPositionRoot, pDirectionRoot,
				pSetTime));
	}
	
	public void ResetEventCamera(float pResetTime)
	{
		StartCoroutine(_ResetEventCamera(pResetTime));
	}
	
	public void Shake()
	{
		if(vGameCameraShakeObject.gameObject.activeInHierarchy)
		{
			vGameCameraShakeObject.Shake();
		}
		else if(vDirectorCameraShakeObject.gameObject.activeInHierarchy)
		{
			vDirectorCameraShakeObject.Shake();
		}
	}
	
	IEnumerator _SetEventCamera(Transform pEventCameraParent, Transform pEventCameraPositionRoot,
			Transform pEventCameraDirectionRoot, float pSetTime)
	{
		mEventCameraParent = pEventCameraParent;
		mEventCameraPositionRoot = pEventCameraPositionRoot;
		mEventCameraDirectionRoot = pEventCameraDirectionRoot;
		
		// The timer starts at one frame's delta, so the first factor is already above 0; if
		// pSetTime is no longer than a frame, the factor goes straight to 1.
		for(float lSetTimer = Time.deltaTime; lSetTimer < pSetTime; lSetTimer += Time.deltaTime)
		{
			mEventCameraFactor = lSetTimer / pSetTime;
	
			yield return null;
		}
		
		mEventCameraFactor = 1f;
	}
	
	IEnumerator _ResetEventCamera(float pResetTime)
	{
		for(float lResetTimer = Time.deltaTime; lResetTimer < pResetTime; lResetTimer += Time.deltaTime)
		{
			mEventCameraFactor = 1f - (lResetTimer / pResetTime);
	
			yield return null;
		}
		
		// Once the factor is 0, Update stops moving the transform, so the saved scroll pose is
		// written back here.
		mEventCameraFactor = 0f;
		aCameraTransform.position = mActiveCameraPosition;
		aCameraTransform.rotation = mActiveCameraRotation;
	}

    /// <summary>
    /// 화면 영역을 갱신 시킨다.
    /// </summary>
    private void _UpdateViewArea()
    {
        // Top and bottom follow the camera's current y plus fixed offsets; with the defaults, a
        // camera at 10 spans 9 to 11.
        aViewAreaTop = aCameraTransform.position.y + vViewAreaTopOffset;
        aViewAreaBottom = aCameraTransform.position.y + vViewAreaBottomOffset;
    }
}
