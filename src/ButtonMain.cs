using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Swaps button sprites on hover, press and disable, and sets the Animator "isPress" bool when the
/// controller has that parameter.
/// </summary>
[RequireComponent(typeof(Button))]
public class ButtonMain : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    public bool aHasPressedParameter { get; private set; }
    public bool aFindPressedParameter { get; private set; }
    private Animator vButtonAnim = null;
    public Button vButton = null;
    public UnityEngine.UI.Image vTargetButtonImg = null;
    public Shadow textShadow;
    public Outline textOutline;

    public string textColorEnableIndex;                // 버튼이 활성화됐을 때 이펙트 색깔인덱스
    public string textColorDisableIndex;               // 버튼이 비활성화됐을 때 이펙트 색깔인덱스

	public Sprite vNormalImg = null;

	public Sprite vHoverImg = null;

	public Sprite vPressImg = null;

	public Sprite vDisableImg = null;

	public bool vEnabled;

    internal void Awake()
    {
        // The isPress lookup is deferred to the first press or release, once the Animator exists.
        aFindPressedParameter = false;  // 애니메이터에 press 가됐는지 확인
        vButtonAnim = GetComponent<Animator>();
        vButton = gameObject.GetComponent<Button>();
        vEnabled = true;
    }

    private void Update()
    {
        if (vButton == null)
            return;

        // Update polls Button.enabled, not interactable, and reapplies the enabled or disabled
        // sprite when it changes.
        if (vEnabled != vButton.enabled)
        {
            if (vButton.enabled == true)
            {
                OnButtonEnable();
            }
            else
            {
                OnButtonDisable();
            }
        }
	}

    /// <summary>
    /// 버튼이 활성화 되었을 때 이벤트 (모든 활성화되는 버튼이 사용함)
    /// </summary>
    public void OnButtonEnable()
	{
		// vEnabled only changes when the matching sprite is set. With vNormalImg or vDisableImg
		// missing, the state never syncs and the handler keeps firing each frame.
		if (vNormalImg != null)
		{
            vTargetButtonImg.sprite = vNormalImg;

			vEnabled = true;
		}
	}
	/// <summary>
	/// 버튼이 비활성화 되었을 때 이벤트 (모든 비활성화되는 버튼이 사용함)
	/// </summary>
	public void OnButtonDisable()
	{
		if (vDisableImg != null)
		{
            vTargetButtonImg.sprite = vDisableImg;

			vEnabled = false;
		}
    }

    /// <summary>
    /// 버튼 마우스 버튼 누름 이벤트 (모든 누르는 버튼이 사용함)
    /// </summary>
    /// <param name="eventData"></param>
	public virtual void OnPointerDown(PointerEventData eventData)
    {
		// Pointer events are ignored while the state is disabled, so the disabled sprite is not
		// overwritten.
		if (!vEnabled)
			return;

        if (vPressImg != null)
            vTargetButtonImg.sprite = vPressImg;

        if(!aFindPressedParameter)
            _findButtonAnim();

        if (aHasPressedParameter)
            vButtonAnim.SetBool("isPress", true);
    }

    /// <summary>
    /// 버튼 마우스 버튼 땜 이벤트 (모든 누르는 버튼이 사용함)
    /// </summary>
    /// <param name="eventData"></param>
	public virtual void OnPointerUp(PointerEventData eventData)
    {
		if (!vEnabled)
			return;

		if (vNormalImg != null)
			vTargetButtonImg.sprite = vNormalImg;

        if(!aFindPressedParameter)
            _findButtonAnim();

        if (aHasPressedParameter)
		    vButtonAnim.SetBool ("isPress", false);
    }

    /// <summary>
    /// 버튼 마우스 올림 이벤트 (모든 누르는 버튼이 사용함)
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerEnter(PointerEventData eventData)
    {
		if (!vEnabled)
			return;
        
		if (vHoverImg != null)
			vTargetButtonImg.sprite = vHoverImg;
    }

    /// <summary>
    /// 버튼 마우스 벗어남 이벤트 (모든 누르는 버튼이 사용함)
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerExit(PointerEventData eventData)
    {
        if (!vEnabled)
            return;

		if (vNormalImg != null)
			vTargetButtonImg.sprite = vNormalImg;
    }

    /// <summary>
    /// 버튼의 콜백 이벤트(상속받는 버튼 스크립트에서 오버라이드해서 구현)
    /// </summary>
    protected virtual void ButtonAction() { }

    /// <summary>
    /// 버튼의 눌렸을때 이벤트 (상속받는 버튼 스크립트에서 오버라이드해서 구현)
    /// </summary>
    protected virtual void PointerDownAction() { }

    /// <summary>
    /// 버튼의 눌렀다때졌을 때 이벤트 (상속받는 버튼 스크립트에서 오버라이드해서 구현)
    /// </summary>
    protected virtual void PointerUpAction() { }

    private void _findButtonAnim()
    {
        if(vButtonAnim != null)
        {
            // An uninitialized Animator is marked as searched with no parameter, so "isPress" is
            // never set for this button afterwards.
            if(!vButtonAnim.isInitialized)
            {
                aFindPressedParameter = true;
                return;
            }

            AnimatorControllerParameter[] lParameters = vButtonAnim.parameters;
            foreach(AnimatorControllerParameter lParameter in lParameters)
            {
                if (lParameter.name.Equals("isPress"))
                {
                    aHasPressedParameter = true;
                    break;
                }
            }
        }

        aFindPressedParameter = true;
    }
}
