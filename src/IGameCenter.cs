/*
 * Contract for a Game Center service covering login state, login and logout, and reporting and
 * showing achievements and leaderboards.
 */
using UnityEngine;

public interface IGameCenter
{
    bool aIsLogined { get; }

    /// <summary>
    /// Settable callbacks whose delegate types are declared in GameCenter, one each for
    /// authentication, progress and score reporting.
    /// </summary>
    GameCenter.OnAuthenticateDelegate aOnAuthenticateDelegate { get; set; }
    GameCenter.OnReportProgressDelegate aOnReportProgressDelegate { get; set; }
    GameCenter.OnReportScoreDelegate aOnReportScoreDelegate { get; set; }

    void Login();
    void Logout();
    void ReportAchievement(GameCenter.Achievement pAchievement);
    void ReportScore(GameCenter.Leaderboard pLeaderboard, int pScore);
    void LoadAchievement(System.Action pAfterAction);
    void ShowAchievementsUi();
    void ShowLeaderboardUi();
}
