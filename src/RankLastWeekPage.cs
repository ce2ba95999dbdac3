/*
 * Shows last week's ranking list and the player's own last-week rank and winnings. The parent page
 * hands over data through SetDirty. The list is built at once if this object is active; otherwise
 * the work is deferred to Start or OnEnable through the dirty flag. CreateCells reuses existing
 * rows where it can and spreads new row creation over several frames.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class RankLastWeekPage : MonoBehaviour
{
    [SerializeField]
    private RankNationalPage parentPage;

    [SerializeField]
    private RectTransform root;

    [SerializeField]
    private Text myRank;

    [SerializeField]
    private Text myWinCoin;

    [SerializeField]
    private Text myName;

    [SerializeField]
    private GameObject[] prefabs;

    /// <summary>
    /// Set once data arrives and never cleared, so every later OnEnable rebuilds the list.
    /// </summary>
    private bool dirty;

    private bool started;

    private RankData rankData;

    private void Start()
    {
        this.started = true;
        if(this.started && this.dirty)
        {
            this.Init();
            this.StopAllCoroutines();
            this.StartCoroutine(this.CreateCells());
        }
    }

    private void OnEnable()
    {
        if (this.started && this.dirty)
        {
            this.Init();
            this.StopAllCoroutines();
            this.StartCoroutine(this.CreateCells());
        }
    }

    private void Update()
    {
    }

    private void Init()
    {
        this.myName.text = UserData.GetInstance().user_name;
    }

    private IEnumerator CreateCells()
    {
        this.myWinCoin.text = LocalizationManager.GetTermTranslation("WIN") + string.Format("  {0:N0}", this.rankData.last_gold);
        this.myRank.text = this.rankData.last_rank.ToString();
        // With more rows than entries, the surplus rows are destroyed from the end and the rest
        // are refreshed in place; otherwise every row is destroyed and recreated.
        int ct = this.root.childCount;
        int sz = this.rankData.last_week.Length;
        if (ct > sz)
        {
            for (int i = ct - 1; i >= 0; --i)
            {
                if(i > sz - 1)
                {
                    Destroy(this.root.GetChild(i).gameObject);
                }
                else
                {
                    this.root.GetChild(i).GetComponent<RankCell>().Refresh(this.rankData.last_week[i]);
                }
            }
        }
        else
        {
            int prefabIndex = 0;
            for (int i = ct - 1; i >= 0; --i)
            {
                Destroy(this.root.GetChild(i).gameObject);
            }

            for (int i = 0; i < sz; ++i)
            {
                // The first three ranks get prefabs 0 to 2 and every later rank gets prefab 3, so
                // i = 5 uses prefabs[3]; at least four prefabs are required.
                prefabIndex = i <= 3 ? i : 3;
                GameObject go = (GameObject)Instantiate(this.prefabs[prefabIndex]);
                go.transform.SetParent(this.root, false);
                RankCell cell = go.GetComponent<RankCell>();
                cell.data = this.rankData.last_week[i];
                go.SetActive(true);

                // Yields after indexes 0, 4, 8 and so on, spreading the instantiation across
                // frames.
                if (i % 4 == 0)
                {
                    yield return null;
                }
            }
        }
    }

    public void SetDirty(RankData data)
    {
        if(data == this.rankData)
        {
            return;
        }
        this.rankData = data;
        this.dirty = true;
        // When inactive, the rebuild waits for OnEnable.
        if(this.gameObject.activeSelf)
        {
            this.Init();
            this.StopAllCoroutines();
            this.StartCoroutine(this.CreateCells());
        }
    }

    public void OnClickBack()
    {
        this.parentPage.ShowCurWeek();
    }
}
