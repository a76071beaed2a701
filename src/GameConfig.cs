/*
 * Holds the game's tuning values, ad and service identifiers, URLs and asset paths, read once from
 * a CSV table, and offers conversions and asset-key builders that use them. The static get
 * property creates a single instance on first use, and the constructor calls Load only while the
 * application is playing. Load opens the table through GameManager.main.vPatchMgr, and _ReadRows
 * reads each named row in a fixed order, because later rows depend on values read earlier. The CSV
 * table and current row exist only while _ReadRows runs. After that, the conversion and icon
 * helpers read the stored properties and the private path fields.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ゲーム設定クラス.
/// </summary>
public class GameConfig
{
	/// <summary>
	/// Creates the settings and, only while playing, reads the table. Outside play mode every
	/// property keeps its default (0, null or false), and the icon path fields keep their declared
	/// initial strings.
	/// </summary>
	public GameConfig()
	{
		// Created before Load, so aDebugSetting is never null, even when the table is not read.
		mDebugSetting = new DebugSetting();
		if( Application.isPlaying )
		{
			Load();
		}
	}

	/// <summary>
	/// 最高高度'1m'あたりの座標値
	/// </summary>
	public int aJumpHeightScale			{ get; private set; }

	/// <summary>
	/// バランス調整バージョン文字列
	/// </summary>
	public string	aBalanceVersion			{ get; internal set; }

	/// <summary>
	/// デフォルトバランス調整No
	/// </summary>
	public int		aDefaultBalanceNo		{ get; internal set; }

	/// <summary>
	/// バランス調整数
	/// </summary>
	public int		aBalanceCount			{ get; internal set; }

	/// <summary>
	/// バランスごとの変動値のランダムシード
	/// </summary>
	public int		aBalanceVariationSeed	{ get; internal set; }


	/// <summary>
	/// ゲーム入力タイプ
	/// </summary>
	public GameInputType aGameInputType		{ get; internal set; }

	/// <summary>
	/// ゲーム内ランキングのレコード数
	/// </summary>
	public int		aGameRankingDataCount	{ get; internal set; }

	/// <summary>
	/// ゲーム内ランキングのグレード数
	/// </summary>
	public int		aGameRankingGradeCount	{ get; internal set; }

	/// <summary>
	/// タイムアタックモードの制限時間(秒)
	/// </summary>
	public int		aTimeAttackModeTimeLimit	{ get; internal set; }

	/// <summary>
	/// タイムアタックモードの警告演出の開始時間(秒)
	/// </summary>
	public int		aTimeAttackModeWarningTime	{ get; internal set; }
	
	/// <summary>
	/// 更新レート
	/// </summary>
	public int		aSyncFps				{ get; internal set; }

	/// <summary>
	/// 左側壁の座標X
	/// </summary>
	public int		aSideWallMinX			{ get; internal set; }

	/// <summary>
	/// 右側壁の座標X
	/// </summary>
	public int		aSideWallMaxX			{ get; internal set; }

	/// <summary>
	/// 画面中心位置の座標X
	/// </summary>
	public int		aCenterX				{ get; internal set; }

	/// <summary>
	/// プラットフォームの補正スケール
	/// </summary>
	public Vector3	aPlatformScaleCorrection{ get; internal set; }

	/// <summary>
	/// プラットフォームのタイル１個の横幅
	/// </summary>
	public int		aPlatformTileWidth		{ get; private set; }

	/// <summary>
	/// プラットフォームのタイル１個の横幅の半分
	/// </summary>
	public int		aPlatformTileHalfWidth	{ get; private set; }

	/// <summary>
	/// プラットフォームの生成X座標エリアの最小値
	/// </summary>
	public int		aPlatformGenerationMinX	{ get; private set; }

	/// <summary>
	/// プラットフォームの生成X座標エリアの最大値
	/// </summary>
	public int		aPlatformGenerationMaxX	{ get; private set; }

	/// <summary>
	/// プラットフォームのタイルを生成する個数の最小値
	/// </summary>
	public int		aPlatformTileCountMin	{ get; private set; }

	/// <summary>
	/// プラットフォームのタイルを生成する個数の最大値
	/// </summary>
	public int		aPlatformTileCountMax	{ get; private set; }

	/// <summary>
	/// プラットフォーム固定位置生成処理の高さを検索する間隔.
	/// </summary>
	public int		aPlatformSearchIntervalHeight { get; private set; }

	/// <summary>
	/// トラップブロックの横幅
	/// </summary>
	public int		aTrapBlockWidth			{ get; private set; }

	/// <summary>
	/// トラップブロックの横幅の半分
	/// </summary>
	public int		aTrapBlockHalfWidth		{ get; private set; }

	/// <summary>
	/// トラップブロックの縦位置の上部
	/// </summary>
	public int		aTrapBlockTopHeightOffset		{ get; private set; }

	/// <summary>
	/// トラップブロックの縦位置の下部
	/// </summary>
	public int		aTrapBlockBottomHeightOffset	{ get; private set; }

	/// <summary>
	/// トラップ穴の横幅
	/// </summary>
	public int		aTrapHoleWidth			{ get; private set; }

	/// <summary>
	/// トラップ穴の横幅の半分
	/// </summary>
	public int		aTrapHoleHalfWidth		{ get; private set; }

	/// <summary>
	/// トラップバネの横幅
	/// </summary>
	public int		aTrapSpringWidth		{ get; private set; }

	/// <summary>
	/// トラップバネの横幅の半分
	/// </summary>
	public int		aTrapSpringHalfWidth	{ get; private set; }

	/// <summary>
	/// 下から迫りくる炎が見える基準距離
	/// </summary>
	public int[]	aBottomFlameStartHeights { get; private set; }

	/// <summary>
	/// 下から迫りくる炎が見えるスクロールの始点距離
	/// </summary>
	public int[]	aBottomFlameShowStartHeightOffsets { get; private set; }

	/// <summary>
	/// 下から迫りくる炎が見えるスクロールの終点距離
	/// </summary>
	public int[]	aBottomFlameShowEndHeightOffsets { get; private set; }
	
	/// <summary>
	/// 下から迫りくる炎が見えなくなるまでの時間
	/// </summary>
	public int[]	aBottomFlameHideTimes { get; private set; }
	
	/// <summary>
	/// 炎が登場してから見えるようになるまでの時間
	/// </summary>
	public int[]	aBottomFlameShowTimes { get; private set; }
	
	/// <summary>
	/// 炎が登場してから低速でスクロールを開始するまでの時間
	/// </summary>
	public int[]	aBottomFlameSlowScrollTimes { get; private set; }

	/// <summary>
	/// 炎が登場してから低速でスクロールする距離
	/// </summary>
	public int[]	aBottomFlameSlowScrollDistances { get; private set; }

	/// <summary>
	/// 炎が登場してから高速でスクロールを開始するまでの時間
	/// </summary>
	public int[]	aBottomFlameFastScrollStartDelays { get; private set; }

	/// <summary>
	/// 炎が登場してから高速でスクロールする時間
	/// </summary>
	public int[]	aBottomFlameFastScrollTimes { get; private set; }
	
	/// <summary>
	/// 炎が登場してから高速でスクロールする距離
	/// </summary>
	public int[]	aBottomFlameFastScrollDistances { get; private set; }
	
	/// <summary>
	/// 安全着地の横幅
	/// </summary>
	public int		aSafeLandingMarginX		{ get; private set; }

	/// <summary>
	/// 背景レイヤーの数
	/// </summary>
	public int		aBlockLayerCount		{ get; private set; }

	/// <summary>
	/// 背景のスクロール比率(整数値)
	/// </summary>
	public int[]	aBlockLayerScrollPercentInts	{ get; private set; }

	/// <summary>
	/// 背景のスクロール比率
	/// </summary>
	public float[]	aBlockLayerScrollRatios	{ get; private set; }

	/// <summary>
	/// アイテムの当たり判定の横幅の、半分の値
	/// </summary>
	public int		aItemHalfWidth			{ get; private set; }

	/// <summary>
	/// アイテムの当たり判定の縦の高さ
	/// </summary>
	public int		aItemHeight				{ get; private set; }
	
	/// <summary>
	/// コンボ数変化時の表示遅延時間
	/// </summary>
	public int		aComboUpCountChangeDelay { get; private set; }

	/// <summary>
	/// バリアの最大数
	/// </summary>
	public int		aMaxBarrierCount		{ get; private set; }

	/// <summary>
	/// バフ終了ときの点滅アラーム時間
	/// </summary>
	public int		aBuffEndAlarmTime		{ get; private set; }

	/// <summary>
	/// プレイヤーの始まりのスピード倍率
	/// </summary>
	public int		aStartSpeedScale		{ get; private set; }

	/// <summary>
	/// 重力加速度
	/// </summary>
	public int		aGravityAccel			{ get; private set; }

	/// <summary>
	/// ジャンプゲージの最大倍率
	/// </summary>
	public int		aJumpGaugePercent		{ get; private set; }
	
	/// <summary>
	/// ゲームオーバー判定の高さのオフセット値(到達距離に対する比率）
	/// </summary>
	public int		aGameOverHeightOffset		{ get; private set; }

	/// <summary>
	/// 大ジャンプ判定の高さ
	/// </summary>
	public int		aBigJumpHeightOffset		{ get; private set; }

	/// <summary>
	/// 着地寸前ジャンプの入力受付開始時間(着地までの時間に対する比率)
	/// </summary>
	public int		aPreLandingJumpDelay		{ get; private set; }

	/// <summary>
	/// プレイヤーの最大数
	/// </summary>
	public int		aMaxPlayerCount			{ get; private set; }

	/// <summary>
	/// アイテムのプレハブのアセットキー
	/// </summary>
	public AssetKey[]	aItemPrefabAssetKeys	{ get; internal set; }
	
	/// <summary>
	/// デフォルトBGM
	/// </summary>
	public AssetKey	aDefaultBgmAssetKey			{ get; internal set; }

	/// <summary>
	/// アイテム取得時SE
	/// </summary>
	public AssetKey	aItemGetSoundAssetKey		{ get; internal set; }

	/// <summary>
	/// タッチSE
	/// </summary>
	public AssetKey	aTouchSoundAssetKey			{ get; internal set; }

	/// <summary>
	/// String read from Value0 of the UserDisplayNameDefaultKey row; it is null until Load runs.
	/// </summary>
	public string aUserDisplayNameDefaultKey { get; private set; }

	/// <summary>
	/// Sized by cGivenCharacterCount; entry i comes from column Value{i} of the GivenCharacter row.
	/// </summary>
	public string[] aGivenCharacterSpecNames { get; private set; }

	/// <summary>
	/// With a count of 1, only Value0 of the GivenCharacter row is read.
	/// </summary>
	private static readonly int cGivenCharacterCount = 1;

	/// <summary>
	/// Fallback used when the UpdateRate row gives zero or a negative value, so aUpdateRate is
	/// always at least 1 after a load.
	/// </summary>
	private const int cUpdateRate = 3;

	/// <summary>
	/// 評価報酬の条件となる飛距離
	/// </summary>
	public int			aEvaluationRewardHeight	{ get; private set; }

	/// <summary>
	/// 評価報酬の内容(ゴールド)
	/// </summary>
	public int	aEvaluationRewardGold { get; private set; }

	/// <summary>
	/// 評価報酬の条件となる星の数
	/// </summary>
	public int	aEvaluationStarCount { get; private set; }

	/// <summary>
	/// This group of per-platform identifier strings for advertising and offer services is each
	/// read from Value0 of the row with the matching name; all stay null until Load runs.
	/// </summary>
	public string		aFyberAppIdAndroid									{ get; private set; }
	
	public string		aFyberAppIdApple									{ get; private set; }
	
	public string		aFyberSecurityTokenAndroid							{ get; private set; }
	
	public string		aFyberSecurityTokenApple							{ get; private set; }

	public string		aAdColonyAppIdAndroid								{ get; private set; }

	public string		aAdColonyAppIdApple									{ get; private set; }
	
	public string		aAdColonyZoneIdAndroid							{ get; private set; }
	
	public string		aAdColonyZoneIdApple							{ get; private set; }
	
	public string		aAdColonySecretKeyAndroid							{ get; private set; }
	
	public string		aAdColonySecretKeyApple							{ get; private set; }
	
	public string		aVungleAppIdAndroid								{ get; private set; }
	
	public string		aVungleAppIdApple								{ get; private set; }
	
	public string		aUnityAdsGameIdAndroid							{ get; private set; }
	
	public string		aUnityAdsGameIdApple							{ get; private set; }
	
	public string		aUnityAdsPlacementIdAndroid						{ get; private set; }
	
	public string		aUnityAdsPlacementIdApple						{ get; private set; }
	
	public string		aFanAppId											{ get; private set; }
	
	public string		aFanSecretCode									{ get; private set; }
	
	public string		aFanPlacementIdInterstitial						{ get; private set; }


	/// <summary>
	/// オファーウォールの表示回数上限
	/// </summary>
	public int			aOfferWallShowLimit									{ get; private set; }

	/// <summary>
	/// リワードビデオ再呼び出し許可時間
	/// </summary>
	public int			aRewardedVideoRequestDelayMinutes					{ get; private set; }

	/// <summary>
	/// Integer read from Value0 of the StageRewardedVideoRewardGold row.
	/// </summary>
	public int			aStageRewardedVideoRewardGold								{ get; private set; }

	/// <summary>
	/// ショップのリワードビデオ報酬(金)
	/// </summary>
	public int			aShopRewardedVideoRewardGold								{ get; private set; }

	/// <summary>
	/// Integer read from Value0 of the InterstitialPlayCount row; nothing else in this class uses
	/// it.
	/// </summary>
	public int			aInterstitialPlayCount								{ get; private set; }

	public int			aInterstitialShowLimit								{ get; private set; }

	public string		aMoreGameUrlAndroid									{ get; private set; }

	public string		aMoreGameUrlApple									{ get; private set; }

	public string		aEvaluationUrlAndroid									{ get; private set; }

	public string		aEvaluationUrlApple									{ get; private set; }

	public string		aUpdateUrlAndroid									{ get; private set; }
	
	public string		aUpdateUrlApple										{ get; private set; }

	/// <summary>
	/// 開発用サーバーURL
	/// </summary>
	public string		aDevelopServerUrl									{ get; private set; }
	/// <summary>
	/// 本番用サーバーURL
	/// </summary>
	public string		aLiveServerUrl										{ get; private set; }

	/// <summary>
	/// デベロップ用PVPサーバーURL
	/// </summary>
	public string		aPVPDevelopServerUrl									{ get; private set; }
	/// <summary>
	/// 本番用PVPRサーバーURL
	/// </summary>
	public string		aPVPLiveServerUrl										{ get; private set; }

	/// <summary>
	/// These test flags are read with _GetBoolValue from Value0 of rows named without the "aIs"
	/// prefix, such as TestBalanceButton.
	/// </summary>
	public bool			aIsTestBalanceButton								{ get; private set; }

	public bool			aIsTestOptionButton									{ get; private set; }

	public bool			aIsTestCheatMenu									{ get; private set; }

	public bool			aIsTestFreePlay										{ get; private set; }


	/// <summary>
	/// Starting currency amounts, each read as a plain integer from Value0.
	/// </summary>
	public int			aStartGold											{ get; private set; }

	public int			aStartDiamond											{ get; private set; }

	/// <summary>
	/// Never below 1 after a load, because _ReadRows replaces values of zero or less with
	/// cUpdateRate.
	/// </summary>
	public int			aUpdateRate											{ get; private set; }

	/// <summary>
	/// aSlowMin, aSlowMax and aSlowSnap are read through _GetMilliIntValue, while aSlowSnapRange is
	/// read as a plain integer.
	/// </summary>
	public int			aSlowMin											{ get; private set; }

	public int			aSlowMax											{ get; private set; }

	public int			aSlowSnap											{ get; private set; }

	public int			aSlowSnapRange										{ get; private set; }

	/// <summary>
	/// Derived as the milli-integer value divided by 1000f, so a stored 250 becomes 0.25.
	/// </summary>
	public float			aSlowSnapDuration										{ get; private set; }
	
	
	/// <summary>
	/// フレンド対決モードで使用する競争用マップの仕様No
	/// </summary>
	public int		aFriendMatchJumpMapSepcNo			{ get; private set; }

	/// <summary>
	/// Both treasure-box costs are plain integers from Value0 of their rows.
	/// </summary>
	public int		aTreasureBoxSkipCostPerMin			{ get; private set; }

	public int		aTreasureBoxOneMoreCost			{ get; private set; }

	public int		aConfigTutorialWinCount			{ get; private set; }

	/// <summary>
	/// Loaded from the table, but SetTutorialABTest can overwrite it later; the next Load puts back
	/// the table value.
	/// </summary>
	public int		aUseBETutorialVersion2				{ get; private set; }
	public int		aForceSelectTutorialType			{ get; private set; }
	/// <summary>
	/// Read through _GetMilliIntValue, unlike the two integers above it.
	/// </summary>
	public int		aTutorialLimitTime			{ get; private set; }

	/// <summary>
	/// 保険通貨発生時間(分単位)
	/// </summary>
	public int		aInsuranceInterval	{ get; private set; }

	/// <summary>
	/// 眠りユーザー対象日数
	/// </summary>
	public List<int> aSleepUserTargetDays { get; private set; }

	/// <summary>
	/// 眠りユーザーの報酬タイプ
	/// </summary>
	public List<int> aSleepUserRewardType { get; private set; }

	/// <summary>
	/// 眠りユーザーの報酬値
	/// </summary>
	public List<int> aSleepUserRewardValue { get; private set; }

	/// <summary>
	/// 1.0バージョン表示用URL Android用
	/// </summary>
	public string		aSingleVersionUrlAndroid									{ get; private set; }
	
	/// <summary>
	/// 1.0バージョン表示用URL iOS用
	/// </summary>
	public string		aSingleVersionUrlApple										{ get; private set; }

	/// <summary>
	/// GDPRページURL
	/// </summary>
	public string aEvsavoGDPRUrl { get; private set; }
	/// <summary>
	/// 清約撤回ページURL
	/// </summary>
	public string aEvsavoCoolingOffUrl { get; private set; }
	
	/// <summary>
	/// ガチャ確率詳細URL
	/// </summary>
	public string aProbabilityDetailURL { get; private set; }
	/// <summary>
	/// プライバシー要約説明URL
	/// </summary>
	public string aEvsavoPrivacySummaryURL { get; private set; }

	/// <summary>
	/// ソフトウェア使用許諾契約書
	/// </summary>
	public string aEvsavoSoftwareURL { get; private set; }

	/// <summary>
	/// Facebookファンページ
	/// </summary>
	public string aFacebookFanPageURL { get; private set; }


	/// <summary>
	/// インスタンスを返す.
	/// </summary>
	public static GameConfig	get { get
	{
		// The instance is created on first access. While playing, this reads the whole CSV, so
		// GameManager.main and its patch manager must already be usable.
		if( sInstance == null )
		{
			CreateSingleton();
		}
		return sInstance;
	}}

	/// <summary>
	/// デバッグ情報
	/// </summary>
	public DebugSetting aDebugSetting { get { return mDebugSetting; } }


	/// <summary>
	/// Row key passed to LoadCSVText; it is public, so other code can refer to the same table name.
	/// </summary>
	public static readonly string cCSVTablePath = "GameConfigTableCSV";
	/// <summary>
	/// Column that _GetRow's names are matched against when the table is loaded.
	/// </summary>
	private static readonly string vNameColumnName = "Name";
	/// <summary>
	/// Maps a value index to a column: index i reads "Value{i}". Indexes above 9 throw
	/// IndexOutOfRangeException, so aBalanceCount and aBlockLayerCount must stay at 10 or below.
	/// </summary>
	private static readonly string[] vValueColumnNames = new string[]{"Value0", "Value1", "Value2", "Value3", "Value4", "Value5", "Value6", "Value7", "Value8", "Value9"};

	/// <summary>
	/// Always builds a new instance, which re-reads the table. Callers that cached the previous
	/// object keep the old values.
	/// </summary>
	public static void	CreateSingleton()
	{
		sInstance = new GameConfig();
	}


	static GameConfig		sInstance			= null;

	/// <summary>
	/// 設定テーブルをこのクラスのインスタンスにあらためて読み込む
	/// </summary>
	public void Load()
	{
		// After this call, every property reflects the current CSV, and icon path fields the table
		// sets replace their defaults.
		_LoadTable();
		
		// mRankingTexts has a fixed 10 entries. A different configured record count is only
		// logged; GetRankingText can still index past the array.
		if( mRankingTexts.Length != aGameRankingDataCount )
		{
			Logger.LogError("mRankingTexts.Length mismatch - " + this);
		}
	}

	/// <summary>
	/// メートルから高さ値への変換
	/// </summary>
	public int GetMeterToCoord( float pMeter )
	{
		// Uses float arithmetic with aJumpHeightScale as divisor. For example, with a scale of
		// 2000, 1.5 m gives 1.5*1000000/2000 = 750.
		var ret = (int)(pMeter * 1000 * 1000 / aJumpHeightScale);
		return ret;
	}

	/// <summary>
	/// 高さ値からメートルへの変換
	/// </summary>
	public float GetCoordToMeter( int pCoord )
	{
		// Inverse of GetMeterToCoord: with a scale of 2000, 750 gives 750*2000/1000000 = 1.5.
		var ret = pCoord * (float)aJumpHeightScale / 1000000f;
		return ret;
	}

	/// <summary>
	/// 到達距離に実数をかけて結果を整数で返す
	/// </summary>
	public int GetRecordHeight( int pJumpHeight )
	{
		// Widens to long before multiplying, so coordinate times scale cannot overflow int. The
		// two integer divisions truncate: 750 with scale 2000 gives 1500000/1000/1000 = 1.
		var ret = (int)((long)pJumpHeight * (long)aJumpHeightScale / 1000 / 1000);
		return ret;
	}
	
	/// <summary>
	/// 記録高さから高さ値への変換
	/// </summary>
	public int GetJumpHeight( int pRecordHeight )
	{
		// Multiplies in long before dividing by the scale. A scale of 0 throws
		// DivideByZeroException here. For example, a record height of 3 with scale 2000 gives
		// 3000000/2000 = 1500.
		var ret = (int)((long)pRecordHeight * 1000 * 1000 / aJumpHeightScale);
		return ret;
	}
	
	/// <summary>
	/// 結果を整数で返す
	/// </summary>
	public int GetJumpVelocity( float pRecordVelocity )
	{
		// Same factor as GetMeterToCoord, applied to a velocity; the cast to int truncates the
		// fraction toward zero.
		var ret = (int)(pRecordVelocity * 1000000f / aJumpHeightScale);
		return ret;
	}

	/// <summary>
	/// グレードアイコンのAssetKeyを返す
	/// </summary>
	public AssetKey GetGradeIconAssetKey( int pGrade )
	{
		// Reverses the grade number against a fixed 30, so grade 1 maps to file 30 and grade 25
		// maps to 6. Numbers below 10 get a leading zero, giving "06".
		var grade = 30 - pGrade + 1;
		var gradeText = (grade >= 10 ? grade.ToString() : "0" + grade.ToString("G"));
		var ret = AssetManager.get.CreateAssetKey(mGradeIconBundle, mGradeIconPathPrefix + gradeText);
		return ret;
	}

	/// <summary>
	/// ランクアイコンのAssetKeyを返す
	/// </summary>
	public AssetKey GetCharacterRankIconAssetKey( string pKey )
	{
		// Keys are the eight rank names filled in by _ReadRows. An unknown key logs an error and
		// returns null instead of throwing.
		if( !mCharacterRankIconPostfix.ContainsKey(pKey) )
		{
			Logger.LogError("GetCharacterRankIconAssetKey : key not found : " + pKey);
			return null;
		}
		var ret = AssetManager.get.CreateAssetKey(mCharacterRankIconBundle, mCharacterRankIconPathPrefix + mCharacterRankIconPostfix[pKey]);
		return ret;
	}

	/// <summary>
	/// ランクアイコンの名前を返す
	/// </summary>
	public string GetCharacterRankIconName( string pKey )
	{
		if( !mCharacterRankIconPostfix.ContainsKey(pKey) )
		{
			Logger.LogError("GetCharacterRankIconAssetKey : key not found : " + pKey);
			return null;
		}
		// Takes the part after the first '/', so the prefix must contain a slash. The default
		// "CharacterRankIcons/info_rank_" plus postfix "02_1" gives "info_rank_02_1".
		var buffer = mCharacterRankIconPathPrefix.Split('/');
		var ret = buffer[1] + mCharacterRankIconPostfix[pKey];
		return ret;
	}

	/// <summary>
	/// 国アイコンのAssetKeyを返す
	/// </summary>
	public AssetKey GetCountryIconAssetKey( int pIngameCode )
	{
		// The in-game code is appended in plain decimal with no padding, unlike the other helpers.
		var ret = AssetManager.get.CreateAssetKey(mCountryIconBundle, mCountryIconPathPrefix + pIngameCode);
		return ret;
	}

	/// <summary>
	/// キャラ育成アイコンのAssetKeyを返す
	/// </summary>
	public AssetKey GetCharacterUpgradeSpriteAssetKey( int pCharNumber, int pCutNumber )
	{
		// The cut number is zero-padded to two digits: character 3, cut 5 gives prefix + "3_05".
		var ret = AssetManager.get.CreateAssetKey(
			mCharUpgradeSpriteBundle,
			mCharUpgradeSpritePathPrefix + pCharNumber + "_" + pCutNumber.ToString("D2")
			);
		return ret;
	}

	/// <summary>
	/// キャラ育成アイコンの名前を返す
	/// </summary>
	public string GetCharacterUpgradeSpriteName( int pCharNumber, int pCutNumber )
	{
		// Gives the asset name without the folder: the segment after the first '/' in the prefix
		// plus the same "N_NN" suffix as the asset key.
		var buffer = mCharUpgradeSpritePathPrefix.Split('/');
		var ret = buffer[1] + 
			pCharNumber + "_" + 
			pCutNumber.ToString("D2");
		return ret;
	}

	/// <summary>
	/// キャラショップアイコンのAssetKeyを返す
	/// </summary>
	public AssetKey GetShopCharacterSpriteAssetKey( int pCharNumber, int pCutNumber )
	{
		var ret = AssetManager.get.CreateAssetKey(
			mShopCharSpriteBundle,
			mShopCharSpritePathPrefix + pCharNumber + "_" + pCutNumber.ToString("D2")
			);
		return ret;
	}

	/// <summary>
	/// キャラショップアイコンの名前を返す
	/// </summary>
	public string GetShopCharacterSpriteName( int pCharNumber, int pCutNumber )
	{
		// Same naming as the asset key, minus the folder part; the prefix must contain a '/'.
		var buffer = mShopCharSpritePathPrefix.Split('/');
		var ret = buffer[1] +
			pCharNumber + "_" +
				pCutNumber.ToString("D2");
		return ret;
	}

	/// <summary>
	/// 宝箱アイコンのAssetKeyを返す
	/// </summary>
	public AssetKey GetTreasureBoxSpriteAssetKey( int pIndex)
	{
		// The index is appended as two digits directly after the prefix, so index 2 gives prefix +
		// "02".
		var ret = AssetManager.get.CreateAssetKey(
			mTreasureBoxSpriteBundle,
			mTreasureBoxSpritePathPrefix + pIndex.ToString("D2")
			);
		return ret;
	}
	/// <summary>
	/// 宝箱アイコンの名前を返す
	/// </summary>
	public string GetTreasureBoxSpriteName( int pIndex)
	{
		// The segment after the first '/' plus the two-digit index; this matches the asset key's
		// file name only when the prefix ends at the folder boundary.
		var buffer = mTreasureBoxSpritePathPrefix.Split('/');
		var ret = buffer[1] + pIndex.ToString("D2");
		return ret;
	}
	/// <summary>
	/// 宝箱のフラップ用のアイコンのAssetKeyを返す
	/// </summary>
	public AssetKey GetTreasureBoxFrontSpriteAssetKey( int pIndex)
	{
		// Uses the same bundle as the plain treasure-box icons but a separate prefix.
		var ret = AssetManager.get.CreateAssetKey(
			mTreasureBoxSpriteBundle,
			mTreasureBoxFrontSpritePathPrefix + "_" + pIndex.ToString("D2")
		);
		return ret;
	}
	/// <summary>
	/// 宝箱のフラップ用のアイコンの名前を返す
	/// </summary>
	public string GetTreasureBoxFrontSpriteName( int pIndex)
	{
		// The segment after the first '/' of the front prefix plus the two-digit index.
		var buffer = mTreasureBoxFrontSpritePathPrefix.Split('/');
		var ret = buffer[1] + pIndex.ToString("D2");
		return ret;
	}

	/// <summary>
	/// ショップアイコンのAssetKeyを返す
	/// </summary>
	public AssetKey GetShopIconSpriteAssetKey( string pName )
	{
		// The name is appended as given, with no padding or checks.
		var ret = AssetManager.get.CreateAssetKey(
			mShopIconBundle,
			mShopIconPathPrefix + pName
			);
		return ret;
	}

	/// <summary>
	/// Initial bundle and path prefixes for the icon helpers. _ReadRows overwrites each of them
	/// from the table, so these values apply only when Load has not run.
	/// </summary>
	private string	mGradeIconBundle			= "Images0";
	private string	mGradeIconPathPrefix		= "GradeIcons/grade_icon_";

	private string	mCharacterRankIconBundle		= "Images0";
	private string	mCharacterRankIconPathPrefix	= "CharacterRankIcons/info_rank_";
	/// <summary>
	/// Filled by _ReadRows on each load; it is empty until then, so the rank icon helpers log and
	/// return null before a load.
	/// </summary>
	private Dictionary<string,string>	mCharacterRankIconPostfix	= new Dictionary<string,string>();

	private string	mCountryIconBundle			= "Images0";

	private string	mCountryIconPathPrefix		= "CountryIcons/";

	private string	mShopCharSpriteBundle			= "Images0";

	private string	mShopCharSpritePathPrefix		= "CharacterShop/Shop_c_";

	private string mCharUpgradeSpriteBundle		= "Images0";
	
	private string mCharUpgradeSpritePathPrefix	= "CharacterUpgrade/Upgrade_c_";

	private string mTreasureBoxSpriteBundle		= "Images0";
	private string mTreasureBoxSpritePathPrefix = "TreasureBoxIcons/item_treasurebox";
	/// <summary>
	/// Read from its own row, so it can differ from the plain treasure-box prefix.
	/// </summary>
	private string mTreasureBoxFrontSpritePathPrefix = "TreasureBoxIcons/item_treasurebox_front_";

	private string mShopIconBundle		= "Images0";
	private string mShopIconPathPrefix	= "ShopIcons/";

	/// <summary>
	/// バナー用のAssetKeyを返す
	/// </summary>
	public AssetKey GetBannerIconSpriteAssetKey( string pName )
	{
		// Same pattern as the shop icon key, using the banner bundle and prefix.
		var ret = AssetManager.get.CreateAssetKey(
			mBannerIconBundle,
			mBannerIconPathPrefix + pName
			);
		return ret;
	}

	/// <summary>
	/// Default banner location, replaced by the BannerIconBundle and BannerIconPathPrefix rows on
	/// load.
	/// </summary>
	private string mBannerIconBundle		= "Images0";
	private string mBannerIconPathPrefix	= "Banner/";

	/// <summary>
	/// Fixed ordinal labels indexed by rank minus one; Load only logs a mismatch with
	/// aGameRankingDataCount.
	/// </summary>
	private string[]	mRankingTexts				= new string[] { "1st", "2nd", "3rd", "4th", "5th", "6th", "7th", "8th", "9th", "10th" };
	
	/// <summary>
	/// ランキング順位を合計値に変換する
	/// </summary>
	public int GetTotalRanking( int pGrade, int pRanking )
	{
		// Flattens grade and rank into one number. With 10 records per grade, grade 3 rank 4 gives
		// 2*10+4 = 24.
		return (pGrade - 1) * aGameRankingDataCount + pRanking;
	}
	
	/// <summary>
	/// ランキング順位の文字列を得る
	/// </summary>
	public string GetRankingText( int pRanking )
	{
		// Ranks start at 1, so pRanking must be 1 to 10. A value of 0 throws
		// IndexOutOfRangeException.
		return mRankingTexts[pRanking - 1];
	}

	/// <summary>
	/// 合計獲得コインを返す
	/// </summary>
	public int GetTotalRewardGold(int pJumpHeight, int pMaxComboCount, int pItemUseCount)
	{
		// Sums the three parts: height 2000 gives 1000, 15 combos give 15 and 3 items give 3, for
		// a total of 1018.
		var ret = GetJumpHeightRewardGold(pJumpHeight) + GetMaxComboCountRewardGold(pMaxComboCount) + GetItemUseCountRewardGold(pItemUseCount);
		return ret;
	}

	/// <summary>
	/// 飛距離に対する報酬金額を返す
	/// </summary>
	public int GetJumpHeightRewardGold(int pJumpHeight)
	{
		// Quadratic in height with integer division: 2000*2000/4000 = 1000, and heights below 64
		// give 0.
		var ret = pJumpHeight * pJumpHeight / 4000;
		return ret;
	}

	/// <summary>
	/// 最大コンボ数に対する報酬金額を返す
	/// </summary>
	public int GetMaxComboCountRewardGold(int pMaxComboCount)
	{
		// One gold per combo, passed through unchanged.
		var ret = pMaxComboCount;
		return ret;
	}

	/// <summary>
	/// アイテム使用個数に対する報酬金額を返す
	/// </summary>
	public int GetItemUseCountRewardGold(int pItemUseCount)
	{
		// One gold per item used, passed through unchanged.
		var ret = pItemUseCount;
		return ret;
	}

	public void SetTutorialABTest( int pValue )
	{
		// Overrides the loaded tutorial value in memory only; calling Load or CreateSingleton
		// again restores the table value.
		aUseBETutorialVersion2 = pValue;
	}

	/// <summary>
	/// 指定した行をCSVファイルから探して読み込む
	/// </summary>
	void _GetRow( string pRowName )
	{
		// Every value getter reads from mCurrentCSVRow, so each read must follow the _GetRow call
		// for its row.
		mCurrentCSVRow = mCSVTable.GetRow(pRowName);
		// A missing row is only logged. mCurrentCSVRow stays null, and the getter call that
		// follows receives that null row.
		if( mCurrentCSVRow == null )
		{
			Logger.LogError("can't find row: " + pRowName + " - " + this);
		}
	}

	/// <summary>
	/// 読み込まれた行のカラムから文字列データを取得する
	/// </summary>
	string _GetStringValue( int pValueIndex )
	{
		// The index picks the column through vValueColumnNames: 0 reads Value0 and 9 reads Value9.
		return mCSVTable.GetStringValue(mCurrentCSVRow, vValueColumnNames[pValueIndex]);
	}

	bool _GetBoolValue( int pValueIndex )
	{
		return mCSVTable.GetBoolValue(mCurrentCSVRow, vValueColumnNames[pValueIndex]);
	}

	int _GetIntValue( int pValueIndex )
	{
		return mCSVTable.GetIntValue(mCurrentCSVRow, vValueColumnNames[pValueIndex]);
	}
	
	int _GetCentiIntValue( int pValueIndex )
	{
		return mCSVTable.GetCentiIntValue(mCurrentCSVRow, vValueColumnNames[pValueIndex]);
	}
	
	int _GetMilliIntValue( int pValueIndex )
	{
		return mCSVTable.GetMilliIntValue(mCurrentCSVRow, vValueColumnNames[pValueIndex]);
	}
	
	/// <summary>
	/// 高さ値(メートル表記）を実数に変更して返す
	/// </summary>
	int _GetRecordHeightValue( int pValueIndex )
	{
		// Reads a metre value and converts it to coordinates with the same factor as
		// GetMeterToCoord. For example, 10 with a scale of 2000 gives 10/2000*1000000 = 5000.
		// aJumpHeightScale must already be loaded.
		var value = mCSVTable.GetFloatValue(mCurrentCSVRow, vValueColumnNames[pValueIndex]);
		var ret = (int)(value / aJumpHeightScale * 1000000f);
		return ret;
	}
	
	int _GetPercentIntValue( int pValueIndex )
	{
		return mCSVTable.GetPercentIntValue(mCurrentCSVRow, vValueColumnNames[pValueIndex]);
	}


	float _GetFloatValue( int pValueIndex )
    {
        return mCSVTable.GetFloatValue(mCurrentCSVRow, vValueColumnNames[pValueIndex]);
    }

    Color _GetColorValue( int pValueIndex )
    {
        return mCSVTable.GetColorValue(mCurrentCSVRow, vValueColumnNames[pValueIndex]);
    }


    List<int> _GetSplitList(int pValueIndex)
    {
        // Splits one cell into strings; when the table returns null, this method returns null
        // instead of an empty list.
        var strings = mCSVTable.GetStringSplitValue(mCurrentCSVRow, vValueColumnNames[pValueIndex]);

        if (strings != null)
        {
            var list = new List<int>();

            for (var i = 0; i < strings.Length; i++)
            {
                // Blank pieces are skipped, so pieces "1", "" and "3" give [1, 3].
                if (string.IsNullOrEmpty(strings[i]))
                    continue;

                int value;
                // Stops at the first piece that is not an integer and keeps what was parsed so
                // far: "1", "x", "3" gives [1].
                if (int.TryParse(strings[i], out value) == false)
                {
                    Logger.LogError("INT PARSE ERROR!");
                    break;
                }

                list.Add(value);

            }
            return list;
        }
        else
            return null;
    }

    /// <summary>
    /// CSVファイルを読み込んで各項目を格納する
    /// </summary>
    void _LoadTable()
	{
		// A new table is made on each load, so nothing read earlier carries over.
		mCSVTable = new CSVTable();

		string csvData = GameManager.main.vPatchMgr.LoadCSVText( cCSVTablePath );

		mCSVTable.Load(csvData, vNameColumnName);
		
		_ReadRows();
		
		// Both references are dropped after reading. The table is held only during a load, and
		// helper getters called afterwards have no row.
		mCSVTable		= null;
		mCurrentCSVRow	= null;
	}

	void _ReadRows()
	{
		// Read first, because _GetRecordHeightValue, GameOverHeightOffset and BigJumpHeightOffset
		// below all divide by this scale.
		_GetRow("JumpHeightScale");
		aJumpHeightScale	= _GetMilliIntValue(0);

		_GetRow("BalanceVersion");
		aBalanceVersion			= _GetStringValue(0);

		_GetRow("DefaultBalanceNo");
		aDefaultBalanceNo		= _GetIntValue(0);

		_GetRow("BalanceCount");
		// Must come before the flame arrays, which are sized by it and read columns 0 to
		// aBalanceCount-1.
		aBalanceCount			= _GetIntValue(0);

		_GetRow("BalanceVariationSeed");
		aBalanceVariationSeed	= _GetIntValue(0);
		
		
		
		_GetRow("GameInputType");
		var gameInputType = _GetStringValue(0);
		// Matches the exact enum name as an ordinal string comparison. Any other text is logged,
		// and aGameInputType keeps the value it held before.
		if( gameInputType.CompareTo(GameInputType.Touch.ToString()) == 0 )
		{
			aGameInputType = GameInputType.Touch;
		}
		else if( gameInputType.CompareTo(GameInputType.Charge.ToString()) == 0 )
		{
			aGameInputType = GameInputType.Charge;
		}
		else
		{
			Logger.LogError("invalid GameInputType:" + gameInputType + " - " + this);
		}

		_GetRow("GameRankingDataCount");
		aGameRankingDataCount	= _GetIntValue(0);

		_GetRow("GameRankingGradeCount");
		aGameRankingGradeCount	= _GetIntValue(0);
		
		_GetRow("TimeAttackModeTimeLimit");
		aTimeAttackModeTimeLimit	= _GetMilliIntValue(0);

		_GetRow("TimeAttackModeWarningTime");
		aTimeAttackModeWarningTime	= _GetMilliIntValue(0);
		
		_GetRow("SyncFps");
		aSyncFps				= _GetIntValue(0);

		_GetRow("LeftWallX");
		aSideWallMinX			= _GetMilliIntValue(0);

		_GetRow("RightWallX");
		aSideWallMaxX			= _GetMilliIntValue(0);

		// Midpoint of the walls with integer division, so walls at -3000 and 3000 give 0, and
		// -3001 and 3000 give 0 as well.
		aCenterX				= (aSideWallMinX + aSideWallMaxX) / 2;
		
		_GetRow("PlatformScaleCorrection");
		// All three components are read from Value0 to Value2 of one row, but only x is used here,
		// to scale tile width.
		aPlatformScaleCorrection	= new Vector3( _GetFloatValue(0), _GetFloatValue(1), _GetFloatValue(2) );
		// 横のスケール
		float HScale = aPlatformScaleCorrection.x;


		_GetRow("PlatformTileWidth");
		// The tile width is scaled by the horizontal correction and truncated: 1000 times 1.5
		// gives 1500 and a half width of 750.
		aPlatformTileWidth		= (int)(_GetMilliIntValue(0) * HScale );
		aPlatformTileHalfWidth	= aPlatformTileWidth / 2;
		// Keeps one full tile width clear of each wall. With walls at -3000 and 3000 and a tile of
		// 1500, tiles are generated from -1500 to 1500.
		aPlatformGenerationMinX	= aSideWallMinX + aPlatformTileWidth;
		aPlatformGenerationMaxX = aSideWallMaxX - aPlatformTileWidth;
		

		_GetRow("PlatformTileCountMin");
		aPlatformTileCountMin	= _GetIntValue(0);

		_GetRow("PlatformTileCountMax");
		aPlatformTileCountMax	= _GetIntValue(0);


		_GetRow("PlatformSearchIntervalHeight");
		aPlatformSearchIntervalHeight	= _GetMilliIntValue(0);


		_GetRow("TrapBlockWidth");
		aTrapBlockWidth			= _GetMilliIntValue(0);
		aTrapBlockHalfWidth		= aTrapBlockWidth / 2;
		
		_GetRow("TrapBlockTopHeightOffset");
		aTrapBlockTopHeightOffset	= _GetMilliIntValue(0);
		
		_GetRow("TrapBlockBottomHeightOffset");
		aTrapBlockBottomHeightOffset	= _GetMilliIntValue(0);


		_GetRow("TrapHoleWidth");
		aTrapHoleWidth			= _GetMilliIntValue(0);
		aTrapHoleHalfWidth		= aTrapHoleWidth / 2;

		_GetRow("TrapSpringWidth");
		aTrapSpringWidth		= _GetMilliIntValue(0);
		aTrapSpringHalfWidth	= aTrapSpringWidth / 2;
		
		
		// One entry per balance setting; balance i reads column Value{i} of each flame row.
		aBottomFlameStartHeights= new int[aBalanceCount];
		aBottomFlameShowStartHeightOffsets = new int[aBalanceCount];
		aBottomFlameShowEndHeightOffsets = new int[aBalanceCount];
		aBottomFlameHideTimes	= new int[aBalanceCount];
		aBottomFlameShowTimes	= new int[aBalanceCount];
		aBottomFlameSlowScrollTimes= new int[aBalanceCount];
		aBottomFlameSlowScrollDistances = new int[aBalanceCount];
		aBottomFlameFastScrollStartDelays = new int[aBalanceCount];
		aBottomFlameFastScrollTimes= new int[aBalanceCount];
		aBottomFlameFastScrollDistances = new int[aBalanceCount];
		for( var i = 0; i < aBalanceCount; i++ )
		{
			// The row is looked up again for every field on every pass, so pass 2 reads Value2 of
			// each of the ten flame rows.
			_GetRow("BottomFlameStartHeights");
			aBottomFlameStartHeights[i]		= _GetRecordHeightValue(i);
			
			// The row names end in "Heights" while the properties end in "HeightOffsets"; values
			// are converted from metres to coordinates like the start height.
			_GetRow("BottomFlameShowStartHeights");
			aBottomFlameShowStartHeightOffsets[i]	= _GetRecordHeightValue(i);
			
			_GetRow("BottomFlameShowEndHeights");
			aBottomFlameShowEndHeightOffsets[i]		= _GetRecordHeightValue(i);
			
			_GetRow("BottomFlameHideTimes");
			// Time values use the milli-integer reader, while heights and distances use
			// _GetRecordHeightValue.
			aBottomFlameHideTimes[i]	= _GetMilliIntValue(i);
			
			_GetRow("BottomFlameShowTimes");
			aBottomFlameShowTimes[i]	= _GetMilliIntValue(i);
			
			_GetRow("BottomFlameSlowScrollTimes");
			aBottomFlameSlowScrollTimes[i] = _GetMilliIntValue(i);
			
			_GetRow("BottomFlameSlowScrollDistances");
			aBottomFlameSlowScrollDistances[i] = _GetRecordHeightValue(i);
			
			_GetRow("BottomFlameFastScrollStartDelays");
			aBottomFlameFastScrollStartDelays[i] = _GetMilliIntValue(i);
			
			_GetRow("BottomFlameFastScrollTimes");
			aBottomFlameFastScrollTimes[i] = _GetMilliIntValue(i);
			
			_GetRow("BottomFlameFastScrollDistances");
			aBottomFlameFastScrollDistances[i] = _GetRecordHeightValue(i);
		}
		
		_GetRow("SafeLandingMarginX");
		aSafeLandingMarginX		= _GetMilliIntValue(0);


		_GetRow("BlockLayerCount");
		aBlockLayerCount		= _GetIntValue(0);
		// Both arrays share the layer count, and each index reads column Value{i} of
		// BlockLayerScrollPercent.
		aBlockLayerScrollPercentInts	= new int[aBlockLayerCount];
		aBlockLayerScrollRatios	= new float[aBlockLayerCount];

		_GetRow("BlockLayerScrollPercent");
		for( var i = 0; i < aBlockLayerCount; i++ )
		{
			aBlockLayerScrollPercentInts[i]		= _GetPercentIntValue(i);
			// Scales by 0.0001, so 10000 gives a ratio of 1.0 and 5000 gives 0.5.
			aBlockLayerScrollRatios[i]	= aBlockLayerScrollPercentInts[i] * 0.0001f;
		}

		_GetRow("ItemColliderWidth");
		// Only half the width is kept, truncated, so a width of 301 gives 150.
		aItemHalfWidth			= _GetMilliIntValue(0) / 2;

		_GetRow("ItemColliderHeight");
		aItemHeight				= _GetMilliIntValue(0);

		_GetRow("ComboUpCountChangeDelay");
		aComboUpCountChangeDelay		= _GetMilliIntValue(0);

		_GetRow("MaxBarrierCount");
		aMaxBarrierCount		= _GetIntValue(0);

		_GetRow("BarrierItemBuffAlarmTime");
		aBuffEndAlarmTime		= _GetMilliIntValue(0);

		_GetRow("StartSpeedScale");
		aStartSpeedScale		= _GetMilliIntValue(0);

		_GetRow("Gravity");
		aGravityAccel			= _GetMilliIntValue(0);

		_GetRow("JumpGaugeScale");
		// Uses the centi-integer reader, unlike the other physics rows.
		aJumpGaugePercent		= _GetCentiIntValue(0);

		_GetRow("GameOverHeightOffset");
		// Converted by the jump scale and negated, so a stored 500 with a scale of 2000 gives
		// -250.
		aGameOverHeightOffset	= - _GetMilliIntValue(0) * 1000 / aJumpHeightScale;

		_GetRow("BigJumpHeightOffset");
		// Same conversion without negation: 3000 with a scale of 2000 gives 1500.
		aBigJumpHeightOffset	= _GetMilliIntValue(0) * 1000 / aJumpHeightScale;

		_GetRow("PreLandingJumpDelay");
		aPreLandingJumpDelay	= _GetMilliIntValue(0);

		_GetRow("MaxPlayerCount");
		aMaxPlayerCount			= _GetIntValue(0);

		// Fixed at 6, so the bundle and path rows must each fill Value0 to Value5.
		const int	vItemPrefabNum			= 6;
		var			itemPrefabAssetBundles	= new string[vItemPrefabNum];
		var			itemPrefabAssetPaths	= new string[vItemPrefabNum];
		aItemPrefabAssetKeys				= new AssetKey[vItemPrefabNum];
		for( var i = 0; i < vItemPrefabNum; ++i )
		{
			_GetRow("ItemPrefabBundles");
			itemPrefabAssetBundles[i]		= _GetStringValue(i);
		}
		for( var i = 0; i < vItemPrefabNum; ++i )
		{
			_GetRow("ItemPrefabPaths");
			itemPrefabAssetPaths[i]			= _GetStringValue(i);
		}
		for( var i = 0; i < vItemPrefabNum; ++i )
		{
			// Pairs bundle i with path i; both arrays are filled before any key is made.
			aItemPrefabAssetKeys[i] = AssetManager.get.CreateAssetKey(itemPrefabAssetBundles[i], itemPrefabAssetPaths[i]);
		}
		
		_GetRow("DefaultBgm");
		// Value0 is the bundle and Value1 the asset path, the same layout as the two sound rows
		// below.
		aDefaultBgmAssetKey		= AssetManager.get.CreateAssetKey(_GetStringValue(0), _GetStringValue(1));

		_GetRow("ItemGetSound");
		aItemGetSoundAssetKey	= AssetManager.get.CreateAssetKey(_GetStringValue(0), _GetStringValue(1));

		_GetRow("TouchSound");
		aTouchSoundAssetKey		= AssetManager.get.CreateAssetKey(_GetStringValue(0), _GetStringValue(1));

		_GetRow("GradeIconBundle");
		// From here on, the table values replace the field initializers used by the icon helpers.
		mGradeIconBundle		= _GetStringValue(0);

		_GetRow("GradeIconPathPrefix");
		mGradeIconPathPrefix	= _GetStringValue(0);

		_GetRow("RankIconBundle");
		mCharacterRankIconBundle		= _GetStringValue(0);
		
		_GetRow("RankIconPathPrefix");
		// The Name helpers split this prefix on '/', so the loaded value needs at least one slash.
		mCharacterRankIconPathPrefix	= _GetStringValue(0);

		_GetRow("CountryIconBundle");
		mCountryIconBundle		= _GetStringValue(0);
		
		_GetRow("CountryIconPathPrefix");
		mCountryIconPathPrefix	= _GetStringValue(0);

		_GetRow("CharUpgradeBundle");
		mCharUpgradeSpriteBundle		= _GetStringValue(0);

		_GetRow("CharUpgradePathPrefix");
		mCharUpgradeSpritePathPrefix	= _GetStringValue(0);

		_GetRow("ShopCharIconBundle");
		mShopCharSpriteBundle		= _GetStringValue(0);
		
		_GetRow("ShopCharIconPathPrefix");
		mShopCharSpritePathPrefix	= _GetStringValue(0);

		_GetRow("TreasureBoxSkipCostPerMin");
		aTreasureBoxSkipCostPerMin	= _GetIntValue(0);

		_GetRow("TreasureBoxOneMoreCost");
		aTreasureBoxOneMoreCost		= _GetIntValue(0);

		_GetRow("TreasureBoxIconBundle");
		mTreasureBoxSpriteBundle		= _GetStringValue(0);
		
		_GetRow("TreasureBoxIconPathPrefix");
		mTreasureBoxSpritePathPrefix	= _GetStringValue(0);

		_GetRow("TreasureBoxFrontIconPathPrefix");
		mTreasureBoxFrontSpritePathPrefix	= _GetStringValue(0);

		_GetRow("ShopIconBundle");
		mShopIconBundle		= _GetStringValue(0);

		_GetRow("ShopIconPathPrefix");
		mShopIconPathPrefix	= _GetStringValue(0);

		_GetRow("BannerIconBundle");
		mBannerIconBundle		= _GetStringValue(0);

		_GetRow("BannerIconPathPrefix");
		mBannerIconPathPrefix	= _GetStringValue(0);

		// This runs on every load, so the entries are cleared before they are added again.
		mCharacterRankIconPostfix.Clear();
		// Plus ranks share the number of the base rank with a "_1" suffix. With the default
		// prefix, "APlus" resolves to "CharacterRankIcons/info_rank_02_1".
		mCharacterRankIconPostfix.Add("SPlus",		"01_1");
		mCharacterRankIconPostfix.Add("S",		"01");
		mCharacterRankIconPostfix.Add("APlus",		"02_1");
		mCharacterRankIconPostfix.Add("A",		"02");
		mCharacterRankIconPostfix.Add("BPlus",		"03_1");
		mCharacterRankIconPostfix.Add("B",		"03");
		mCharacterRankIconPostfix.Add("CPlus",		"04_1");
		mCharacterRankIconPostfix.Add("C",		"04");

		_GetRow("UserDisplayNameDefaultKey");
		aUserDisplayNameDefaultKey			= _GetStringValue(0);

		aGivenCharacterSpecNames			= new string[cGivenCharacterCount];
		for( var i = 0; i < cGivenCharacterCount; ++i )
		{
			_GetRow("GivenCharacter");
			// Reads column Value{i}; with one given character this is Value0.
			aGivenCharacterSpecNames[i]		= _GetStringValue(i);
		}

		_GetRow("EvaluationRewardHeight");
		aEvaluationRewardHeight				= _GetIntValue(0);

		_GetRow("EvaluationRewardGold");
		aEvaluationRewardGold				= _GetIntValue(0);

		_GetRow("EvaluationStarCount");
		aEvaluationStarCount				= _GetIntValue(0);

		// Each identifier below is a single string from Value0 of a row with the same name as the
		// property.
		_GetRow("FyberAppIdAndroid");
		aFyberAppIdAndroid					= _GetStringValue(0);

		_GetRow("FyberAppIdApple");
		aFyberAppIdApple					= _GetStringValue(0);

		_GetRow("FyberSecurityTokenAndroid");
		aFyberSecurityTokenAndroid			= _GetStringValue(0);

		_GetRow("FyberSecurityTokenApple");
		aFyberSecurityTokenApple			= _GetStringValue(0);

		_GetRow("AdColonyAppIdAndroid");
		aAdColonyAppIdAndroid				= _GetStringValue(0);

		_GetRow("AdColonyAppIdApple");
		aAdColonyAppIdApple					= _GetStringValue(0);

		_GetRow("AdColonyZoneIdAndroid");
		aAdColonyZoneIdAndroid				= _GetStringValue(0);

		_GetRow("AdColonyZoneIdApple");
		aAdColonyZoneIdApple				= _GetStringValue(0);

		_GetRow("AdColonySecretKeyAndroid");
		aAdColonySecretKeyAndroid			= _GetStringValue(0);

		_GetRow("AdColonySecretKeyApple");
		aAdColonySecretKeyApple				= _GetStringValue(0);

		_GetRow("VungleAppIdAndroid");
		aVungleAppIdAndroid					= _GetStringValue(0);

		_GetRow("VungleAppIdApple");
		aVungleAppIdApple					= _GetStringValue(0);

		_GetRow("UnityAdsGameIdAndroid");
		aUnityAdsGameIdAndroid				= _GetStringValue(0);

		_GetRow("UnityAdsGameIdApple");
		aUnityAdsGameIdApple				= _GetStringValue(0);

		_GetRow("UnityAdsPlacementIdAndroid");
		aUnityAdsPlacementIdAndroid			= _GetStringValue(0);

		_GetRow("UnityAdsPlacementIdApple");
		aUnityAdsPlacementIdApple			= _GetStringValue(0);

		_GetRow("FanAppId");
		aFanAppId							= _GetStringValue(0);

		_GetRow("FanSecretCode");
		aFanSecretCode						= _GetStringValue(0);

		_GetRow("FanPlacementIdInterstitial");
		aFanPlacementIdInterstitial			= _GetStringValue(0);

		_GetRow("OfferWallShowLimit");
		// Ad-frequency and reward integers, read as plain values with no unit conversion.
		aOfferWallShowLimit					= _GetIntValue(0);

		_GetRow("RewardedVideoRequestDelayMinutes");
		aRewardedVideoRequestDelayMinutes	= _GetIntValue(0);

		_GetRow("StageRewardedVideoRewardGold");
		aStageRewardedVideoRewardGold					= _GetIntValue(0);

		_GetRow("ShopRewardedVideoRewardGold");
		aShopRewardedVideoRewardGold					= _GetIntValue(0);

		_GetRow("InterstitialPlayCount");
		aInterstitialPlayCount				= _GetIntValue(0);

		_GetRow("InterstitialShowLimit");
		aInterstitialShowLimit				= _GetIntValue(0);

		// Per-platform store and update links, then the server addresses; all are plain strings.
		_GetRow("MoreGameUrlAndroid");
		aMoreGameUrlAndroid					= _GetStringValue(0);

		_GetRow("MoreGameUrlApple");
		aMoreGameUrlApple					= _GetStringValue(0);
		
		_GetRow("EvaluationUrlAndroid");
		aEvaluationUrlAndroid					= _GetStringValue(0);
		
		_GetRow("EvaluationUrlApple");
		aEvaluationUrlApple					= _GetStringValue(0);

		_GetRow("UpdateUrlAndroid");
		aUpdateUrlAndroid					= _GetStringValue(0);
		
		_GetRow("UpdateUrlApple");
		aUpdateUrlApple						= _GetStringValue(0);

		_GetRow("DevelopServerUrl");
		aDevelopServerUrl					= _GetStringValue(0);
		
		_GetRow("LiveServerUrl");
		aLiveServerUrl						= _GetStringValue(0);

		_GetRow("PVPDevelopServerUrl");
		aPVPDevelopServerUrl				= _GetStringValue(0);

		_GetRow("PVPLiveServerUrl");
		aPVPLiveServerUrl					= _GetStringValue(0);

		_GetRow("TestBalanceButton");
		// Read as booleans; how the text maps to true is left to CSVTable.GetBoolValue.
		aIsTestBalanceButton				= _GetBoolValue(0);

		_GetRow("TestOptionButton");
		aIsTestOptionButton				= _GetBoolValue(0);

		_GetRow("TestCheatMenu");
		aIsTestCheatMenu					= _GetBoolValue(0);

		_GetRow("TestFreePlay");
		aIsTestFreePlay						= _GetBoolValue(0);
		
		
		_GetRow("StartGold");
		aStartGold							= _GetIntValue(0);
		
		_GetRow("StartDiamond");
		aStartDiamond						= _GetIntValue(0);
		
		_GetRow("UpdateRate");
		aUpdateRate							= _GetIntValue(0);
		// Replaces zero or negative rates with 3.
		if( aUpdateRate <= 0 ) { aUpdateRate = cUpdateRate; }
		
		_GetRow("SlowMin");
		aSlowMin							= _GetMilliIntValue(0);
		
		_GetRow("SlowMax");
		aSlowMax							= _GetMilliIntValue(0);
		
		_GetRow("SlowSnap");
		aSlowSnap							= _GetMilliIntValue(0);
		
		_GetRow("SlowSnapRange");
		aSlowSnapRange						= _GetIntValue(0);

		_GetRow("SlowSnapDuration");
		// The milli-integer is divided by 1000f into a float, so 250 gives 0.25.
		aSlowSnapDuration					= _GetMilliIntValue(0)/1000.0f;
		

		_GetRow("FriendMatchMapSpecNo");
		aFriendMatchJumpMapSepcNo			= _GetIntValue(0);

		_GetRow("TutorialWinCount");
		aConfigTutorialWinCount			= _GetIntValue(0);

		_GetRow("UseBETutorialVersion2");
		// SetTutorialABTest can later overwrite this value at run time.
		aUseBETutorialVersion2				= _GetIntValue(0);
		_GetRow("ForceSelectTutorialType");
		aForceSelectTutorialType				= _GetIntValue(0);
		_GetRow("TutorialLimitTime");
		aTutorialLimitTime				= _GetMilliIntValue(0);

		_GetRow("InsuranceInterval");
		aInsuranceInterval				= _GetIntValue(0);

        _GetRow("SleepUserTargetDays");
        // Each sleep-user list can be null when the cell yields no split result, and the three
        // lists are not checked to have equal lengths.
        aSleepUserTargetDays = _GetSplitList(0);

        _GetRow("SleepUserRewardType");
        aSleepUserRewardType = _GetSplitList(0);

        _GetRow("SleepUserRewardValue");
        aSleepUserRewardValue = _GetSplitList(0);

		// The rest of the rows are link strings from Value0.
		_GetRow("SingleVersionUrlAndroid");
		aSingleVersionUrlAndroid					= _GetStringValue(0);
		
		_GetRow("SingleVersionUrlApple");
		aSingleVersionUrlApple						= _GetStringValue(0);

		_GetRow("EvsavoGDPRUrl");
		aEvsavoGDPRUrl								= _GetStringValue(0);
		
		_GetRow("EvsavoCoolingOffUrl");
		aEvsavoCoolingOffUrl						= _GetStringValue(0);

		_GetRow("ProbabilityDetailURL");
		aProbabilityDetailURL						= _GetStringValue(0);

		_GetRow("EvsavoPrivacySummaryURL");
		aEvsavoPrivacySummaryURL					= _GetStringValue(0);
		
		_GetRow("EvsavoSoftwareURL");
		aEvsavoSoftwareURL							= _GetStringValue(0);

		_GetRow("FacebookFanPageURL");
		aFacebookFanPageURL							= _GetStringValue(0);
	}
	
	
	/// <summary>
	/// デバッグ設定
	/// </summary>
	public class DebugSetting
	{
		/// <summary>
		/// Has no fields or behaviour; the constructor makes one per GameConfig so that
		/// aDebugSetting has an object to return.
		/// </summary>
		public DebugSetting()
		{
		}
	}
	
	/// <summary>
	/// Set only in the constructor and returned by aDebugSetting.
	/// </summary>
	DebugSetting	mDebugSetting;
	
	/// <summary>
	/// Set only inside _LoadTable and reset to null at its end.
	/// </summary>
	CSVTable		mCSVTable;
	/// <summary>
	/// The row chosen by the last _GetRow call; every value getter reads from it.
	/// </summary>
	CSVRow			mCurrentCSVRow;
}
