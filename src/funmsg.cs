/// <summary>
/// Listener of an UnsafeMsgCenter message; data is whatever the sender passed to RunListener.
/// </summary>
public delegate void funmsg(object data);
