/*
 * Cycles two UI images through character icons. Start appends one sprite per lobby character, and
 * each SetIcon call advances a shared index and assigns that sprite to image A or B.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TutorialIconSwitching : MonoBehaviour
{
	public Image targetImageA;

	public Image targetImageB;

    public List<Sprite> playerSprites;

    private int currentIndex = 0;

    void Start()
    {
        List<Spawner.JumpCharacterInfo> characters = Spawner.sGetLobbyCharactersBase();
		for (int i = 0; i < characters.Count; i++)
        {
            Sprite sprite = Spawner.sGetCharacterIcon(characters[i].vJumpCharacter.aIconName);
            playerSprites.Add(sprite);
        }
    }

    public void SetIcon(string Target)
    {
        // The index advances before use, so with 3 sprites successive calls show 1, 2, 0. Any
        // target other than "A" updates image B.
        currentIndex++;
        if(currentIndex == playerSprites.Count) { currentIndex = 0; }

        if(Target == "A")
        {
            targetImageA.sprite = playerSprites[currentIndex];
        }
        else
        {
            targetImageB.sprite = playerSprites[currentIndex];
        }
    }
}
