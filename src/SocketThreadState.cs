/*
 * Socket thread states from None through connecting, connected, destroying and disconnected.
 */
using UnityEngine;


public enum SocketThreadState
{
    None,
    TryConnect,
    WaitConnect,
    Connected,
    TryDestroy,
    Disconnected,
}
