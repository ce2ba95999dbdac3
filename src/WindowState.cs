/// <summary>
/// BaseWindow's lifecycle, in order.
/// </summary>
public enum WindowState
{
    Enter,
    DidEnter,
    Pause,
    Exit,
    DidExit
}
