/*
 * Larger daily-reward cell. It has the same day-state and coin or cash display as DailyCell, and
 * for items it also shows attribute bars and a 3D model rendered by its own camera into a
 * RenderTexture. Init picks bow, arrow or sight stats by the first three digits of the item id and
 * then calls CreateItem. CreateItem loads the model prefab through ResourcesManager, and
 * OnEquipLoaded parents it and starts a looping camera path. The isBow flag set in Init drives the
 * per-frame spin in Update.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class DailyCell7 : MonoBehaviour
{
    [SerializeField]
    private GameObject current;
    [SerializeField]
    private GameObject itemObj;
    [SerializeField]
    private GameObject attr1Obj;
    [SerializeField]
    private GameObject attr2Obj;
    [SerializeField]
    private Text attr1Name;
    [SerializeField]
    private Text attr2Name;
    [SerializeField]
    private Text attr1;
    [SerializeField]
    private Text attr2;
    [SerializeField]
    private Image progressBar1;
    [SerializeField]
    private Image progressBar2;
    [SerializeField]
    private Camera equipCamera;
    [SerializeField]
    private Transform equipCameraTrans;
    [SerializeField]
    private RenderTexture renderTex;
    [SerializeField]
    private Transform equipRoot;
    [SerializeField]
    private GameObject coinObj;
    [SerializeField]
    private Text coinNum;
    [SerializeField]
    private GameObject cashObj;
    [SerializeField]
    private Text cashNum;
    [SerializeField]
    private DailyWindow pWindow;

    /// <summary>
    /// Set only in Init's bow branch and never cleared, so once it is true the model keeps
    /// spinning.
    /// </summary>
    private bool isBow = false;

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
        if (isBow)
        {
            // The model turns a fixed -1.2 degrees per frame, so its speed follows the frame rate:
            // about 72 degrees per second at 60 fps, or one full turn in about 5 s.
            equipRoot.localEulerAngles += new Vector3(0, -1.2f, 0);
        }
    }

    //-----------------------------------------------------------
    //-----------------------------------------------------------

    public void Init()
    {


        // Same day-state rules as DailyCell. On an equal day, the receive flag decides. Earlier
        // days are grey, and later days keep the default material.
        if (UserData.GetInstance().dailyData.receive_days == CurrentDay)
        {
            if (!UserData.GetInstance().dailyData.receive)
            {
                current.SetActive(false);
                Material mat = new Material(Shader.Find("UI/Gray"));
                mat.SetFloat("_UseUIGrayScale", 1);
                GetComponent<Image>().material = mat;
            }
            else
            {
                GetComponent<Image>().material = null;
                current.SetActive(true);
            }
        }
        else if (UserData.GetInstance().dailyData.receive_days > CurrentDay)
        {
            current.SetActive(false);
            Material mat = new Material(Shader.Find("UI/Gray"));
            mat.SetFloat("_UseUIGrayScale", 1);
            GetComponent<Image>().material = mat;
        }
        else
        {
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
            coinNum.text = string.Format("{0:N0}", data.count);
        }
        else if (data.item_id == 900)
        {
            itemObj.SetActive(false);
            coinObj.SetActive(false);
            cashObj.SetActive(true);
            cashNum.text = string.Format("{0:N0}", data.count);
        }
        else
        {

            itemObj.SetActive(true);
            coinObj.SetActive(false);
            cashObj.SetActive(false);

            // The first three digits pick the stat set: 10512 gives 105, a bow. Below 200 is a
            // bow, types strictly between 200 and 300 are arrows, and any other type uses the
            // sight branch.
            int itemType = int.Parse(data.item_id.ToString().Substring(0, 3));
            if (itemType < 200)
            {
                isBow = true;
                attr1Obj.SetActive(true);
                attr2Obj.SetActive(true);
                BowLevel level = GameData.GetInstance().GetBowLevel(itemType);
                attr1Name.text = I2.Loc.LocalizationManager.GetTermTranslation("CONTROLLABILITY");
                attr2Name.text = I2.Loc.LocalizationManager.GetTermTranslation("PULL SPEED");
                attr1.text = string.Format("{0:F2}", level.controllability_show);
                attr2.text = string.Format("{0:F2}", level.pull_speed_show);
                // Each bar divides the stat by a fixed maximum for that stat, so a
                // controllability_show of 165 fills half of the 330 scale.
                progressBar1.fillAmount = level.controllability_show * 1f / 330;
                progressBar2.fillAmount = level.pull_speed_show * 1f / 290;
            }
            else if (itemType > 200 && itemType < 300)
            {
                // Arrows show a single stat row, defend on a 155 scale, so the second row is
                // hidden.
                attr1Obj.SetActive(true);
                attr2Obj.SetActive(false);
                ArrowLevel level = GameData.GetInstance().GetArrowLevel(itemType);
                attr1Name.text = I2.Loc.LocalizationManager.GetTermTranslation("DEFEND");
                attr1.text = string.Format("{0:F2}", level.defend_show);
                progressBar1.fillAmount = level.defend_show * 1f / 155;
            }
            else
            {
                attr1Obj.SetActive(true);
                attr2Obj.SetActive(true);
                // Sights use aim speed on a 150 scale and zoom on a 110 scale, so a zoom of 55
                // fills the bar halfway.
                SightLevel level = GameData.GetInstance().GetSightLevel(itemType);
                attr1Name.text = I2.Loc.LocalizationManager.GetTermTranslation("AIM SPEED");
                attr2Name.text = I2.Loc.LocalizationManager.GetTermTranslation("ZOOM");
                attr1.text = string.Format("{0:F2}", level.aim_speed_show);
                attr2.text = string.Format("{0:F2}", level.zoom_show);
                progressBar1.fillAmount = level.aim_speed_show * 1f / 150;
                progressBar2.fillAmount = level.zoom_show * 1f / 110;
            }

            // Only items get a 3D model; coin and cash cells never call CreateItem.
            CreateItem();
        }
    }

    private void CreateItem()
    {
        //create equip model

        if (equipRoot.childCount == 0)
        {
            // The camera is turned on and pointed at renderTex before loading, so the model is
            // drawn into that texture as soon as it exists.
            equipCamera.gameObject.SetActive(true);
            equipCamera.targetTexture = renderTex;
            // Every item type loads from the same "prefab/bow/gong_" path plus its three-digit
            // type, and OnEquipLoaded receives the result.
            ResourcesManager.LoadSync("prefab/bow/gong_" + data.item_id.ToString().Substring(0, 3), OnEquipLoaded);
        }
    }

    private void OnEquipLoaded(UnityEngine.Object obj)
    {
        GameObject item = Instantiate(obj) as GameObject;
		// Passing false to SetParent keeps the local transform, so the position and scale set next
		// are relative to equipRoot.
		item.transform.SetParent(equipRoot, false);
		item.transform.localPosition = new Vector3(0, 0, 82);
		item.transform.localScale = new Vector3(192, 192, 192);

        // Resetting equipRoot's rotation makes the Update spin start from a known angle.
        equipRoot.localEulerAngles = Vector3.zero;

        int itemType = int.Parse(data.item_id.ToString().Substring(0, 3));
        if (itemType < 200)
        {
            // The bow camera path runs z to 220 in 2 s, y to 90 in 5 s, y to -40 in 7 s, back to
            // (0, 10, 80) in 2 s, then pauses 3.5 s. That is 19.5 s per cycle, and SetLoops(-1)
            // repeats it without end.
            Sequence seq = DOTween.Sequence();
            seq.Append(equipCameraTrans.DOLocalMoveZ(220, 2).SetEase(Ease.Linear));
            seq.Append(equipCameraTrans.DOLocalMoveY(90, 5).SetEase(Ease.Linear));
            seq.Append(equipCameraTrans.DOLocalMoveY(-40, 7).SetEase(Ease.Linear));
            seq.Append(equipCameraTrans.DOLocalMove(new Vector3(0, 10, 80), 2).SetEase(Ease.Linear));
            seq.AppendInterval(3.5f);
            seq.SetLoops(-1);
        }
        else if (itemType > 200 && itemType < 300)
        {
            // Arrows get an ArrowAround component and a camera loop with the same 19.5 s timing,
            // working at z 92 and ending at (0, 10, 0).
            item.AddComponent<ArrowAround>();
            Sequence seq = DOTween.Sequence();
            seq.Append(equipCameraTrans.DOLocalMoveZ(92, 2).SetEase(Ease.Linear));
            seq.Append(equipCameraTrans.DOLocalMove(new Vector3(28, 52, 92), 5).SetEase(Ease.Linear));
            seq.Append(equipCameraTrans.DOLocalMove(new Vector3(-28, -28, 92), 7).SetEase(Ease.Linear));
            seq.Append(equipCameraTrans.DOLocalMove(new Vector3(0, 10, 0), 2).SetEase(Ease.Linear));
            seq.AppendInterval(3.5f);
            seq.SetLoops(-1);
        }
        else
        {
            // The other types get ArrowAround but no camera sequence, so their camera stays where
            // it is.
            item.AddComponent<ArrowAround>();
        }
    }
}
