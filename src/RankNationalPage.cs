/*
 * Hosts one ranking tab with a current-week page, a last-week page and a rule page. On Start and
 * on every re-enable it shows the waiting indicator, hides the sub-pages and requests the ranking
 * for rankType. OnGetRankInfo retries every half second on error. On success it passes the data to
 * both sub-pages, updates the reset timer and reward labels, and shows the current week.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class RankNationalPage : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup canvas;

    [SerializeField]
    private Text reward1;

    [SerializeField]
    private Text reward2;

    [SerializeField]
    private Text reward3;

    [SerializeField]
    private Text reward4;

    [SerializeField]
    private Text reward5;

    [SerializeField]
    private Text reward6;

    [SerializeField]
    private Text reward7;

    [SerializeField]
    private GameObject waiting;

    [SerializeField]
    private RankWeekPage rankPage;

    [SerializeField]
    private RankLastWeekPage lastPage;

    [SerializeField]
    private GameObject rulePage;

    [SerializeField]
    private GameObject resetTimeObj;

    /// <summary>
    /// Sent to the server as the ranking type; the inspector limits it to 0 or 1.
    /// </summary>
    [Range(0, 1)]
    [SerializeField]
    private int rankType;

    private RankData rankData;

    private bool started;

    /// <summary>
    /// Set on disable or destroy so that late responses are dropped; OnEnable clears it again.
    /// </summary>
    private bool isDetroy;

    private void Start()
    {
        this.started = true;
        this.canvas.interactable = false;
        this.rankPage.gameObject.SetActive(false);
        this.lastPage.gameObject.SetActive(false);
        this.rulePage.SetActive(false);
        this.waiting.SetActive(true);
        this.RequestRank();
    }

    private void OnEnable()
    {
        this.isDetroy = false;

        if (this.started)
        {
            this.rankPage.gameObject.SetActive(false);
            this.lastPage.gameObject.SetActive(false);
            this.rulePage.SetActive(false);
            this.waiting.SetActive(true);
            this.RequestRank();
        }
    }

    private void OnDisable()
    {
        this.isDetroy = true;
    }

    private void OnDestroy()
    {
        this.isDetroy = true;
    }

    private void Update()
    {
    }

    /// <summary>
    /// Returns true when the press was consumed by returning from the last-week or rule page to the
    /// current week.
    /// </summary>
    public bool OnBack()
    {
        if (this.lastPage.gameObject.activeInHierarchy)
        {
            this.ShowCurWeek();

            return true;
        }

        if(this.rulePage.activeInHierarchy)
        {
            this.ShowCurWeek();

            return true;
        }

        return false;
    }

    public void RequestRank()
    {
        // When not logged in, no request is sent and the waiting indicator stays up.
        if (HttpNetWork.isLogin)
        {
            HttpNetWork.GetInstance().GetRankInfo(this.rankType, this.OnGetRankInfo);
        }
    }

    public void OnGetRankInfo(NetResponse data)
    {
        // this == null catches a destroyed Unity object whose callback still fires.
        if (this == null || this.isDetroy)
        {
            return;
        }

        if (data.IsError)
        {
            // Retries by method name after 0.5 seconds; once the page is disabled, later responses
            // are dropped, which ends the loop.
            Invoke("RequestRank", 0.5f);
        }
        else if (this.gameObject != null && this.gameObject.activeInHierarchy)
        {
            RankCondom condom = JsonUtility.FromJson<RankCondom>(data.Data);
            this.rankData = condom.data;
            this.waiting.SetActive(false);
            // reset_time must be an integer string, or int.Parse throws.
            TimeManager.ServerSetRankTime(int.Parse(this.rankData.reset_time));
            this.canvas.interactable = true;
            this.rankPage.SetDirty(this.rankData);
            this.lastPage.SetDirty(this.rankData);
            this.Init();
            this.ShowCurWeek();
        }
    }

    private void Init()
    {
        // Requires at least seven reward entries; N0 adds group separators, so 1234567 shows as
        // "1,234,567" in an English culture.
        this.reward1.text = string.Format("{0:N0}", this.rankData.reward[0]);
        this.reward2.text = string.Format("{0:N0}", this.rankData.reward[1]);
        this.reward3.text = string.Format("{0:N0}", this.rankData.reward[2]);
        this.reward4.text = string.Format("{0:N0}", this.rankData.reward[3]);
        this.reward5.text = string.Format("{0:N0}", this.rankData.reward[4]);
        this.reward6.text = string.Format("{0:N0}", this.rankData.reward[5]);
        this.reward7.text = string.Format("{0:N0}", this.rankData.reward[6]);
    }

    public void ShowLastWeek()
    {
        // The reset-time display is hidden only while the rule page is shown.
        this.resetTimeObj.SetActive(true);
        this.rankPage.gameObject.SetActive(false);
        this.lastPage.gameObject.SetActive(true);
        this.rulePage.SetActive(false);
    }

    public void ShowCurWeek()
    {
        this.resetTimeObj.SetActive(true);
        this.rankPage.gameObject.SetActive(true);
        this.lastPage.gameObject.SetActive(false);
        this.rulePage.SetActive(false);
    }

    public void ShowRulePage()
    {
        this.resetTimeObj.SetActive(false);
        this.rankPage.gameObject.SetActive(false);
        this.lastPage.gameObject.SetActive(false);
        this.rulePage.SetActive(true);
    }
}
