/// <summary>
/// Message ids used through nameof(MsgEnum.X): the id is the member's name.
/// </summary>
public enum MsgEnum
{
    PLAY_EFFECT,
    Msg_FirstArrive,
    Msg_AllArrive,
    Msg_EnableQuikOpen,
    Msg_VideoOver,
    Msg_HomeShowPage
}
