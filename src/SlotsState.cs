/// <summary>
/// State of one match-box slot (SingleSlot).
/// </summary>
public enum SlotsState
{
    Empty,
    Lock,
    CountDown,
    Ready
}
