/// <summary>
/// Packet ids of the stage server, sent as 16-bit numbers; client and server must agree on them.
/// </summary>
public class FingerPacket
{
	public enum ECLIENTINTER
	{
		CI_AliveAck = 1,
		CI_EnterRoom = 2,
		CI_ReadyToPlay = 3,
		CI_SyncEvent = 4,
		CI_EventList = 5,
		CI_Emoticon = 6,
		CI_ExitRoom = 7,
	}

	public enum EINTERCLIENT
	{
		IC_AliveReq = 1,
		IC_ErrorCode = 2,
		IC_NetworkStatus = 3,
		IC_Emoticon = 4,
		IC_GameLibraryRes = 5,
		NUM_IC,
	}

	public enum StageServerErrorCode
	{
		InvalidMatchInfo = 1,
		FailEnterRoom = 2,
		MatchFinished = 3,
	}
}
