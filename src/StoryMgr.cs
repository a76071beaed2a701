/*
 * Plays the intro story on first launch: it shows the first board, enables the skip button after a
 * delay read from a config CSV, and starts any music clip. Later launches fade straight to the
 * Loading scene. Boards are the StoryBoard children of storyRoot, gathered and hidden in Awake.
 * SwitchingBoard, given the index of a finished board, stops it, waits its transition time and
 * plays the next one. After the last board it shows the bridge effect, saves isPlayed and loads
 * Loading. SkipStory saves both flags and loads Loading almost at once.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

//==================================================================================
/*
 목 적 	: 스토리용 씬에서 보드를 특정 주기에 맞게 스위칭하고 진입부에 바로 들어가게 해주는 스크립트
 일 자 	: 2016 . 2 . 16
 */
//==================================================================================

public class StoryMgr : MonoBehaviour
{

    public List<StoryBoard> storyList;                              // 보드 리스트
    public GameObject storyRoot;
    public int storyLength;                                         // 보드 갯수

    public GameObject fadeScreen;                                   // 페이드 효과용 오브젝트
    public bool isDev = false;                                      // 개발용 체크박스
    public GameObject bridgeTarget;                                 // 다리 부분 이펙트용
    public AudioSource audioSource;
    public GameObject startScreen;
    #region Instance Var
    private static StoryMgr _instance;
    #endregion
    #region SkipInputVar
    public GameObject skipInput;
    public float skipStartTime = 2;

    #endregion

    private string[] lines;
    private string[] key;
    void Awake()
    {
        bridgeTarget.SetActive(false);
        if (isDev)
        {
            // Development mode clears both flags, so the story plays on every launch.
            PlayerPrefs.DeleteKey("isPlayed");
            PlayerPrefs.DeleteKey("isEndStory");
        }
        // The static instance is set here, so Instance logs an error and returns null if read
        // before this Awake.
        _instance = this;
        GetBoards();                            // 스토리 보드를 가져오는 코드

        storyLength = storyList.Count;          // 보드 갯수 체크용

        skipInput.SetActive(false);             // 스킵용 버튼 오브젝트

        // Replaces the Inspector value; a CSV without an IntroSkip row gives 0, so the skip button
        // appears right away.
        skipStartTime = GetValueFromCSV();
    }

    void Start()
    {
        ChkIsRun();                             // 이미 실행한 적이 있는지 체크하는 코드
    }

    float GetValueFromCSV()
    {
        string line = null;
        TextAsset textAsset = Resources.Load("Tables0/GameConfigTableCSV") as TextAsset;
        string allTxt = textAsset.text;

        // The first line containing IntroSkip wins, and its second comma-separated field, with
        // quotes removed, is parsed invariantly. For example, IntroSkip,"3.5" gives 3.5, and a
        // failed parse leaves 0.
        lines = allTxt.Split("\n"[0]);
        for (int i = 0; i < lines.Length; i++)
        {
            line = lines[i];
            if (line.Contains("IntroSkip"))
            {
                float value = 0;
                key = line.Split(","[0]);
                string strValue = key[1].Replace("\"", string.Empty);
                float.TryParse(strValue, NumberStyles.Float | NumberStyles.AllowThousands, NumberFormatInfo.InvariantInfo, out value);
                return value;
            }
        }
        return 0;
    }

    void ChkIsRun()
    {
        if (!PlayerPrefs.HasKey("isPlayed"))
        {
            startScreen.SetActive(false);
            storyList[0].gameObject.SetActive(true);
            storyList[0].PlayStoryBoard();
            StartCoroutine(SkipInputActivate());
            if (audioSource.clip != null)
            {
                audioSource.Play();
            }
        }
        else
        {
            LoadScene();
        }
    }

    void GetBoards()
    {
        for (int i = 0; i < storyRoot.transform.childCount; i++)
        {
            StoryBoard eachBoard = storyRoot.transform.GetChild(i).GetComponent<StoryBoard>();
            // Indices follow child order, which SwitchingBoard uses to find the next board.
            eachBoard.index = i;
            storyList.Add(eachBoard);
            eachBoard.gameObject.SetActive(false);
        }
    }

    IEnumerator SkipInputActivate()
    {
        yield return new WaitForSeconds(skipStartTime);
        skipInput.SetActive(true);
    }

    public void SwitchingBoard(int currentIndex)
    {
        StartCoroutine(StoryBoardPlayer(currentIndex, storyList[currentIndex].trasitionTime));
    }

    IEnumerator StoryBoardPlayer(int currentIndex, float DelayDuration)
    {
        storyList[currentIndex].StopStoryBoard();
        yield return new WaitForSeconds(DelayDuration);
        // storyLength is the board count taken in Awake; with 5 boards, finishing index 4 ends the
        // story.
        if (storyLength > currentIndex + 1)
        {
            if (!storyList[currentIndex + 1].gameObject.activeSelf)
            {
                storyList[currentIndex + 1].gameObject.SetActive(true);
            }
            storyList[currentIndex + 1].PlayStoryBoard();
        }
        else
        {
            StoryEnd();
            // On this path, isPlayed is saved only after the last board, so quitting midway
            // replays the story on the next launch.
            PlayerPrefs.SetInt("isPlayed", 1);
        }
    }

    public void SkipStory()
    {
        skipInput.SetActive(false);
        bridgeTarget.SetActive(false);
        fadeScreen.SetActive(true);
        PlayerPrefs.SetInt("isPlayed", 1);
        PlayerPrefs.SetInt("isEndStory", 1);
        // The fade screen turns on first, and the scene loads 0.1 s later.
        StartCoroutine(WaitNLoad(0.1f));
    }

    void StoryEnd()
    {
        bridgeTarget.SetActive(true);
        // The 1 s wait keeps the bridge effect active before Loading is loaded.
        StartCoroutine(WaitNLoad(1f));
    }

    void LoadScene()
    {
        bridgeTarget.SetActive(false);
        fadeScreen.SetActive(true);
        StartCoroutine(WaitNLoad(0.1f));
    }

    #region Instance Var
    public static StoryMgr Instance
    {
        get
        {
            if (_instance == null)
            {
                Logger.LogError("cSingleton == null");
            }
            return _instance;
        }
    }
    #endregion

    IEnumerator WaitNLoad(float Delay)
    {
        yield return new WaitForSeconds(Delay);
        SceneManager.LoadScene("Loading");
    }
}
