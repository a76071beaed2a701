/*
 * Lists the three game modes: TimeAttack, NoLimit and Tutorial.
 */
using UnityEngine;

public enum GameMode
{
    TimeAttack,
    NoLimit,
    Tutorial,
}
