/*
 * Shows the upgrade panel for one owned bow. Start looks up the current level row, the next level
 * row and the owned item for cateData.id, then Init fills the labels and animates the bars. An
 * upgrade tap either sends the player to the coin shop or sends a network request. A successful
 * reply updates the coin balance and game data and notifies listeners. Consume then drains the exp
 * bar and moves to the next level row, and after a delay Fresh redraws the panel with particles
 * and sounds. The lifecycle overrides switch canvasGroup interactivity on and off around fade-in
 * and fade-out tweens.
 */
using System.Collections;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeBowWindow : BaseWindow {
    [SerializeField] private Text price;
    [SerializeField] private Image progressBar1;
    [SerializeField] private Image progressBar2;
    [SerializeField] private Text progress1;
    [SerializeField] private Text progress2;
    [SerializeField] private Text add1;
    [SerializeField] private Text add2;
    [SerializeField] private Text itemName;
    public ParticleSystem par1;
    public ParticleSystem par2;
    public Transform parFrame;
    [SerializeField] GameObject upgrade;
    [SerializeField] Text level;
    [SerializeField] Text expTxt;
    [SerializeField] Image expProgress;
    [SerializeField] GameObject upArrow;
    [SerializeField] GameObject upLight;
    [SerializeField] Image itemIcon;
    [SerializeField] Image bgImg;
    [SerializeField] Sprite green;
    [SerializeField] Sprite blue;
    [SerializeField] Sprite yellow;
    [SerializeField] Sprite red;
    /// <summary>
    /// Must be assigned before Start runs, because Start and every later method read its id,
    /// quality or name.
    /// </summary>
    public Category cateData { get; set; }
    /// <summary>
    /// item is the owned entry, levelData the current level row, and nextLevelData the row after
    /// it, or the same row at max level (exp_to_next == 0).
    /// </summary>
    private OwnItem item;
    private BowLevel levelData;
    private BowLevel nextLevelData;

    public override void Awake() {
        base.Awake();
    }

    public override void Start() {
        base.Start();
        levelData = GameData.GetInstance().GetBowLevel(cateData.id);
        if(levelData.exp_to_next == 0) {
            nextLevelData = levelData;
        } else {
            // The next level row is found at the current numeric id plus one, so this relies on
            // consecutive ids for a bow's levels.
            nextLevelData = GameData.GetInstance().BowLevelDic[levelData.id + 1];
        }
        item = GameData.GetInstance().OwnItemDic[cateData.id];
        // Both bars start empty so Init's fill tweens animate up from zero.
        progressBar1.fillAmount = 0;
        progressBar2.fillAmount = 0;
        Init();
    }

    private void Update() {
        
    }

    public override void OnEnter() {
        // Input stays off while the window fades in and is turned back on in OnDidEnter.
        canvasGroup.interactable = false;
    }

    public override IEnumerator EnterAnimatoion() {
        canvasGroup.alpha = 0;
        yield return canvasGroup.DOFade(1, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
    }

    public override void OnDidEnter() {
        canvasGroup.interactable = true;
    }

    public override void OnPause() {
        canvasGroup.interactable = false;
    }

    public override void OnResume() {
        canvasGroup.interactable = true;
    }

    public override void OnExit() {
        canvasGroup.interactable = false;
    }

    public override IEnumerator ExitAnimatoion() {
        yield return canvasGroup.DOFade(0, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
    }

    public override void OnDidExit() {
        UIManager.Instance.RemoveWindow(WindowName);
        UIManager.Instance.CheckWindowTypeAndPR();
    }

    public override void OnBack() {
        // Back is ignored while the window is not interactable, such as during its transitions or
        // while paused under another window.
        if(canvasGroup.interactable) {
            OnClickClose();
        }
    }

    private void Init() {
        // Any quality other than Normal, Rare or Epic gets the red background.
        if(cateData.quality == EquipQuality.Normal) {
            bgImg.sprite = green;
        } else if(cateData.quality == EquipQuality.Rare) {
            bgImg.sprite = blue;
        } else if (cateData.quality == EquipQuality.Epic) {
            bgImg.sprite = yellow;
        } else {
            bgImg.sprite = red;
        }
        itemName.text = LocalizationManager.GetTermTranslation(cateData.name);
        // The level shown is the id's decimal digits after the first three, parsed so leading
        // zeros drop; e.g. id 100012 gives "012" and then "12".
        level.text = int.Parse(levelData.id.ToString().Substring(3)).ToString();
        itemIcon.sprite = Resources.Load<Sprite>(string.Format("icon/{0}", cateData.id));
        price.text = string.Format("{0:N0}", levelData.coin_to_next);
        // A red price marks a level the player cannot afford; OnClickUpgrade uses the same
        // comparison.
        if(UserData.GetInstance().GetCoin() < levelData.coin_to_next) {
            price.color = Color.red;
        } else {
            price.color = Color.white;
        }
        progress1.text = string.Format("{0:F2}", levelData.controllability_show);
        progress2.text = string.Format("{0:F2}", levelData.pull_speed_show);
        // Fill is the stat divided by a fixed maximum, 330 here and 290 for the second bar; e.g. a
        // controllability_show of 165 fills half the bar.
        progressBar1.DOFillAmount((float)(levelData.controllability_show / 330.0), 0.3f).SetEase(Ease.Linear);
        progressBar2.DOFillAmount((float)(levelData.pull_speed_show / 290.0), 0.3f).SetEase(Ease.Linear);
        // At max level there is nothing to gain, so the exp bar empties, the arrow and light hide
        // and no stat gains are shown.
        if(levelData.exp_to_next == 0) {
            expProgress.DOFillAmount(0, 0.3f);
            expTxt.text = LocalizationManager.GetTermTranslation("MAX");
            upArrow.SetActive(false);
            upLight.SetActive(false);
            add1.text = string.Empty;
            add2.text = string.Empty;
        } else {
            int cur = item.exp;
            // E.g. exp 30 of 120 fills 0.25; exp above the requirement clamps to 1, and the text
            // below caps the shown value at the requirement.
            float progress = (float)cur / levelData.exp_to_next;
            progress = Mathf.Clamp01(progress);
            expProgress.DOFillAmount(progress, 0.3f);
            // The arrow and light appear only once exp reaches the requirement, which is what
            // later reveals the upgrade control.
            if(cur < levelData.exp_to_next) {
                expTxt.text = string.Format("{0}/{1}", cur, levelData.exp_to_next);
                upArrow.SetActive(false);
                upLight.SetActive(false);
            } else {
                expTxt.text = string.Format("{0}/{1}", levelData.exp_to_next, levelData.exp_to_next);
                upArrow.SetActive(true);
                upLight.SetActive(true);
            }
            // The gain is next level minus current level; e.g. 150.00 to 162.50 shows "+12.50".
            add1.text = "+" + string.Format("{0:F2}", nextLevelData.controllability_show - levelData.controllability_show);
            add2.text = "+" + string.Format("{0:F2}", nextLevelData.pull_speed_show - levelData.pull_speed_show);
        }
        // The upgrade control is revealed 0.4 s later, and only if the arrow is still active at
        // that moment.
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(0.4f);
        seq.AppendCallback(() => {
            if(upArrow.activeSelf) {
                upgrade.SetActive(true);
            }
        });
    }

    /// <summary>
    /// Redraws the panel after Consume has already advanced levelData. Unlike Init, it does not
    /// touch the background, name or icon, and it staggers the second stat bar behind a sound and
    /// particle burst.
    /// </summary>
    private void Fresh() {
        level.text = int.Parse(levelData.id.ToString().Substring(3)).ToString();
        price.text = string.Format("{0:N0}", levelData.coin_to_next);
        if(UserData.GetInstance().GetCoin() < levelData.coin_to_next) {
            price.color = Color.red;
        } else {
            price.color = Color.white;
        }
        progress1.text = string.Format("{0:F2}", levelData.controllability_show);
        progress2.text = string.Format("{0:F2}", levelData.pull_speed_show);
        progressBar1.DOFillAmount((float)(levelData.controllability_show / 330.0), 0.5f).SetEase(Ease.Linear);
        // The pull-speed bar waits 0.8 s, so it fills only after the controllability bar's 0.5 s
        // fill has finished.
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(0.8f);
        seq.AppendCallback(() => {
            if(SoundManager.GetInstance().isEffectOpen()) {
                progressBar2.GetComponent<AudioSource>().Play();
            }
            par2.gameObject.SetActive(true);
            par2.Play();
        });
        seq.Append(progressBar2.DOFillAmount((float)(levelData.pull_speed_show / 290.0), 0.5f).SetEase(Ease.Linear));
        if(levelData.exp_to_next == 0) {
            expProgress.DOFillAmount(0, 0.5f);
            expTxt.text = LocalizationManager.GetTermTranslation("MAX");
            upArrow.SetActive(false);
            upLight.SetActive(false);
            add1.text = string.Empty;
            add2.text = string.Empty;
        } else {
            int cur = item.exp;
            float progress = (float)cur / levelData.exp_to_next;
            progress = Mathf.Clamp01(progress);
            expProgress.DOFillAmount(progress, 0.5f);
            if(cur < levelData.exp_to_next) {
                expTxt.text = string.Format("{0}/{1}", cur, levelData.exp_to_next);
                upArrow.SetActive(false);
                upLight.SetActive(false);
            } else {
                expTxt.text = string.Format("{0}/{1}", levelData.exp_to_next, levelData.exp_to_next);
                upArrow.SetActive(true);
                upLight.SetActive(true);
            }
            add1.text = "+" + string.Format("{0:F2}", nextLevelData.controllability_show - levelData.controllability_show);
            add2.text = "+" + string.Format("{0:F2}", nextLevelData.pull_speed_show - levelData.pull_speed_show);
        }
        // The 1.4 s delay waits past the pull-speed fill, which ends at 0.8 + 0.5 = 1.3 s.
        Sequence seq1 = DOTween.Sequence();
        seq1.AppendInterval(1.4f);
        seq1.AppendCallback(() => {
            if(upArrow.activeSelf) {
                upgrade.SetActive(true);
            }
        });
    }

    /// <summary>
    /// Runs after a successful upgrade. It hides the upgrade controls so they cannot be tapped
    /// again, then drains the exp bar and counts the text down from the old requirement to 0 over
    /// duration.
    /// </summary>
    private void Consume(float duration) {
        upArrow.SetActive(false);
        upLight.SetActive(false);
        upgrade.SetActive(false);
        SoundManager.GetInstance().PlayEffect("bar_reduce", 1f, false);
        expProgress.DOFillAmount(0, duration).SetEase(Ease.Linear);
        // This reads the old level's exp_to_next, so it must run before levelData is replaced
        // below.
        expTxt.GetComponent<NumberChange>().Change(levelData.exp_to_next, 0, duration, string.Format("/{0}", levelData.exp_to_next), null);
        // The item is fetched again so that Fresh reads the exp stored after GameData.UpgradeBow.
        item = GameData.GetInstance().OwnItemDic[cateData.id];
        // Advances one level and works out the new next row the same way Start does.
        levelData = nextLevelData;
        if(levelData.exp_to_next == 0) {
            nextLevelData = levelData;
        } else {
            nextLevelData = GameData.GetInstance().BowLevelDic[levelData.id + 1];
        }
        Sequence seq = DOTween.Sequence();
        // Fresh runs 0.1 s after the drain ends; with the 1.5 s used by OnEquipUpgrade, that is at
        // 1.6 s.
        seq.AppendInterval(duration + 0.1f);
        seq.AppendCallback(() => {
            Fresh();
            par1.gameObject.SetActive(true);
            parFrame.gameObject.SetActive(true);
            par1.Play();
            if(SoundManager.GetInstance().isEffectOpen()) {
                bgImg.GetComponent<AudioSource>().Play();
            }
            // parFrame needs at least six children, each holding a ParticleSystem.
            parFrame.GetChild(0).GetComponent<ParticleSystem>().Play();
            parFrame.GetChild(1).GetComponent<ParticleSystem>().Play();
            parFrame.GetChild(2).GetComponent<ParticleSystem>().Play();
            parFrame.GetChild(3).GetComponent<ParticleSystem>().Play();
            parFrame.GetChild(4).GetComponent<ParticleSystem>().Play();
            parFrame.GetChild(5).GetComponent<ParticleSystem>().Play();
        });
    }

    public void OnClickUpgrade() {
        // Without enough coin, this window closes and the coin shop opens instead of a request
        // being sent.
        if(UserData.GetInstance().GetCoin() < levelData.coin_to_next) {
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.GotoCoinShop, false, true, null);
        } else {
            // The waiting window stays on top until the reply arrives; both branches of
            // OnEquipUpgrade pop it first.
            UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
            HttpNetWork.GetInstance().UpgradeEquip(cateData.id, OnEquipUpgrade);
        }
    }

    public void OnClickClose() {
        UIManager.Instance.PopWindow(true);
    }

    public void OnEquipUpgrade(NetResponse data) {
        // On a transport error, a two-button tip appears whose left button calls OnClickUpgrade
        // again, repeating the coin check.
        if(data.IsError) {
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false,
                        (win) => {
                            TipsDoubleButtonWindow wind = (TipsDoubleButtonWindow)win;
                            wind.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                            wind.OnClickLeftButton = () => { OnClickUpgrade(); };
                            wind.OnClickRightButton = null;
                        });

        } else {
            UIManager.Instance.PopWindow(true);
            NetBaseData bas = JsonUtility.FromJson<NetBaseData>(data.Data);
            // The server status is compared as the string "200"; any other code shows a
            // single-button tip.
            if(bas.code != "200") {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false,
                           (win) => {
                               TipsSingleButtonWindow wind = (TipsSingleButtonWindow)win;
                               wind.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Continue"));
                               wind.OnClickButton = null;
                           });
            } else {
                // The same payload is parsed a second time to read the new coin balance, which
                // replaces the local balance.
                EquipCondom con = JsonUtility.FromJson<EquipCondom>(data.Data);
                var coin = con.data.current_coin;
                UserData.GetInstance().SetCoin(coin, true);
                GameData.GetInstance().UpgradeBow(cateData.id);
                // Local data is updated and listeners are notified before the animation starts, so
                // other screens see the new level at once.
                UnsafeMsgCenter.Instance.RunListener("Msg_UpgradeBow", null);
                UnsafeMsgCenter.Instance.RunListener("Msg_UpgradeEquip", cateData.id);
                Consume(1.5f);
            }
        }
    }
}
