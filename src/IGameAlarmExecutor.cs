/*
 * Runs alarms of one type, exposing enabled and can-execute flags plus registration.
 */
using UnityEngine;


public interface IGameAlarmExecutor
{
    GameAlarm.ALARM_TYPE aAlarmType { get; }

    bool aEnabled { get; }
    bool aCanExecute { get; }

    void ExecuteAlarm(IGameAlarmData pGameAlarmData);
    void RegistAlarm();
}
