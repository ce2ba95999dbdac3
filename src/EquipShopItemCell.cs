using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// One page of the equipment shop page views: the item's icon and name. The panel sets ItemData
/// and Index, then calls Refresh when a reused cell gets another item.
/// </summary>
public class EquipShopItemCell : MonoBehaviour
{
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Text itemName;

    public Category ItemData { get; set; }
    public int Index { get; set; }

    void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
        icon.sprite = Resources.Load<Sprite>("icon/" + ItemData.id);
        itemName.text = LocalizationManager.GetTermTranslation(ItemData.name);
    }
}
