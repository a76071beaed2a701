/*
 * Sends form posts through Unity's WWW to aUrl plus a target path from a coroutine, which the
 * caller must run with StartCoroutine. The outcome goes to a callback as a parsed JSON dictionary
 * and an ErrorCode. Each request carries aHttpSeq as a form field and the last cookie the server
 * set. A completed read stores any new cookie, advances aHttpSeq and decodes the body, gunzipping
 * it when the response says so. Failures are reported with a null dictionary: a WWW error as
 * NoServer, no completion within cNetworkTimeOut seconds as NetworkTimeOut, and a body that is not
 * a JSON object as NoResponse.
 */
using UnityEngine;

using Ionic.Zlib;


using System.IO;
using System.Text;
using LibShare;
using System.Collections;

using System.Collections.Generic;

public class HttpConnector : MonoBehaviour
{
    public bool vCompressMode = false;

    /// <summary>
    /// Seconds of accumulated Time.deltaTime, so the wait follows Time.timeScale. At 60 frames per
    /// second it is about 600 frames.
    /// </summary>
    private const float cNetworkTimeOut = 10.0f;

    /// <summary>
    /// Holds the whole SET-COOKIE value of the last response that had one. It is sent back
    /// unchanged on later requests.
    /// </summary>
    private string mCookie;

    public int aHttpSeq { get; set; }
    public string aUrl { get; set; }

    public IEnumerator Request(WWWForm pWWWForm, string pRequestTarget, OnResponseDelegate pOnResponseDelegate)
    {
        // Adds the field to the caller's form object itself, not to a copy.
        pWWWForm.AddField("httpseq", aHttpSeq);

        Dictionary<string, string> lHeader = new Dictionary<string, string>();

        // This only asks for gzip. Decoding follows the response header below, so uncompressed
        // replies still work either way.
        if (vCompressMode)
            lHeader["accept-encoding"] = "gzip";
        if (!string.IsNullOrEmpty(mCookie))
            lHeader["Cookie"] = mCookie;
        using (WWW lWWW = new WWW(aUrl + pRequestTarget, pWWWForm.data, lHeader))
        {
            float lWaitingtime = 0;
            // Polls once per frame until the download finishes, fails, or the timeout is reached.
            while (!lWWW.isDone && lWWW.error == null && lWaitingtime < cNetworkTimeOut)
            {
                lWaitingtime += Time.deltaTime;
                yield return null;
            }

            // The error is checked before the timeout, so a failure reported in the last frame
            // counts as NoServer.
            if (lWWW.error != null)
            {
                Logger.Log("lWWW.error :" + lWWW.error, false);
                if (pOnResponseDelegate != null)
                    pOnResponseDelegate.Invoke(null, ErrorCode.NoServer);

                yield break;
            }

            // Leaving through yield break still disposes the WWW through the using block.
            if (lWaitingtime >= cNetworkTimeOut)
            {
                Logger.Log("network time out", false);
                if (pOnResponseDelegate != null)
                    pOnResponseDelegate.Invoke(null, ErrorCode.NetworkTimeOut);

                yield break;
            }

            if (lWWW.responseHeaders.ContainsKey("SET-COOKIE"))
            {
                mCookie = lWWW.responseHeaders["SET-COOKIE"];
            }

            string lResultText = string.Empty;

            if (lWWW.responseHeaders.ContainsKey("CONTENT-ENCODING") && lWWW.responseHeaders["CONTENT-ENCODING"] == "gzip")
            {
                // Decompresses in 4096-byte chunks into a growing buffer, then decodes the full
                // result as UTF-8.
                MemoryStream lMemStream = new MemoryStream();
                Stream lMemoryStream = new MemoryStream(lWWW.bytes);
                using (Ionic.Zlib.GZipStream unzipper = new Ionic.Zlib.GZipStream(lMemoryStream, Ionic.Zlib.CompressionMode.Decompress))
                {
                    byte[] buffer = new byte[4096];
                    int len;
                    while ((len = unzipper.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        lMemStream.Write(buffer, 0, len);
                    }
                }

                lResultText = Encoding.UTF8.GetString(lMemStream.ToArray());

                lMemStream.Dispose();
                lMemoryStream.Dispose();
            }
            else
            {
                lResultText = lWWW.text;
            }

            Logger.Log(lResultText, false);

            // Advances only after a response has arrived, whether or not the body later parses.
            ++aHttpSeq;
            
            // The as-cast yields null for a JSON array or a plain value, which then leads to
            // NoResponse.
            Dictionary<string, object> lDeserializedResponseData = LibShare.Json.Deserialize(lResultText) as Dictionary<string, object>;
            if (lDeserializedResponseData != null)
            {
                if (pOnResponseDelegate != null)
                    pOnResponseDelegate.Invoke(lDeserializedResponseData, ErrorCode.None);
            }
            else
            {
                if (pOnResponseDelegate != null)
                    pOnResponseDelegate.Invoke(null, ErrorCode.NoResponse);
            }
        }
    }

    //
    // definition of delegate
    //
    public enum ErrorCode
    {
        None,
        NoServer,
        NetworkTimeOut,
        NoResponse,
    }
    /// <summary>
    /// Receives the parsed top-level JSON object with None, or null with one of the failure codes.
    /// </summary>
    public delegate void OnResponseDelegate(Dictionary<string, object> pResponse, ErrorCode pErrorCode);
}
