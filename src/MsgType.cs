/// <summary>
/// UnsafeMsgCenter message ids; each value equals its name.
/// </summary>
public class MsgType
{
    public const string Msg_AnnouncementClose = "Msg_AnnouncementClose";
    public const string Msg_ClickEntryCell = "Msg_ClickEntryCell";
    public const string Msg_GetEnryInfo = "Msg_GetEnryInfo";
    public const string Msg_GetEnryInfoFail = "Msg_GetEnryInfoFail";
    public const string Msg_GetEnryInfoSuccess = "Msg_GetEnryInfoSuccess";
    public const string Msg_HomeShowPage = "Msg_HomeShowPage";
    public const string Msg_InitDot = "Msg_InitDot";
    public const string Msg_Jump2Wheel = "Msg_Jump2Wheel";
    public const string Msg_PopWheel = "Msg_PopWheel";
    public const string Msg_RateResult = "Msg_RateResult";
    public const string Msg_ReLogin = "Msg_ReLogin";
    public const string Msg_RequestHotInfo = "Msg_RequestHotInfo";
    public const string Msg_RequestHotInfoComplete = "Msg_RequestHotInfoComplete";
    public const string Msg_RestoreClose = "Msg_RestoreClose";
    public const string Msg_RewardAnimOver = "Msg_RewardAnimOver";
    public const string Msg_VideoOver = "Msg_VideoOver";
}
