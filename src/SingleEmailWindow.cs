/*
 * Shows a single mail message and handles its link, attachment claim and delete actions. Start
 * calls Init, which fills the texts from EData and builds one reward card per attachment, so EData
 * must be set before the window starts. Get and Delete each push a waiting window and send a
 * request, and their callbacks pop it before acting on the result. A successful claim starts a
 * chain of reward popups: RewardAnim shows one reward per call and is called again on each
 * Msg_RewardAnimOver message until every reward has been shown. Fades of 0.3 seconds run on enter
 * and exit, and the window stays non-interactive outside the entered state.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using DG.Tweening.Core.Easing;
using Random = UnityEngine.Random;

public class SingleEmailWindow : BaseWindow
{
    /// <summary>
    /// Mail data shown by this window; Init reads it, and claiming clears have_attachment on it.
    /// </summary>
    public EmailCellData EData { set; get; }

    [SerializeField]
    private Text sender;
    [SerializeField]
    private Text title;
    [SerializeField]
    private Text sendDate;
    [SerializeField]
    private Text expireDate;
    [SerializeField]
    private Text content;
    [SerializeField]
    private Text link;
    [SerializeField]
    private Text underline;
    [SerializeField]
    private GameObject btnGet;
    [SerializeField]
    private GameObject btnDelete;
    [SerializeField]
    private GameObject itemPrefab;
    [SerializeField]
    private GameObject coinPrefab;
    [SerializeField]
    private GameObject cashPrefab;
    [SerializeField]
    private RectTransform rewardRoot;

    public override void Awake()
    {
        base.Awake();
        // Each finished reward popup sends this message to advance the reward chain; the handler
        // is removed in OnDidExit.
        UnsafeMsgCenter.Instance.Register("Msg_RewardAnimOver", RewardAnim);
    }
    public override void Start()
    {
        base.Start();
        Init();
    }
    void Update()
    {

    }
    // ----------
    // 动画相关
    // ----------

    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }

    public override IEnumerator EnterAnimatoion()
    {
        canvasGroup.alpha = 0;
        yield return canvasGroup.DOFade(1f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
    }

    public override void OnDidEnter()
    {
        canvasGroup.interactable = true;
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
        yield return canvasGroup.DOFade(0f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
    }

    public override void OnDidExit()
    {
        // Pairs with the registration in Awake.
        UnsafeMsgCenter.Instance.Remove("Msg_RewardAnimOver", RewardAnim);
        UIManager.Instance.RemoveWindow(WindowName);
    }
    public override void OnBack()
    {
        // Back is ignored during the enter and exit fades or while paused, because only OnDidEnter
        // and OnResume set interactable.
        if (canvasGroup.interactable)
            OnClickClose();
    }
    private void AdjustUnderline()
    {
        // Stretches the underline text over its parent with zero offsets so that it lines up with
        // the link.
        var rt = underline.rectTransform;
        rt.anchoredPosition3D = Vector3.zero;
        rt.offsetMax = Vector2.zero;
        rt.offsetMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.anchorMin = Vector2.zero;

        underline.text = "_";
        float w_text = underline.preferredWidth;
        Debug.Log(w_text);
        float w_link = link.preferredWidth;

        // Repeats underscores until they are about as wide as the link: with a link 94 wide and an
        // underscore 10 wide, Mathf.Round(9.4) gives 9, and the loop adds 8 to the first one. A
        // repeat of 0 or 1 leaves a single underscore.
        int repeat = (int)Mathf.Round(w_link / w_text);
        for (int i = 1; i < repeat; ++i)
        {
            underline.text += "_";
        }
    }
    // ------------------
    // 相关逻辑
    // ------------------
    private void Init()
    {
        sender.text = EData.sender;
        title.text = EData.title;
        sendDate.text = EData.send_date;
        expireDate.text = EData.expiry_date.ToString();
        content.text = EData.content;

        if (EData.have_link)
        {
            link.gameObject.SetActive(true);
            link.text = EData.link_show;
            // Called after link.text is set, since the underscore count comes from the link's
            // preferred width.
            AdjustUnderline();
        }
        else
        {
            link.gameObject.SetActive(false);
        }

        // Mail with an attachment offers only Get; once it is claimed, OnGetReward swaps this to
        // Delete.
        if (EData.have_attachment)
        {
            btnDelete.SetActive(false);
            btnGet.SetActive(true);
            if (EData.have_attachment)
            {
                for (int i = 0, length = EData.rewards.Length; i < length; ++i)
                {
                    // Item id 800 gets the coin prefab, 900 the cash prefab, and any other id the
                    // item prefab; each card gets its reward data before it is activated under
                    // rewardRoot.
                    if (EData.rewards[i].item_id == 800)
                    {
                        GameObject go = Instantiate(coinPrefab);
                        go.transform.SetParent(rewardRoot, false);
                        go.GetComponent<GetRewardCard>().data = EData.rewards[i];
                        go.SetActive(true);
                    }
                    else if (EData.rewards[i].item_id == 900)
                    {
                        GameObject go = Instantiate(cashPrefab);
                        go.transform.SetParent(rewardRoot, false);
                        go.GetComponent<GetRewardCard>().data = EData.rewards[i];
                        go.SetActive(true);
                    }
                    else
                    {
                        GameObject go = Instantiate(itemPrefab);
                        go.transform.SetParent(rewardRoot, false);
                        go.GetComponent<GetRewardCard>().data = EData.rewards[i];
                        go.SetActive(true);
                    }
                }
            }
        }
        else
        {
            btnDelete.SetActive(true);
            btnGet.SetActive(false);
        }
    }
    public void OnClickLink()
    {
        // Type 0 routes in app by the link_url key, each route first popping this window; an
        // unknown key does nothing. Type 1 opens link_url as an external URL, and any other type
        // does nothing.
        if (EData.link_type == 0)
        {
            if (EData.link_url == "shop")
            {
                UIManager.Instance.PopWindow();
                UnsafeMsgCenter.Instance.RunListener("Msg_HomeShowPage", HomePageEnum.Shop);
            }
            else if (EData.link_url == "contact_us")
            {
                UIManager.Instance.PopWindow();
                UIManager.Instance.PushWindow(UIWindowName.Contact);
            }
            else if (EData.link_url == "lucky_wheel")
            {
                UIManager.Instance.PopWindow();
                UnsafeMsgCenter.Instance.RunListener("Msg_Jump2Wheel", "lucky_wheel");
            }
            else if (EData.link_url == "super_wheel")
            {
                UIManager.Instance.PopWindow();
                UnsafeMsgCenter.Instance.RunListener("Msg_Jump2Wheel", "super_wheel");
            }
        }
        else if (EData.link_type == 1)
        {
            Application.OpenURL(EData.link_url);
        }
    }
    public void OnClickClose()
    {
        UIManager.Instance.PopWindow();
    }
    public void OnClickGet()
    {
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
        // The waiting window stays until OnGetReward pops it.
        HttpNetWork.GetInstance().GetEmailReward(EData.id, OnGetReward);
    }
    public void OnClickDelete()
    {
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
        HttpNetWork.GetInstance().DeleteEmail(EData.id, OnDeleteEmail);
    }
    public void OnGetReward(NetResponse data)
    {
        if (data.IsError)
        {
            // Pops the waiting window pushed by OnClickGet, then offers a retry, which repeats the
            // whole claim through OnClickGet.
            UIManager.Instance.PopWindow();
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, win => {
                TipsDoubleButtonWindow tip = win as TipsDoubleButtonWindow;
                string tmpstr;
                string tipStr = "Network error: Failed to receive";
                LocalizationManager.TryGetTermTranslation(tipStr, out tmpstr);
                tip.SetTipInfo(tmpstr, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                tip.OnClickLeftButton = OnClickGet;
                tip.OnClickRightButton = null;
            });
            return;
        }
        UIManager.Instance.PopWindow();
        var baseData = JsonUtility.FromJson<NetBaseData>(data.Data);

        // A transport success can still carry a server code other than "200"; that case only shows
        // data.Error and leaves the mail unclaimed.
        if (baseData.code != "200")
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, win => {
                TipsSingleButtonWindow tip = win as TipsSingleButtonWindow;
                tip.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("OK"));
                tip.OnClickButton = null;
            });
        }
        else
        {
            // 添加邮件奖励到游戏逻辑
            UserData.GetInstance().GetEmailReward(EData.id);
            UnsafeMsgCenter.Instance.RunListener("Msg_EmailReward", EData.id);

            // Flags the mail as claimed so the card offers Delete from now on.
            EData.have_attachment = false;
            btnDelete.SetActive(true);
            btnGet.SetActive(false);

            // Hides the static reward cards and starts the chain: this call shows reward 0, and
            // each later Msg_RewardAnimOver shows the next.
            isRewarding = true;
            int length = rewardRoot.childCount;
            for (int i = 0; i < length; ++i)
            {
                rewardRoot.GetChild(i).gameObject.SetActive(false);
            }
            RewardAnim();
        }
    }
    public void OnDeleteEmail(NetResponse data)
    {
        if (data.IsError)
        {
            UIManager.Instance.PopWindow();
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, win => {
                TipsDoubleButtonWindow tip = win as TipsDoubleButtonWindow;
                string tmpstr;
                string tipStr = "Network error: Failed to delete";
                LocalizationManager.TryGetTermTranslation(tipStr, out tmpstr);
                tip.SetTipInfo(tmpstr, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                tip.OnClickLeftButton = OnClickDelete;
                tip.OnClickRightButton = null;
            });
            return;
        }
        // The first pop removes the waiting window and the second closes this mail window after
        // the local copy is deleted.
        UIManager.Instance.PopWindow();
        UserData.GetInstance().DeleteEmail(EData.id);
        UIManager.Instance.PopWindow();
    }
    #region 奖励动画

    /// <summary>
    /// Index of the next reward to show in the claim chain.
    /// </summary>
    private int rewardAnimProgress = 0;
    /// <summary>
    /// Set only by a successful claim, so Msg_RewardAnimOver messages that arrive before one are
    /// ignored.
    /// </summary>
    private bool isRewarding = false;

    private void RewardAnim(object data = null)
    {
        if (!isRewarding) return;

        // With 2 rewards: the call from OnGetReward shows reward 0 (progress 1), the first message
        // shows reward 1 (progress 2), and the second message ends the chain here.
        if (rewardAnimProgress >= EData.rewards.Length)
        {
            isRewarding = false;
            return;
        }
        //播放动画
        if (EData.rewards[rewardAnimProgress].item_id == 800) // 金币
        {   
            UIManager.Instance.PushWindow(UIWindowName.AddCurrency, false, false, win =>
            {
                AddCurrencyWindow currencyWindow = win as AddCurrencyWindow;
                currencyWindow.AnimType = CurrencyAnimType.Coin;
                currencyWindow.AddNum = (EData.rewards[rewardAnimProgress].count);
            });
        }
        else if(EData.rewards[rewardAnimProgress].item_id == 900) // 钻石
        {
            UIManager.Instance.PushWindow(UIWindowName.AddCurrency, false, false, win =>
            {
                AddCurrencyWindow currencyWindow = win as AddCurrencyWindow;
                currencyWindow.AnimType = CurrencyAnimType.Cash;
                currencyWindow.AddNum = (EData.rewards[rewardAnimProgress].count);
            });
        }
        else // 道具
        {
            UIManager.Instance.PushWindow(UIWindowName.GetItem, false, false, win =>
            {
                var styleWin = win as GetItemWindow;
                styleWin.reward = EData.rewards[rewardAnimProgress];
            });
        }
        // Moves to the next reward; the next popup waits for the next Msg_RewardAnimOver.
        rewardAnimProgress++;
    }
    #endregion
}
