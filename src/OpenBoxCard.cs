/*
 * Fills one reward card from its data when it starts: quality picks the background sprite, the id
 * loads the icon from Resources under icon/, and the count becomes the xN label. Start also plays
 * the attached AudioSource and turns on the effect object 0.2 s later, so data must be set before
 * Start runs.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class OpenBoxCard : MonoBehaviour
{
    [SerializeField]
    private Image bg;
    [SerializeField]
    private Image img;
    [SerializeField]
    private Text num;

    [SerializeField]
    private Sprite green;
    [SerializeField]
    private Sprite blue;
    [SerializeField]
    private Sprite yellow; 
    [SerializeField]
    private Sprite red;

    [SerializeField]
    private GameObject eff;

    private AudioSource source;

    public OpenBoxOneCard data { get; set; }

    // Use this for initialization
    void Start()
    {
        source = GetComponent<AudioSource>();
        source.Play();
        Init();
        Invoke("ShowEff", 0.2f);
    }

    void ShowEff()
    {
        eff.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {

    }

    void Init()
    {
        // Ids 800 and 900 skip the background and icon and keep the prefab's sprites; only the
        // count is set.
        if (data.id != 800 && data.id !=900)
        {
            EquipQuality quality = GameData.GetInstance().ItemData[data.id].quality;
            if(quality == EquipQuality.Normal)
            {
                bg.sprite = green;
            }
            else if(quality == EquipQuality.Rare)
            {
                bg.sprite = blue;
            }
            else if(quality == EquipQuality.Epic)
            {
                bg.sprite = yellow;
            }
            else
            {
                bg.sprite = red;
            }
            img.sprite = Resources.Load<Sprite>("icon/" + data.id);
        }
        num.text = "x" + data.count.ToString();

    }
}
