public class Msg
{
    /// <summary>
    /// Listener of an MSGCenter message.
    /// </summary>
    public delegate void MsgDelegate(object data);
}
