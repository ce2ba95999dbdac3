/*
 * Shows the single-player loss screen. On creation it counts the loss and requests the fail sound
 * effect, then fills the score and three task rows from the single-game config. The lifecycle
 * overrides fade the window in and out over 0.3 seconds and keep its buttons disabled while a fade
 * runs. The window removes itself from the UI manager once its exit finishes. Retry pops the
 * window and broadcasts a retry message, while the menu button tears down every window and loads
 * the menu scene.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class SingleLoseWindow : BaseWindow
{
    [SerializeField] Text score;
    [SerializeField] Text task1;
    [SerializeField] Text task2;
    [SerializeField] Text task3;
    [SerializeField] Text task1Num;

    [SerializeField] Text task2Num;

    [SerializeField] Text task3Num;

    public override void Awake()
    {
        base.Awake();
        // Runs once for each loss window created, so the shared counter grows by one per loss
        // shown.
        GameShare.overTime++;
        MicData data = new MicData("fail", false);
        UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", data);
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
        // Buttons stay disabled from here until the fade-in ends in OnDidEnter.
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
        // Back only acts while the buttons are live, so it is ignored during the fade animations.
        if (canvasGroup.interactable == true)
            OnClickMenu();
    }

    public void OnClickRetry()
    {
        UIManager.Instance.PopWindow(true);
        UnsafeMsgCenter.Instance.RunListener("Msg_Retry", null);
    }

    public void OnClickMenu()
    {



        UnsafeMsgCenter.Instance.RunListener("CLOSE_SINGLE", null);
        // Every window is cleared before the background and loading windows are pushed, so the new
        // stack starts with just these two.
        UIManager.Instance.ClearAllWindow();
        UIManager.Instance.PushWindow(UIWindowName.Bg, false, true);
        UIManager.Instance.PushWindow(UIWindowName.Loading, false, true, (win) =>
        {
            // Runs once the loading window is pushed. The menu prefab is created under the current
            // scene root and told to open the map view.
            ManagerScene.CurSceneController = UnityEngine.Object.Instantiate(Resources.Load("prefab/gamelogic/Menu")) as GameObject;
            ManagerScene.CurSceneController.transform.SetParent(ManagerScene.CurScene, false);
            ManagerScene.CurSceneController.GetComponent<Menu>().GoToView = UIWindowName.Map;
        });
    }

    private void Init()
    {
        score.text = SingleGameConfig.GetInstance().TotalBull.ToString();
        // Task one always uses description id 1, while tasks two and three take their description
        // ids from the config's task types.
        task1.text = GameData.GetInstance().GetTaskDesc(1);
        task1Num.text = SingleGameConfig.config.taskOneScore.ToString();

        task2.text = GameData.GetInstance().GetTaskDesc(SingleGameConfig.config.taskTwoType);
        task2Num.text = SingleGameConfig.config.taskTwoNum.ToString();

        task3.text = GameData.GetInstance().GetTaskDesc(SingleGameConfig.config.taskThreeType);
        task3Num.text = SingleGameConfig.config.taskThreeNum.ToString();
    }
}
