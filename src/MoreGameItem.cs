/*
 * Holds one more-games tile's data, which is assigned from outside, and its two click handlers.
 * The item click opens linkUrl unless the tile is a coming-soon one or the link is empty. The
 * movie click opens movieUrl only when a movie type other than None and a URL are both set.
 * InitailizeAction stores only the manager and index used in logging.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One cross-promotion tile of the more-games menu; a click opens its store link, or its movie.
/// </summary>
public class MoreGameItem : MonoBehaviour
{
	public enum MoreGamePanelType
	{
		Download,
		Link,
		MoreGames,
		CommingSoon
	}

	public Image gameImage;
	public MoreGamePanelType panelType;
	public int appId;
	public int materialId;
	public GameMoreGame.MovieType movieType;
	public string movieUrl;
	public string linkUrl;

	private MoreGameMgr mMgr;
	private int mIdx;

	public void InitailizeAction(int pCount, MoreGameMgr pMgr, int pIdx)
	{
		mMgr = pMgr;
		mIdx = pIdx;
		Logger.Log(string.Format("InitailizeAction {0}/{1} app {2} - {3}", pIdx + 1, pCount, appId, this));
	}

	public void OnClickItem()
	{
		if (panelType == MoreGamePanelType.CommingSoon || string.IsNullOrEmpty(linkUrl))
		{
			return;
		}

		Logger.Log("OnClickItem " + mIdx + " - " + linkUrl + " - " + mMgr);
		Application.OpenURL(linkUrl);
	}

	public void OnClickMovie()
	{
		if (movieType != GameMoreGame.MovieType.None && !string.IsNullOrEmpty(movieUrl))
		{
			Application.OpenURL(movieUrl);
		}
	}
}
