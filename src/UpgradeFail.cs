/*
 * The failure variant adds nothing to the base cutscene setup.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeFail : UpgradeCharacter
{	
    
}
