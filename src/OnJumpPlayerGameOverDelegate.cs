/*
 * Callback signature for game over, passing the affected JumpPlayer.
 */
using UnityEngine;

public delegate void OnJumpPlayerGameOverDelegate (JumpPlayer pPlayer);
