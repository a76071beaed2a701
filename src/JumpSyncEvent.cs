/*
 * Builds and reads sync-event packets and applies received events to a player. A packet holds a
 * 16-bit event type, a 32-bit sync time taken from the room, and then a per-type body. The helper
 * looks up one handler object per event type in a shared table and hands it the packet to write,
 * the packet to read, or the decoded record to apply. Decode must read fields in the same order
 * the matching Encode wrote them, or every later read in the packet shifts.
 */
using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// Decoded form of one sync event; Decode fills it, and Run then consumes it.
/// </summary>
public class JumpSyncEventReceive
{
    public int aSyncTime;
    public SyncEventType aEventType;
    /// <summary>
    /// Boxed per-type payload, set only by handlers whose Decode stores one (a GameOverState for
    /// Dead, an int touch count for TouchInput); otherwise it stays null.
    /// </summary>
    public object aData;
}

public static class JumpSyncEventHelper
{
    /// <summary>
    /// One handler per event type. BotComplete shares the BotRecord handler. Types without an entry
    /// are sent or read with only the header.
    /// </summary>
    static Dictionary<SyncEventType, JumpSyncEvent> mSyncEventClasses = new Dictionary<SyncEventType, JumpSyncEvent>()
    {
        { SyncEventType.Jump,       new JumpSyncEvent_Jump() },
        { SyncEventType.Dead,       new JumpSyncEvent_Dead() },
        { SyncEventType.Record,     new JumpSyncEvent_Record() },
        { SyncEventType.TouchInput, new JumpSyncEvent_TouchInput() },
        { SyncEventType.Slow,       new JumpSyncEvent_Slow() },
        { SyncEventType.BotRecord,  new JumpSyncEvent_BotRecord() },
        { SyncEventType.BotComplete,  new JumpSyncEvent_BotRecord() },
        { SyncEventType.BotDead,    new JumpSyncEvent_BotDead() },
        { SyncEventType.Finish,    new JumpSyncEvent_Finish() },
        { SyncEventType.HackCombo, new JumpSyncEvent_HackCombo() },
    };

    /// <summary>
    /// For example, Encode(protocol, SyncEventType.TouchInput, 3) writes the type, the room's
    /// current sync time, and then 3. pParam1 and pParam2 matter only to handlers that read them.
    /// </summary>
    public static FingerNetworkModule.OutPacket Encode(StageFingerProtocol pProtocol, SyncEventType pEventType, int pParam1 = 0, int pParam2 = 0)
    {
        FingerNetworkModule.OutPacket oPacket = new FingerNetworkModule.OutPacket(FingerPacket.ECLIENTINTER.CI_SyncEvent);

        oPacket.Encode2((ushort)pEventType);
        oPacket.Encode4(pProtocol.aControlJumpRoom.aSyncTime);

        // Types with no handler still get a valid header-only packet.
        if (mSyncEventClasses.ContainsKey(pEventType))
        {
            mSyncEventClasses[pEventType].Encode(pProtocol, oPacket, pParam1, pParam2);
        }

        return oPacket;
    }

    public static JumpSyncEventReceive Decode(FingerNetworkModule.InPacket iPacket)
    {
        // Header order matches Encode: type first, then sync time.
        SyncEventType aSyncEventType = (SyncEventType)iPacket.Decode2();
        int aSyncTime = (int)iPacket.Decode4();

        JumpSyncEventReceive aSyncEventReceive = new JumpSyncEventReceive();
        aSyncEventReceive.aSyncTime = aSyncTime;
        aSyncEventReceive.aEventType = aSyncEventType;
        
        if(mSyncEventClasses.ContainsKey(aSyncEventType))
        {
            mSyncEventClasses[aSyncEventType].Decode(aSyncEventReceive, iPacket);
        }

        return aSyncEventReceive;
    }

    public static bool Run(JumpSyncEventReceive pRecord, JumpPlayer pJumpPlayer, StagePlayer pStagePlayer)
    {
        // Returns false for a type with no handler, and otherwise returns the handler's result.
        // JumpSyncEvent_Record has no Run override, so it falls through to the base class and
        // returns false.
        return mSyncEventClasses.ContainsKey(pRecord.aEventType) && mSyncEventClasses[pRecord.aEventType].Run(pRecord, pJumpPlayer, pStagePlayer);
    }
};

/// <summary>
/// Base handler whose defaults write nothing, read nothing and report the event as not applied.
/// Subclasses override only the steps their event needs.
/// </summary>
class JumpSyncEvent {
    public JumpSyncEvent() {

    }

    public virtual void Encode(StageFingerProtocol pProtocol, FingerNetworkModule.OutPacket oPacket, int pParam1, int pParam2)
    {

    }

    public virtual void Decode(JumpSyncEventReceive pRecord, FingerNetworkModule.InPacket iPacket)
    {

    }

    public virtual bool Run(JumpSyncEventReceive pRecord, JumpPlayer pJumpPlayer, StagePlayer pStagePlayer)
    {
        return false;
    }

    /// <summary>
    /// Writes the record height and then the first two skill counts, so aSkillCounts needs at least
    /// two entries. Any Decode for a body built this way must read these three values first.
    /// </summary>
    protected void Encode_Record(JumpPlayer pJumpPlayer, FingerNetworkModule.OutPacket oPacket)
    {
        oPacket.Encode4(pJumpPlayer.aRecordHeight);
        oPacket.Encode4(pJumpPlayer.aSkillCounts[0]);
        oPacket.Encode4(pJumpPlayer.aSkillCounts[1]);
    }
};

/// <summary>
/// The body is only the three record values. No Decode override is needed here because nothing is
/// read back.
/// </summary>
class JumpSyncEvent_Record : JumpSyncEvent
{
    public JumpSyncEvent_Record()
    {
        
    }

    public override void Encode(StageFingerProtocol pProtocol, FingerNetworkModule.OutPacket oPacket, int pParam1, int pParam2)
    {
        JumpPlayer aJumpPlayer = pProtocol.aControlJumpPlayer;
        Encode_Record(aJumpPlayer, oPacket);
    }


};

class JumpSyncEvent_Dead : JumpSyncEvent
{
    public JumpSyncEvent_Dead()
    {
       
    }

    public override void Encode(StageFingerProtocol pProtocol, FingerNetworkModule.OutPacket oPacket, int pParam1, int pParam2)
    {
        JumpPlayer aJumpPlayer = pProtocol.aControlJumpPlayer;
        Encode_Record(aJumpPlayer, oPacket);
        // The game-over state comes after the record fields, which is why Decode reads three
        // values before the state.
        oPacket.Encode4((int)aJumpPlayer.aGameOverState);
    }

    public override void Decode(JumpSyncEventReceive pRecord, FingerNetworkModule.InPacket iPacket)
    {
        int aHeight = (int)iPacket.Decode4();
        int aSkillCountA = (int)iPacket.Decode4();
        int aSkillCountB = (int)iPacket.Decode4();
        JumpPlayer.GameOverState aState = (JumpPlayer.GameOverState)(int)iPacket.Decode4();
        // Only the state is kept for Run; the height and skill counts are read to move past them
        // and are then logged.
        pRecord.aData = aState;

        Logger.Log("---- JumpSyncEvent_Dead ---- Decode , "+pRecord.aSyncTime + ", height - "+ aHeight + ", skill A - "+aSkillCountA+", skill B - "+ aSkillCountB);
    }

    public override bool Run(JumpSyncEventReceive pRecord, JumpPlayer pJumpPlayer, StagePlayer pStagePlayer)
    {
        Logger.Log("---- JumpSyncEvent_Dead ---- Run");
        // Unboxes the GameOverState stored by Decode, so this Run assumes the record came through
        // this class's Decode.
        pJumpPlayer.SetGameOverState((JumpPlayer.GameOverState)pRecord.aData);

        pJumpPlayer.StopPlay();
        // The stage player is optional. Without one, the state still changes and play stops, but
        // no game-over action is shown.
        if(pStagePlayer != null)
        {
            pStagePlayer.ShowGameOverAction();
        }


        return true;
    }
};

class JumpSyncEvent_Jump : JumpSyncEvent
{
    public JumpSyncEvent_Jump()
    {

    }

    public override void Encode(StageFingerProtocol pProtocol, FingerNetworkModule.OutPacket oPacket, int pParam1, int pParam2)
    {
        JumpPlayer aJumpPlayer = pProtocol.aControlJumpPlayer;

        oPacket.Encode4(aJumpPlayer.aRoom.aSyncRandom.aCurStateIdx);
        oPacket.Encode4(aJumpPlayer.aJumpObject.aCoordX);
        oPacket.Encode4(aJumpPlayer.aJumpObject.aCoordY);
        oPacket.Encode4(aJumpPlayer.aRoom.aMap.aNextPlatformHeight);
    }

    public override void Decode(JumpSyncEventReceive pRecord, FingerNetworkModule.InPacket iPacket)
    {
        // Reads the four values Encode writes, in the same order, so the read position ends after
        // the jump body.
        int aRandomStateIndex =    (int)iPacket.Decode4();
        int aCoordX =              (int)iPacket.Decode4();
        int aCoordY =              (int)iPacket.Decode4();
        int aPlatformHeight  =     (int)iPacket.Decode4();
    }

    public override bool Run(JumpSyncEventReceive pRecord, JumpPlayer pJumpPlayer, StagePlayer pStagePlayer)
    {
        // Applying the event only triggers a jump; the decoded values play no part in it.
        pJumpPlayer.Jump();

        return true;
    }
};

class JumpSyncEvent_TouchInput : JumpSyncEvent
{
    public JumpSyncEvent_TouchInput()
    {
        
    }

    public override void Encode(StageFingerProtocol pProtocol, FingerNetworkModule.OutPacket oPacket, int pParam1, int pParam2)
    {
        // pParam1 is sent as the touch count that Decode reads back into aData.
        oPacket.Encode4(pParam1);
    }

    public override void Decode(JumpSyncEventReceive pRecord, FingerNetworkModule.InPacket iPacket)
    {
        int aTouchCount = (int)iPacket.Decode4();
        // Boxed as int, so Run's cast (int)pRecord.aData matches it.
        pRecord.aData = aTouchCount;
    }

    public override bool Run(JumpSyncEventReceive pRecord, JumpPlayer pJumpPlayer, StagePlayer pStagePlayer)
    {
        pJumpPlayer.aJumpObject.aUseNetworkingJumpInput = true;
        // Switches the jump object to networked input and gives it the received count.
        pJumpPlayer.aJumpObject.aNetworkingJumpInputCount = (int)pRecord.aData;

        return true;
    }
};
