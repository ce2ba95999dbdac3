/*
 * Shows one owned sight's level, stats, experience and upgrade price, and upgrades it through the
 * server. Start looks up the current level row, the next one (the same row at max level) and the
 * owned item, then Init draws everything. ShowExp decides whether the up arrow shows, and a
 * delayed callback reveals the upgrade button only when it does. OnClickUpgrade either sends the
 * player to the coin shop or sends the request. A good reply updates coins and game data, then
 * Consume drains the experience bar, steps both level rows forward and calls Fresh to redraw with
 * the new numbers.
 */
using System.Collections;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window for leveling one owned sight (aim speed and zoom), as UpgradeBowWindow does for bows.
/// </summary>
public class UpgradeSightWindow : BaseWindow {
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
    /// Must be assigned before Start runs; its id keys the level lookup, the owned-item table and
    /// the upgrade request.
    /// </summary>
    public Category cateData { get; set; }
    /// <summary>
    /// Read again from OwnItemDic in Consume, so ShowExp sees the entry as it stands after the
    /// upgrade.
    /// </summary>
    private OwnItem item;
    private SightLevel levelData;
    /// <summary>
    /// Equal to levelData at max level (exp_to_next 0); otherwise the row whose id is one higher.
    /// </summary>
    private SightLevel nextLevelData;

    public override void Start() {
        base.Start();
        levelData = GameData.GetInstance().GetSightLevel(cateData.id);
        // An exp_to_next of 0 marks the last level, so there is no id + 1 row to look up; reusing
        // the current row keeps nextLevelData set.
        if(levelData.exp_to_next == 0) {
            nextLevelData = levelData;
        } else {
            nextLevelData = GameData.GetInstance().SightLevelDic[levelData.id + 1];
        }
        item = GameData.GetInstance().OwnItemDic[cateData.id];
        // Bars start empty so Init's tweens fill them up from zero.
        progressBar1.fillAmount = 0;
        progressBar2.fillAmount = 0;
        Init();
    }

    public override void OnEnter() {
        // Input stays off from OnEnter until OnDidEnter, that is, through the fade-in.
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
        // After removing itself, asks the manager to apply the exclusive/coexisting rule again to
        // the windows left under it.
        UIManager.Instance.RemoveWindow(WindowName);
        UIManager.Instance.CheckWindowTypeAndPR();
    }

    public override void OnBack() {
        // Back is ignored while input is off: during either fade or while this window is paused.
        if(canvasGroup.interactable) {
            OnClickClose();
        }
    }

    private void Init() {
        // Quality picks the frame: Normal green, Rare blue, Epic yellow, and every other value
        // red.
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
        // The level number is the id with its first three digits dropped and leading zeros parsed
        // away, so an id of 301012 shows 12; the id needs more than three digits or this throws.
        level.text = int.Parse(levelData.id.ToString().Substring(3)).ToString();
        itemIcon.sprite = Resources.Load<Sprite>(string.Format("icon/{0}", cateData.id));
        // N0 adds group separators, so 12500 shows as 12,500 in an English culture; the price
        // turns red while the player's coins are below it.
        price.text = string.Format("{0:N0}", levelData.coin_to_next);
        if(UserData.GetInstance().GetCoin() < levelData.coin_to_next) {
            price.color = Color.red;
        } else {
            price.color = Color.white;
        }
        progress1.text = string.Format("{0:F2}", levelData.aim_speed_show);
        progress2.text = string.Format("{0:F2}", levelData.zoom_show);
        // Bars fill to the stat over a fixed scale, aim speed over 150 and zoom over 110, so an
        // aim speed of 75 fills half the bar.
        progressBar1.DOFillAmount((float)(levelData.aim_speed_show / 150.0), 0.3f).SetEase(Ease.Linear);
        progressBar2.DOFillAmount((float)(levelData.zoom_show / 110.0), 0.3f).SetEase(Ease.Linear);
        // ShowExp must run before the callback below, since that callback reads the up arrow
        // ShowExp has just set.
        ShowExp(0.3f);
        Sequence seq = DOTween.Sequence();
        // The 0.4 s wait lets the 0.3 s tweens finish before the upgrade button can appear, and it
        // appears only when experience is full.
        seq.AppendInterval(0.4f);
        seq.AppendCallback(() => {
            if(upArrow.activeSelf) {
                upgrade.SetActive(true);
            }
        });
    }

    /// <summary>
    /// Redraws after an upgrade without resetting the bars, so they tween from the old values to
    /// the new ones.
    /// </summary>
    private void Fresh() {
        level.text = int.Parse(levelData.id.ToString().Substring(3)).ToString();
        price.text = string.Format("{0:N0}", levelData.coin_to_next);
        if(UserData.GetInstance().GetCoin() < levelData.coin_to_next) {
            price.color = Color.red;
        } else {
            price.color = Color.white;
        }
        progress1.text = string.Format("{0:F2}", levelData.aim_speed_show);
        progress2.text = string.Format("{0:F2}", levelData.zoom_show);
        progressBar1.DOFillAmount((float)(levelData.aim_speed_show / 150.0), 0.5f).SetEase(Ease.Linear);
        Sequence seq = DOTween.Sequence();
        // Zoom waits 0.8 s, then plays its sound (when effects are on) and particles and fills
        // over 0.5 s, ending at 1.3 s; the button check at 1.4 s comes after it.
        seq.AppendInterval(0.8f);
        seq.AppendCallback(() => {
            if(SoundManager.GetInstance().isEffectOpen()) {
                progressBar2.GetComponent<AudioSource>().Play();
            }
            par2.gameObject.SetActive(true);
            par2.Play();
        });
        seq.Append(progressBar2.DOFillAmount((float)(levelData.zoom_show / 110.0), 0.5f).SetEase(Ease.Linear));
        ShowExp(0.5f);
        Sequence seq1 = DOTween.Sequence();
        seq1.AppendInterval(1.4f);
        seq1.AppendCallback(() => {
            if(upArrow.activeSelf) {
                upgrade.SetActive(true);
            }
        });
    }

    /// <summary>
    /// The arrow, light and upgrade button go off first, so the button stays hidden while the
    /// animation runs.
    /// </summary>
    private void Consume(float duration) {
        upArrow.SetActive(false);
        upLight.SetActive(false);
        upgrade.SetActive(false);
        SoundManager.GetInstance().PlayEffect("bar_reduce", 1f, false);
        expProgress.DOFillAmount(0, duration).SetEase(Ease.Linear);
        // Counts the text from the old requirement down to 0 over the same duration as the bar,
        // keeping the old requirement as the suffix.
        expTxt.GetComponent<NumberChange>().Change(levelData.exp_to_next, 0, duration, string.Format("/{0}", levelData.exp_to_next), null);
        // Read again after GameData.UpgradeSight has run in OnEquipUpgrade, so the ShowExp in
        // Fresh uses the item's current experience.
        item = GameData.GetInstance().OwnItemDic[cateData.id];
        // Steps both rows one level forward, choosing the next row the same way Start does.
        levelData = nextLevelData;
        if(levelData.exp_to_next == 0) {
            nextLevelData = levelData;
        } else {
            nextLevelData = GameData.GetInstance().SightLevelDic[levelData.id + 1];
        }
        Sequence seq = DOTween.Sequence();
        // Fresh and the particles start 0.1 s after the drain ends.
        seq.AppendInterval(duration + 0.1f);
        seq.AppendCallback(() => {
            Fresh();
            par1.gameObject.SetActive(true);
            parFrame.gameObject.SetActive(true);
            par1.Play();
            if(SoundManager.GetInstance().isEffectOpen()) {
                bgImg.GetComponent<AudioSource>().Play();
            }
            // parFrame needs at least six children, each with a ParticleSystem, or GetChild
            // throws.
            parFrame.GetChild(0).GetComponent<ParticleSystem>().Play();
            parFrame.GetChild(1).GetComponent<ParticleSystem>().Play();
            parFrame.GetChild(2).GetComponent<ParticleSystem>().Play();
            parFrame.GetChild(3).GetComponent<ParticleSystem>().Play();
            parFrame.GetChild(4).GetComponent<ParticleSystem>().Play();
            parFrame.GetChild(5).GetComponent<ParticleSystem>().Play();
        });
    }

    public void OnClickUpgrade() {
        // Coins are checked locally first; when they fall short, this window closes and the
        // coin-shop prompt opens in its place.
        if(UserData.GetInstance().GetCoin() < levelData.coin_to_next) {
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.GotoCoinShop, false, true, null);
        } else {
            // The Waiting window stays on top until OnEquipUpgrade pops it.
            UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
            HttpNetWork.GetInstance().UpgradeEquip(cateData.id, OnEquipUpgrade);
        }
    }

    public void OnClickClose() {
        UIManager.Instance.PopWindow(true);
    }

    public void OnEquipUpgrade(NetResponse data) {
        // Both branches first pop the Waiting window pushed in OnClickUpgrade.
        if(data.IsError) {
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false,
                        (win) => {
                            TipsDoubleButtonWindow wind = (TipsDoubleButtonWindow)win;
                            wind.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                            // Retry calls OnClickUpgrade again, which checks coins and pushes
                            // Waiting again; Cancel has no handler.
                            wind.OnClickLeftButton = () => { OnClickUpgrade(); };
                            wind.OnClickRightButton = null;
                        });

        } else {
            UIManager.Instance.PopWindow(true);
            NetBaseData bas = JsonUtility.FromJson<NetBaseData>(data.Data);
            // A reply without a transport error can still carry a code other than "200"; that path
            // shows a single-button tip and sets no coins or levels.
            if(bas.code != "200") {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false,
                           (win) => {
                               TipsSingleButtonWindow wind = (TipsSingleButtonWindow)win;
                               wind.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Continue"));
                               wind.OnClickButton = null;
                           });
            } else {
                EquipCondom con = JsonUtility.FromJson<EquipCondom>(data.Data);
                var coin = con.data.current_coin;
                // The server's coin total replaces the local one; true redraws the coin text at
                // once.
                UserData.GetInstance().SetCoin(coin, true);
                GameData.GetInstance().UpgradeSight(cateData.id);
                UnsafeMsgCenter.Instance.RunListener("Msg_UpgradeSight", null);
                UnsafeMsgCenter.Instance.RunListener("Msg_UpgradeEquip", cateData.id);
                // 1.5 s is the drain time; Fresh follows at 1.6 s.
                Consume(1.5f);
            }
        }
    }

    /// <summary>
    /// The experience bar, its text and the stat gains of the next level; at max level only "MAX".
    /// </summary>
    void ShowExp(float time)
    {
        // At max level the bar drains, the text reads MAX and no gains are shown.
        if(levelData.exp_to_next == 0) {
            expProgress.DOFillAmount(0, time);
            expTxt.text = LocalizationManager.GetTermTranslation("MAX");
            upArrow.SetActive(false);
            upLight.SetActive(false);
            add1.text = string.Empty;
            add2.text = string.Empty;
        } else {
            int cur = item.exp;
            // Experience past the requirement is clamped: 150 of 100 fills the bar fully, reads
            // 100/100 and lights the up arrow.
            float progress = (float)cur / levelData.exp_to_next;
            progress = Mathf.Clamp01(progress);
            expProgress.DOFillAmount(progress, time);
            if(cur < levelData.exp_to_next) {
                expTxt.text = string.Format("{0}/{1}", cur, levelData.exp_to_next);
                upArrow.SetActive(false);
                upLight.SetActive(false);
            } else {
                expTxt.text = string.Format("{0}/{1}", levelData.exp_to_next, levelData.exp_to_next);
                upArrow.SetActive(true);
                upLight.SetActive(true);
            }
            // Gains are next minus current with two decimals, so zoom going from 12.50 to 13.75
            // shows +1.25.
            add1.text = "+" + string.Format("{0:F2}", nextLevelData.aim_speed_show - levelData.aim_speed_show);
            add2.text = "+" + string.Format("{0:F2}", nextLevelData.zoom_show - levelData.zoom_show);
        }
    }
}
