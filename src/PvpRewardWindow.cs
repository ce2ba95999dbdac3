/*
 * Shows the PvP result screen after a finished match. Awake decides who won from the set counts,
 * and Init fills in the panels, the doubled-fee winnings and a reward card sprite chosen by box
 * quality. The entry animation slides the winner's panel over, and on a win also drops the reward
 * card in. It then shows the full-box banner and enables the pack button only when the box count
 * is at least 4. The pack button opens QuickOpenWindow, which broadcasts "Msg_EnableQuikOpen" to
 * re-enable it; this window registers that listener in Awake and removes it in OnDidExit.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class PvpRewardWindow : BaseWindow
{
    [SerializeField] RectTransform selfBg;
    [SerializeField] RectTransform oppBg;
    [SerializeField] RectTransform backTrans;
    [SerializeField] RectTransform cardTrans;
    [SerializeField] Image card;
    [SerializeField] Text oppName;
    [SerializeField] Image oppHead;
    [SerializeField] Text selfCoin;
    [SerializeField] Text oppCoin;
    [SerializeField] GameObject fullObj;
    [SerializeField] Button packBtn;
    [SerializeField] Sprite green;
    [SerializeField] Sprite blue;
    [SerializeField] Sprite yellow;
    [SerializeField] Sprite red;
    /// <summary>
    /// True only when player 1 won more sets; a tie such as 2 to 2 counts as a loss here.
    /// </summary>
    bool selfWin;

    public override void Awake()
    {
        base.Awake();
        GameShare.overTime++;
        if (OneVsOneGameConfig.Player1WonSet > OneVsOneGameConfig.Player2WonSet)
        {
            selfWin = true;
        }
        // Paired with Remove in OnDidExit so the listener does not outlive the window.
        UnsafeMsgCenter.Instance.Register("Msg_EnableQuikOpen", OnEnableQuik);
    }

    public override void Start()
    {
        base.Start();
        Init();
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
        backTrans.localScale = Vector3.zero;
        // On a win the code waits for the fade and then for the card drop. On a loss the slide and
        // fade are not awaited, so the steps below start at once.
        if (selfWin)
        {
            selfBg.SetAsLastSibling();
            selfBg.DOAnchorPosX(0, 1f).SetEase(Ease.Linear);
            yield return oppBg.GetComponent<CanvasGroup>().DOFade(0, 1f).SetEase(Ease.Linear).WaitForCompletion();
            yield return cardTrans.DOAnchorPosY(0, 0.4f).SetEase(Ease.OutExpo).WaitForCompletion();
        }
        else
        {
            oppBg.SetAsLastSibling();
            oppBg.DOAnchorPosX(0, 1f).SetEase(Ease.Linear);
            selfBg.GetComponent<CanvasGroup>().DOFade(0, 1f).SetEase(Ease.Linear);
        }

        // For example, box_count 4 or 5 shows the banner and enables packing, while 3 hides the
        // banner and disables packing.
        if (OneVsOneGameConfig.rewardData.box_count >= 4)
        {
            fullObj.SetActive(true);
            packBtn.interactable = true;
        }
        else
        {
            fullObj.SetActive(false);
            packBtn.interactable = false;
        }

        backTrans.gameObject.SetActive(true);
        yield return backTrans.DOScale(1, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();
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
        UnsafeMsgCenter.Instance.Remove("Msg_EnableQuikOpen", OnEnableQuik);
        UIManager.Instance.RemoveWindow(WindowName);
        UIManager.Instance.CheckWindowTypeAndPR();
    }

    public override void OnBack()
    {
        // Back is ignored while interaction is off, e.g. during the entry or exit animation or
        // while OnPause has it disabled.
        if (canvasGroup.interactable)
        {
            OnClickBack();
        }
    }

    public void OnClickPack()
    {
        // Disabled before pushing QuickOpen so it cannot be pressed twice; OnEnableQuik turns it
        // back on if that window is left without buying.
        packBtn.interactable = false;
        fullObj.SetActive(false);
        UIManager.Instance.PushWindow(UIWindowName.QuickOpen, false);
    }

    public void OnEnableQuik(object data)
    {
        // Runs when QuickOpenWindow broadcasts "Msg_EnableQuikOpen" after Giveup, Back or too
        // little cash.
        fullObj.SetActive(true);
        packBtn.interactable = true;
    }

    public void OnClickBack()
    {
        UIManager.Instance.PopWindow(true);
        UIManager.Instance.PushWindow(UIWindowName.Loading, false, true, (win) =>
        {
            ManagerScene.CurSceneController = Instantiate(Resources.Load("prefab/gamelogic/Menu")) as GameObject;
            ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene, false);
            ManagerScene.CurSceneController.GetComponent<Menu>().GoToView = UIWindowName.Home;
        });
    }

    private void Init()
    {
        // Starts hidden and disabled; EnterAnimatoion sets the real state after the panels move.
        fullObj.SetActive(false);
        packBtn.interactable = false;
        oppName.text = OneVsOneGameConfig.resData.data.opp_info.name;
        // The doubled fee goes on the winner's side, e.g. fee 200 shows "400" under self on a win
        // and under the opponent otherwise.
        if (selfWin)
        {
            selfCoin.text = string.Format("{0:N0}", OneVsOneGameConfig.curEntry.fee * 2);
            oppCoin.text = string.Empty;
        }
        else
        {
            oppCoin.text = string.Format("{0:N0}", OneVsOneGameConfig.curEntry.fee * 2);
            selfCoin.text = string.Empty;
        }
        if (OneVsOneGameConfig.player2Tex != null)
        {
            oppHead.sprite = Sprite.Create(OneVsOneGameConfig.player2Tex, new Rect(0, 0,
                OneVsOneGameConfig.player2Tex.width, OneVsOneGameConfig.player2Tex.height),
                new Vector2(0.5f, 0.5f));
            oppHead.color = Color.white;
        }

        // Quality 1 gives green, 2 blue and 3 yellow; any other value, including 0 or 4, falls
        // through to red.
        if(OneVsOneGameConfig.rewardData.box_quality == 1)
        {
            card.sprite = green;
        }
        else if (OneVsOneGameConfig.rewardData.box_quality == 2)
        {
            card.sprite = blue;
        }
        else if (OneVsOneGameConfig.rewardData.box_quality == 3)
        {
            card.sprite = yellow;
        }
        else
        {
            card.sprite = red;
        }
    }
}
