/*
 * Each time the PVP game-over popup is enabled, it hides both labels, shows the game-over label
 * after 0.02 s and, 0.1 s later, fills and shows the height label. The height text comes from the
 * JSON in GameSocketNetwork.main.vResultInfo. It uses the win entry's height if that entry's
 * pmangid matches this account's guid, and the lose entry's height otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CombatJson;

public class StageUIPVPOverPopUp_UGUI : MonoBehaviour
{	
	public StageUi_UGUI 			vUi;
	public Text						vHeight;
	public Text						vGameOver;
	
    //====================================================================================================
    // 유니티 펑션

	void Awake()
	{
		if( null == vUi)			Logger.LogError("vUi is empty - " + this);
		if( null == vHeight)		Logger.LogError("vHeight is empty - " + this);
		if( null == vGameOver)		Logger.LogError("vGameOver is empty - " + this);
	}
	
    /// <summary>
    /// This function is called when the object becomes enabled and active.
    /// </summary>
    void OnEnable()
    {
		// Hiding both labels on every enable lets the staggered reveal replay each time the popup
		// opens.
		vGameOver.gameObject.SetActive(false);
		vHeight.gameObject.SetActive(false);
			
    	StartCoroutine(_UpdateGameOverLabel());
    }
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

    //====================================================================================================
    // 코루틴 펑션

	IEnumerator _UpdateHeightLabel()
	{
		// With no network object, the height label stays hidden.
		if(null != GameSocketNetwork.main)
		{
			JSONObject	lResultInfo	= new JSONObject(GameSocketNetwork.main.vResultInfo);
			JSONObject lWin = new JSONObject( lResultInfo.GetField("win").ToString() );
			JSONObject lLose = new JSONObject( lResultInfo.GetField("lose").ToString() );

			// String.Compare returns 0 only when the winner's id equals the local account guid
			// exactly, case included.
			if( String.Compare(lWin.GetField("pmangid").s, GameManager.main.aAccountGuid) == 0 )
			{	
				vHeight.text = String.Format("WIN  {0:0,0} M", lWin.GetField("height") );
			}
			else
			{
				vHeight.text = String.Format("LOSE  {0:0,0} M", lLose.GetField("height") );
			}
				
			yield return new WaitForSeconds(0.2f);
			vHeight.gameObject.SetActive(true);
		}
		
		yield return null;
	}
	
	IEnumerator _UpdateGameOverLabel()
	{
		yield return new WaitForSeconds(0.02f);
		vGameOver.gameObject.SetActive(true);
		
		yield return new WaitForSeconds(0.1f);
		StartCoroutine(_UpdateHeightLabel());	
	}
}
