using System;

/// <summary>
/// One item of the item table (GameData.ItemData): bows 1xx, arrows 2xx, sights 3xx.
/// </summary>
[Serializable]
public class Category
{
    public int id;
    public string name;
    public EquipQuality quality;
    public int max_level;
}
