/*
 * Enumerates game phases; None is first and so the default value.
 */
using UnityEngine;

public enum GamePhase
{
    None,
    NewGame,
    RetryGame,
    StageTest,
    EndGame,
}
