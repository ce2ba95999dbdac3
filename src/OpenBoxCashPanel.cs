/*
 * Shows a cash reward card and rolls the balance up to the player's current cash. Start calls
 * Refresh, which sets the texts and 0.7 s later calls Anim; a Msg_CardFlyAway broadcast plays the
 * exit clip and destroys the panel once.
 */
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;


public class OpenBoxCashPanel : MonoBehaviour
{
    [SerializeField]
    private Text nameTxt;   
    [SerializeField]
    private Text numTxt;
    [SerializeField]
    private Text totalTxt;

    private bool flyAway = false;

    public OpenBoxOneCard data { get; set; }

    private void Awake()
    {
        // Paired with the Remove in OnDestroy so no handler outlives the panel.
        UnsafeMsgCenter.Instance.Register("Msg_CardFlyAway", OnFly);
    }

    void OnDestroy()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_CardFlyAway", OnFly);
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
        nameTxt.text = LocalizationManager.GetTermTranslation("CASH");
        // Starts from the current cash less this card's count, so with cash 1,500 and count 200 it
        // shows 1,300 before Anim counts it to 1,500.
        totalTxt.text = string.Format("{0:N0}", UserData.GetInstance().GetCash()-data.count);
        Sequence delay = DOTween.Sequence();
        delay.AppendInterval(0.7f);
        delay.AppendCallback(() => {
            Anim();
        });

    }

    public void Anim()
    {
        totalTxt.GetComponent<NumberChange>().Change(UserData.GetInstance().GetCash(), 2, string.Empty, null);
    }

    public void FlyAway()
    {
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
