/*
 * Shows the upgrade panel for one owned equipment category. Start loads the current level, the
 * following level and the owned item from GameData, then Init fills in the name, quality
 * background, level number, coin price, defend value and bar, and exp progress. OnClickUpgrade
 * either sends the player to the coin shop or shows a Waiting window and sends an upgrade request
 * to HttpNetWork. OnEquipUpgrade handles the reply: it offers a retry on error, shows a tip on a
 * non-200 code, and on success updates coins and GameData, broadcasts upgrade messages and calls
 * Consume. Consume drains the exp bar, moves levelData one level forward and, once the drain ends,
 * calls Fresh to repaint and plays the particles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;

public class UpgradeArrowWindow : BaseWindow
{
    #region Inspector Variables  
    [SerializeField]
    private Text price;

    [SerializeField]
    private Image progressBar1;

    [SerializeField]
    private Image progressBar2;

    [SerializeField]
    private Text progress1;

    [SerializeField]
    private Text progress2;

    [SerializeField]
    private Text add1;

    [SerializeField]
    private Text add2;

    [SerializeField]
    private Text itemName;

    public ParticleSystem par1;
    public Transform parFrame;

    [SerializeField]
    private GameObject upgrade;

    [SerializeField]
    private Text level;

    [SerializeField]
    private Text expTxt;

    [SerializeField]
    private Image expProgress;

    [SerializeField]
    private GameObject upArrow;

    [SerializeField]
    private GameObject upLight;

    [SerializeField]
    private Image itemIcon;

    [SerializeField]
    private Image bgImg;

    [SerializeField]
    private Sprite green;
    [SerializeField]
    private Sprite blue;
    [SerializeField]
    private Sprite yellow;
    [SerializeField]
    private Sprite red;

    #endregion

    #region Member Variables  
    /// <summary>
    /// Must be assigned before Start runs, because Start and every later method read its id,
    /// quality and name.
    /// </summary>
    public Category cateData { get; set; }
    private OwnItem item;
    private ArrowLevel levelData;
    /// <summary>
    /// This is the ArrowLevelDic entry whose id is one above levelData's. At the last level,
    /// Consume makes it the same object as levelData.
    /// </summary>
    private ArrowLevel nextLevelData;
    #endregion

    #region Unity Event
    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
        levelData = GameData.GetInstance().GetArrowLevel(cateData.id);
        nextLevelData = GameData.GetInstance().ArrowLevelDic[levelData.id + 1];
        item = GameData.GetInstance().OwnItemDic[cateData.id];
        // The bar is reset to empty so the fill tween in Init grows from zero.
        progressBar1.fillAmount = 0;
        Init();
    }

    void Update()
    {

    }
    #endregion

    #region Window Event
    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }

    public override IEnumerator EnterAnimatoion()
    {
        canvasGroup.alpha = 0;
        yield return canvasGroup.DOFade(1, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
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
        yield return canvasGroup.DOFade(0, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
    }

    public override void OnDidExit()
    {
        UIManager.Instance.RemoveWindow(WindowName);
    }

    public override void OnBack()
    {
        if (canvasGroup.interactable)
        {
            OnClickClose();
        }
    }
    #endregion

    #region Tool Methods  
    void Init()
    {
        // Quality selects the background: Normal is green, Rare is blue, Epic is yellow and any
        // other value is red.
        if(cateData.quality == EquipQuality.Normal)
        {
            bgImg.sprite = green;
        }
        else if(cateData.quality == EquipQuality.Rare)
        {
            bgImg.sprite = blue;
        }
        else if (cateData.quality == EquipQuality.Epic)
        {
            bgImg.sprite = yellow;
        }
        else
        {
            bgImg.sprite = red;
        }
        itemName.text = LocalizationManager.GetTermTranslation(cateData.name);

        // The first three characters of the level id are dropped and the rest is parsed, which
        // strips leading zeros. For example, an id of 1230007 gives "0007" and is shown as "7".
        level.text = int.Parse(levelData.id.ToString().Substring(3)).ToString();

        itemIcon.sprite = Resources.Load<Sprite>("icon/" + cateData.id);
        //progress
        price.text = string.Format("{0:N0}", levelData.coin_to_next);
        if (UserData.GetInstance().GetCoin() < levelData.coin_to_next)
        {
            price.color = Color.red;
        }
        else
        {
            price.color = Color.white;
        }
        progress1.text = string.Format("{0:F2}", levelData.defend_show);
        // The bar fill is defend_show divided by 155. For example, 77.5 gives a half-full bar.
        progressBar1.DOFillAmount((float)(levelData.defend_show / 155), 0.3f).SetEase(Ease.Linear);

        //exp
        if (levelData.exp_to_next == 0)
        {
            // An exp_to_next of zero is treated as the top level: the bar empties, the label shows
            // the MAX term, the arrows are hidden and no bonus text is shown.
            expProgress.DOFillAmount(0, 0.3f);
            expTxt.text = LocalizationManager.GetTermTranslation("MAX");
            upArrow.SetActive(false);
            upLight.SetActive(false);
            add1.text = string.Empty;
        }
        else
        {
            int num = item.exp;
            float amount1 = (float)num / (float)levelData.exp_to_next;
            // Exp above the requirement still shows a full bar. For example, 150 of 100 gives 1.5,
            // which is clamped to 1.
            amount1 = Mathf.Clamp01(amount1);
            expProgress.DOFillAmount(amount1, 0.3f);
            if (num < levelData.exp_to_next)
            {
                expTxt.text = num + "/" + levelData.exp_to_next;
                upArrow.SetActive(false);
                upLight.SetActive(false);
            }
            else
            {
                // Once exp meets the requirement, the label caps at requirement/requirement and
                // the ready arrows are shown.
                expTxt.text = levelData.exp_to_next + "/" + levelData.exp_to_next;
                upArrow.SetActive(true);
                upLight.SetActive(true);
            }

            // This shows the defend gain the next level brings. For example, going from 12.50 to
            // 15.00 shows "+2.50".
            add1.text = "+" + string.Format("{0:F2}", nextLevelData.defend_show - levelData.defend_show);
        }

        // After 0.4 s, just after the 0.3 s tweens, the upgrade button is shown only if the arrow
        // is active, that is, only when enough exp has been gathered.
        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(0.4f);
        sequence.AppendCallback(() =>
        {
            if(upArrow.activeSelf)
            {
                upgrade.SetActive(true);
            }
        });
    }


    /// <summary>
    /// Repeats Init's repaint for the level that Consume has just advanced to. The name, icon and
    /// background stay as they were. It uses 0.5 s tweens and a 0.6 s delay before the button can
    /// reappear.
    /// </summary>
    void Fresh()
    {
        level.text = int.Parse(levelData.id.ToString().Substring(3)).ToString();
        //progress
        price.text = string.Format("{0:N0}", levelData.coin_to_next);
        if (UserData.GetInstance().GetCoin() < levelData.coin_to_next)
        {
            price.color = Color.red;
        }
        else
        {
            price.color = Color.white;
        }
        progress1.text = string.Format("{0:F2}", levelData.defend_show);
        progressBar1.DOFillAmount((float)(levelData.defend_show / 155), 0.5f).SetEase(Ease.Linear);

        //exp
        if (levelData.exp_to_next == 0)
        {
            expProgress.DOFillAmount(0, 0.5f);
            expTxt.text = LocalizationManager.GetTermTranslation("MAX");
            upArrow.SetActive(false);
            upLight.SetActive(false);
            add1.text = string.Empty;
        }
        else
        {
            int num = item.exp;
            float amount1 = (float)num / (float)levelData.exp_to_next;
            amount1 = Mathf.Clamp01(amount1);
            expProgress.DOFillAmount(amount1, 0.5f);
            if (num < levelData.exp_to_next)
            {
                expTxt.text = num + "/" + levelData.exp_to_next;
                upArrow.SetActive(false);
                upLight.SetActive(false);
            }
            else
            {
                expTxt.text = levelData.exp_to_next + "/" + levelData.exp_to_next;
                upArrow.SetActive(true);
                upLight.SetActive(true);
            }

            add1.text = "+" + string.Format("{0:F2}", nextLevelData.defend_show - levelData.defend_show);
        }

        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(0.6f);
        sequence.AppendCallback(() =>
        {
            if (upArrow.activeSelf)
            {
                upgrade.SetActive(true);
            }
        });

    }


    void Consume(float duration)
    {
        // The arrows and the upgrade button are hidden while the bar drains. Fresh shows the
        // button again only if the new level's requirement is already met.
        upArrow.SetActive(false);
        upLight.SetActive(false);
        upgrade.SetActive(false);

        SoundManager.GetInstance().PlayEffect("bar_reduce");
        expProgress.DOFillAmount(0, duration).SetEase(Ease.Linear);
        // Counts the label down from the old requirement to 0 over the drain. This uses the old
        // levelData, so it must run before levelData is advanced below.
        expTxt.GetComponent<NumberChange>().Change(levelData.exp_to_next, 0, duration, "/" + levelData.exp_to_next);
        // The owned item is read again from GameData, which UpgradeArrow updated before Consume
        // was called, so Fresh shows the new exp.
        item = GameData.GetInstance().OwnItemDic[cateData.id];
        levelData = nextLevelData;
        if (levelData.exp_to_next == 0)
        {
            // At the top level, the next level points to the current one, so no id + 1 lookup is
            // made. Fresh then takes the MAX branch and shows no bonus.
            nextLevelData = levelData;
        }
        else
        {
            nextLevelData = GameData.GetInstance().ArrowLevelDic[levelData.id + 1];
        }

        Sequence sequence = DOTween.Sequence();
        // Waits 0.1 s longer than the drain so the repaint starts after the drain ends. The sound
        // on bgImg plays only when effects are enabled. parFrame must have at least six children,
        // each with a ParticleSystem.
        sequence.AppendInterval(duration + 0.1f);
        sequence.AppendCallback(() =>
        {
            Fresh();
            par1.gameObject.SetActive(true);
            parFrame.gameObject.SetActive(true);
            if(SoundManager.GetInstance().isEffectOpen())
            {
                bgImg.GetComponent<AudioSource>().Play();
            }
            par1.Play();
            parFrame.GetChild(0).GetComponent<ParticleSystem>().Play();
            parFrame.GetChild(1).GetComponent<ParticleSystem>().Play();
            parFrame.GetChild(2).GetComponent<ParticleSystem>().Play();
            parFrame.GetChild(3).GetComponent<ParticleSystem>().Play();
            parFrame.GetChild(4).GetComponent<ParticleSystem>().Play();
            parFrame.GetChild(5).GetComponent<ParticleSystem>().Play();
        });
    }

    #endregion

    #region Button Methods
    public void OnClickUpgrade()
    {
        // When coins are short, this panel closes and the coin shop prompt opens. Otherwise the
        // Waiting window holds the screen until OnEquipUpgrade pops it.
        if (UserData.GetInstance().GetCoin() < levelData.coin_to_next)
        {
            UIManager.Instance.PopWindow();
            UIManager.Instance.PushWindow(UIWindowName.GotoCoinShop, false, true, null);
        }
        else
        {
            UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
            BaseAllSceneSingleton<HttpNetWork>.GetInstance().UpgradeEquip(cateData.id, OnEquipUpgrade);
        }
    }

    public void OnClickClose()
    {
        UIManager.Instance.PopWindow();
    }

    #endregion

    #region Net Methods  
    public void OnEquipUpgrade(NetResponse data)
    {
        // Every branch first pops the Waiting window pushed in OnClickUpgrade. On error, Retry
        // runs OnClickUpgrade again, which checks the coins again, and Cancel has no action.
        if (data.IsError)
        {
            UIManager.Instance.PopWindow();
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
            {
                TipsDoubleButtonWindow wd = (TipsDoubleButtonWindow)win;
                wd.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                wd.OnClickLeftButton = () =>
                {
                    OnClickUpgrade();
                };
                wd.OnClickRightButton = null;
            });
        }
        else
        {
            UIManager.Instance.PopWindow();
            // The reply is read first as NetBaseData only for its code. Only the exact string
            // "200" counts as success; any other code shows data.Error in a one-button tip with no
            // callback.
            var tmp_data = JsonUtility.FromJson<NetBaseData>(data.Data);
            
            if(tmp_data.code != "200")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (win) =>
                {
                    TipsSingleButtonWindow wd = (TipsSingleButtonWindow)win;
                    wd.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Continue"));
                    wd.OnClickButton = null;
                });
            }
            else
            {
                EquipCondom condom = JsonUtility.FromJson<EquipCondom>(data.Data);
                // On success, the server's coin total replaces the local one. GameData is upgraded
                // before the messages go out, so listeners see the new level. Consume then plays
                // the 1.5 s drain.
                long coin = condom.data.current_coin;
                UserData.GetInstance().SetCoin(coin, true);
                GameData.GetInstance().UpgradeArrow(cateData.id);
                UnsafeMsgCenter.Instance.RunListener("Msg_UpgradeArrow", null);
                UnsafeMsgCenter.Instance.RunListener("Msg_UpgradeEquip", cateData.id);
                Consume(1.5f);
            }
        }
    }


    #endregion
}
