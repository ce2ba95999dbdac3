/*
 * Shows one equipment card from an opened box and animates its experience gain. Once data is
 * assigned, Start freezes the shake animation and calls Refresh, which picks the bow, arrow or
 * sight level table by id range, works out the starting exp, the suffix text and the start and
 * target bar fills, then after 0.7 s calls Anim. Anim runs the bar and the number tweens over the
 * same duration and, when the count finishes, decides whether to show the level-up marker and
 * stops the shake. A Msg_CardFlyAway broadcast plays the exit animation and destroys the panel
 * once.
 */
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;


public class OpenBoxEquipPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject firstUnlock;
    [SerializeField]
    private GameObject upAble;
    [SerializeField]
    private GameObject upAbleLight;
    [SerializeField]
    private Animator shakeAnim;
    [SerializeField]
    private Image progress;
    [SerializeField]
    private Text expTxt;
    [SerializeField]
    private Text levelTxt;
    [SerializeField]
    private Text nameTxt;   
    [SerializeField]
    private Text numTxt;
    [SerializeField]
    private Image equipBg;
    [SerializeField]
    private Image equip;
    [SerializeField]
    private Sprite[] bgs; 

    private Category cate;
    private OwnItem ownItem;
    /// <summary>
    /// Exp shown before this card's count is added; set in Refresh and read again in Anim and its
    /// completion callback.
    /// </summary>
    private int expStart;
    private float progressChangeTo = 1; //exp增加后的进度的参数
    /// <summary>
    /// Text after the counted number, such as /50 or /MAX, passed to NumberChange so each step of
    /// the count keeps the denominator.
    /// </summary>
    private string expTail = string.Empty;
    /// <summary>
    /// Set on the first Msg_CardFlyAway so later broadcasts are ignored.
    /// </summary>
    private bool flyAway = false;

    public OpenBoxOneCard data { get; set; }

    private void Awake()
    {
        // Registered in Awake and removed in OnDestroy so the message center holds no handler for
        // a destroyed panel.
        UnsafeMsgCenter.Instance.Register("Msg_CardFlyAway", OnFly);
    }

    void OnDestroy()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_CardFlyAway", OnFly);
    }

    // Use this for initialization
    void Start()
    {
        // Speed 0 with normalized time 0 holds the shake clip on its first frame until Anim starts
        // it.
        shakeAnim.speed = 0;
        shakeAnim.Play("ExpbgShock_anim", 0, 0);
        Refresh();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Refresh()
    {
        upAble.SetActive(false);
        // Both lookups use the dictionary indexer, so an id missing from ItemData or OwnItemDic
        // throws; OwnItemDic must hold the item even on a first get.
        cate = GameData.GetInstance().ItemData[data.id];
        ownItem = GameData.GetInstance().OwnItemDic[data.id];
        // Quality is used as a 1-based index: quality 1 picks bgs[0], so bgs needs one sprite per
        // quality value.
        equipBg.sprite = bgs[(int)cate.quality - 1];
        equip.sprite = Resources.Load<Sprite>("icon/" + data.id);
        numTxt.text = data.count.ToString();
        nameTxt.text = I2.Loc.LocalizationManager.GetTermTranslation(cate.name);
        int max = cate.max_level;
        // Ids below 200 read bow levels, 200 to 299 arrow levels, and any other id sight levels;
        // the three branches differ only in the table and in how the MAX suffix is written.
        if (data.id < 200)
        {
            BowLevel levelData = GameData.GetInstance().GetBowLevel(data.id);
            // The level is the digits of the level record's id after its first three characters;
            // for an id written 10105, Substring(3) gives 05 and the level is 5. An id of three or
            // fewer digits makes this throw.
            int levelNum = int.Parse(levelData.id.ToString().Substring(3));
            levelTxt.text = levelNum.ToString();
            // On a repeat get the start is the owned exp minus this card's count, so the bar rises
            // by exactly data.count; exp 30 with count 10 starts at 20. A first get always starts
            // at 0.
            if (!data.first_get)
            {
                expStart = ownItem.exp - data.count;
                firstUnlock.SetActive(false);
            }
            else
            {
                expStart = 0;
                firstUnlock.SetActive(true);
            }
            // At max level the label reads MAX, or start/MAX when there is leftover exp, and the
            // tail keeps /MAX for the count.
            if (levelNum >= max)
            {
                expTxt.text = I2.Loc.LocalizationManager.GetTermTranslation("MAX");
                if (expStart > 0)
                {
                    expTxt.text = expStart + "/MAX";
                }
                expTail = "/MAX";
            }
            else
            {
                expTxt.text = expStart + "/" + levelData.exp_to_next;
                expTail = "/" + levelData.exp_to_next;
            }
            // Fill moves from start over exp_to_next to start plus count over it; with start 20,
            // count 10 and exp_to_next 50 it goes from 0.4 to 0.6. Either value can pass 1 when
            // exp exceeds the next-level need.
            progress.fillAmount = (float)expStart / (float)levelData.exp_to_next;
            progressChangeTo = (float)(expStart + data.count) / (float)levelData.exp_to_next;
        }
        else if ((data.id < 300))
        {
            ArrowLevel levelData = GameData.GetInstance().GetArrowLevel(data.id);
            int levelNum = int.Parse(levelData.id.ToString().Substring(3));
            levelTxt.text = levelNum.ToString();
            if (!data.first_get)
            {
                expStart = GameData.GetInstance().OwnItemDic[data.id].exp - data.count;
                firstUnlock.SetActive(false);
            }
            else
            {
                expStart = 0;
                firstUnlock.SetActive(true);
            }
            if (levelNum >= max)
            {
                expTxt.text = I2.Loc.LocalizationManager.GetTermTranslation("MAX");
                if (expStart > 0)
                {
                    
                    // Unlike the bow branch, the MAX text here is localized in both the label and
                    // the tail.
                    expTxt.text = expStart + "/" + I2.Loc.LocalizationManager.GetTermTranslation("MAX");
                }
                expTail = "/" + I2.Loc.LocalizationManager.GetTermTranslation("MAX");
            }
            else
            {
                expTxt.text = expStart + "/" + levelData.exp_to_next;
                expTail = "/" + levelData.exp_to_next;
            }
            progress.fillAmount = (float)expStart / (float)levelData.exp_to_next;
            progressChangeTo = (float)(expStart + data.count) / (float)levelData.exp_to_next;
        }
        else
        {
            SightLevel levelData = GameData.GetInstance().GetSightLevel(data.id);
            bool unlock = GameData.GetInstance().IsEquipUnlock(data.id);
            int levelNum = int.Parse(levelData.id.ToString().Substring(3));
            levelTxt.text = levelNum.ToString();
            if (!data.first_get)
            {
                expStart = GameData.GetInstance().OwnItemDic[data.id].exp - data.count;
                firstUnlock.SetActive(false);
            }
            else
            {
                expStart = 0;
                firstUnlock.SetActive(true);
            }
            if (levelNum >= max)
            {
                expTxt.text = I2.Loc.LocalizationManager.GetTermTranslation("MAX");
                if (expStart > 0)
                {
                    
                    expTxt.text = expStart + "/" + I2.Loc.LocalizationManager.GetTermTranslation("MAX");
                }
                expTail = "/" + I2.Loc.LocalizationManager.GetTermTranslation("MAX");
            }
            else
            {
                expTxt.text = expStart + "/" + levelData.exp_to_next;
                expTail = "/" + levelData.exp_to_next;
            }
            progress.fillAmount = (float)expStart / (float)levelData.exp_to_next;
            progressChangeTo = (float)(expStart + data.count) / (float)levelData.exp_to_next;
        }
        // A bar that is already full before the count lights the upgrade glow at once, without
        // waiting for Anim.
        if (progress.fillAmount >= 1)
        {
            upAbleLight.SetActive(true);
        }
        Sequence delay = DOTween.Sequence();
        delay.AppendInterval(0.7f);
        delay.AppendCallback(() => {
            Anim();
        });
        
    }

    public void Anim()
    {
        int max = cate.max_level;
        // Duration is 0.2 s per exp point, held between 0.2 and 2 s: count 1 gives 0.2 s, count 5
        // gives 1 s, and count 30 would be 6 s but is cut to 2 s.
        float time = data.count * 0.2f;
        time = Mathf.Clamp(time, 0.2f, 2f);
        // Speed 1 restarts the shake from frame 0 while the bar and the number fill.
        shakeAnim.speed = 1f;
        shakeAnim.Play("ExpbgShock_anim", 0, 0);
        if (data.id < 200)
        {
            
            BowLevel levelData = GameData.GetInstance().GetBowLevel(data.id);
            // The level is parsed again with the same digit rule as in Refresh, since levelNum is
            // not stored.
            int levelNum = int.Parse(levelData.id.ToString().Substring(3));
            // Bar and number get the same duration so they finish together; the number counts from
            // expStart to expStart plus count with expTail appended.
            progress.GetComponent<ProgressChange>().Change(progressChangeTo, time, null);
            expTxt.GetComponent<NumberChange>().Change(expStart, expStart + data.count, time, expTail, () => {
                // The upgrade marker appears only when the new exp reaches exp_to_next and the
                // item is below max level; at max level it stays hidden even with a full bar.
                if (expStart + data.count >= levelData.exp_to_next && levelNum < max)
                {
                    upAble.SetActive(true);
                    upAbleLight.SetActive(true);
                }
                else
                {
                    upAble.SetActive(false);
                }
                // Speed 0 and a replay at time 0 freeze the shake back on its first frame.
                shakeAnim.speed = 0;
                shakeAnim.Play("ExpbgShock_anim", 0, 0);
            });
        }
        else if ((data.id < 300))
        {
            ArrowLevel levelData = GameData.GetInstance().GetArrowLevel(data.id);
            int levelNum = int.Parse(levelData.id.ToString().Substring(3));
            progress.GetComponent<ProgressChange>().Change(progressChangeTo, time, null);
            expTxt.GetComponent<NumberChange>().Change(expStart, expStart + data.count, time, expTail, () => {
                if (expStart + data.count >= levelData.exp_to_next && levelNum < max)
                {
                    upAble.SetActive(true);
                    upAbleLight.SetActive(true);
                }
                else
                {
                    upAble.SetActive(false);
                }
                shakeAnim.speed = 0;
                shakeAnim.Play("ExpbgShock_anim", 0, 0);
            });
        }
        else
        {
            SightLevel levelData = GameData.GetInstance().GetSightLevel(data.id);
            int levelNum = int.Parse(levelData.id.ToString().Substring(3));
            progress.GetComponent<ProgressChange>().Change(progressChangeTo, time, null);
            expTxt.GetComponent<NumberChange>().Change(expStart, expStart + data.count, time, expTail, () => {
                if (expStart + data.count >= levelData.exp_to_next && levelNum < max)
                {
                    upAble.SetActive(true);
                    upAbleLight.SetActive(true);
                }
                else
                {
                    upAble.SetActive(false);
                }
                shakeAnim.speed = 0;
                shakeAnim.Play("ExpbgShock_anim", 0, 0);
            });
        }
    }

    public void FlyAway()
    {
        // The destroy is scheduled 0.2 s later so the exit clip can play before the object goes.
        GetComponent<Animator>().Play("EquipFlyAway_anim");
        Sequence delay = DOTween.Sequence();
        delay.AppendInterval(0.2f);
        delay.AppendCallback(() => {
            Destroy(gameObject);
        });
    }

    void OnFly(object data)
    {
        // Keeps a repeated broadcast from starting a second exit and a second Destroy.
        if (flyAway)
        {
            return;
        }
        flyAway = true;
        FlyAway();

    }
}
