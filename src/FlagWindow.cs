/*
 * Lets the player pick a nation flag and submit it to the server, using either a free change or
 * cash. Start collects a SingleFlag from each child of root. EnterAnimatoion calls Init after a
 * short delay to preselect the player's current nation and show its sprite. ClickFlag updates the
 * selection, the field nation and the choose button. OnClickChoose and OnClickSureWindowContinue
 * send nation through CountryReplace, and OnChangeNation handles the reply: it retries, reports
 * errors or applies the returned cash, coin and nation data. HideClose switches the window into a
 * mode with no close button, no back action and a scene load on exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class FlagWindow : BaseWindow
{
    [SerializeField]
    RectTransform root;
    [SerializeField]
    Image flag;
    [SerializeField]
    Button btnChoose;
    [SerializeField]
    GameObject btnClose;
    /// <summary>
    /// Filled once in Start in child order; ClickFlag and Init both scan it by nation code.
    /// </summary>
    List<SingleFlag> flags = new List<SingleFlag>();
    /// <summary>
    /// Code sent to CountryReplace; set by Init and ClickFlag, and a "TW" pick in ClickFlag is
    /// stored here as "TPE".
    /// </summary>
    string nation;

    /// <summary>
    /// Read in Start, so it has to be set before Start runs for the close button to be hidden;
    /// OnBack and OnDidExit also branch on it.
    /// </summary>
    [HideInInspector]
    public bool HideClose;
    /// <summary>
    /// Counts automatic resends in OnChangeNation; reset to 0 on a non-error reply and when the
    /// retry limit is reached.
    /// </summary>
    int tryTime;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
        int ct = root.childCount;
        for (int i = 0; i < ct; i++)
        {
            flags.Add(root.GetChild(i).GetComponent<SingleFlag>());
        }

        if (HideClose)
        {
            btnClose.SetActive(false);
        }
    }


    void Update()
    {

    }

    #region State
    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }

    public override IEnumerator EnterAnimatoion()
    {
        canvasGroup.alpha = 0;

        // Init runs while alpha is 0, after 0.1 s, so the preselected flag and sprite are in place
        // before the fade-in starts.
        yield return new WaitForSeconds(0.1f);

        Init();
        yield return canvasGroup.DOFade(1.0f, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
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
        // In HideClose mode the exit goes on into the guide game: the menu is closed, all windows
        // are cleared, Loading is pushed, and a new guide prefab becomes CurSceneController,
        // parented to CurScene with its world position kept.
        if (HideClose)
        {
            UnsafeMsgCenter.Instance.RunListener("CLOSE_MENU", null);
            UIManager.Instance.PopWindow(true);
			UIManager.Instance.ClearAllWindow();
            UIManager.Instance.PushWindow(UIWindowName.Loading, false, true, null);
            ManagerScene.CurSceneController = GameObject.Instantiate(Resources.Load("prefab/gamelogic/guideGame")) as GameObject;
            ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene, true);
        }
    }

    public override void OnBack()
    {
        // Back is ignored in HideClose mode, matching the hidden close button.
        if (!HideClose)
        {
            UIManager.Instance.PopWindow(true);
        }
    }
    #endregion


    #region Action
    public void OnClickClose()
    {
        UIManager.Instance.PopWindow(true);
    }

    public void OnClickChoose()
    {
        // A free change skips the confirmation step; with none left, the ChangeNationSure window
        // is shown and its continue button is wired to OnClickSureWindowContinue.
        if (UserData.GetInstance().FreeNationCount > 0)
        {
            UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
            HttpNetWork.GetInstance().CountryReplace(nation, OnChangeNation);
        }
        else
        {
            UIManager.Instance.PushWindow(UIWindowName.ChangeNationSure, false, false, (win) =>
            {
                ChangeNationSureWindow winscript = (ChangeNationSureWindow)win;
                winscript.OnClickContinueButton = OnClickSureWindowContinue;
            });
        }
    }

    public void OnClickSureWindowContinue()
    {
        // Cash is checked against ChangeNationCost only here; when cash is short, the confirmation
        // window is popped and the home screen is told to show the shop on its cash page.
        if (UserData.GetInstance().GetCash() >= UserData.GetInstance().ChangeNationCost)
        {
            UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false, null);
            HttpNetWork.GetInstance().CountryReplace(nation, OnChangeNation);
        }
        else
        {
            UIManager.Instance.PopWindow(true);
            CoinShopWindow.gotoPage = ShopPageEnum.Cash;
            UnsafeMsgCenter.Instance.RunListener("Msg_HomeShowPage", HomePageEnum.Shop);
        }
    }
    #endregion

    public void ClickFlag(SingleFlag flag)
    {
        // Selects the clicked flag and unselects every other one; if flag is not in the list, all
        // are unselected and nation keeps its previous value.
        int count = flags.Count;
        for (int i = 0; i < count; i++)
        {
            if (flag == flags[i])
            {
                flag.Select();
                nation = flag.nation;
            }
            else
            {
                flags[i].UnSelect();
            }
        }

        // The comparison uses the code before the "TW" to "TPE" remapping below, so picking the
        // player's current nation disables the choose button.
        if (nation != UserData.GetInstance().GetNation())
        {
            btnChoose.interactable = true;
        }
        else
        {
            btnChoose.interactable = false;
        }

        if (nation == "TW") {
            nation = "TPE";
        }

        // "TPE" loads its own sprite only when the system language is Chinese or
        // ChineseSimplified; in any other language the "TW" sprite is shown, while nation stays
        // "TPE".
        if (nation == "TPE") {
            if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified) {
                this.flag.sprite = Resources.Load<Sprite>("game_flag/" + nation);
            } else {
                this.flag.sprite = Resources.Load<Sprite>("game_flag/TW");
            }
        } else {
            this.flag.sprite = Resources.Load<Sprite>("game_flag/" + nation);
        }

        this.flag.gameObject.SetActive(true);
    }

    void Init()
    {
        int count = flags.Count;
        // This local shadows the field until the end of Init; with no saved nation, the device
        // country from SDKManager is used and the button is enabled.
        string nation = UserData.GetInstance().GetNation();
        if (GameUtil.IsNullOrEmpty(nation))
        {
            nation = SDKManager.GetCountry();
            btnChoose.interactable = true;
        }
        else
        {
            btnChoose.interactable = false;
        }
        for (int i = 0; i < count; i++)
        {
            if (nation == flags[i].nation)
            {
                flags[i].Select();
            }
            else
            {
                flags[i].UnSelect();
            }
        }
        flag.gameObject.SetActive(true);
        // The "AC" fallback comes after the selection loop, so when both sources are empty no flag
        // is selected, but the "AC" sprite is shown and "AC" becomes the field value.
        if (GameUtil.IsNullOrEmpty(nation))
        {
            nation = "AC";
        }

        Sprite sp = null;
        if (nation == "TPE") {
            if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified) {
                sp = Resources.Load<Sprite>("game_flag/" + nation);
            } else {
                sp = Resources.Load<Sprite>("game_flag/TW");
            }
        } else {
            sp = Resources.Load<Sprite>("game_flag/" + nation);
        }

        // A code with no sprite under game_flag also falls back to the "AC" sprite, but the field
        // keeps the unmatched code.
        if (sp == null)
        {
            sp = Resources.Load<Sprite>("game_flag/AC");
        }
        this.flag.sprite = sp;
        this.nation = nation;
    }

    public void OnClickLogin()
    {
        UnsafeMsgCenter.Instance.RunListener("Msg_ReLogin", null);
    }

    public void OnChangeNation(NetResponse data)
    {
        if (data.IsError)
        {         
            // With the connection lost, the top window is replaced by a single-button tip whose
            // button sends Msg_ReLogin; any other error resends the same request.
            if (!HttpNetWork.isConnect)
            {
                UIManager.Instance.PopWindow(true);
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (win) =>
                {
                    TipsSingleButtonWindow script = (TipsSingleButtonWindow)win;
                    script.SetTipInfo("Lose connection,please login!", "Continue");
                    script.OnClickButton = OnClickLogin;
                });
            }
            else
            {
                // Resends until tryTime reaches NetRetryLimite: with a limit of 3, three resends
                // follow the first failure, and the fourth failure shows the Retry/Cancel tip,
                // where Retry runs OnClickChoose again.
                if (tryTime < ProjectConst.NetRetryLimite)
                {
                    tryTime = tryTime + 1;
                    HttpNetWork.GetInstance().CountryReplace(nation, OnChangeNation);
                }
                else
                {
                    tryTime = 0;
                    UIManager.Instance.PopWindow(true);
                    UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
                    {
                        TipsDoubleButtonWindow script = (TipsDoubleButtonWindow)win;
                        script.SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Retry"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
                        script.OnClickLeftButton = OnClickChoose;
                        script.OnClickRightButton = null;
                    });
                }
            }


        }
        else
        {
            tryTime = 0;
            // On a code 200 reply this pop and the one at the end both run; any other code pops
            // only once and shows data.Error in a tip.
            UIManager.Instance.PopWindow(true);
            NetBaseData data1 = JsonUtility.FromJson<NetBaseData>(data.Data);
            if (data1.code != "200")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (win) =>
                {
                    TipsSingleButtonWindow script = (TipsSingleButtonWindow)win;
                    script.SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Continue"));
                    script.OnClickButton = null;
                });
            }
            else
            {
                MicData mic = new MicData("reset_success", false);
                UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", mic);
                // The reply is parsed a second time as NationCondom to read the new balances,
                // nation, free change count and change cost into UserData.
                NationData newData = JsonUtility.FromJson<NationCondom>(data.Data).data;
                UserData.GetInstance().SetCash(newData.cash, true);
                UserData.GetInstance().SetCoin(newData.coin, true);
                UserData.GetInstance().SetNation(newData.country.name);
                UserData.GetInstance().FreeNationCount = newData.country.count;
                UserData.GetInstance().ChangeNationCost = newData.country.cost;
                UIManager.Instance.PopWindow(true);
            }
        }
    }
}
