using UnityEngine;

/// <summary>
/// The warp gate of a skill: placed at the player's warp point when the skill's animation marks it.
/// </summary>
public class StagePlayerGateWarpSkill : MonoBehaviour
{
}
