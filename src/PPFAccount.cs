/*
 * Wraps PlayerPrefs for account and settings values: each setter writes one fixed key and each
 * getter reads it back, with a fallback where the key is absent. The guid falls back to a
 * placeholder, which IsFirstPrefAccount tests for and GetAccountPrefPrefix builds a per-account
 * key prefix from.
 */
using UnityEngine;

public class PPFAccount {

	private static readonly string cSaveVersionPrefKey	= "SaveVersion";
	private static readonly string cBalanceVersionPrefKey	= "BalanceVersion";
	private static readonly string cBalanceNoPrefKey	= "BalanceNo";
	private static readonly string cAccountGuidPrefKey	= "AccountGuid";
	private static readonly string cAccountType			= "AccountType";
	private static readonly string cCountry				= "Country";
	private static readonly string cPlatform			= "Platform";

	/// <summary>
	/// Placeholder guid read when none is stored; DeleteAccountGuid returns the account to this
	/// state.
	/// </summary>
	private static readonly string cNullAccountGuid		= "null_0";
	private static readonly string cEffectOptionPrefKey = "EffectOption";
	private static readonly string cLightOptionPrefKey = "LightOption";

	private static readonly string cGameModePrefKey = "GameMode";
	private const GameMode cDefaultGameMode = GameMode.TimeAttack;

	public enum ACCOUNT_TYPE {
		LOCAL = 0,
		GUEST,
		ONLINE
	}

	public PPFAccount() {
	}

	public void SetSaveVersion( int pSaveVersion ) {
		PlayerPrefs.SetInt( cSaveVersionPrefKey, pSaveVersion );
	}

	public void SetBalanceVersion( string pBalanceVersion ) {
		PlayerPrefs.SetString( cBalanceVersionPrefKey, pBalanceVersion );
	}

	public void SetBalanceNumber( int pBalanceNo ) {
		PlayerPrefs.SetInt( cBalanceNoPrefKey, pBalanceNo );
	}

	public void SetAccountGuid( string pAccountGuid ) {
		PlayerPrefs.SetString( cAccountGuidPrefKey, pAccountGuid );
	}

	public void SetAccountType( ACCOUNT_TYPE pAccountType ) {
		// Stored as the enum name, such as "GUEST", and matched back by name in GetAccountType.
		PlayerPrefs.SetString( cAccountType, pAccountType.ToString() );
	}
	
	public void SetCountry( string pCountry ) {
		PlayerPrefs.SetString( cCountry, pCountry );
	}

	public void SetPlatform( string pPlatform ) {
		PlayerPrefs.SetString( cPlatform, pPlatform );
	}

	public void SetEffectOption( int pEffecOption ) {
		PlayerPrefs.SetInt( cEffectOptionPrefKey, pEffecOption );
	}

	public void SetLightOption( int pLightOption ) {
		PlayerPrefs.SetInt( cLightOptionPrefKey, pLightOption );
	}

	public void SetGameMode( string pGameMode ) {
		PlayerPrefs.SetString( cGameModePrefKey, pGameMode );
	}

	public int GetSaveVersion() {
		// Gives 0 when no key exists; HasSaveVersionKey tells that case apart from a stored 0.
		return PlayerPrefs.GetInt( cSaveVersionPrefKey );
	}

	public string GetBalanceVersion() {
		return PlayerPrefs.GetString( cBalanceVersionPrefKey );
	}

	public int GetBalanceNumber() {
		// Falls back to the configured default balance number when none was saved.
		return PlayerPrefs.GetInt( cBalanceNoPrefKey, GameConfig.get.aDefaultBalanceNo );
	}

	public string GetAccountGuid() {
		string lGuid = PlayerPrefs.GetString( cAccountGuidPrefKey, cNullAccountGuid );

		return lGuid;
	}

	public ACCOUNT_TYPE GetAccountType() {
		// A missing key maps to LOCAL, while any stored string other than LOCAL or GUEST maps to
		// ONLINE.
		string lAccountType = PlayerPrefs.GetString( cAccountType, ACCOUNT_TYPE.LOCAL.ToString() );
		if( ACCOUNT_TYPE.LOCAL.ToString().Equals( lAccountType ) ) {
			return ACCOUNT_TYPE.LOCAL;
		} else if( ACCOUNT_TYPE.GUEST.ToString().Equals( lAccountType ) ){
			return ACCOUNT_TYPE.GUEST;
		} else {
			return ACCOUNT_TYPE.ONLINE;
		}
	}

	public string GetCountry() {
		return PlayerPrefs.GetString( cCountry, "AX" );
	}

	public string GetPlatform() {
		return PlayerPrefs.GetString( cPlatform, "guest" );
	}
	
	/// <summary>
	/// Effect and light options read 1 when never set.
	/// </summary>
	public int GetEffectOption() {
		return PlayerPrefs.GetInt( cEffectOptionPrefKey, 1 );
	}

	public int GetLightOption() {
		return PlayerPrefs.GetInt( cLightOptionPrefKey, 1 );
	}

	public string GetGameMode() {
		// Stored as a string; a missing key gives the TimeAttack name.
		return PlayerPrefs.GetString(cGameModePrefKey, GameMode.TimeAttack.ToString());
	}

	public bool IsFirstPrefAccount() {
		// True while no guid has been set, or after DeleteAccountGuid.
		return string.Compare( GetAccountGuid(), cNullAccountGuid ) == 0;
	}

	public string GetAccountPrefPrefix() {
		// A guid of "abc" gives "abc_"; before any guid is saved it gives "null_0_".
		return GetAccountGuid () + "_";
	}

	public bool HasSaveVersionKey() {
		return PlayerPrefs.HasKey( cSaveVersionPrefKey );
	}

	public bool HasBalanceVersionKey() {
		return PlayerPrefs.HasKey( cBalanceVersionPrefKey );
	}

	public void DeleteAccountGuid() {
		PlayerPrefs.DeleteKey( cAccountGuidPrefKey );
	}
}
