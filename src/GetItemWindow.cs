/*
 * Shows a single reward item with its icon, name, count and a background colored by quality. Start
 * fills the view from reward, which must be set first. On entry the background swings in, two
 * particle effects play and a 3 s auto-close starts. A background tap closes it early once entry
 * is done, and on exit Msg_RewardAnimOver is sent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using I2.Loc;

public class GetItemWindow : BaseWindow
{
    [SerializeField]
    RectTransform rotateBg;
    [SerializeField]
    Image bg;
    [SerializeField]
    Image icon;
    [SerializeField]
    Text nameTxt;
    [SerializeField]
    Text numTxt;
    [SerializeField]
    GameObject effect;

    [SerializeField]
    Sprite green;
    [SerializeField]
    Sprite blue;
    [SerializeField]
    Sprite yellow;
    [SerializeField]
    Sprite red;

    bool enterOver;
    bool clickBg;

    /// <summary>
    /// Seconds DelayDestroy waits before closing the window.
    /// </summary>
    float limite = 3.0f;


    public RewardData reward { get; set; }

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
        string itemid = string.Empty;
        // Ids of 1000 and up are cut to their first three digits, so 12345 loads icon "123" and
        // looks up item 123.
        if (reward.item_id < 1000) {
            itemid = reward.item_id.ToString();
        } else {
            itemid = reward.item_id.ToString().Substring(0, 3);
        }
        icon.sprite = Resources.Load<Sprite>("icon/" + itemid);
        Category itemInfo = (Category)GameData.GetInstance().ItemData[int.Parse(itemid)];
        this.nameTxt.text = LocalizationManager.GetTermTranslation(itemInfo.name);
        numTxt.text = "x" + reward.count.ToString();

        // Normal, Rare and Epic map to green, blue and yellow; any other quality gets red.
        if (itemInfo.quality == EquipQuality.Normal) {
            this.bg.sprite = green;
        } else if (itemInfo.quality == EquipQuality.Rare) {
            this.bg.sprite = blue;
        } else if (itemInfo.quality == EquipQuality.Epic) {
            this.bg.sprite = yellow;
        } else {
            this.bg.sprite = red;
        }
    }


    void Update()
    {

    }

    #region State

    public override void OnEnter()
    {
        MicData mic = new MicData("wheel_get_eq", false);
        UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", mic);
        canvasGroup.interactable = false;
    }

    public override IEnumerator EnterAnimatoion()
    {
        // Turns from edge-on at -90 degrees on Y to face-on over 0.5 s.
        rotateBg.localEulerAngles = new Vector3(0f, -90f, 0f);
        yield return rotateBg.DORotate(new Vector3(0f, 0f, 0f), 0.5f).SetEase(Ease.Linear).WaitForCompletion();
    }

    public override void OnDidEnter()
    {       
        canvasGroup.interactable = true;
        StartCoroutine(DelayDestroy());
        enterOver = true;
        effect.SetActive(true);
        effect.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
        effect.transform.GetChild(1).GetComponent<ParticleSystem>().Play();
    }

    public override void OnPause()
    {
        canvasGroup.interactable = false;
    }

    public override void OnResume()
    {
        canvasGroup.interactable = true;
    }

    public override void OnExit()
    {
        canvasGroup.interactable = false;
    }

    public override IEnumerator ExitAnimatoion()
    {
        yield return null;
    }

    public override void OnDidExit()
    {
        UIManager.Instance.RemoveWindow(WindowName);
        UnsafeMsgCenter.Instance.RunListener("Msg_RewardAnimOver", null);
        Debug.Log("GET ITEM OVER");
    }

    /// <summary>
    /// Back does nothing, so the window closes only by tap or timer.
    /// </summary>
    public override void OnBack()
    {


    }
    #endregion


    IEnumerator DelayDestroy()
    {
        yield return new WaitForSeconds(limite);
        // Skipped when the background was already tapped.
        if (!clickBg)
            UIManager.Instance.PopWindow();
    }

    public void OnClickBg()
    {
        // Taps during the entry animation are ignored and only the first tap after it counts; it
        // stops the auto-close coroutine and pops only if GetItem is the current window.
        if (enterOver)
        {
            if (clickBg)
            {
                return;
            }
            clickBg = true;
            StopAllCoroutines();
            if (UIManager.Instance.CurWindow == UIWindowName.GetItem)
                UIManager.Instance.PopWindow();
        }
    }
}
