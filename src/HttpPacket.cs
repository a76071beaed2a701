/// <summary>
/// Carries one HTTP request: its log data, the request callback and the response callback, plus a
/// send-complete flag that starts false.
/// </summary>
public class HttpPacket
{
    public GameLogger.LogData vLogData;
    public bool vIsSendComplete;
    /// <summary>
    /// Request callbacks receive an HttpConnector response delegate, a different type from the
    /// stored vResponseDelegate.
    /// </summary>
    public delegate void OnRequestDelgate(HttpPacket pHttpPacket, HttpConnector.OnResponseDelegate pOnResponseDelegate);

    public HttpPacket(GameLogger.LogData pLogData, GameNetworkProtocol.OnResponseDelegate pResponseDelegate, OnRequestDelgate pRequestDelegate) : this()
    {
        vLogData = pLogData;
        vResponseDelegate = pResponseDelegate;
        vRequestDelegate = pRequestDelegate;
    }

    /// <summary>
    /// Private, so outside code must supply all three values through the public constructor.
    /// </summary>
    private HttpPacket()
    {
        vIsSendComplete = false;
    }
    public GameNetworkProtocol.OnResponseDelegate vResponseDelegate { get; set; }

    public OnRequestDelgate vRequestDelegate { get; set; }
}
