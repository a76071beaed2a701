/*
 * Declares socket event callbacks: connect, disconnect and error carry no data, while login passes
 * a result string.
 */
using UnityEngine;

public class GameSocketNetworkProtocol {

    //socket delegate
    public delegate void OnConnectNetworkDelegate();
    public delegate void OnDisconnectNetworkDelegate();
    public delegate void OnNetworkErrorDelegate();
    public delegate void OnLoginDelegate(string pLoginResult);      
}
