/*
 * Shows a popup announcing an amount of coins or cash, flies currency icons from a spawn point to
 * the destination for that type, and closes itself once they land. The opener must set AnimType
 * and AddNum before Start, which reads both. OnDidEnter starts the flight through StartAdd.
 * Arrival is reported back through the message center: the first arrival starts the particles and
 * forwards the amount as a start-change message. Once all icons have arrived, the window stops its
 * effects and looping sound and pops itself, and OnDidExit then posts Msg_RewardAnimOver.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AddCurrencyWindow : BaseWindow
{
    /// <summary>
    /// The coin and cash sprites are used for the flying icons; the two Bg sprites below are used
    /// for the static icon next to the amount.
    /// </summary>
    [SerializeField] private Sprite coinSprite = null;
    [SerializeField] private Sprite cashSprite = null;
    [SerializeField] private Sprite coinBgSprite = null;
    [SerializeField] private Sprite cashBgSprite = null;
    [SerializeField] private Text currency = null;
    [SerializeField] private UICoinAnimation anim = null;
    [SerializeField] private Image icon = null;
    [SerializeField] private RectTransform frame = null;
    public Transform SpawnPos = null;
    public Transform DstPosCoin = null;
    public Transform DstPosCash = null;
    [SerializeField] private AudioClip coinSound = null;
    [SerializeField] private AudioClip cashSound = null;

    [SerializeField] private AudioSource source = null;
    public ParticleSystem coinPar = null;
    public ParticleSystem cashPar = null;
    [SerializeField] private RectTransform rotateBg = null;
    [SerializeField] private Image bg = null;

    /// <summary>
    /// AnimType chooses between coin and cash for the icon, the flight destination, the sound, the
    /// particle system and the outgoing change message.
    /// </summary>
    public CurrencyAnimType AnimType { get; set; }
    public int AddNum { get; set; }
    public override void Awake()
    {
        base.Awake();
        // The handlers are registered in Awake so they are live before StartAdd can run, and they
        // are removed again in OnDidExit.
        UnsafeMsgCenter.Instance.Register("Msg_FirstArrive", OnFirstArrive);
        UnsafeMsgCenter.Instance.Register("Msg_AllArrive", OnAllArrive);
    }

    public override void Start()
    {
        base.Start();
        // N0 gives group separators and no decimals, so 12500 shows as "12,500" under a culture
        // that uses commas.
        currency.text = string.Format("{0:N0}", AddNum);
        if(AnimType == CurrencyAnimType.Coin)
            icon.sprite = coinBgSprite;
        else
            icon.sprite = cashBgSprite;
    }

    void Update()
    {
    }

    #region override

    public override void OnEnter()
    {
        // Posts the PLAY_EFFECT message as the window opens; input stays off until the enter
        // animation has finished.
        MicData data = new MicData("wheel_get_normal", false);
        UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", data);
        canvasGroup.interactable = false;
    }

    public override IEnumerator EnterAnimatoion()
    {
        canvasGroup.alpha = 0;
        // The frame starts 300 units below its resting place and slides up over 0.4s while the
        // canvas fades in over 0.3s; the coroutine waits only on the slide, which is the longer of
        // the two.
        frame.anchoredPosition = new Vector2(0, -300f);
        canvasGroup.DOFade(1, 0.3f).SetEase(Ease.InSine);
        yield return frame.DOAnchorPosY(0f, 0.4f).SetEase(Ease.OutSine).WaitForCompletion();
    }

    public override void OnDidEnter()
    {
        canvasGroup.interactable = true;
        // The flight starts only after the entrance animation, so the icons leave from a frame
        // that is already in place.
        StartAdd();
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
        UnsafeMsgCenter.Instance.Remove("Msg_FirstArrive", OnFirstArrive);
        UnsafeMsgCenter.Instance.Remove("Msg_AllArrive", OnAllArrive);
        UIManager.Instance.RemoveWindow(WindowName);
        UnsafeMsgCenter.Instance.RunListener("Msg_RewardAnimOver", null);
    }

    public override void OnBack()
    {
    }

    #endregion

    /// <summary>
    /// Passes both vectors to anim.Animate unchanged, for either type. The sound is set to loop and
    /// is stopped only in OnAllArrive; it starts only when effects are switched on.
    /// </summary>
    public void StartAdd()
    {
        if (AnimType == CurrencyAnimType.Coin)
        {
            anim.Animate(coinSprite, SpawnPos.position, DstPosCoin.position, new Vector2(90, 90), new Vector2(70, 70));
            if (SoundManager.GetInstance().isEffectOpen())
            {
                source.clip = coinSound;
                source.loop = true;
                source.Play();
            }
        }
        else
        {
            anim.Animate(cashSprite, SpawnPos.position, DstPosCash.position, new Vector2(90, 90), new Vector2(70, 70));
            if (SoundManager.GetInstance().isEffectOpen())
            {
                source.clip = cashSound;
                source.loop = true;
                source.Play();
            }
        }
    }

    public void OnFirstArrive(object data)
    {
        // The arrival payload must be a boxed float, or this cast throws.
        float num = (float)data;
        
        if (AnimType == CurrencyAnimType.Coin)
        {
           
            coinPar.gameObject.SetActive(true);
            coinPar.Play();
            // The payload is forwarded exactly as it was received.
            UnsafeMsgCenter.Instance.RunListener("Msg_CoinStartChange", data);
        }
        else
        {
          
            cashPar.gameObject.SetActive(true);
            cashPar.Play();
            UnsafeMsgCenter.Instance.RunListener("Msg_CashStartChange", data);
        }
    }

    public void OnAllArrive(object data)
    {
        // Both particle systems are stopped and hidden whatever the type, because either one may
        // have been started.
        coinPar.Stop();
        cashPar.Stop();
        coinPar.gameObject.SetActive(false);
        cashPar.gameObject.SetActive(false);
        source.Stop();
        // The window closes when the icons arrive rather than on user input; OnBack does nothing.
        UIManager.Instance.PopWindow(true);
    }
}
