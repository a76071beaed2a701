/*
 * At startup, loads the Loading scene if the isPlayed preference exists, otherwise the Story
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LaunchControl : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {        
        if (PlayerPrefs.HasKey("isPlayed"))
        {
            SceneManager.LoadScene("Loading");
        }
        else
        {
            SceneManager.LoadScene("Story");
        }
    }
}
