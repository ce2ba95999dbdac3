/*
 * Shows a PvP loss screen in which the opponent takes the pot. On start it logs a failed arena
 * progression to GameAnalytics, fills in the opponent's name, portrait and winnings, and pushes a
 * Waiting window. The entry animation slides the opponent panel over the player's own panel and
 * then pops in the back button. OnUpload handles a server reply by popping a window and showing a
 * tip on failure. OnClickBack returns to the Home view through a Loading window.
 */
using GameAnalyticsSDK;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PvpGiveupWindow : BaseWindow
{
    [SerializeField] RectTransform selfBg;
    [SerializeField] RectTransform oppBg;
    [SerializeField] RectTransform backTrans;
    [SerializeField] Text oppName;
    [SerializeField] Image oppHead;
    [SerializeField] Text selfCoin;
    [SerializeField] Text oppCoin;
    /// <summary>
    /// Set only when OnUpload gets a reply with success "true" and code "200".
    /// </summary>
    bool uploaded;

    public override void Awake()
    {
        base.Awake();
        // Shared counter raised once per Awake of this window; PvpRewardWindow raises the same
        // counter.
        GameShare.overTime++;
    }

    public override void Start()
    {
        base.Start();
        // The event id includes the entry, e.g. pvpEntry 3 gives "arena_3".
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, "arena_" + OneVsOneGameConfig.pvpEntry);
        Init();
        // Pushed after Init, so the labels are already filled; OnUpload calls PopWindow when a
        // reply arrives.
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
    }

    void Update()
    {

    }

    public override void OnEnter()
    {
        // Interaction stays off from here until OnDidEnter, so taps during the entry animation are
        // ignored.
        canvasGroup.interactable = false;
    }

    public override IEnumerator EnterAnimatoion()
    {
        // The back button starts at zero scale so the last step can pop it in.
        backTrans.localScale = Vector3.zero;
        // Moving the opponent panel last makes it draw over the self panel while it slides in.
        oppBg.SetAsLastSibling();
        yield return new WaitForSeconds(0.6f);
        oppBg.DOAnchorPosX(0, 1f).SetEase(Ease.Linear);
        // The slide and this fade both last one second, so waiting on the fade also waits out the
        // slide.
        yield return selfBg.GetComponent<CanvasGroup>().DOFade(0, 1f).SetEase(Ease.Linear).WaitForCompletion();
        backTrans.gameObject.SetActive(true);
        // OutBack overshoots past 1 before settling, which gives the pop-in effect.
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
        UIManager.Instance.RemoveWindow(WindowName);
    }

    public override void OnBack()
    {
    }

    public void OnClickPack()
    {
        UIManager.Instance.PushWindow(UIWindowName.QuickOpen, false);
    }

    public void OnClickBack()
    {
        UIManager.Instance.PopWindow(true);
        // This window is popped first. The Menu prefab is then built in the Loading window's
        // callback under the current scene, where false keeps its local layout, and sent to the
        // Home view.
        UIManager.Instance.PushWindow(UIWindowName.Loading, false, true, (win) =>
        {
            ManagerScene.CurSceneController = Instantiate(Resources.Load("prefab/gamelogic/Menu")) as GameObject;
            ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene, false);
            ManagerScene.CurSceneController.GetComponent<Menu>().GoToView = UIWindowName.Home;
        });
    }

    private void Init()
    {
        oppName.text = OneVsOneGameConfig.resData.data.opp_info.name;
        // The opponent is shown taking both entry fees: fee 500 shows "1,000", since N0 adds group
        // separators and drops decimals. The self side stays blank.
        oppCoin.text = string.Format("{0:N0}", OneVsOneGameConfig.curEntry.fee * 2);
        selfCoin.text = string.Empty;
        if (OneVsOneGameConfig.player2Tex != null)
        {
            // The sprite spans the whole texture with a centred pivot, and white removes any tint.
            // Without a texture, the prefab's own portrait is kept.
            oppHead.sprite = Sprite.Create(OneVsOneGameConfig.player2Tex, new Rect(0, 0,
                OneVsOneGameConfig.player2Tex.width, OneVsOneGameConfig.player2Tex.height), new Vector2(0.5f, 0.5f));
            oppHead.color = Color.white;
        }
    }

    public void OnUpload(NetResponse data)
    {
        // A transport error and a reply with success not "true" or code not "200" both pop a
        // window and show a one-button tip whose button has no extra action.
        if (data.IsError)
        {
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, win =>
            {
                var tips = (TipsSingleButtonWindow)win;
                tips.SetTipInfo("Upload result failed!", "Continue");
                tips.OnClickButton = null;
            });
        }
        else
        {
            UIManager.Instance.PopWindow(true);
            var info = JsonUtility.FromJson<NetBaseData>(data.Data);
            if (info.success != "true" || info.code != "200")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, win =>
                {
                    var tips = (TipsSingleButtonWindow)win;
                    tips.SetTipInfo(data.Error, "Continue");
                    tips.OnClickButton = null;
                });
            }
            else
            {
                uploaded = true;
            }
        }
    }

}
