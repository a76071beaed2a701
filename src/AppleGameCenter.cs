/*
 * Unity component exposing a GameCenter reference plus achievement and leaderboard ID arrays; it
 * contains no logic.
 */
using UnityEngine;
using UnityEngine.UI;
public class AppleGameCenter : MonoBehaviour
{
    public GameCenter vGameCenter ;
    public string[]vAchievementIds;
    public string[] vLeaderboardIds;


}
