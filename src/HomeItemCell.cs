/*
 * Shows one item in a list: Init loads the icon from Resources at "icon/" plus the item id, sets
 * the translated name and picks the background by quality, green for Normal, blue for Rare and
 * yellow for any other quality. Start runs Init and then subscribes OnLocalize so the name follows
 * language changes, and OnDestroy unsubscribes it.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class HomeItemCell : MonoBehaviour

{
    [SerializeField] Image img;
    [SerializeField] Image bgImg;
    [SerializeField] Text itemName;
    public Sprite greenSprite;
    public Sprite blueSprite;
    public Sprite yellowSprite;
    RectTransform myTrans;

    /// <summary>
    /// Must be set before Start, since Init and OnLocalize read it directly.
    /// </summary>
    public Category ItemData { get; set; }

    void Awake()
    {
        myTrans = this.transform as RectTransform;
    }

    void OnDestroy()
    {
        LocalizationManager.OnLocalizeEvent -= this.OnLocalize;
    }

    // Use this for initialization
    void Start()
    {
        Init();
        LocalizationManager.OnLocalizeEvent += this.OnLocalize;
    }

    void OnLocalize()
    {
        itemName.text = LocalizationManager.GetTermTranslation(this.ItemData.name);
    }

    void Init()
    {
        img.sprite = Resources.Load<Sprite>("icon/" + this.ItemData.id);
        itemName.text = LocalizationManager.GetTermTranslation(this.ItemData.name);

        Category _cate = this.ItemData;
        if (_cate.quality == EquipQuality.Normal)
        {
            bgImg.sprite = greenSprite;
        }
        else if (this.ItemData.quality == EquipQuality.Rare)
        {
            bgImg.sprite = blueSprite;
        }
        else
        {
            bgImg.sprite = yellowSprite;
        }

    }
}
