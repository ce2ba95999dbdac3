/// <summary>
/// 本地存储
/// </summary>

public class PlayerPreferDefine
{
    /// <summary>
    /// The stored key is the string value, not the constant's name: FirstInstall through Nation use
    /// lowercase values such as "coin", while the constants from EquipBow on keep their names'
    /// casing.
    /// </summary>
    public const string FirstInstall = "firstinstall";

    public const string UserLogin = "";

    public const string Version = "version";
     
    public const string NewLevel = "newlevel";
     
    public const string NewSuperLevel = "newsuperlevel";

    public const string Coin = "coin";

    public const string Cash = "cash";

    public const string Nation = "nation";

    public const string EquipBow = "EquipBow";

    public const string EquipArrow = "EquipArrow";

    public const string EquipSight = "EquipSight";

    public const string CompleteGuide = "CompleteGuide";

    /// <summary>
    /// DailyCoin, DailyCash, TodayCoin and TodayCash are four separate keys.
    /// </summary>
    public const string DailyCoin = "DailyCoin";

    public const string DailyCash = "DailyCash";

    public const string TodayCoin = "TodayCoin";

    public const string TodayCash = "TodayCash";
}
