/// <summary>
/// 消息
/// </summary>

public class MessageDefine
{
    /// <summary>
    /// Every value in this class is spelled exactly like its constant's name, and because the names
    /// are unique, all values are unique too; a new constant that reused an existing value could
    /// not be told apart from it by value.
    /// </summary>
    public const string PLAY_EFFECT = "PLAY_EFFECT";

    /// <summary>
    /// As const fields these strings are copied into each caller at compile time, so a changed
    /// value reaches only code that is built again.
    /// </summary>
    public const string PLAY_LobbyBGM = "PLAY_LobbyBGM";

    /// <summary>
    /// OPEN_LobbyBGM and PLAY_LobbyBGM differ only in the leading word, so the two values are
    /// distinct and neither stands in for the other.
    /// </summary>
    public const string OPEN_LobbyBGM = "OPEN_LobbyBGM";

    public const string PLAY_IngameBGM = "PLAY_IngameBGM";

    /// <summary>
    /// Msg_CoinUpdate and Msg_CashUpdate hold different strings from Msg_CoinStartChange and
    /// Msg_CashStartChange further down, so the Update and StartChange constants never share a
    /// value.
    /// </summary>
    public const string Msg_CoinUpdate = "Msg_CoinUpdate";

    public const string Msg_CashUpdate = "Msg_CashUpdate";

    public const string Msg_NationUpdate = "Msg_NationUpdate";

    public const string Msg_NameUpdate = "Msg_NameUpdate";

    public const string CLOSE_MENU = "CLOSE_MENU";

    public const string CLOSE_ONEVSONE = "CLOSE_ONEVSONE";

    public const string CLOSE_SINGLE = "CLOSE_SINGLE";

    public const string Msg_AcceptLicense = "Msg_AcceptLicense";

    public const string EQUIP_CHANGE = "EQUIP_CHANGE";

    public const string Msg_StarStateChange = "Msg_StarStateChange";

    public const string Msg_SpecialStateChange = "Msg_SpecialStateChange";

    public const string Msg_HomeResume = "Msg_HomeResume";

    public const string Msg_CardFlyAway = "Msg_CardFlyAway";

    public const string Msg_UploadLanguage = "Msg_UploadLanguage";

    public const string Msg_UploadLevel = "Msg_UploadLevel";

    public const string Msg_UploadLevelComplete = "Msg_UploadLevelComplete";

    public const string Msg_UploadeLose = "Msg_UploadeLose";

    /// <summary>
    /// Msg_GetEnryInfo is followed by a Success and a Fail counterpart, each with its own value, so
    /// matching one outcome never matches the other.
    /// </summary>
    public const string Msg_GetEnryInfo = "Msg_GetEnryInfo";

    public const string Msg_GetEnryInfoSuccess = "Msg_GetEnryInfoSuccess";

    public const string Msg_GetEnryInfoFail = "Msg_GetEnryInfoFail";

    public const string Msg_FirstArrive = "Msg_FirstArrive";

    public const string Msg_AllArrive = "Msg_AllArrive";

    public const string Msg_CoinStartChange = "Msg_CoinStartChange";

    public const string Msg_CashStartChange = "Msg_CashStartChange";

    public const string Msg_RewardAnimOver = "Msg_RewardAnimOver";

    public const string Msg_UpgradeBow = "Msg_UpgradeBow";

    public const string Msg_UpgradeArrow = "Msg_UpgradeArrow";

    public const string Msg_UpgradeSight = "Msg_UpgradeSight";

    public const string Msg_UpgradeEquip = "Msg_UpgradeEquip";

    public const string Msg_EquipOwnStateChange = "Msg_EquipOwnStateChange";

    public const string Msg_ShowDailyWindow = "Msg_ShowDailyWindow";

    /// <summary>
    /// Msg_ShowBottom and Msg_HideBottom are an opposite pair with distinct values.
    /// </summary>
    public const string Msg_ShowBottom = "Msg_ShowBottom";

    public const string Msg_HideBottom = "Msg_HideBottom";

    public const string Msg_EnableBg = "Msg_EnableBg";

    public const string Msg_InitDot = "Msg_InitDot";

    public const string Msg_HomeShowPage = "Msg_HomeShowPage";

    public const string Msg_EmailDelete = "Msg_EmailDelete";

    public const string Msg_EmailReward = "Msg_EmailReward";

    public const string Msg_UpdateEquipDot = "Msg_UpdateEquipDot";

    public const string Msg_UpdateInboxDot = "Msg_UpdateInboxDot";

    public const string Msg_ClickEquipShopCell = "Msg_ClickEquipShopCell";

    public const string Msg_ClickCashShopCell = "Msg_ClickCashShopCell";

    public const string Msg_ClickCoinShopCell = "Msg_ClickCoinShopCell";

    public const string Msg_ClickEntryCell = "Msg_ClickEntryCell";

    /// <summary>
    /// Msg_PaySuccess and Msg_PayFailed form a pair of distinct values, one for each outcome.
    /// </summary>
    public const string Msg_PaySuccess = "Msg_PaySuccess";

    public const string Msg_PayFailed = "Msg_PayFailed";

    public const string Msg_SkuGot = "Msg_SkuGot";

    public const string Msg_LoadingUIExitOver = "Msg_LoadingUIExitOver";

    public const string Msg_LoadingUIDidEnter = "Msg_LoadingUIDidEnter";

    public const string Msg_SingleGameLoadOver = "Msg_SingleGameLoadOver";

    public const string Msg_OnVertical = "Msg_OnVertical";

    public const string Msg_HitPos = "Msg_HitPos";

    public const string Msg_Shoot = "Msg_Shoot";

    /// <summary>
    /// Msg_StartCount and Msg_StopCount are a start and stop pair with separate values, like the
    /// heart, heartbeat and server pairs later in the class.
    /// </summary>
    public const string Msg_StartCount = "Msg_StartCount";

    public const string Msg_StopCount = "Msg_StopCount";

    public const string Msg_Ready = "Msg_Ready";

    public const string Msg_Retry = "Msg_Retry";

    public const string Msg_Next = "Msg_Next";

    public const string Msg_ContinueGame = "Msg_ContinueGame";

    public const string Msg_SetToGameSate = "Msg_SetToGameSate";

    public const string Msg_GameUIEnter = "Msg_GameUIEnter";

    public const string Msg_ScreenBlink = "Msg_ScreenBlink";

    public const string Msg_AimPos = "Msg_AimPos";

    public const string Msg_DisableAim = "Msg_DisableAim";

    public const string Msg_CameraLookTarget = "Msg_CameraLookTarget";

    public const string Msg_CameraGoBack = "Msg_CameraGoBack";

    public const string Msg_CameraStopLook = "Msg_CameraStopLook";

    public const string Msg_CameraStopAndLook = "Msg_CameraStopAndLook";

    /// <summary>
    /// Two of the Show...Anim constants have a matching ...Over constant: Msg_ShowWindAnim with
    /// Msg_WindAnimOver and Msg_ShowTurnAnim with Msg_TurnAnimOver, while Msg_ShowScoreAnim and
    /// Msg_ShowShootOffAnim have no such partner in this class.
    /// </summary>
    public const string Msg_ShowWindAnim = "Msg_ShowWindAnim";

    public const string Msg_ShowScoreAnim = "Msg_ShowScoreAnim";

    public const string Msg_WindAnimOver = "Msg_WindAnimOver";

    public const string Msg_ShowTurnAnim = "Msg_ShowTurnAnim";

    public const string Msg_TurnAnimOver = "Msg_TurnAnimOver";

    public const string Msg_ShowShootOffAnim = "Msg_ShowShootOffAnim";

    public const string Msg_ScoreChange = "Msg_ScoreChange";

    public const string Msg_SetChange = "Msg_SetChange";

    public const string Msg_ShowFinalRes = "Msg_ShowFinalRes";

    public const string Msg_EnableTargetMove = "Msg_EnableTargetMove";

    public const string Msg_ArrowNum = "Msg_ArrowNum";

    public const string Msg_HitNum = "Msg_HitNum";

    public const string Msg_BullNum = "Msg_BullNum";

    public const string Msg_TaskComplte = "Msg_TaskComplte";

    public const string Msg_EnablePasue = "Msg_EnablePasue";

    public const string Msg_RetryUI = "Msg_RetryUI";

    public const string Msg_ChangeAim = "Msg_ChangeAim";

    public const string Msg_EnableQuikOpen = "Msg_EnableQuikOpen";

    public const string Msg_EnableAimItem = "Msg_EnableAimItem";

    public const string Msg_OpenBox = "Msg_OpenBox";

    public const string Msg_ResetRank = "Msg_ResetRank";

    public const string Msg_VideoOver = "Msg_VideoOver";

    public const string Msg_VideoStateChange = "Msg_VideoStateChange";

    /// <summary>
    /// Msg_StartHeart and Msg_StopHeart are different strings from Msg_StartHeartBeat and
    /// Msg_StopHeartBeat, so one pair cannot be used in place of the other.
    /// </summary>
    public const string Msg_StartHeart = "Msg_StartHeart";

    public const string Msg_StopHeart = "Msg_StopHeart";

    public const string Msg_GetSignalIdFail = "Msg_GetSignalIdFail";

    public const string Msg_BreakConnect = "Msg_BreakConnect";

    public const string Msg_ReLogin = "Msg_ReLogin";

    public const string Msg_DownLoadHead = "Msg_DownLoadHead";

    public const string Msg_RequesteFB = "Msg_RequesteFB";

    /// <summary>
    /// Msg_ChallengeCareer and Msg_ChallengeCareerComplete follow the same name-plus-Complete
    /// pairing as the Request constants below.
    /// </summary>
    public const string Msg_ChallengeCareer = "Msg_ChallengeCareer";

    public const string Msg_ChallengeCareerComplete = "Msg_ChallengeCareerComplete";

    /// <summary>
    /// From here the Request constants come in pairs, each with a twin whose value adds the
    /// Complete suffix, for example Msg_RequestBoxInfo and Msg_RequestBoxInfoComplete, through to
    /// Msg_RequestRandomInfo and its Complete twin.
    /// </summary>
    public const string Msg_RequestBoxInfo = "Msg_RequestBoxInfo";

    public const string Msg_RequestBoxInfoComplete = "Msg_RequestBoxInfoComplete";

    public const string Msg_RequestStarInfo = "Msg_RequestStarInfo";

    public const string Msg_RequestStarInfoComplete = "Msg_RequestStarInfoComplete";

    public const string Msg_RequestLevelInfo = "Msg_RequestLevelInfo";

    public const string Msg_RequestLevelInfoComplete = "Msg_RequestLevelInfoComplete";

    public const string Msg_RequestInboxInfo = "Msg_RequestInboxInfo";

    public const string Msg_RequestInboxInfoComplete = "Msg_RequestInboxInfoComplete";

    public const string Msg_RequestHotInfo = "Msg_RequestHotInfo";

    public const string Msg_RequestHotInfoComplete = "Msg_RequestHotInfoComplete";

    public const string Msg_RequestHalloweenBoxInfo = "Msg_RequestHalloweenBoxInfo";

    public const string Msg_RequestHalloweenBoxInfoComplete = "Msg_RequestHalloweenBoxInfoComplete";

    public const string Msg_RequestCashInfo = "Msg_RequestCashInfo";

    public const string Msg_RequestCashInfoComplete = "Msg_RequestCashInfoComplete";

    public const string Msg_RequestCardInfo = "Msg_RequestCardInfo";

    public const string Msg_RequestCardInfoComplete = "Msg_RequestCardInfoComplete";

    public const string Msg_RequestBonusInfo = "Msg_RequestBonusInfo";

    public const string Msg_RequestBonusInfoComplete = "Msg_RequestBonusInfoComplete";

    public const string Msg_RequestRankInfo = "Msg_RequestRankInfo";

    public const string Msg_RequestRankInfoComplete = "Msg_RequestRankInfoComplete";

    /// <summary>
    /// Msg_HeadDownloaded and Msg_FBRequested are separate values from Msg_DownLoadHead and
    /// Msg_RequesteFB above.
    /// </summary>
    public const string Msg_HeadDownloaded = "Msg_HeadDownloaded";

    public const string Msg_FBRequested = "Msg_FBRequested";

    public const string Msg_RequestRandomInfo = "Msg_RequestRandomInfo";

    public const string Msg_RequestRandomInfoComplete = "Msg_RequestRandomInfoComplete";

    public const string Msg_UploadReadEmail = "Msg_UploadReadEmail";

    public const string Msg_SelectHead = "Msg_SelectHead";

    /// <summary>
    /// The Opp suffix makes Msg_SendEmojiOpp a different string from Msg_SendEmoji, so each is
    /// matched on its own.
    /// </summary>
    public const string Msg_SendEmoji = "Msg_SendEmoji";

    public const string Msg_SendEmojiOpp = "Msg_SendEmojiOpp";

    public const string Msg_EmojiPanelCLosed = "Msg_EmojiPanelCLosed";

    public const string Msg_Jump2Wheel = "Msg_Jump2Wheel";

	public const string Msg_EquipSwitch = "Msg_EquipSwitch";

	/// <summary>
	/// Msg_ShowStep1 through Msg_ShowStep5 differ only in the final digit, so each step has its own
	/// value and a sixth step would need a new constant.
	/// </summary>
	public const string Msg_ShowStep1 = "Msg_ShowStep1";

	public const string Msg_ShowStep2 = "Msg_ShowStep2";

    public const string Msg_ShowStep3 = "Msg_ShowStep3";

    public const string Msg_ShowStep4 = "Msg_ShowStep4";

    public const string Msg_ShowStep5 = "Msg_ShowStep5";
    
    /// <summary>
    /// Msg_GuideAgain and Msg_ShowGuideOver share no value with the ShowStep constants.
    /// </summary>
    public const string Msg_GuideAgain = "Msg_GuideAgain";

    public const string Msg_ShowGuideOver = "Msg_ShowGuideOver";

    public const string Msg_OppoLoginResult = "Msg_OppoLoginResult";

    public const string Msg_OnGetOppoID = "Msg_OnGetOppoID";

    public const string Msg_LoginContinue = "Msg_LoginContinue";

    public const string Msg_AnnouncementClose = "Msg_AnnouncementClose";

    public const string Msg_RestoreClose = "Msg_RestoreClose";

    public const string Msg_PopWheel = "Msg_PopWheel";

    public const string Msg_JoinRoom = "Msg_JoinRoom";

    public const string Msg_QuitRoom = "Msg_QuitRoom";

    public const string Msg_UpdateRoomPlayer = "Msg_UpdateRoomPlayer";

    /// <summary>
    /// Msg_StartHeartBeat and Msg_StopHeartBeat form another start and stop pair with distinct
    /// values.
    /// </summary>
    public const string Msg_StartHeartBeat = "Msg_StartHeartBeat";

	public const string Msg_StopHeartBeat = "Msg_StopHeartBeat";

	public const string Msg_UploadWifiResult = "Msg_UploadWifiResult";

	/// <summary>
	/// Msg_StartServer and Msg_StopServer are likewise a start and stop pair.
	/// </summary>
	public const string Msg_StartServer = "Msg_StartServer";

	public const string Msg_StopServer = "Msg_StopServer";

	public const string Msg_BeginRequestPlayerData = "Msg_BeginRequestPlayerData";

	public const string Msg_PlayerDataGot = "Msg_PlayerDataGot";

	public const string Msg_PlatformLoginResult = "Msg_PlatformLoginResult";

	public const string Msg_CDKeyResult = "Msg_CDKeyResult";

	public const string Msg_NoWechat = "Msg_NoWechat";

	public const string Msg_SwitchAcount = "Msg_SwitchAcount";

	public const string Msg_LogoutAcount = "Msg_LogoutAcount";

    /// <summary>
    /// Msg_RateResult, like Msg_OppoLoginResult, Msg_UploadWifiResult, Msg_PlatformLoginResult and
    /// Msg_CDKeyResult, holds its own distinct value.
    /// </summary>
    public const string Msg_RateResult = "Msg_RateResult";
}
