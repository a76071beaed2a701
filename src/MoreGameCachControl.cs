using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the more-games tabs built from GameMoreGame's downloaded list; until that list is valid
/// the tabs from the last refresh stay, and with none at all one coming-soon tab is shown.
/// </summary>
public class MoreGameCachControl : MonoBehaviour
{
	[System.Serializable]
	public class GameTab
	{
		public MoreGameMgr.PanelType panelType;
		public int appId;
		public int materialId;
		public GameMoreGame.MovieType movieType;
		public string movieUrl;
		public Sprite image;
		public string androidLinkUrl;
	}

	public List<GameTab> gameTabs = new List<GameTab>();

	public void RefreshContents()
	{
		GameMoreGame lMoreGame = GameManager.main.vMoreGame;
		if (lMoreGame.aIsValid)
		{
			gameTabs.Clear();
			foreach (GameMoreGame.MoreGameInfo lInfo in lMoreGame.vMoreGameInfoList)
			{
				GameTab lTab = new GameTab();
				lTab.panelType = lInfo.vPanelType;
				lTab.appId = lInfo.vAppId;
				lTab.materialId = lInfo.vMaterialId;
				lTab.movieType = lInfo.vMovieType;
				lTab.movieUrl = lInfo.vMovieUrl;
				lTab.androidLinkUrl = lInfo.vAndroidLinkUrl;
				gameTabs.Add(lTab);
			}
		}

		if (gameTabs.Count == 0)
		{
			GameTab lTab = new GameTab();
			lTab.panelType = MoreGameMgr.PanelType.CommingSoon;
			gameTabs.Add(lTab);
		}
	}
}
