/*
 * Runs a three-tab equipment shop screen for bows, arrows and sights, plus a toggle that switches
 * between showing owned items and all items. Awake subscribes to language changes and to the
 * Msg_UpdateEquipDot message, and OnDestroy undoes both and detaches the preview render texture.
 * Start refreshes the notification dots, wires the toggles to the tab handlers, forces the bow tab
 * on, and assigns the camera's render texture shortly afterwards. Each tab handler shows or hides
 * its panel, swaps its on/off graphics, moves its dot and, when selected, reshapes all three tab
 * graphics and updates the owned-count text.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class EquipShopWindow : MonoBehaviour
{
    
    #region unity editor setting

    /// <summary>
    /// Each handler sets its own panel active to the toggle value it receives, so visibility
    /// follows the most recent value passed to each handler.
    /// </summary>
    [SerializeField] private GameObject bowPanel;
    [SerializeField] private GameObject sightPanel;
    [SerializeField] private GameObject arrowPanel;

    /// <summary>
    /// Per-tab notification markers; UpdateEquipDot shows or hides them and the tab handlers move
    /// them.
    /// </summary>
    [SerializeField] private GameObject bowDot;
    [SerializeField] private GameObject sightDot;
    [SerializeField] private GameObject arrowDot;

    [SerializeField] private Toggle bowToggle;
    [SerializeField] private Toggle arrowToggle;
    [SerializeField] private Toggle sightToggle;
    /// <summary>
    /// On/off graphic pairs; each tab handler activates exactly one object of its own pair.
    /// </summary>
    [SerializeField] private GameObject bowToggleOn;
    [SerializeField] private GameObject bowToggleOff;
    [SerializeField] private GameObject arrowToggleOn;
    [SerializeField] private GameObject arrowToggleOff;
    [SerializeField] private GameObject sightToggleOn;
    [SerializeField] private GameObject sightToggleOff;
    [SerializeField] private Toggle ownToggle;
    [SerializeField] private Text ownTxt;
    [SerializeField] private Text ownNum;
    [SerializeField] private Text myEquipTxt;
    /// <summary>
    /// Renders into renderTex only after DelaySet assigns it; OnDestroy clears the assignment.
    /// </summary>
    [SerializeField] private Camera equipCamera;
    [SerializeField] private RenderTexture renderTex;
    #endregion

    /// <summary>
    /// Written only by OnValueChange; the Msg_EquipOwnStateChange broadcast passes no argument, so
    /// this field is the only place the new filter state is exposed.
    /// </summary>
    public bool OwnedOn = false;
    
    public void Awake()
    {
        // subscribe language change event
        LocalizationManager.OnLocalizeEvent += OnLocalized;
        // Removed in OnDestroy with the same name and handler, so the message center stops calling
        // into this window once it is destroyed.
        UnsafeMsgCenter.Instance.Register("Msg_UpdateEquipDot", UpdateEquipDot);
    }
    
    private void OnEnable ()
    {
        // Runs on every enable, so the gift window is pushed each time the shop becomes active
        // while both conditions hold.
        if (UserData.GetInstance().day_active && HttpNetWork.isLogin)
        {
            UIManager.Instance.PushWindow(UIWindowName.RandomGift);
        }
    }

    private void OnDestroy()
    {
        if (this.equipCamera != null)
        {
            this.equipCamera.targetTexture = null;
        }
        LocalizationManager.OnLocalizeEvent -= OnLocalized;
        UnsafeMsgCenter.Instance.Remove("Msg_UpdateEquipDot", UpdateEquipDot);
    }
    private void OnLocalized()
    {
        this.myEquipTxt.text = LocalizationManager.GetTermTranslation("MY EQUIPMENT");
    }
    
    /// <summary>
    /// The optional argument fits the message-center callback while letting Start call it with
    /// none; a dot is shown only for a count above zero.
    /// </summary>
    private void UpdateEquipDot(object data = null)
    {
        int nums = 0;
        nums = UserData.GetInstance().dotRecord.GetBowDots();
        if (nums > 0)
        {
            this.bowDot.SetActive(true);
        }
        else
        {
            this.bowDot.SetActive(false);
        }
        nums = UserData.GetInstance().dotRecord.GetArrowDots();
        if (nums > 0)
        {
            this.arrowDot.SetActive(true);
        }
        else
        {
            this.arrowDot.SetActive(false);
        }
        nums = UserData.GetInstance().dotRecord.GetSightDots();
        if (nums > 0)
        {
            this.sightDot.SetActive(true);
        }
        else
        {
            this.sightDot.SetActive(false);
        }
    }
    
    public void Start()
    {
        this.UpdateEquipDot();
        this.bowPanel.SetActive(true);
        this.bowToggle.onValueChanged.AddListener(OnBowChange);
        this.arrowToggle.onValueChanged.AddListener(OnArrowChange);
        this.sightToggle.onValueChanged.AddListener(OnSightChange);
        this.ownToggle.onValueChanged.AddListener(OnValueChange);
        // These direct calls set the starting look. Calls with false leave the offsets untouched,
        // so the layout that OnBowChange(true) sets is kept.
        OnBowChange(true);
        OnArrowChange(false);
        OnSightChange(false);
        // Invoked by method name, so renaming DelaySet without changing this string breaks the
        // call. The texture is assigned about 0.01 s after Start.
        this.Invoke("DelaySet",0.01f);
    }

    private void DelaySet()
    {
        this.equipCamera.targetTexture = this.renderTex;
    }

    private void Update()
    {   
        
    }

    public void OnValueChange(bool b)
    {
        if (b)
        {
            // Both branches send the same message; only OwnedOn and the label differ.
            OwnedOn = true;
            this.ownTxt.text = LocalizationManager.GetTermTranslation("ALL");
            UnsafeMsgCenter.Instance.RunListener("Msg_EquipOwnStateChange");
        }
        else
        {
            OwnedOn = false;
            this.ownTxt.text = LocalizationManager.GetTermTranslation("OWNED");
            UnsafeMsgCenter.Instance.RunListener("Msg_EquipOwnStateChange");
        }
    }

    public void OnBowChange(bool b)
    {
        this.bowPanel.SetActive(b);
        // The selected tab spans its full anchor box while the others shrink by 239 units on the
        // side facing it. With bow selected, the bow's right offset is 0 and the left offsets of
        // arrow and sight are 239.
        RectTransform rtbow = this.bowToggle.targetGraphic.gameObject.transform as RectTransform;
        Vector2 os = rtbow.offsetMax;
        RectTransform rtarrow = this.arrowToggle.targetGraphic.gameObject.transform as RectTransform;
        Vector2 osarrow = rtarrow.offsetMin;
        RectTransform rts = this.sightToggle.targetGraphic.gameObject.transform as RectTransform;
        Vector2 ossights = rts.offsetMin;
        if (b)
        {
            os.x = 0f;
            this.bowToggleOn.SetActive(true);
            this.bowToggleOff.SetActive(false);
            // A selected tab's dot sits at (-26, -31); a deselected tab's dot sits at (-31,
            // -55.5).
            this.bowDot.GetComponent<RectTransform>().anchoredPosition = new Vector2(-26f, -31f);
            osarrow.x = 239f;
            ossights.x = 239f;
            rtbow.offsetMax = os;
            rtarrow.offsetMin = osarrow;
            rtarrow.offsetMax = new Vector2(0f,rtarrow.offsetMax.y);
            rts.offsetMin = ossights;
            // Shows owned count over a fixed total, e.g. 5 owned bows gives "5/27".
            this.ownNum.text = GameData.GetInstance().GetOwneBowNum() + "/" + ProjectConst.TotalBow;
        }
        else
        {
            // Deselecting only swaps the graphics and moves the dot; the offsets are left for the
            // newly selected tab's handler to set.
            this.bowDot.GetComponent<RectTransform>().anchoredPosition = new Vector2(-31f, -55.5f);
            this.bowToggleOff.SetActive(true);
            this.bowToggleOn.SetActive(false);
        }
    }

    public void OnArrowChange(bool b)
    {
        this.arrowPanel.SetActive(b);
        RectTransform rt = this.bowToggle.targetGraphic.gameObject.transform as RectTransform;
        Vector2 os = rt.offsetMax;
        RectTransform rtarrow = this.arrowToggle.targetGraphic.gameObject.transform as RectTransform;
        Vector2 os2 = rtarrow.offsetMin;
        RectTransform rts = this.sightToggle.targetGraphic.gameObject.transform as RectTransform;
        Vector2 os3 = rts.offsetMin;
        if (b)
        {
            this.arrowDot.GetComponent<RectTransform>().anchoredPosition = new Vector2(-26f, -31f);
            this.arrowToggleOn.SetActive(true);
            this.arrowToggleOff.SetActive(false);
            // With arrow selected, the bow's right edge moves 239 left, the arrow's edges sit on
            // its anchors, and the sight's left edge moves 239 right.
            os.x = -239f;
            os3.x = 239f;
            rt.offsetMax = os;
            rtarrow.offsetMin = new Vector2(0f,rtarrow.offsetMin.y);
            rtarrow.offsetMax = new Vector2(0f,rtarrow.offsetMax.y);
            rts.offsetMin = os3;
            // Same owned/total format as the bow tab, using the arrow count and total.
            this.ownNum.text = GameData.GetInstance().GetOwneArrowNum() + "/"  + ProjectConst.TotalArrow;
        }
        else
        {
            this.arrowDot.GetComponent<RectTransform>().anchoredPosition = new Vector2(-31f, -55.5f);
            this.arrowToggleOff.SetActive(true);
            this.arrowToggleOn.SetActive(false);
        }
    }

    public void OnSightChange(bool b)
    {
        this.sightPanel.SetActive(b);
        RectTransform rt = this.bowToggle.targetGraphic.gameObject.transform as RectTransform;
        Vector2 os = rt.offsetMax;
        RectTransform rtarrow = this.arrowToggle.targetGraphic.gameObject.transform as RectTransform;
        Vector2 os2 = rtarrow.offsetMax;
        RectTransform rts = this.sightToggle.targetGraphic.gameObject.transform as RectTransform;
        Vector2 osights = rts.offsetMin;
        if (b)
        {
            this.sightDot.GetComponent<RectTransform>().anchoredPosition = new Vector2(-26f, -31f);
            this.sightToggleOn.SetActive(true);
            this.sightToggleOff.SetActive(false);
            // With sight selected, the right edges of both bow and arrow move 239 left, while the
            // left edges of arrow and sight sit on their anchors.
            os.x = -239f;
            os2.x = -239f;
            osights.x = 0f;
            rt.offsetMax = os;
            rtarrow.offsetMax = os2;
            rtarrow.offsetMin = new Vector2(0f,rtarrow.offsetMin.y);
            rts.offsetMin = osights;
            this.ownNum.text = GameData.GetInstance().GetOwneSightNum() + "/"  + ProjectConst.TotalSight;
        }
        else
        {
            // Deselecting leaves the offsets as they are, as in the other tabs.
            this.sightDot.GetComponent<RectTransform>().anchoredPosition = new Vector2(-31f, -55.5f);
            this.sightToggleOff.SetActive(true);
            this.sightToggleOn.SetActive(false);
        }
    }
    
}
