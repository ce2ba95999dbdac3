/// <summary>
/// Keys of the native feature switches read by SDKManager.SwitchState; each value equals its name.
/// </summary>
public class SDKSwitch
{
    public const string pay_estimate = "pay_estimate";
    public const string showMarket = "showMarket";
}
