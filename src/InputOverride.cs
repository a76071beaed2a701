/*
 * Holds a process-wide back-button override flag that any code can read or set through
 * aIsOverrideBackButton, and keeps its own object alive across scene loads.
 */
using UnityEngine;

public class InputOverride : MonoBehaviour
{
    private static bool sIsOverrideBackButton = false;

    public static bool aIsOverrideBackButton { get { return sIsOverrideBackButton; } set { sIsOverrideBackButton = value; } }

    void Awake()
    {
        Logger.Log("Awake() - " + this);

        // DontDestroyOnLoad for maintain overridng status on scene switching
        DontDestroyOnLoad(gameObject);
    }

	void Update()
	{
        // Collects whether Backspace or Escape is held, pressed or released this frame into a
        // local flag.
        bool lIsOverrideBackButton = false;
        if (Input.GetKey(KeyCode.Backspace)) lIsOverrideBackButton = true;
        if (Input.GetKey(KeyCode.Escape)) lIsOverrideBackButton = true;
        if (Input.GetKeyDown(KeyCode.Backspace)) lIsOverrideBackButton = true;
        if (Input.GetKeyDown(KeyCode.Escape)) lIsOverrideBackButton = true;
        if (Input.GetKeyUp(KeyCode.Backspace)) lIsOverrideBackButton = true;
        if (Input.GetKeyUp(KeyCode.Escape)) lIsOverrideBackButton = true;
        if (!lIsOverrideBackButton) return;
    }
}
