/*
 * Holds a lobby character's name, its JumpCharacter and its lock flag. Initalize sets all three
 * together, and only this class can change them.
 */
using UnityEngine;

public class PvpLobbyCharacter : MonoBehaviour
{
    public PvpLobbyCharacter()
    {
    }

    public string aCharacterName { get; private set; }
    public JumpCharacter aJumpCharacter { get; private set; }
    public bool aIsLock { get; private set; }

    private void Awake()
    {
    }

    private void Start()
    {
    }

    public void Initalize(string pCharacterName, JumpCharacter pJumpCharacter, bool pLock)
    {
        aCharacterName = pCharacterName;
        aJumpCharacter = pJumpCharacter;
        aIsLock = pLock;
    }
}
