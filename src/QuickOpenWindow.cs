/*
 * Offers to open the current reward box at once for cash, showing the price from
 * rewardData.cost_cash. If the player cannot afford it, Continue sends them to the cash window.
 * Otherwise it shows Waiting and asks the server to open the box, and OnQuickOpen handles the
 * reply. Giving up, backing out or lacking cash broadcasts "Msg_EnableQuikOpen" so a listening
 * window can re-enable its pack button. On success, the server's cash and the coin and card
 * rewards are written into local user and game data before the OpenBox window shows them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;

public class QuickOpenWindow : BaseWindow
{
    [SerializeField] Text price;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
        // Plain ToString, so the price has no group separators, unlike the N0 amounts on the
        // result screens.
        price.text = OneVsOneGameConfig.rewardData.cost_cash.ToString();
    }

    void Update()
    {

    }

    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }

    public override IEnumerator EnterAnimatoion()
    {
        canvasGroup.alpha = 0f;
        // Alpha is reset to 0 first so the fade always starts from invisible.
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
        UIManager.Instance.RemoveWindow(WindowName);
    }

    public override void OnBack()
    {
        // Acts only after the entry fade is done and while no pause has disabled interaction.
        if (canvasGroup.interactable)
        {
            OnClickGiveup();
        }
    }

    public void OnClickGiveup()
    {
        // Broadcast before popping so the listener re-enables its pack button as this window
        // closes.
        UnsafeMsgCenter.Instance.RunListener("Msg_EnableQuikOpen", null);
        UIManager.Instance.PopWindow(true);
    }

    public void OnClickContinue()
    {
        // Equal cash is enough: with 50 cash and a cost of 50, the purchase goes ahead.
        if (UserData.GetInstance().GetCash() < OneVsOneGameConfig.rewardData.cost_cash)
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_EnableQuikOpen", null);
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.FloatCash);
        }
        else
        {
            UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
            // The Waiting window stays up until OnQuickOpen calls PopWindow.
            BaseAllSceneSingleton<HttpNetWork>.GetInstance().QuickOpenBox(OneVsOneGameConfig.rewardData.box_id, OneVsOneGameConfig.rewardData.cost_cash, OnQuickOpen);
        }
    }

    public void OnQuickOpen(NetResponse data)
    {
        if (data.IsError)
        {
            UIManager.Instance.PopWindow(true);
            // Retry calls OnClickContinue again, which checks cash again before resending; Cancel
            // has no extra action.
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (win) =>
            {
                var tips = (TipsDoubleButtonWindow)win;
                tips.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                tips.OnClickLeftButton = OnClickContinue;
                tips.OnClickRightButton = null;
            });
        }
        else
        {
            UIManager.Instance.PopWindow(true);
            var info = JsonUtility.FromJson<NetBaseData>(data.Data);
            if (info.code != "200")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, (win) =>
                {
                    var tips = (TipsSingleButtonWindow)win;
                    tips.SetTipInfo(data.Error, LocalizationManager.GetTermTranslation("Continue"));
                    tips.OnClickButton = null;
                });
            }
            else
            {
                UIManager.Instance.PopWindow(true);
                var boxData = JsonUtility.FromJson<OpenBoxCondom>(data.Data).data;
                // Cash is taken from the server reply as an absolute value, while coins are added
                // to the local total, e.g. 1200 coins plus a reward of 300 gives 1500.
                UserData.GetInstance().SetCash(boxData.current_cash, true);
                UserData.GetInstance().SetCoin(UserData.GetInstance().GetCoin() + boxData.reward.coin, true);
                // Each card entry adds its count to its item id, and an empty card list adds
                // nothing. The item table is refreshed once after the loop.
                for (int i = 0, count = boxData.reward.cards.Length; i < count; ++i)
                {
                    int id = boxData.reward.cards[i].id;
                    int num = boxData.reward.cards[i].count;
                    GameData.GetInstance().AddItem(id, num);
                }
                GameData.GetInstance().RefreshAndUpdateItemTable();
                UIManager.Instance.PushWindow(UIWindowName.OpenBox, false, false, (win) =>
                {
                    var openBox = (OpenBoxWindow)win;
                    openBox.box = GetLevelByQuality(OneVsOneGameConfig.rewardData.box_quality);
                    openBox.rewardData = boxData.reward;
                });
            }
        }
    }

    /// <summary>
    /// Maps quality 1 to Green, 2 to Blue, 3 to Red and 4 to Yellow; any other value gives Green.
    /// </summary>
    private BoxLevel GetLevelByQuality(int q)
    {
        if (q == 1)
        {
            return BoxLevel.Green;
        }
        else if (q == 2)
        {
            return BoxLevel.Blue;
        }
        else if (q == 3)
        {
            return BoxLevel.Red;
        }
        else if (q == 4)
        {
            return BoxLevel.Yellow;
        }
        return BoxLevel.Green;
    }
}
