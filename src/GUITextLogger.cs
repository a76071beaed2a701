/*
 * Implements ILogger by showing recent messages in a stack of GUIText lines and also sending each
 * one to the Unity console. Start can register the component through Logger.SetInstance, then
 * creates scrollLineCount copies of the prefab as children. Each copy sits guiTextOffset further
 * from guiTextPosition. Every log method shifts each line's text one slot along the array,
 * dropping the oldest, and writes the new message into slot 0. It then passes that text to the
 * matching Debug call. With a line count of zero, nothing is drawn and only the console is used.
 */
using UnityEngine;


public class GUITextLogger : MonoBehaviour, ILogger
{
    public bool globalLogger = true;
    public GUIText guiTextPrefab;
    /// <summary>
    /// Sets the array length in Start, so changing it afterwards has no effect on the lines already
    /// created.
    /// </summary>
    public int scrollLineCount = 40;
    public Vector3 guiTextPosition = Vector3.zero;
    /// <summary>
    /// Slot i is placed at guiTextPosition plus i times this offset. With the default 0.025 and 40
    /// lines, the oldest line sits 0.975 above the newest.
    /// </summary>
    public Vector3 guiTextOffset = new Vector3(0.0f, 0.025f, 0.0f);
    public Vector3 guiTextScale = Vector3.one;
    public TextAnchor guiTextAnchor = TextAnchor.LowerLeft;
    public TextAlignment guiTextAlignment = TextAlignment.Left;

    private GUIText[] mGUITexts;
    
    public void Log(string pLogMessage)
    {
        if (mGUITexts.Length <= 0)
        {
            Debug.Log(pLogMessage);
            return;
        }
        
        // Walks from the end so each slot is overwritten only after its text has moved on. For
        // three lines, [A, B, C] becomes [new, A, B].
        for (int i = mGUITexts.Length - 1; i >= 1; --i)
        {
            mGUITexts[i].text = mGUITexts[i - 1].text;
        }
        mGUITexts[0].text = pLogMessage;
        Debug.Log(mGUITexts[0].text);
    }
    /// <summary>
    /// Formats once into slot 0 and logs that slot's text, so the screen and the console show the
    /// same string.
    /// </summary>
    public void LogFormat(string pLogMessage, params object[] args)
    {
        if (mGUITexts.Length <= 0)
        {
            Debug.Log(string.Format(pLogMessage, args));
            return;
        }

        for (int i = mGUITexts.Length - 1; i >= 1; --i)
        {
            mGUITexts[i].text = mGUITexts[i - 1].text;
        }
        mGUITexts[0].text = string.Format(pLogMessage, args);
        Debug.Log(mGUITexts[0].text);
    }

    public void LogWarning(string pLogMessage)
    {
        if (mGUITexts.Length <= 0)
        {
            Debug.LogWarning(pLogMessage);
            return;
        }

        for (int i = mGUITexts.Length - 1; i >= 1; --i)
        {
            mGUITexts[i].text = mGUITexts[i - 1].text;
        }
        mGUITexts[0].text = pLogMessage;
        Debug.LogWarning(mGUITexts[0].text);
    }
    public void LogWarningFormat(string pLogMessage, params object[] args)
    {
        if (mGUITexts.Length <= 0)
        {
            Debug.LogWarning(string.Format(pLogMessage, args));
            return;
        }

        for (int i = mGUITexts.Length - 1; i >= 1; --i)
        {
            mGUITexts[i].text = mGUITexts[i - 1].text;
        }
        mGUITexts[0].text = string.Format(pLogMessage, args);
        Debug.LogWarning(mGUITexts[0].text);
    }

    public void LogError(string pLogMessage)
    {
        if (mGUITexts.Length <= 0)
        {
            Debug.LogError(pLogMessage);
            return;
        }

        for (int i = mGUITexts.Length - 1; i >= 1; --i)
        {
            mGUITexts[i].text = mGUITexts[i - 1].text;
        }
        mGUITexts[0].text = pLogMessage;
        Debug.LogError(mGUITexts[0].text);
    }
    public void LogErrorFormat(string pLogMessage, params object[] args)
    {
        if (mGUITexts.Length <= 0)
        {
            Debug.LogError(string.Format(pLogMessage, args));
            return;
        }

        for (int i = mGUITexts.Length - 1; i >= 1; --i)
        {
            mGUITexts[i].text = mGUITexts[i - 1].text;
        }
        mGUITexts[0].text = string.Format(pLogMessage, args);
        Debug.LogError(mGUITexts[0].text);
    }

    private void Start()
    {
        if (globalLogger)
            Logger.SetInstance(this);
        
        // The log methods read this array's Length, so they depend on Start having run.
        mGUITexts = new GUIText[scrollLineCount];
        for (int i = 0; i < mGUITexts.Length; ++i)
        {
            // Instantiate returns a plain Object, hence the cast to GameObject.
            GameObject lGUITextObject = GameObject.Instantiate(guiTextPrefab.gameObject) as GameObject;
            lGUITextObject.transform.parent = transform;

            GUIText lGUIText = lGUITextObject.GetComponent<GUIText>();
            // Sets the world position rather than the local one, so the parent's placement does
            // not move the lines.
            lGUIText.transform.position = guiTextPosition + (guiTextOffset * i);
            lGUIText.transform.localScale = guiTextScale;
            lGUIText.anchor = guiTextAnchor;
            lGUIText.alignment = guiTextAlignment;
            mGUITexts[i] = lGUIText;
        }
    }
}
