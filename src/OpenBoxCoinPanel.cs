/*
 * Shows a coin reward card with a flying-coin effect and a rolling balance. Start calls Refresh,
 * which sets the texts to the coins less this card's count and after 0.7 s launches coin sprites
 * from SpawnPos to DstPosCoin. The count-up and its sound wait for a Msg_FirstArrive broadcast,
 * which calls Anim; Msg_CardFlyAway stops the sound, hides the coin effect and destroys the panel
 * once.
 */
using System.Collections.Generic;
using DG.Tweening;
using DigitalRuby.SoundManagerNamespace;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;


public class OpenBoxCoinPanel : MonoBehaviour
{
    [SerializeField]
    private Text nameTxt;   
    [SerializeField]
    private Text numTxt;
    [SerializeField]
    private Text totalTxt;
    [SerializeField]
    private AudioSource source;
    [SerializeField]
    private UICoinAnimation anim;
    [SerializeField]
    private Sprite coinSprite;
    [SerializeField]
    private Transform SpawnPos;
    [SerializeField]
    private Transform DstPosCoin;

    private bool flyAway = false;

    public OpenBoxOneCard data { get; set; }

    private void Awake()
    {
        UnsafeMsgCenter.Instance.Register("Msg_CardFlyAway", OnFly);
        // Anim is driven by this message rather than by a timer, so the total only rolls when the
        // message is sent.
        UnsafeMsgCenter.Instance.Register("Msg_FirstArrive", Anim);
    }

    void OnDestroy()
    {
        // Sound is stopped here as well as in FlyAway, so it ends however the panel is destroyed.
        source.Stop();
        UnsafeMsgCenter.Instance.Remove("Msg_CardFlyAway", OnFly);
        UnsafeMsgCenter.Instance.Remove("Msg_FirstArrive", Anim);
    }

    // Use this for initialization
    void Start()
    {
        Refresh();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Refresh()
    {
        numTxt.text = data.count.ToString();
        nameTxt.text = LocalizationManager.GetTermTranslation("coins");
        totalTxt.text = string.Format("{0:N0}", UserData.GetInstance().GetCoin()-data.count);
        Sequence delay = DOTween.Sequence();
        delay.AppendInterval(0.7f);
        delay.AppendCallback(() => {
            anim.Animate(coinSprite, SpawnPos.position, DstPosCoin.position, new Vector2(90, 90), new Vector2(70, 70));
        });

    }

    public void Anim(object data)
    {
        totalTxt.GetComponent<NumberChange>().Change(UserData.GetInstance().GetCoin(), 2, string.Empty, null);
        // The sound plays only while sound effects are enabled in SoundManager; the number rolls
        // either way.
        if (SoundManager.GetInstance().isEffectOpen())
        {
            source.Play();
        }
    }

    public void FlyAway()
    {
        source.Stop();
        if (anim != null)
        {
            anim.gameObject.SetActive(false);
        }
        GetComponent<Animator>().Play("EquipFlyAway_anim");
        Sequence delay = DOTween.Sequence();
        delay.AppendInterval(0.2f);
        delay.AppendCallback(() => {
            Destroy(gameObject);
        });
    }

    void OnFly(object data)
    {
        if (flyAway)
        {
            return;
        }
        flyAway = true;
        FlyAway();
    }
}
