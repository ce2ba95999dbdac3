/*
 * Shows three cards once the card info arrives. A waiting view stays up while a request goes out
 * by message. A completion message carrying false schedules another request half a second later;
 * true copies the first three card entries into the cards and shows them.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class EquipShopCardsPanel : MonoBehaviour
{
    [SerializeField]
    GameObject content;
    [SerializeField]
    GameObject waiting;
    [SerializeField]
    EquipShopSingleCard[] cards = new EquipShopSingleCard[3];
    bool started;
    void Awake()
    {
        UnsafeMsgCenter.Instance.Register("Msg_RequestCardInfoComplete", OnGetInfo);
    }
    void OnDestroy()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_RequestCardInfoComplete", OnGetInfo);
    }
    // Use this for initialization
    void Start()
    {
        // Start calls OnEnable itself because OnEnable's first run comes before Start, while
        // started is still false, and is skipped.
        started = true;
        OnEnable();
    }
    void OnEnable()
    {
        if (started)
        {
            content.SetActive(false);
            waiting.SetActive(true);
            RequestInfo();
        }
    }
    void RequestInfo()
    {
        // The request is sent only when logged in. Otherwise no reply comes and the waiting view
        // stays shown.
        if (HttpNetWork.isLogin)
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_RequestCardInfo", null);
        }
    }
    // Update is called once per frame
    void Update()
    {
    }
    void OnGetInfo(object data)
    {
        bool isComplete = (bool)data;
        if (!isComplete)
        {
            // Invoke calls the method by name, so renaming RequestInfo silently stops the retry.
            Invoke("RequestInfo", 0.5f);
        }
        else
        {
            // Reads indexes 0 to 2, so cardData must hold at least three entries.
            cards[0].data = UserData.GetInstance().cardData[0];
            cards[1].data = UserData.GetInstance().cardData[1];
            cards[2].data = UserData.GetInstance().cardData[2];
            cards[0].Init();
            cards[1].Init();
            cards[2].Init();
            content.SetActive(true);
            waiting.SetActive(false);
        }
    }
}
