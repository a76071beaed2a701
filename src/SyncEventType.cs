/*
 * Event kinds for synchronized play, covering player and bot events; None is the default.
 */
using UnityEngine;

public enum SyncEventType
{
    None,
    Start,
    Jump,
    Dead,
    Record,
    TouchInput,
    Slow,
    HackCombo,
    BotRecord,
    BotDead,
    BotComplete,
    Finish,
}
