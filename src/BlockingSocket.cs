/*
 * Runs a TCP client connection on a background thread that is steered by one shared state value.
 * TryConnectSocket starts UpdateThread, which creates the socket and connects asynchronously. Once
 * the state reads Connected, the thread polls for received bytes and drains the outgoing queue
 * every 10 ms. Received bytes collect in a receive buffer: the first 12 carry the starting send
 * and receive keys, and each later frame is split off, decrypted with the current receive key and
 * queued. The owner's thread calls Update to pass queued packets to handlers registered by packet
 * id. Three locks guard the state, the send queue and the receive queue, and TryDestorySocket sets
 * TryDestroy and then joins the thread.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Concurrent;
 
public class BlockingSocket
{
	// socket for use
	private Socket mSocket = null;
	// status flag
	private bool mIsRecvedSeqInfo = false;
	/// <summary>
	/// These are rolling keys: mSeqSend encrypts outgoing frames and mSeqRecv decrypts incoming
	/// ones. Both are set from the server's 12-byte preamble and advance one CrtRand step per
	/// packet, so both sides must handle packets in the same order.
	/// </summary>
	private uint mSeqSend = 0;
	private uint mSeqRecv = 0;

	private string mTargetServerIP;
	private int mTargetServerPort;

	private	Thread mSocketThread = null;
	/// <summary>
	/// Shared by the socket thread, the connect callback and callers, and read and written only
	/// under mStateLock. It moves TryConnect, WaitConnect, Connected; drops to Disconnected on
	/// errors; and goes TryDestroy, None on shutdown.
	/// </summary>
	private SocketThreadState mSocketThreadState;

	/// <summary>
	/// Holds the id of a reply being waited for, and NUM_IC means none. SendPacket sets it and
	/// HandlePacket clears it when a packet with that id arrives.
	/// </summary>
	private FingerPacket.EINTERCLIENT mWaitFingerProtocol = FingerPacket.EINTERCLIENT.NUM_IC;

	/// <summary>
	/// Accumulates raw bytes across reads, up to RECVDATA_MAXSIZE, so a frame split over several
	/// reads can be reassembled.
	/// </summary>
	private FingerNetworkModule.RecvBuffer mRecvBuffer = new FingerNetworkModule.RecvBuffer(FingerNetworkModule.Preparer.RECVDATA_MAXSIZE);
	private List<FingerNetworkModule.InPacket> mRecvPacket = new List<FingerNetworkModule.InPacket>();
	private List<FingerNetworkModule.OutPacket> mSendPacket = new List<FingerNetworkModule.OutPacket>();
	/// <summary>
	/// Scratch space for one Receive call, so each read takes at most 64 KiB.
	/// </summary>
	byte[] mBuffer = new byte[1024 * 64];
	private Dictionary<ushort, FingerNetworkModule.OnPacket> mPacketHandlers = new Dictionary<ushort, FingerNetworkModule.OnPacket>();

	private object mSendLock = new object();
	private object mReceiveLock = new object();
	private object mStateLock = new object();

	public int aSendPacketLength { get; set; }

	public bool aIsConnected
	{
		get
		{
			lock (mStateLock)
			{
				return mSocketThreadState == SocketThreadState.Connected;
			}
		}
	}

	public void SetAddressInfo(string ip, int port)
	{
		mTargetServerIP = ip;
		mTargetServerPort = port;
	}
		
	/// <summary>
	/// Makes a new blocking IPv4 TCP socket and resets the sequence state. If a socket already
	/// exists, it logs and still returns true without replacing it, so UpdateThread goes on to
	/// connect the existing socket.
	/// </summary>
	private bool CreateSocket()
	{
		if (mSocket != null)
		{
			Logger.LogError("## FingerSocket : " + "BlockingSocket, CreateSocket, mSocket is not NULL");
			return true;
		}

		try
		{
			mIsRecvedSeqInfo = false;
			mSeqSend = 0;
			mSeqRecv = 0;

			mSocket = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			mSocket.Blocking = true;
		}
		catch (Exception e)
		{
			Logger.Log("## FingerSocket : " + "BlockingSocket, CreateSocket catch = " + e);
			return false;
		}

		return true;
	}

	public void AddPacketHandler(FingerPacket.EINTERCLIENT packetType, FingerNetworkModule.OnPacket handler)
	{
		ushort packetTypeNumber = (ushort)(packetType);
		// A later registration for the same id replaces the earlier handler.
		mPacketHandlers[packetTypeNumber] = handler;
	}

	/// <summary>
	/// Shuts down and closes the socket. The finally block then clears the socket, the sequence
	/// state, the receive buffer and both queues even if closing threw, so a later connect starts
	/// empty and any unsent queued packets are dropped. Returns true when there is no socket at
	/// all.
	/// </summary>
	private bool DestorySocket()
	{
		bool isSuccess = true;

		if (mSocket != null)
		{
			try
			{
				if (mSocket.Connected)
				{
					mSocket.Shutdown(SocketShutdown.Both);
				}
				mSocket.Close();
				isSuccess = true;
			}
			catch (Exception e)
			{
				isSuccess = false;
				Logger.LogError("## FingerSocket : " + "BlockingSocket, DestorySocket catch " + e);
			}
			finally
			{
				mSocket = null;
				mIsRecvedSeqInfo = false;
				mSeqSend = 0;
				mSeqRecv = 0;

				mRecvBuffer.Clear();

				lock (mReceiveLock)
				{
					mRecvPacket.Clear();
				}

				lock (mSendLock)
				{
					mSendPacket.Clear();
				}
			}
		}

		return isSuccess;
	}

	/// <summary>
	/// Resolves the host, takes its first IPv4 address and starts an asynchronous connect. A true
	/// return means only that the connect was started. When ConnectAsync finishes synchronously it
	/// returns false and Completed is not raised. In that case the state is moved to WaitConnect
	/// first and _OnConnected is called directly, because _OnConnected only promotes WaitConnect to
	/// Connected.
	/// </summary>
	public bool Connect(string ip, int port, out string error)
	{
		error = string.Empty;

		try
		{			
			IPHostEntry hostEntry = Dns.GetHostEntry(ip);
			IPAddress[] addresses = hostEntry.AddressList;
			IPEndPoint endPoint = new IPEndPoint(Array.Find(addresses, a => a.AddressFamily == AddressFamily.InterNetwork), port);

			SocketAsyncEventArgs e = new SocketAsyncEventArgs();
			e.UserToken = mSocket;
			e.RemoteEndPoint = endPoint;
			e.Completed += new EventHandler<SocketAsyncEventArgs>(_OnConnected);
			if (!mSocket.ConnectAsync(e))
			{
				lock (mStateLock)
				{
					if (mSocketThreadState == SocketThreadState.TryConnect)
					{
						mSocketThreadState = SocketThreadState.WaitConnect;
					}
				}
				_OnConnected(mSocket, e);
			}
		}
		catch (SocketException socketException)
		{
			error = "## FingerSocket : " + "BlockingSocket, TryConnect, " + socketException.Message + "[" + socketException.SocketErrorCode + "]";
			Logger.LogError(error);

			return false;
		}
		catch (Exception e)
		{
			error = "## FingerSocket : " + "BlockingSocket, TryConnect, " + e.Message;
			Logger.LogError(error);

			return false;
		}

		return true;
	}

	public void Update()
	{
		HandlePacket();
	}

	/// <summary>
	/// Only queues the packet for the socket thread and returns true; nothing is written to the
	/// network here. A non-default wait protocol replaces any reply id already being awaited.
	/// </summary>
	public bool SendPacket(FingerNetworkModule.OutPacket oPacket, FingerPacket.EINTERCLIENT _waitFingerProtocol = FingerPacket.EINTERCLIENT.NUM_IC)
	{
		lock (mSendLock)
		{
			if (_waitFingerProtocol != FingerPacket.EINTERCLIENT.NUM_IC)
				mWaitFingerProtocol = _waitFingerProtocol;

			mSendPacket.Add(oPacket);				
		}

		return true;
	}

	/// <summary>
	/// May run on another thread when the connect completes. Success promotes only WaitConnect, so
	/// a TryDestroy set in the meantime is not overwritten. On failure, a pending connect state
	/// becomes Disconnected, which the manager's Update sees and answers by starting a reconnect.
	/// </summary>
	private void _OnConnected(object sender, SocketAsyncEventArgs e)
	{
		if (e.SocketError == SocketError.Success && mSocket.Connected)
		{
			Logger.Log("## FingerSocket : " + "BlockingSocket, _OnConnected");

			lock (mStateLock)
			{
				if (mSocketThreadState == SocketThreadState.WaitConnect)
				{
					mSocketThreadState = SocketThreadState.Connected;
				}
			}
		}
		else
		{
			lock (mStateLock)
			{
				if (mSocketThreadState == SocketThreadState.WaitConnect || mSocketThreadState == SocketThreadState.TryConnect)
				{
					mSocketThreadState = SocketThreadState.Disconnected;
				}
			}
		}
	}

	private void CallWithTimeout(string ip, int port, int timeoutMilliseconds)
	{
		try
		{
			Action action = () =>
			{
				mSocket.Connect(ip, port);
			};

			IAsyncResult result = action.BeginInvoke(null, null);

			if (result.AsyncWaitHandle.WaitOne(timeoutMilliseconds))
			{
				action.EndInvoke(result);
			}
		}
		catch (Exception ex)
		{
			Logger.LogError("## FingerSocket :  " + ex.Message);
		}
	}

	/// <summary>
	/// Adds to aSendPacketLength before sending. A short write returns false without touching the
	/// state, while an exception marks the connection Disconnected. Returns true when there is no
	/// socket.
	/// </summary>
	private bool Send(byte[] buffer)
	{
		try
		{
			if (mSocket != null)
			{
				aSendPacketLength += buffer.Length;
				var length = mSocket.Send(buffer);
				if (length != buffer.Length)
				{
					return false;
				}
			}
		}
		catch (SocketException e)
		{
			ConnectionReset(e.ErrorCode);
			return false;
		}
		catch (Exception)
		{
			ConnectionReset(10054);
			return false;
		}

		return true;
	}

	/// <summary>
	/// Sends queued packets in order until the queue is empty or a send fails. The head packet is
	/// only peeked under the lock and is removed after all its chunks go out, so SendPacket can
	/// keep appending meanwhile. Pack encrypts with the current mSeqSend, which then advances one
	/// CrtRand step, so each packet uses the next key in the sequence.
	/// </summary>
	private bool _SendPacket()
	{
		while (true)
		{
			// Nothing is sent until the server's preamble has set mSeqSend.
			if (!mIsRecvedSeqInfo || mSocket == null || !mSocket.Connected)
				return false;

			FingerNetworkModule.OutPacket oPacket = null;
			lock (mSendLock)
			{
				if (mSendPacket.Count == 0)
					break;

				oPacket = mSendPacket[0];
			}

			List<byte[]> lSendBuff = new List<byte[]>();
			oPacket.Pack(lSendBuff, 1, mSeqSend);
			FingerNetworkModule.EncDec.CrtRand(ref mSeqSend);

			while (0 < lSendBuff.Count)
			{					
				if (!Send(lSendBuff[0]))
				{			
					return false;
				}
				lSendBuff.RemoveAt(0);
			}

			lock (mSendLock)
			{
				mSendPacket.RemoveAt(0);
			}
		}

		return true;
	}

	private void _ReceivePacket()
	{
		if (mSocket == null || mSocket.Connected == false)
			return;

		try
		{
			// A zero timeout keeps the loop from blocking. When the socket is readable, Receive
			// returns 0 only if the peer has closed, and that case is treated as a reset.
			if (mSocket.Poll(0, SelectMode.SelectRead))
			{	
				var nBytes = mSocket.Receive(mBuffer);
					
				if (nBytes == 0)
				{
					ConnectionReset(0);
				}
				else
				{
					OnReceive(nBytes);
				}
			}
		}
		catch (SocketException e)
		{
			ConnectionReset(e.ErrorCode);
		}
	}

	private void ConnectionReset(int errorCode)
	{
		lock (mStateLock)
		{
			mSocketThreadState = SocketThreadState.Disconnected;
		}
	}

	/// <summary>
	/// Runs on the caller's thread. Each packet is removed under the lock but its handler runs
	/// outside it, so the socket thread can keep queueing. By now the packet's Offset is past the
	/// header and the 4 bytes that ProcessPacket skipped, so Decode2 reads the id and the handler
	/// gets the packet positioned just after it.
	/// </summary>
	private void HandlePacket()
	{
		while (true)
		{
			FingerNetworkModule.InPacket inPacket = null;
			lock(mReceiveLock)
			{				
				if (mRecvPacket.Count == 0)
					break;

				inPacket = mRecvPacket[0];
				mRecvPacket.RemoveAt(0);
			}

			ushort id = inPacket.Decode2();

			if (mWaitFingerProtocol != FingerPacket.EINTERCLIENT.NUM_IC)
			{
				if ((int)(mWaitFingerProtocol) == id)
				{
					mWaitFingerProtocol = FingerPacket.EINTERCLIENT.NUM_IC;
				}
			}

			if (mPacketHandlers.ContainsKey(id))
			{
				var val = mPacketHandlers[id].Target;
				if (val == null || val.ToString() != "null")
				{
					mPacketHandlers[id](inPacket);
				}
			}
		}
	}

	/// <summary>
	/// Rejects a read that would overflow the unread space in the buffer and marks the connection
	/// Disconnected. Until the preamble is complete, bytes only accumulate. Once 12 bytes are
	/// present, the first 4 are read and discarded, the next 8 set the send and receive keys, and
	/// any frames that arrived with them are parsed.
	/// </summary>
	private void OnReceive(int nBytes)
	{
		if (mRecvBuffer.BytesAvalable + nBytes > mRecvBuffer.GetBuffer().Length)
		{
			Logger.LogError("## FingerSocket : " + "BlockingSocket, OnReceive, receive buffer full");
			ConnectionReset(0);
			return;
		}

		mRecvBuffer.Add(mBuffer, nBytes);

		if (!mIsRecvedSeqInfo)
		{
			if (mRecvBuffer.Length >= 12)
			{
				byte[] buff = new byte[8];
				mRecvBuffer.ReadBytes(ref buff, 4);
				System.BitConverter.ToUInt32(buff, 0);

				mRecvBuffer.ReadBytes(ref buff, 4);
				mSeqSend = System.BitConverter.ToUInt32(buff, 0);

				mRecvBuffer.ReadBytes(ref buff, 4);
				mSeqRecv = System.BitConverter.ToUInt32(buff, 0);

				mIsRecvedSeqInfo = true;
				ProcessPacket();
			}
		}
		else
		{
			ProcessPacket();
		}
	}

	/// <summary>
	/// Extracts every complete frame: a 6-byte header, made of a 2-byte value and a 4-byte payload
	/// length, followed by the payload. The header is read to learn the length, then Position is
	/// rewound so the whole frame, header included, is copied into the InPacket. Example: with 20
	/// bytes available and a payload length of 10, a 16-byte frame is taken and 4 bytes stay for
	/// the next read.
	/// </summary>
	private void ProcessPacket()
	{
		while (mRecvBuffer.BytesAvalable >= FingerNetworkModule.Preparer.HEADERSIZE)
		{
			int length = mRecvBuffer.Position;
			byte[] header = new byte[FingerNetworkModule.Preparer.HEADERSIZE];
			mRecvBuffer.ReadBytes(ref header, FingerNetworkModule.Preparer.HEADERSIZE);
			System.BitConverter.ToUInt16(header, 0);
			int payloadLength = System.BitConverter.ToInt32(header, 2);

			// A negative length, or one the buffer could never hold, cannot be framed. The
			// buffered bytes are dropped and the connection is marked Disconnected.
			if (payloadLength < 0 || payloadLength > mRecvBuffer.GetBuffer().Length - FingerNetworkModule.Preparer.HEADERSIZE)
			{
				Logger.LogError("## FingerSocket : " + "BlockingSocket, ProcessPacket, invalid payload length " + payloadLength);
				mRecvBuffer.Clear();
				ConnectionReset(0);
				break;
			}
			
			if (mRecvBuffer.BytesAvalable >= payloadLength)
			{
				mRecvBuffer.Position = length;
				byte[] buff = new byte[(FingerNetworkModule.Preparer.HEADERSIZE + payloadLength)];
				mRecvBuffer.ReadBytes(ref buff, FingerNetworkModule.Preparer.HEADERSIZE + payloadLength);
				FingerNetworkModule.InPacket iPacket = new FingerNetworkModule.InPacket(buff);
				
				// Decrypts with the current receive key, then advances that key one step, matching
				// the sender.
				iPacket.unPack(mSeqRecv);
				FingerNetworkModule.EncDec.CrtRand(ref mSeqRecv);

				// Skips the first 4 payload bytes so that HandlePacket reads the packet id next.
				iPacket.Decode4();
				lock (mReceiveLock)
				{
					mRecvPacket.Add(iPacket);
				}
			}
			else
			{
				// The frame is incomplete, so Position is rewound to its start and the header is
				// read again once more bytes arrive.
				mRecvBuffer.Position = length;
				break;
			}
		}
	}

	/// <summary>
	/// With a thread running, this requests TryDestroy and blocks the caller until UpdateThread
	/// closes the socket and exits. UpdateThread keeps retrying until DestorySocket succeeds.
	/// Without a thread, it just sets None.
	/// </summary>
	public void TryDestorySocket()
	{
		if (mSocketThread != null)
		{
			lock (mStateLock)
			{
				mSocketThreadState = SocketThreadState.TryDestroy;
			}

			mSocketThread.Join();
			mSocketThread = null;
		}
		else
		{
			lock (mStateLock)
			{
				mSocketThreadState = SocketThreadState.None;
			}
		}
	}

	/// <summary>
	/// Starts a new socket thread in TryConnect. An existing thread is only logged, not stopped, so
	/// callers stop it first with TryDestorySocket, as the manager's Disconnect does.
	/// </summary>
	public void TryConnectSocket()
	{
		if (mSocketThread != null)
		{
			Logger.LogError("BlockingSocket, Thread Still Running");
		}

		lock (mStateLock)
		{
			mSocketThreadState = SocketThreadState.TryConnect;
		}

		mSocketThread = new Thread(UpdateThread);
		mSocketThread.Start();
	}

	public bool CheckSocketThreadState(SocketThreadState pState)
	{
		lock (mStateLock)
		{
			return mSocketThreadState == pState;
		}
	}

	/// <summary>
	/// Each pass copies the state under the lock and acts on the copy, then sleeps 10 ms.
	/// TryConnect is retried on every pass until Connect starts without throwing; WaitConnect then
	/// idles until _OnConnected decides. In Connected, receiving runs before sending, so the
	/// preamble can set the keys before the first send. The loop ends after a successful destroy,
	/// or when GameManager.main reports the app in the background; that path closes the socket and
	/// leaves the state Disconnected.
	/// </summary>
	private void UpdateThread()
	{
		while (true)
		{
			SocketThreadState socketThreadState;
			lock (mStateLock)
			{
				socketThreadState = mSocketThreadState;
			}

			if (socketThreadState == SocketThreadState.TryDestroy)
			{
				if (DestorySocket())
				{
					lock (mStateLock)
					{
						mSocketThreadState = SocketThreadState.None;
					}

					break;
				}
			}
			else if (socketThreadState == SocketThreadState.TryConnect)
			{
				string error;

				if (CreateSocket())
				{
					if (Connect(mTargetServerIP, mTargetServerPort, out error))
					{
						lock (mStateLock)
						{
							if (mSocketThreadState == SocketThreadState.TryConnect)
							{
								mSocketThreadState = SocketThreadState.WaitConnect;
							}
						}
					}
				}
			}
			else if (socketThreadState == SocketThreadState.Connected)
			{
				_ReceivePacket();
				_SendPacket();
			}

			if ((GameManager.main != null) && (GameManager.main.IsAppInBackground(100) == true))
			{
				DestorySocket();
				ConnectionReset(0);

				break;
			}

			Thread.Sleep(10);
		}
	}
}
