/*
 * Shows the inbox as a list of cells built from the user's inbox data, and handles bulk delete and
 * bulk reward claims. Each time the window is enabled it clears the list, shows the waiting
 * indicator and, if logged in, raises "Msg_RequestInboxInfo". The answer comes back on
 * "Msg_RequestInboxInfoComplete", which either retries after one second or rebuilds the cells. A
 * bulk action collects ids from UserData, joins them with commas and sends one HTTP request. Its
 * callback pops the waiting window, updates UserData and the cells, and raises
 * "Msg_UpdateInboxDot". Single-email delete and reward messages find their cell by id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;


public class GiftWindow : MonoBehaviour
{
    public RectTransform Bg;
    [SerializeField]
    private RectTransform root;
    [SerializeField]
    private GameObject prefab;
    [SerializeField]
    private GameObject waiting;
    [SerializeField]
    private GameObject empty;
    [SerializeField]
    private GameObject btnGetAll;
    [SerializeField]
    private GameObject btnDeleteAll;

    /// <summary>
    /// Filled by OnClickDeleteAll and read again by SureDeleteAll and OnDeleteAllEmails, so a Retry
    /// after a network error resends the same ids and the success path deletes exactly the ids that
    /// were sent.
    /// </summary>
    List<string> deleteIds = new List<string>();
    List<string> rewardIds = new List<string>();
    /// <summary>
    /// Built by CreateCells in the same order as inboxData.list, so cells[i] is expected to show
    /// list[i]; the reward handlers use this index match.
    /// </summary>
    List<InboxCell> cells = new List<InboxCell>();

    /// <summary>
    /// Kept in a field so the GetReward window's setup delegate, which runs later, can read the
    /// list.
    /// </summary>
    List<RewardData> rewards = new List<RewardData>();

    /// <summary>
    /// Handlers are registered for the object's whole lifetime, not just while it is enabled, so
    /// inbox messages still reach a hidden window.
    /// </summary>
    public void Awake()
    {
        UnsafeMsgCenter.Instance.Register("Msg_RequestInboxInfoComplete", OnGetInboxInfo);
        UnsafeMsgCenter.Instance.Register("Msg_EmailDelete", OnDeleteEmail);
        UnsafeMsgCenter.Instance.Register("Msg_EmailReward", OnGetRewqardEmail);
    }

    public void OnDestroy()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_RequestInboxInfoComplete", OnGetInboxInfo);
        UnsafeMsgCenter.Instance.Remove("Msg_EmailDelete", OnDeleteEmail);
        UnsafeMsgCenter.Instance.Remove("Msg_EmailReward", OnGetRewqardEmail);
    }

    /// <summary>
    /// Raised on every hide, including when the window object is destroyed.
    /// </summary>
    private void OnDisable()
    {
        UnsafeMsgCenter.Instance.RunListener("Msg_UploadReadEmail", null);
    }

    public void Start()
    {
        Init();
    }

    /// <summary>
    /// Runs on every show, so the list is always rebuilt from a fresh server request instead of
    /// being reused from the last time.
    /// </summary>
    public void OnEnable()
    {
        RequstList();
    }

    void Update()
    {

    }

    /// <summary>
    /// Only hides the waiting indicator; closing the window itself is left to the caller.
    /// </summary>
    public void OnClickClose()
    {
        waiting.SetActive(false);
    }

    private void RequstList()
    {
        waiting.SetActive(true);
        empty.SetActive(false);
        // Destroy takes effect at the end of the frame, so childCount and the child indices stay
        // stable while the loop runs.
        int len = root.childCount;
        for (int i = len - 1; i >= 0; i--)
        {
            GameObject.Destroy(root.GetChild(i).gameObject);
        }
        RequstInboxList();
    }

    /// <summary>
    /// Also called by name from Invoke, so renaming it breaks the retry. When not logged in,
    /// nothing is sent and the waiting indicator stays on.
    /// </summary>
    private void RequstInboxList()
    {
        if (HttpNetWork.isLogin)
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestInboxInfo", null);
        }
    }

    private void OnGetInboxInfo(object data)
    {
        // The payload must be a boxed bool. False schedules another request one second later, with
        // no retry limit.
        bool isOK = (bool)data;
        if (!isOK)
        {
            Invoke("RequstInboxList", 1);
        }
        else
        {
            waiting.SetActive(false);
            btnGetAll.SetActive(true);
            btnDeleteAll.SetActive(true);
            CreateCells();
        }
    }

    private void CreateCells()
    {
        // Old cells are dropped before the rebuild so no stale cell stays in the list.
        cells.Clear();
        int len = root.childCount;

        for (int i = len - 1; i >= 0; i--)
        {
            GameObject.Destroy(root.GetChild(i).gameObject);
        }
        // Example: with three emails, three prefab copies are parented under root, and cells[0..2]
        // hold list[0..2]. With zero emails, no cells are made and the empty marker is shown.
        int num = UserData.GetInstance().inboxData.list.Length;
        for (int i = 0; i < num; i++)
        {
            GameObject obj = GameObject.Instantiate(prefab);
            // Passing false keeps the prefab's local layout values instead of its world position.
            obj.transform.SetParent(root, false);
            InboxCell cell = obj.GetComponent<InboxCell>();
            cell.data = UserData.GetInstance().inboxData.list[i];
            obj.SetActive(true);
            cells.Add(cell);
        }
        if (num == 0)
        {
            empty.SetActive(true);
        }
        else
        {
            empty.SetActive(false);
        }
    }

    private void Init()
    {

    }

    public void OnClickDeleteAll()
    {
        // With no deletable mail, a one-button tip is shown. Otherwise a confirmation appears
        // whose right button ("Continue") calls SureDeleteAll and whose left button only closes.
        deleteIds = UserData.GetInstance().GenarateDeletAbleEmail();
        if (deleteIds.Count == 0)
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, delegate (BaseWindow win)
            {
                TipsSingleButtonWindow window = win as TipsSingleButtonWindow;
                string tip = "no_mail_delete";
                I2.Loc.LocalizationManager.TryGetTermTranslation(tip, out tip);
                window.SetTipInfo(tip, I2.Loc.LocalizationManager.GetTermTranslation("OK"));
            }
            );
        }
        else
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, delegate (BaseWindow win)
            {
                TipsDoubleButtonWindow window = win as TipsDoubleButtonWindow;
                string tip = "After this mail is deleted, it can't be recovered. Are you sure you want to delete it?";
                I2.Loc.LocalizationManager.TryGetTermTranslation(tip, out tip);
                window.SetTipInfo(tip, I2.Loc.LocalizationManager.GetTermTranslation("Cancel"), I2.Loc.LocalizationManager.GetTermTranslation("Continue"));
                window.OnClickLeftButton = null;
                window.OnClickRightButton = SureDeleteAll;
            }
            );
        }
    }

    public void SureDeleteAll()
    {        
        // The waiting window pushed here is popped by OnDeleteAllEmails on both success and error.
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);

        // Joins the ids with commas, with no comma at the end. For example, a, b, c becomes
        // "a,b,c", and a single id is sent as it is.
        int len = deleteIds.Count;
        string emailId = string.Empty;
        for (int i= 0;i< len; i++)
        {
            emailId += deleteIds[i];
            if (i < len - 1)
            {
                emailId += ",";
            }
        }
        
        Debug.Log("删除邮件请求： " + emailId);
        BaseAllSceneSingleton<HttpNetWork>.GetInstance().DeleteEmail(emailId, OnDeleteAllEmails);
    }

    public void OnClickGetAll()
    {        
        // Recomputed on every call, so the Retry button on a failed claim, which calls this method
        // again, sends whatever is still claimable at that time.
        rewardIds = UserData.GetInstance().GenarateAllRewardEmail();
        if (rewardIds.Count == 0)
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, delegate (BaseWindow win)
            {
                TipsSingleButtonWindow window = win as TipsSingleButtonWindow;
                string tip = "no_mail_reward";
                I2.Loc.LocalizationManager.TryGetTermTranslation(tip, out tip);
                window.SetTipInfo(tip, I2.Loc.LocalizationManager.GetTermTranslation("OK"));
            }
            );
        }
        else
        {
            // Same comma join as SureDeleteAll; the request runs only when at least one id exists.
            int len = rewardIds.Count;
            string emailId = string.Empty;
            for (int i = 0; i < len; i++)
            {
                emailId += rewardIds[i];
                if (i <len - 1)
                {
                    emailId += ",";
                }
            }
            UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
            Debug.Log("领取所有邮件奖励请求： " + emailId);
            BaseAllSceneSingleton<HttpNetWork>.GetInstance().GetEmailReward(emailId, OnGetallRewards);
        }
    }
    
    private void OnDeleteAllEmails(NetResponse data)
    {        
        if (data.IsError)
        {
            // Pops the waiting window before showing the error. Left (Retry) reruns SureDeleteAll
            // with the same deleteIds; right only closes.
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, delegate (BaseWindow win)
            {
                TipsDoubleButtonWindow window = win as TipsDoubleButtonWindow;
                string tip = "Network error: Failed to delete";
                I2.Loc.LocalizationManager.TryGetTermTranslation(tip, out tip);
                window.SetTipInfo(tip, I2.Loc.LocalizationManager.GetTermTranslation("Retry"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
                window.OnClickLeftButton = SureDeleteAll;
                window.OnClickRightButton = null;
            }
            );
        }
        else
        {
            UIManager.Instance.PopWindow(true);
            // Only UserData is updated here; this callback does not touch the cells.
            UserData.GetInstance().DeleteEmails(deleteIds);
            UnsafeMsgCenter.Instance.RunListener("Msg_UpdateInboxDot", null);
        }
        
    }

    private void OnDeleteEmail(object data)
    {
        // If no cell has this id, or there are no cells at all, nothing is removed.
        string emailId = (string)data;
        int len = cells.Count;
        int index = -1;
        // If ids repeat, the last matching cell wins because the loop does not break.
        for (int i = 0; i <len; i++)
        {
            if (cells[i].data.id == emailId)
            {
                index = i;
            }
        }
        if (index < 0)
        {
            return;
        }
        // The cell is removed from the list after its own delete call, so later id lookups no
        // longer see it.
        cells[index].DeleteEmail();
        cells.RemoveAt(index);
    }

    private void OnGetRewqardEmail(object data)
    {
        string emailId = (string)data;
        int len = cells.Count;
        int index = -1;
        for (int i = 0; i < len; i++)
        {
            if (cells[i].data.id == emailId)
            {
                index = i;
            }
        }

        if (index >= 0)
        {
            // Refreshes the matched cell with the inbox entry at the same position, so this relies
            // on cells and inboxData.list keeping the same order.
            cells[index].Refresh(UserData.GetInstance().inboxData.list[index]);
        }
        // The dot update is raised even when no cell matched the id.
        UnsafeMsgCenter.Instance.RunListener("Msg_UpdateInboxDot", null);
    }

    private void OnGetallRewards(NetResponse data)
    {
        if (data.IsError)
        {
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, delegate (BaseWindow win)
            {
                TipsDoubleButtonWindow window = win as TipsDoubleButtonWindow;
                string tip = "Network error: Failed to receive";
                I2.Loc.LocalizationManager.TryGetTermTranslation(tip, out tip);
                window.SetTipInfo(tip, I2.Loc.LocalizationManager.GetTermTranslation("Retry"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
                window.OnClickLeftButton = OnClickGetAll;
                window.OnClickRightButton = null;
            }
            );
        }
        else
        {
            UIManager.Instance.PopWindow(true);
            // Stored in the field before the push, because the GetReward window's setup delegate
            // reads it afterwards.
            rewards = UserData.GetInstance().GetAllReward();
            UIManager.Instance.PushWindow(UIWindowName.GetReward, false, true, delegate (BaseWindow win)
            {
                GetRewardWindow window = win as GetRewardWindow;
                window.rewardList = rewards;
            }
            );
            // Refreshes every cell from the list entry at the same index, so claimed rewards show
            // on all of them.
            int len = cells.Count;
            for (int i = 0; i < len; i++)
            {
                cells[i].Refresh(UserData.GetInstance().inboxData.list[i]);
            }
            UnsafeMsgCenter.Instance.RunListener("Msg_UpdateInboxDot", null);            
        }
    }
}
