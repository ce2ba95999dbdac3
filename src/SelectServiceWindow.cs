/*
 * Lets the player pick which server base URL the game talks to and whether the static ForceEvent
 * flag is on, before moving on to the next window. Awake picks a platform-specific list of URLs,
 * and Start and the dropdown listener copy the selected entry into the static ip so other code can
 * read it after this window is gone. The toggle writes ForceEvent in the same way. OnClickEnter
 * closes this window and opens either the Health or the Login window, depending on the app
 * channel. The remaining overrides fade the window in and out and remove it once it has left.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine.UI;

public class SelectServiceWindow : BaseWindow
{
    /// <summary>
    /// Static, so the chosen base URL outlives this window. Start sets it to the shown dropdown
    /// option, and it follows later changes.
    /// </summary>
    public static string ip = "http://192.168.4.41/Archery/";

    /// <summary>
    /// Static like ip, so the choice survives this window. It is only written when the toggle
    /// changes and keeps its earlier value until then.
    /// </summary>
    public static bool ForceEvent = false;

    /// <summary>
    /// The dropdown index selects an entry here, so the dropdown must have no more options than
    /// this array has entries. Awake replaces these three entries before Start reads them.
    /// </summary>
    string[] ips = new string[]
    {
        "http://10.10.10.38:8088/Archery/",
        "http://test.gameserver.example/Archery/",
        "http://server.gameserver.example/Archery/",

    };

    public Dropdown btnDrop;

    public Toggle toggle;

    public override void Awake()
    {
        base.Awake();
        // Both lists have four entries in the same order. The Android list uses http for the
        // hosted servers, while every other platform uses https.
        if(Application.platform == RuntimePlatform.Android)
        ips = new string[]
        {
            "http://10.10.10.21:8002/Archery/",
            "http://test.gameserver.example/Archery/",
            "http://server.gameserver.example/Archery/",
            "http://ebtest.gameserver.example/Archery/",
        };

        else
        ips = new string[]
        {
            "http://10.10.10.21:8002/Archery/",
            "https://test.gameserver.example/Archery/",
            "https://server.gameserver.example/Archery/",
            "https://ebtest.gameserver.example/Archery/",
        };
    }

    public override void Start()
    {
        base.Start();
        // Reads the dropdown's current value once, so ip matches the shown option even if the
        // player never changes it.
        ip = ips[btnDrop.value];
        btnDrop.onValueChanged.AddListener(OnDropChange);
        toggle.onValueChanged.AddListener(OnToggleChange);
    }

    void OnDropChange(int v)
    {
        ip = ips[v];
    }

    void OnToggleChange(bool b)
    {
        ForceEvent = b;
    }

    public void OnClickEnter()
    {
        // Pops this window before pushing the next one, so the selection window does not stay on
        // the stack underneath.
        UIManager.Instance.PopWindow(true);
        if (GameData.GetInstance().GetChannel() == AppChannel.LORROFEN)
        {
            UIManager.Instance.PushWindow(UIWindowName.Health, false, true);
        }
        else
        {
            UIManager.Instance.PushWindow(UIWindowName.Login, false, true);
        }
    }

    void Update()
    {
    }

    public override void OnEnter()
    {
        // Input stays off from OnEnter until OnDidEnter, which keeps the fade-in from taking
        // clicks.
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
        // Once the exit fade is done, the window is removed from UIManager by its WindowName.
        UIManager.Instance.RemoveWindow(WindowName);
    }

    public override void OnBack()
    {
    }
}
