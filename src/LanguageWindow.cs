/*
 * Lets the player pick the game language. Eleven toggles map by index to the lowercase names in
 * languages, and Awake turns on the one matching I2 Localization's current language. Picking a
 * toggle only records the choice in lan and plays a click sound. OnClickOk applies lan to
 * LocalizationManager, saves it in PlayerPrefs under "language", closes the window and sends
 * Msg_UploadLanguage. Closing or pressing back leaves the language unchanged.
 */
using DG.Tweening;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/*
 * 语言选择界面
 */

public class LanguageWindow : BaseWindow
{
    /// <summary>
    /// Must line up index for index with countries; each name is compared against CurrentLanguage
    /// after lowercasing.
    /// </summary>
    List<string> languages = new List<string>()
    {
        "chinese","chinese (traditional)","english","french","german","italian","japanese","korean","portuguese","spanish","turkish"
    };
    /// <summary>
    /// Needs at least 11 toggles, because Awake indexes 0 through 10 directly.
    /// </summary>
    [SerializeField]
    List<Toggle> countries;
    /// <summary>
    /// Pending choice. It starts as the current language in lowercase, so pressing OK without
    /// picking re-applies that name.
    /// </summary>
    string lan;

    public override void Awake()
    {
        base.Awake();

        countries[0].onValueChanged.AddListener(OnToggleOn0);
        countries[1].onValueChanged.AddListener(OnToggleOn1);
        countries[2].onValueChanged.AddListener(OnToggleOn2);
        countries[3].onValueChanged.AddListener(OnToggleOn3);
        countries[4].onValueChanged.AddListener(OnToggleOn4);
        countries[5].onValueChanged.AddListener(OnToggleOn5);
        countries[6].onValueChanged.AddListener(OnToggleOn6);
        countries[7].onValueChanged.AddListener(OnToggleOn7);
        countries[8].onValueChanged.AddListener(OnToggleOn8);
        countries[9].onValueChanged.AddListener(OnToggleOn9);
        countries[10].onValueChanged.AddListener(OnToggleOn10);

        string language = I2.Loc.LocalizationManager.CurrentLanguage.ToLower();
        lan = language;

        for (int i = 0; i < languages.Count; i++)
        {
            // If no name matches, no toggle is turned on and lan keeps the current language.
            if (language == languages[i])
            {
                // Listeners are already attached, so this also runs OnToggleOnN, which plays the
                // click sound and sets lan to the same name.
                countries[i].isOn = true;
                break;
            }
        }
    }

    void PlayEff()
    {
        // Plays the AudioSource on this object only when sound effects are enabled.
        if (SoundManager.GetInstance().isEffectOpen())
            GetComponent<AudioSource>().Play();
    }

    void OnToggleOn0(bool b)
    {
        // The off event is ignored, so only the newly selected toggle updates lan.
        if (b)
        {
            PlayEff();
            lan = languages[0];
        }
    }

    void OnToggleOn1(bool b)
    {
        if (b)
        {
            PlayEff();
            lan = languages[1];
        }
    }

    void OnToggleOn2(bool b)
    {
        if (b)
        {
            PlayEff();
            lan = languages[2];
        }
    }

    void OnToggleOn3(bool b)
    {
        if (b)
        {
            PlayEff();
            lan = languages[3];
        }
    }

    void OnToggleOn4(bool b)
    {
        if (b)
        {
            PlayEff();
            lan = languages[4];
        }
    }

    void OnToggleOn5(bool b)
    {
        if (b)
        {
            PlayEff();
            lan = languages[5];
        }
    }

    void OnToggleOn6(bool b)
    {
        if (b)
        {
            PlayEff();
            lan = languages[6];
        }
    }

    void OnToggleOn7(bool b)
    {
        if (b)
        {
            PlayEff();
            lan = languages[7];
        }
    }

    void OnToggleOn8(bool b)
    {
        if (b)
        {
            PlayEff();
            lan = languages[8];
        }
    }

    void OnToggleOn9(bool b)
    {
        if (b)
        {
            PlayEff();
            lan = languages[9];
        }
    }

    void OnToggleOn10(bool b)
    {
        if (b)
        {
            PlayEff();
            lan = languages[10];
        }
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
        yield return canvasGroup.DOFade(1, 0.3f).SetEase(Ease.InOutQuad).WaitForCompletion();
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
        yield return canvasGroup.DOFade(0, 0.3f).SetEase(Ease.InOutQuad).WaitForCompletion();
    }

    public override void OnDidExit()
    {
        UIManager.Instance.RemoveWindow(WindowName);
    }

    public override void OnBack()
    {
        // Back closes the window only while it accepts input, that is, not during its enter or
        // exit animation.
        if (canvasGroup.interactable)
            OnClickClose();
    }

    public void OnClickClose()
    {
        UIManager.Instance.PopWindow(true);
    }

    public void OnClickOk()
    {
        // lan is in lowercase, such as "english", and is passed on unchanged.
        LocalizationManager.CurrentLanguage = lan;
        PlayerPrefs.SetString("language", lan);

        //关闭界面
        UIManager.Instance.PopWindow(true);

        UnsafeMsgCenter.Instance.RunListener("Msg_UploadLanguage", null);
    }
}
