/*
 * Provides a Unity test console for the HTTP network layer. Inspector fields hold the network
 * component, two UI texts, and sample values for play, gold and character records. Log lines go to
 * a UI Text, newest first. Each private callback writes either the error string it receives or a
 * success line to that console.
 */
using UnityEngine;
using UnityEngine.UI;
using static GameNetworkProtocol;

public class GameHttpNetworkTest : MonoBehaviour
{
    public GameHttpNetwork vNetwork = null;
    public Text vConsoleText = null;
    public Text vAirplaneModeText = null;

    public string vAirplaneModeOnText = "Airplane Mode On";
    public string vAirplaneModeOffText = "Airplane Mode Off";

    public bool vIsLoginOnStart = true;
    public string vLoginTag = "test login";
    public int vRecordPlayCharacterCode = 11;
    public int vRecordHeight = 9991;
    public int vBestHeight = 9991;
    public int vRecordSkillACount = 9992;
    public int vRecordSkillBCount = 9993;
    public int vRecordTotalRanking = 9994;
    public int vRewardGold = 9995;
    public int vResultGold = 9996;
    public string vPlayLogTag = "test";
    public string vUsnText = null;
    public PlayEndType vPlayEndType;

    public int vChangeGold = 8888;
    public int vChangeGoldFinal = 88888;
    public GoldChangeType vGoldChangeType = GoldChangeType.EventGift;
    public string vGoldLogTag = "test";

    public int vChangeCharacter = 21;
    public int vChangeCharacterGold = 7777;
    public int vChangeCharacterGoldFinal = 77777;
    public CharacterChangeType vCharacterChangeType = CharacterChangeType.EventGift;
    public string vCharacterLogTag = "test";

    public string vBribevelLoginId = "6490337";

    /// <summary>
    /// Reports each missing inspector reference through Logger but does not disable the component,
    /// so later calls still run with a null field.
    /// </summary>
    void Awake()
    {
        if (vNetwork == null)
        {
            Logger.LogError("vNetwork is empty - " + this);
        }

        if (vConsoleText == null)
        {
            Logger.LogError("vConsoleText is empty - " + this);
        }

        if (vAirplaneModeText == null)
        {
            Logger.LogError("vAirplaneModeText is empty - " + this);
        }
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    public void ClearLog()
    {
        vConsoleText.text = string.Empty;
    }

    /// <summary>
    /// Prepends rather than appends, so the newest line is always at the top; a null console text
    /// silently drops the message.
    /// </summary>
    public void AddLog(string pLogString)
    {
        if (vConsoleText != null)
        {
            vConsoleText.text = "> " + pLogString + "\n" + vConsoleText.text;
        }
    }

    /// <summary>
    /// Only writes the request and vRecordHeight to the console.
    /// </summary>
    public void Request_RecordCharacter()
    {
        AddLog("request RecordCharacter: " + vRecordHeight);
    }

    /// <summary>
    /// A non-empty pError means failure and is shown as is; on success the connector's URL is
    /// shown, and pLoginId is not used.
    /// </summary>
    private void _OnLogin(string pError, int pLoginId)
    {
        if (!string.IsNullOrEmpty(pError))
        {
            AddLog(pError);
        }
        else
        {
            AddLog("connect to server: " + vNetwork.vHttpConnector.aUrl);
        }
    }

    private void _OnBribevelLogin(string pError)
    {
        if (!string.IsNullOrEmpty(pError))
        {
            AddLog(pError);
        }
        else
        {
            AddLog("ok");
        }
    }

    private void _OnRecordPlay(string pError)
    {
        if (!string.IsNullOrEmpty(pError))
        {
            AddLog(pError);
        }
        else
        {
            AddLog("ok");
        }
    }

    private void _OnRecordGold(string pError)
    {
        if (!string.IsNullOrEmpty(pError))
        {
            AddLog(pError);
        }
        else
        {
            AddLog("ok");
        }
    }
}
