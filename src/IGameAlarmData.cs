/*
 * Carries an alarm's type and an immediate flag, passed to ExecuteAlarm.
 */
using UnityEngine;

public interface IGameAlarmData
{
    GameAlarm.ALARM_TYPE aAlarmType { get; }
    bool aImmediate { get; }
}
