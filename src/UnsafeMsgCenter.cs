/*
 * Maps string ids to multicast delegates of type funmsg. Register chains a listener onto an id,
 * Remove strips every copy of that listener, and RunListener invokes the whole chain with an
 * optional data object. A shared static instance is provided, and Dispose clears every id.
 */
using System;
using System.Collections.Generic;

// Try a limited dispatcher and observer for analytics ...

public class UnsafeMsgCenter
{
    public static UnsafeMsgCenter Instance = new UnsafeMsgCenter();

    private Dictionary<string, Delegate> _msgMap;

    public UnsafeMsgCenter()
    {
        _msgMap = new Dictionary<string, Delegate>();
    }

    public void Dispose()
    {
        _msgMap.Clear();
    }

    public void Register(string id, funmsg listener)
    {
        if (listener == null)
        {
            return;
        }
        // Combine appends, so registering the same listener twice makes it run twice per message.
        Delegate del = null;
        if (_msgMap.ContainsKey(id))
        {
            del = _msgMap[id];
            del = Delegate.Combine(del, listener);
        }
        else
        {
            del = listener;
        }
        _msgMap[id] = del;
    }

    public void Remove(string id, funmsg listener)
    {
        if (listener == null)
        {
            return;
        }
        if (_msgMap.ContainsKey(id))
        {
            Delegate del = _msgMap[id];
            // RemoveAll drops every occurrence and returns null when none remain; the null is
            // stored, and RunListener skips it.
            del = Delegate.RemoveAll(del, listener);
            _msgMap[id] = del;
        }
    }

    public void RunListener(string id, object data = null)
    {
        // Ids with no registration are ignored silently.
        if (_msgMap.ContainsKey(id))
        {
            Delegate del = _msgMap[id];
            if (del != null)
            {
                // The cast holds because only funmsg listeners are ever stored.
                funmsg l_data = (funmsg)del;
                l_data(data);
            }
        }
    }
}
