/*
 * A Unity component that registers itself in Awake with the game's alarm system as a Button_Enable
 * executor. When ExecuteAlarm receives data whose enable type matches vEnableType, it turns the
 * Button, ButtonMain and PvpButton components on every listed object on or off. The two flags that
 * RegistAlarm sets and OnDestroy clears are what aEnabled and aCanExecute report.
 */
using UnityEngine;
using UnityEngine.UI;
using static GamePlatformProtocol;

public class ButtonAlarmExecutor : MonoBehaviour, IGameAlarmExecutor
{
    /// <summary>
    /// Only alarms whose aEnableType equals this value change vButtons; any other alarm is logged
    /// and ignored.
    /// </summary>
    public ButtonEnableAlarm.E_ENABLE_TYPE vEnableType;
    public GameObject[] vButtons;

    private bool mExecuteEnabled;
    private bool mCanExecute;

    public GameAlarm.ALARM_TYPE aAlarmType { get { return GameAlarm.ALARM_TYPE.Button_Enable; } }
    public bool aEnabled { get { return mExecuteEnabled; } }
    public bool aCanExecute { get { return mCanExecute; } }

    public void ExecuteAlarm(IGameAlarmData pGameAlarmData)
    {
        ButtonEnableAlarm data = pGameAlarmData as ButtonEnableAlarm;
        Logger.Log("ExecuteAlarm button enable alarm - " + data.aEnableType + " -  - enable - " + data.aEnabled + " - " + this);

        if (data.aEnableType != vEnableType)
        {
            Logger.Log("not matched enable type - " + data.aEnableType + " - " + vEnableType + " - " + this);
            return;
        }

        for (int i = 0; i < vButtons.Length; i++)
        {
            GameObject buttonObj = vButtons[i];
            // Null slots in vButtons are skipped, so empty array entries are allowed.
            if (buttonObj == null)
                continue;

            Button button = buttonObj.GetComponent<Button>();
            ButtonMain buttonMain = buttonObj.GetComponent<ButtonMain>();
            PvpButton pvpButton = buttonObj.GetComponent<PvpButton>();

            if (button != null)
            {
                button.enabled = data.aEnabled;
            }
            if(buttonMain != null)
            {
                // A disabled ButtonMain runs no Update, so the sprite of the new state is set here.
                if (data.aEnabled)
                    buttonMain.OnButtonEnable();
                else
                    buttonMain.OnButtonDisable();
                buttonMain.enabled = data.aEnabled;
            }
            if(pvpButton != null)
            {
                //# For Pvp Button
                pvpButton.enabled = data.aEnabled;
            }
        }
    }

    public void RegistAlarm()
    {
        Logger.Log("RegistAlarm -" + this);

        // Both flags become true on registration and false in OnDestroy.
        mExecuteEnabled = true;
        mCanExecute = true;

        GameManager.main.vGameAlarm.RegistExecutor(this);
    }

    // Use this for initialization
    void Awake()
    {
        // Registering here needs GameManager.main and its vGameAlarm to already exist when this
        // component wakes.
        RegistAlarm();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDestroy()
    {
        mExecuteEnabled = false;
        mCanExecute = false;
    }
}
