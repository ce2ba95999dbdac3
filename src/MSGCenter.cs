using System;

/// <summary>
/// Message centre kept on a scene-surviving object; its listeners are apart from UnsafeMsgCenter.Instance's,
/// with the same dispatch.
/// </summary>
public class MSGCenter : BaseAllSceneSingleton<MSGCenter>
{
    private UnsafeMsgCenter center = new UnsafeMsgCenter();

    public void Register(string id, Msg.MsgDelegate listener)
    {
        center.Register(id, AsFunmsg(listener));
    }

    public void Remove(string id, Msg.MsgDelegate listener)
    {
        center.Remove(id, AsFunmsg(listener));
    }

    public void RunListener(string id, object data = null)
    {
        center.RunListener(id, data);
    }

    // Equal listeners give equal funmsg delegates, so Remove finds what Register stored.
    private static funmsg AsFunmsg(Msg.MsgDelegate listener)
    {
        return listener == null ? null : (funmsg)Delegate.CreateDelegate(typeof(funmsg), listener.Target, listener.Method);
    }
}
