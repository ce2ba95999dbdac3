/*
 * Draws one reward slot on a wheel from its RewardData: item id 800 shows the coin sprite and 900
 * the cash sprite, each with a grouped count. Any other id is treated as equipment, with its icon
 * and quality looked up by the id's first three digits.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class WheelCell : MonoBehaviour
{
    [SerializeField] Image img;
    [SerializeField] Text num;
    [SerializeField] Sprite coin;
    [SerializeField] Sprite cash;


    [SerializeField] GameObject equipBg;
    [SerializeField] GameObject redEquipBg;
    [SerializeField] Color equipColor;

    /// <summary>
    /// Must be set before Start runs, because Start calls Init, which reads it without a null
    /// check.
    /// </summary>
    public RewardData data { get; set; }
    void Start()
    {
        Init();    
    }

    // Update is called once per frame
    void Update()
    {
        
    }



    public void Init()
    {
        if (data.item_id == 800)//coin
        {
            equipBg.SetActive(false);
            redEquipBg.SetActive(false);
            num.color = Color.white;
            img.sprite = coin;
            // N0 adds group separators and no decimals, so 12345 shows as "12,345" under an
            // English culture.
            num.text = string.Format("{0:N0}", data.count);
        }else if(data.item_id == 900) //cash
        {
            equipBg.SetActive(false);
            redEquipBg.SetActive(false);
            num.color = Color.white;
            img.sprite = cash;
            num.text = string.Format("{0:N0}", data.count);
        }
        else   //equip 
        {
            num.color = equipColor;
            // The first three digits select the icon and item entry, so id 10203 loads "icon/102"
            // and ItemData[102]; the id needs at least three digits.
            string itemid = data.item_id.ToString().Substring(0, 3);

            img.sprite = Resources.Load<Sprite>("icon/" + itemid);
            num.text = "X" + data.count;

            var itemData = GameData.GetInstance().ItemData[int.Parse(itemid)];
            // Epic and higher qualities get the red background instead of the normal equipment
            // one.
            if (itemData.quality >= EquipQuality.Epic)
            {
                equipBg.SetActive(false);
                redEquipBg.SetActive(true);
            }
            else {
                equipBg.SetActive(true);
                redEquipBg.SetActive(false);
            }
        }
    }
}
