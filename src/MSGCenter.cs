using System;
using System.Collections.Generic;

/// <summary>
/// Message centre kept on a scene-surviving object; its listeners are apart from UnsafeMsgCenter's.
/// </summary>
public class MSGCenter : BaseAllSceneSingleton<MSGCenter>
{
    private Dictionary<string, Delegate> _msgMap = new Dictionary<string, Delegate>();

    public void Register(string id, Msg.MsgDelegate listener)
    {
        if (listener == null)
        {
            return;
        }
        Delegate del;
        _msgMap.TryGetValue(id, out del);
        _msgMap[id] = Delegate.Combine(del, listener);
    }

    public void Remove(string id, Msg.MsgDelegate listener)
    {
        if (listener == null || !_msgMap.ContainsKey(id))
        {
            return;
        }
        _msgMap[id] = Delegate.RemoveAll(_msgMap[id], listener);
    }

    public void RunListener(string id, object data = null)
    {
        Delegate del;
        if (_msgMap.TryGetValue(id, out del) && del != null)
        {
            ((Msg.MsgDelegate)del)(data);
        }
    }
}
