/// <summary>
/// Item rarity. 1-based: OpenBoxEquipPanel shows bgs[quality - 1]; WheelCell compares with >=.
/// </summary>
public enum EquipQuality
{
    Normal = 1,
    Rare,
    Epic
}
