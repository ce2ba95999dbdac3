/// <summary>
/// Distribution channel, kept in the ProjectConfig asset.
/// </summary>
public enum AppChannel
{
    OPPO,
    LORROFEN,
    AppStore,
    GooglePlay
}
