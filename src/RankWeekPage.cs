/*
 * Shows the player's weekly rank, winnings and name above a list of rank rows built from
 * RankData.week. SetDirty stores the data and sets dirty. Start builds the list once, and a later
 * OnEnable rebuilds it only when dirty is set and Start has already run. CreateCells reads
 * rankData at once, so SetDirty must be called before Start. The build runs as a coroutine, and
 * OnDisable stops it, which can leave a partly built list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;

public class RankWeekPage : MonoBehaviour
{
    [SerializeField] RankNationalPage parentPage;
    [SerializeField] RectTransform root;
    [SerializeField] Text myRank;
    [SerializeField] Text myWinCoin;
    [SerializeField] Text myName;
    [SerializeField] GameObject[] prefabs;


    bool dirty;
    bool started;
    RankData rankData;

	// Use this for initialization
	void Start ()
    {
        Init();
        StartCoroutine(CreateCells());
        started = true; 
	}

    void OnEnable()
    {
        if(started && dirty)
        {
            Init();
            StartCoroutine(CreateCells());
        }
    }

    void OnDisable()
    {
        // Stops a CreateCells build in progress. Its rows stay as they are until a later enable
        // finds dirty set.
        StopAllCoroutines();
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    void Init()
    {
        myName.text = UserData.GetInstance().user_name;
    }

    IEnumerator CreateCells()
    {
        myWinCoin.text = LocalizationManager.GetTermTranslation("WIN") + string.Format("  {0:N0}", rankData.gold);
        myRank.text = rankData.current_rank.ToString();

        int ct = root.childCount;
        int sz = rankData.week.Length;

        // Example: with 10 rows and 7 entries, rows 9, 8 and 7 are destroyed and rows 0 to 6 are
        // refreshed in place.
        if(ct > sz)  //有多余的格子
        {
            for(int i=ct-1; i>=0;i--)
            {
                if(i > sz -1){
                    Destroy(root.GetChild(i).gameObject);
                }
                else{
                    root.GetChild(i).GetComponent<RankCell>().Refresh(rankData.week[i]);
                }
            }
        }
        else   //格子数量不够 重新创建格子
        {
            // This branch also runs when the counts are equal, so every row is destroyed and
            // instantiated again.
            int prefabIndex = 0;
            for(int i=ct-1; i>=0;i--) {
                Destroy(root.GetChild(i).gameObject);
            }
            for(int i=0; i<sz;i++)
            {
                // Rows 0, 1 and 2 use their own prefab and every later row uses prefabs[3], so
                // prefabs needs at least four entries.
                prefabIndex = i <= 3 ? i : 3;

                GameObject go = Instantiate(prefabs[prefabIndex]);
                go.transform.SetParent(root, false);
                RankCell cell = go.GetComponent<RankCell>();
                cell.data = rankData.week[i];
                go.SetActive(true);

                // Yields one frame after rows 0, 4, 8 and so on, which spreads instantiation over
                // several frames.
                if(i % 4 == 0)
                     yield return null;
            }
        }
    }

    public void SetDirty(RankData data)
    {
        // This is a reference comparison, so passing the same object again leaves dirty unchanged.
        if(data == rankData)
            return;
        
        rankData = data;
        dirty = true;
    }

    public void OnClickRule()
    {
        parentPage.ShowRulePage();
    }

    public void OnClickLast()
    {
        parentPage.ShowLastWeek();
    }
}
