/*
 * A Unity component that owns one BlockingSocket and drives it from the main thread. Each frame it
 * dispatches received packets while connected. When the socket reports Disconnected, it calls the
 * connect-state delegate with false and starts the reconnect coroutine. That coroutine repeats a
 * cycle until connected: tear the socket down, start a fresh connect, wait for the outcome, and
 * wait one second after a failure. mReconnectCoroutine keeps at most one such loop running.
 */
using UnityEngine;
using System.Collections;
using FingerNetworkModule;

public class FingerNetworkManager : MonoBehaviour
{
	public System.Action<bool> mConnectStateDelegate;
	public System.Action aReconnectedCallback;

	private BlockingSocket mClientSocket;
	private Coroutine mReconnectCoroutine = null;

	private void Awake()
	{
		mClientSocket = new BlockingSocket();
    }

	public void Update()
	{
		if (mClientSocket == null)
			return;

		if (mClientSocket.CheckSocketThreadState(SocketThreadState.Disconnected))
		{
			if (mConnectStateDelegate != null)
				mConnectStateDelegate(false);
            // This can be reached on several frames while the state stays Disconnected. Each extra
            // ConnectGameServer ends at once because mReconnectCoroutine is already set.
            StartCoroutine(ConnectGameServer());
        }
		else if (mClientSocket.CheckSocketThreadState(SocketThreadState.Connected))
		{
			mClientSocket.Update();
		}
	}

	void OnDestroy()
	{
		if (mReconnectCoroutine != null)
		{
			StopCoroutine(mReconnectCoroutine);
			mReconnectCoroutine = null;
		}
		DestroyClientSocket();
	}

	void OnApplicationQuit()
	{
		DestroyClientSocket();
	}


	public void SetAddressInfo(string ip, int port)
	{
		mClientSocket.SetAddressInfo(ip, port);
	}

	/// <summary>
	/// TryDestorySocket already blocks until the thread exits; the loop then waits for None before
	/// reporting false to the delegate.
	/// </summary>
	public IEnumerator Disconnect()
	{
		mClientSocket.TryDestorySocket();
		while (mClientSocket.CheckSocketThreadState(SocketThreadState.None) == false)
		{
			yield return null;
		}
        if (mConnectStateDelegate != null)
            mConnectStateDelegate(false);
    }

	/// <summary>
	/// Waits while the connect is pending. If it ends in Disconnected, the delegate is not called
	/// and _ConnectGameServer retries.
	/// </summary>
	IEnumerator Connect()
	{
		mClientSocket.TryConnectSocket();
		while (mClientSocket.CheckSocketThreadState(SocketThreadState.TryConnect) || mClientSocket.CheckSocketThreadState(SocketThreadState.WaitConnect))
		{
			yield return null;
		}

		if (mClientSocket.aIsConnected && mConnectStateDelegate != null)
			mConnectStateDelegate(true);
	}

	public void SetConnectStateDelegate(System.Action<bool> pConnectStateDelegate)
	{
		mConnectStateDelegate = pConnectStateDelegate;
	}

	public IEnumerator ConnectGameServer()
	{
		if (mReconnectCoroutine == null)
		{
			mReconnectCoroutine = StartCoroutine(_ConnectGameServer());
			// A caller that yields on this coroutine resumes only after the loop clears
			// mReconnectCoroutine on success.
			yield return new WaitUntil(() => (mReconnectCoroutine == null));
		}
	}

	IEnumerator _ConnectGameServer()
	{
		while (true)
		{
			yield return StartCoroutine(Disconnect());
			yield return StartCoroutine(Connect());

			if (mClientSocket.aIsConnected)
				break;

			yield return new WaitForSeconds(1);
		}

		mReconnectCoroutine = null;
	}

	public void AddPacketHandler(FingerPacket.EINTERCLIENT packetType, FingerNetworkModule.OnPacket handler)
	{
		mClientSocket.AddPacketHandler(packetType, handler);
	}

	public bool SendPacket(FingerNetworkModule.OutPacket oPacket, FingerPacket.EINTERCLIENT _waitFingerProtocol = FingerPacket.EINTERCLIENT.NUM_IC)
	{
		return mClientSocket.SendPacket(oPacket, _waitFingerProtocol);
	}

	/// <summary>
	/// Stops any reconnect loop first, so that loop cannot start a new connect after the socket is
	/// torn down.
	/// </summary>
	private void DestroyClientSocket()
	{
		if (mReconnectCoroutine != null)
		{
			StopCoroutine(mReconnectCoroutine);
			mReconnectCoroutine = null;
		}
		mClientSocket.TryDestorySocket();
	}
}
