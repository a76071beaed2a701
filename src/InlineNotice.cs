/*
 * Shows one shared notice banner whose text is picked by language from a JSON object and hides it
 * once its expiry time passes. AddInlineNotice builds the banner from a prefab when none exists,
 * parents it under a canvas chosen by the active scene and fits it horizontally, then sets the
 * text and expiry and activates it. SceneLoaded shows the stored notice again after a lobby,
 * matching or stage scene loads, passing zero minutes so the earlier expiry stays, and drops it on
 * the loading scene. Update on the banner deactivates it and clears the notice when it expires.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;
using CombatJson;

public class InlineNotice : MonoBehaviour
{
    public Text vText;
    private static InlineNotice sInst;
    private static JSONObject sNoticeObj;
    private static DateTime sExpireDate;

    public static void AddInlineNotice (JSONObject pNotice, int pMinutes = 1)
    {
        // Under Unity's overloaded equality, a destroyed banner also compares equal to null, so a
        // new one is built and parented for the current scene.
        if (sInst == null)
        {
            var scene = SceneManager.GetActiveScene();
            string sceneName = scene.name;

            var prefab = AssetManager.@get.InstantiateObject<GameObject> (AssetManager.@get.CreateAssetKey ("Prefabs0", "Popup/InlineNotice"));
            sInst = prefab.GetComponent<InlineNotice>();
            if (sceneName == GameManager.main.vBattleMatchingSceneName)
            {
                var canvasObj = GameObject.Find("MainCanvas_Depth0");
                sInst.transform.SetParent(canvasObj.transform);
            }
            else
            {
                var canvasObj = GameObject.Find("CanvasTransRoot");
                sInst.transform.SetParent(canvasObj.transform);

                if (sceneName == GameManager.main.vBattleLobbySceneName)
                {
                    // Later siblings draw on top in Unity UI, so this places the banner just above
                    // BottomSection.
                    sInst.transform.SetSiblingIndex(canvasObj.transform.Find("BottomSection").GetSiblingIndex() + 1);
                }
            }

            sInst.transform.localScale = Vector3.one;
            RectTransform rectTransform = sInst.transform.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = Vector3.zero;
            // Zeroing only the x parts puts the left and right edges on the anchors and keeps the
            // vertical offsets.
            rectTransform.offsetMin = new Vector2 (0, rectTransform.offsetMin.y);
            rectTransform.offsetMax = new Vector2 (0, rectTransform.offsetMax.y);
        }

        sNoticeObj = pNotice;

        // The key is the language enum's integer as a string, e.g. value 3 gives "3"; key "2" is
        // the fallback used when that entry is missing or empty.
        string strLang = ((int)LocalizingTable.@get.aLanguage).ToString();
        string strDefaultLang = 2.ToString();

        if (sNoticeObj.GetField(strLang) == false || string.IsNullOrEmpty(sNoticeObj[strLang].s))
        {
            sInst.vText.text = sNoticeObj[strDefaultLang].s;
        }
        else
        {
            sInst.vText.text = sNoticeObj[strLang].s;    
        }

        // Zero keeps the current expiry, which is how SceneLoaded re-shows a notice without
        // extending it.
        if (pMinutes != 0)
        {
            sExpireDate = DateTime.Now.AddMinutes(pMinutes);    
        }

        sInst.gameObject.SetActive(true);
    }

    public static void SceneLoaded()
    {
        if (sNoticeObj == null) return;

        var scene = SceneManager.GetActiveScene();
        string sceneName = scene.name;
        if (sceneName == GameManager.main.vLoadingSceneName)
        {
            sNoticeObj = null;
        }
        else if (sceneName == GameManager.main.vBattleLobbySceneName ||
                 sceneName == GameManager.main.vBattleMatchingSceneName ||
                 sceneName == GameManager.main.vBattleStageSceneName)
        {
            AddInlineNotice(sNoticeObj, 0);
        }
    }

    void Update()
    {
        // A notice added at 10:00 with one minute is hidden on the first frame after 10:01.
        if (DateTime.Now > sExpireDate)
        {
            gameObject.SetActive(false);
            sNoticeObj = null;
        }
    }
}
