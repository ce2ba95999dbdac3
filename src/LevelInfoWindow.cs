/*
 * Popup showing one level's number and three tasks. Level must be set before Start, which clears
 * MapWindow.GotoLevel and fills the texts from the level's LevelInfo. The LevelInfo comes from
 * LevelDic when GameShare.CurMode is 1 and from SuperLevelDic otherwise. OnClickPlay takes the
 * same entry as the game config, clears every window, shows loading and creates the SingleGame
 * scene object.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/*
 * 游戏关卡信息窗口
 */

public class LevelInfoWindow : BaseWindow
{
    public int Level { get; set; }

    public RectTransform Bg;

    [SerializeField] Text level;

    [SerializeField] Text task1;
    [SerializeField] Text task2;
    [SerializeField] Text task3;

    [SerializeField] Text task1Num;
    [SerializeField] Text task2Num;
    [SerializeField] Text task3Num;

    public CanvasGroup childPanelCanvas;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();

        MapWindow.GotoLevel = 0;

        Init();
    }


    void Update()
    {
    }

    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }

    /// <summary>
    /// The window fades in over 0.1 s while the background grows from 981×200 to 981×1018 with an
    /// overshoot ease. The child panel fades in only after the resize finishes.
    /// </summary>
    public override IEnumerator EnterAnimatoion()
    {
        childPanelCanvas.alpha = 0;
        Bg.sizeDelta = new Vector2(981, 200);
        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1, 0.1f).SetEase(Ease.InOutQuad);
        yield return Bg.DOSizeDelta(new Vector2(981, 1018), 0.2f).SetEase(Ease.OutBack).WaitForCompletion();
        yield return childPanelCanvas.DOFade(1, 0.1f).SetEase(Ease.InOutQuad).WaitForCompletion();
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

    /// <summary>
    /// Runs the entry steps in reverse: content fades out, the background shrinks back to 200 high,
    /// then the whole window fades.
    /// </summary>
    public override IEnumerator ExitAnimatoion()
    {
        yield return childPanelCanvas.DOFade(0, 0.1f).SetEase(Ease.InOutQuad).WaitForCompletion();
        yield return Bg.DOSizeDelta(new Vector2(981, 200), 0.2f).SetEase(Ease.InBack).WaitForCompletion();
        yield return canvasGroup.DOFade(0, 0.1f).SetEase(Ease.InOutQuad).WaitForCompletion();
    }

    public override void OnDidExit()
    {
        UIManager.Instance.RemoveWindow(WindowName);
    }

    public override void OnBack()
    {
        if (canvasGroup.interactable)
            OnClickClose();
    }

    public void OnClickClose()
    {
        UIManager.Instance.PopWindow(true);
    }

    void Init()
    {
        // Produces the translated "LEVEL" term, a space and the number, such as "LEVEL 5".
        level.text = I2.Loc.LocalizationManager.GetTermTranslation("LEVEL") + " " + Level.ToString();

        LevelInfo info = null;

        if (GameShare.CurMode == 1)
        {
            info = GameData.GetInstance().LevelDic[Level];
        }
        else
        {
            info = GameData.GetInstance().SuperLevelDic[Level];
        }

        // Task one always uses description type 1 with taskOneScore, while tasks two and three
        // take their type and target from the level.
        task1.text = GameData.GetInstance().GetTaskDesc(1);
        task1Num.text = info.taskOneScore.ToString();

        task2.text = GameData.GetInstance().GetTaskDesc(info.taskTwoType);
        task2Num.text = info.taskTwoNum.ToString();

        task3.text = GameData.GetInstance().GetTaskDesc(info.taskThreeType);
        task3Num.text = info.taskThreeNum.ToString();
    }

    public void OnClickPlay()
    {
        UnsafeMsgCenter.Instance.RunListener("CLOSE_MENU", null);

        if (GameShare.CurMode == 1)
        {
            // Must pick the same dictionary as Init so the game plays the level that was shown.
            SingleGameConfig.config = GameData.GetInstance().LevelDic[Level];
        }
        else
        {
            SingleGameConfig.config = GameData.GetInstance().SuperLevelDic[Level];
        }

        // This window is popped and all windows cleared before loading is pushed, so the loading
        // window is the only one left.
        UIManager.Instance.PopWindow(true);
        UIManager.Instance.ClearAllWindow();

        //显示加载条
        UIManager.Instance.PushWindow(UIWindowName.Loading, false, true, null);

        //创建游戏场景
        ManagerScene.CurSceneController = Instantiate(Resources.Load("prefab/gamelogic/SingleGame")) as GameObject;
        // Parented to ManagerScene.CurScene, keeping its world position.
        ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene, true);

        // The progression name is "level_" plus the number, such as "level_12".
        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "level_" + Level.ToString());
    }
}
