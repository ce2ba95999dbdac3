/*
 * Fills one reward card from data: currencies show a grouped count, other items get a quality
 * background, an icon and an "x" count, and the optional effect turns on 0.2 s after Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetRewardCard : MonoBehaviour
{

    [SerializeField]
    Image bg;
    [SerializeField]
    Image img;
    [SerializeField]
    Text num;

    [SerializeField]
    Sprite green;
    [SerializeField]
    Sprite blue;
    [SerializeField]
    Sprite yellow;
    [SerializeField]
    Sprite red;

    [SerializeField]
    GameObject eff = null;

    public RewardData data { get; set; }

    void Start()
    {
        Init();
        Invoke("ShowEff",0.2f);
    }

    void ShowEff() {
        if (eff != null) {
            eff.SetActive(true);
        }
    }

    void Update()
    {

    }

    void Init()
    {        
        // Uses the first three digits of item_id, so ids need at least three digits; 800 and 900
        // are shown as plain counts.
        int id = int.Parse(data.item_id.ToString().Substring(0, 3));
        if (id == 800 || id == 900)
        {
            // N0 groups thousands with no decimals, e.g. 12345 shows as "12,345" under a
            // comma-grouping culture.
            num.text = string.Format("{0:N0}", data.count);
        }
        else
        {
            EquipQuality quality = GameData.GetInstance().ItemData[id].quality;
            if (quality == EquipQuality.Normal)
            {
                this.bg.sprite = green;
            }
            else if (quality == EquipQuality.Rare)
            {
                this.bg.sprite = blue;
            }
            else if (quality == EquipQuality.Epic)
            {
                this.bg.sprite = yellow;
            }
            else
            {
                this.bg.sprite = red;
            }
            img.sprite = Resources.Load<Sprite>("icon/" + id);
            num.text = "x" + data.count.ToString();
        }
    }

}
