/// <summary>
/// Wind direction values of the int WindDir properties (OneVsOneGameConfig, SingleGameConfig): 1 is right, 0 left.
/// </summary>
public static class WindDir
{
    public const int left = 0;
    public const int right = 1;
}
