/// <summary>
/// Two currency kinds: Coin (0) and Cash (1).
/// </summary>
public enum CurrencyAnimType
{
    Coin,
    Cash
}
