/// <summary>
/// Exclusive windows hide the coexisting ones under them (UIManager.CheckWindowTypeAndPR).
/// </summary>
public enum UIWindowType
{
    Exclusive,
    Coexistance
}
