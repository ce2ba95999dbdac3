/// <summary>
/// UnsafeMsgCenter message ids under the name HomeGamePanel uses; they are MessageDefine's.
/// </summary>
public class MsgType : MessageDefine
{
}
