/*
 * Shows one day of a daily reward calendar. Init compares CurrentDay with the shared sign-in
 * progress in UserData to grey out or highlight the cell, then shows either a coin amount, a cash
 * amount or an item icon with a quality frame. data and CurrentDay must be set before Init runs,
 * and the icon and frame sprites come from the parent DailyWindow.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DailyCell : MonoBehaviour
{
    [SerializeField]
    private GameObject current;
    [SerializeField]
    private Text num;
    [SerializeField]
    private GameObject itemObj;
    [SerializeField]
    private GameObject coinObj;
    [SerializeField]
    private GameObject cashObj;
    [SerializeField]
    private Image bgFrame;
    [SerializeField]
    private Image itemIcon;
    [SerializeField]
    private DailyWindow pWindow;

    /// <summary>
    /// Both properties must be assigned before Init reads them.
    /// </summary>
    public RewardData data { get; set; }
    public int CurrentDay { get; set; }

    //-----------------------------------------------------------
    //-----------------------------------------------------------

    private void Awake()
    {
        
    }

    private void Start()
    {
        
    }

    private void Update()
    {
        
    }

    //-----------------------------------------------------------
    //-----------------------------------------------------------

    public void Init() {
        // There are three cases against receive_days. On an equal day, the receive flag decides
        // between grey with no marker and a lit marker. Earlier days are grey. Later days keep the
        // default material. For example, with receive_days 3, day 2 is grey, day 3 depends on
        // receive, and day 5 is plain.
        if (UserData.GetInstance().dailyData.receive_days == CurrentDay) {
            if (!UserData.GetInstance().dailyData.receive)
            {
                current.SetActive(false);
                // Each call builds a new material from the "UI/Gray" shader with _UseUIGrayScale
                // set to 1 and puts it on this cell's Image.
                Material mat = new Material(Shader.Find("UI/Gray"));
                mat.SetFloat("_UseUIGrayScale", 1);
                GetComponent<Image>().material = mat;
            }
            else
            {
                GetComponent<Image>().material = null;
                current.SetActive(true);
            }
        } else if (UserData.GetInstance().dailyData.receive_days > CurrentDay) {
            current.SetActive(false);
            Material mat = new Material(Shader.Find("UI/Gray"));
            mat.SetFloat("_UseUIGrayScale", 1);
            GetComponent<Image>().material = mat;
        } else {
            current.SetActive(false);
            GetComponent<Image>().material = null;
            Material mat = new Material(Shader.Find("UI/Gray"));
            mat.SetFloat("_UseUIGrayScale", 1);
        }
        

        if (data.item_id == 800)
        {
            itemObj.SetActive(false);
            coinObj.SetActive(true);
            cashObj.SetActive(false);
            // N0 adds group separators and drops decimals, so 12500 shows as "12,500" under an
            // en-US culture.
            num.text = string.Format("{0:N0}", data.count);
        }
        else if (data.item_id == 900)
        {
            itemObj.SetActive(false);
            coinObj.SetActive(false);
            cashObj.SetActive(true);
            num.text = string.Format("{0:N0}", data.count);
        }
        else
        {

            itemObj.SetActive(true);
            coinObj.SetActive(false);
            cashObj.SetActive(false);
            // Item counts use an "X" prefix instead of separator formatting, so 3 shows as "X3".
            num.text = "X" + data.count;

            // The item type is the first three digits of item_id, so item_id needs at least three
            // digits or Substring throws. For example, 10512 gives 105, which picks the bow
            // sprite; 25003 gives 250, the arrow sprite; 300 and above give the sight sprite.
            int itemType = int.Parse(data.item_id.ToString().Substring(0, 3));
            if (itemType < 200)
            {
                itemIcon.sprite = pWindow.bowSp;
            }
            else if (itemType < 300)
            {
                itemIcon.sprite = pWindow.arrowSp;
            }
            else
            {
                itemIcon.sprite = pWindow.sightSp;
            }

            // ItemData is indexed by the three-digit type, not the full id. Normal quality gets
            // the green frame, Rare the blue one, and any other quality the yellow one.
            EquipQuality quality = GameData.GetInstance().ItemData[itemType].quality;
            if (quality == EquipQuality.Normal)
            {
                bgFrame.sprite = pWindow.greenBg;
            }
            else if (quality == EquipQuality.Rare)
            {
                bgFrame.sprite = pWindow.blueBg;
            }
            else
            {
                bgFrame.sprite = pWindow.yellowBg;
            }
        }
    }
}
