/*
 * Keeps its GameObject alive across scene loads, but only when it starts in the Story scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DontDestroy : MonoBehaviour {

	
	void Start () {
	   
        if(SceneManager.GetActiveScene().name == "Story")
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
