/*
 * Writes lines to a stream writer chosen by integer key; Awake publishes the component in a static
 * field and OnDestroy clears it, and Log returns silently when there is no live instance or no
 * writer for the key.
 */
using System.IO;
using UnityEngine;
using System.Collections.Generic;

public class SyncLogger : MonoBehaviour
{
    private static SyncLogger sMain;

    private Dictionary<int, FileStream> mFileStreamList  = new Dictionary<int, FileStream>();
    private Dictionary<int, StreamWriter> mStreamWriterList = new Dictionary<int, StreamWriter>();

    private void Awake()
    {
        sMain = this;
    }

    private void OnDestroy()
    {
        sMain = null;
    }

    public static void Create()
    {
    }

    public static void Log(int pKey, string pLogMessage)
    {
        if (sMain == null) return;

        if (!sMain.mStreamWriterList.ContainsKey(pKey)) return;
        var wW = sMain.mStreamWriterList[pKey];

        wW.WriteLine(pLogMessage);
        // Flushed per line so each message reaches the stream at once.
        wW.Flush();
    }
}
