/*
 * Lists the player's challenge history. Awake shows the waiting indicator, registers for
 * Msg_ChallengeCareerComplete and broadcasts Msg_ChallengeCareer. When the completion message
 * carries true, the summary counts from UserData challengeData are written and record cells are
 * built; when it carries false, the request is repeated one second later. The listener is removed
 * in OnDidExit, alongside the fade-in, fade-out and input-blocking steps of the window lifecycle.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeRecordWindow : BaseWindow
{
    [SerializeField]
    private GameObject cellPrefab;
    [SerializeField]
    private GameObject waiting;
    [SerializeField]
    private GameObject empty;
    [SerializeField]
    private RectTransform root;
    [SerializeField]
    private Text total;
    [SerializeField]
    private Text win;
    [SerializeField]
    private Text lose;
    [SerializeField]
    private Text draw;

    public override void Awake()
    {
        base.Awake();
        waiting.SetActive(true);
        // Registered before RequestCareer, so a completion sent during the broadcast itself still
        // reaches OnCareerComplete.
        UnsafeMsgCenter.Instance.Register("Msg_ChallengeCareerComplete", OnCareerComplete);        
        RequestCareer();
    }

    private void RequestCareer()
    {
        UnsafeMsgCenter.Instance.RunListener("Msg_ChallengeCareer", null);
    }

    public override void Start()
    {
        base.Start();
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
        UnsafeMsgCenter.Instance.Remove("Msg_ChallengeCareerComplete", OnCareerComplete);        
        UIManager.Instance.RemoveWindow(WindowName);
    }

    public override void OnBack()
    {
        if (canvasGroup.interactable)
        {
            OnClickClose();
        }
    }

    /// <summary>
    /// Labels come from localisation terms, and the win, lose and drawn values are shown exactly as
    /// stored; no rate is computed here.
    /// </summary>
    private void Init()
    {                
        total.text = LocalizationManager.GetTermTranslation("c_Total Games") + ": " + UserData.GetInstance().challengeData.data.total;
        win.text = LocalizationManager.GetTermTranslation("c_win_rate") + ": " + UserData.GetInstance().challengeData.data.win;
        lose.text = LocalizationManager.GetTermTranslation("c_false_rate") + ": " + UserData.GetInstance().challengeData.data.lose;
        draw.text = LocalizationManager.GetTermTranslation("c-draw_rate") + ": " + UserData.GetInstance().challengeData.data.drawn;
    }

    /// <summary>
    /// Creates one cell per record under root and gives each its ChallengeRecord. It yields a frame
    /// whenever i % 4 == 0, so 10 records are built in four batches of 1, 4, 4 and 1 cells. The
    /// empty marker is shown only when there are no records.
    /// </summary>
    private IEnumerator CreateCells()
    {
        int sz = UserData.GetInstance().challengeData.data.info.Length;
        empty.SetActive(sz <= 0);
        List<ChallengeRecord> datas = UserData.GetInstance().challengeData.data.info.ToList();        
        for (int i = 0;i < sz;i++)
        {
            GameObject go = GameObject.Instantiate<GameObject>(cellPrefab);
            go.transform.SetParent(root, false);
            go.SetActive(true);
            go.GetComponent<ChallengeCareerCell>().record = datas[i];
            if (i % 4 == 0)
            {
                yield return null;
            }
        }
    }

    public void OnClickClose()
    {
        // Stops CreateCells so that no further cells are added while the window closes.
        StopAllCoroutines();
        UIManager.Instance.PopWindow();
    }

    private void OnCareerComplete(object data)
    {
        bool ret = (bool)data;
        if (ret)
        {
            waiting.SetActive(false);
            Init();
            StartCoroutine(CreateCells());
        }
        else
        {
            // Repeats the request by method name after one second, and the waiting indicator stays
            // on in the meantime.
            Invoke("RequestCareer", 1);
        }
    }
}
