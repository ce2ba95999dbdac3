/*
 * Keeps a Text showing the user's cash in step with two messages. Msg_CashUpdate rewrites the text
 * at once when its payload is true. Msg_CashStartChange passes the current cash and a duration to
 * NumberChange. Both handlers are registered in Awake and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class CashUpdater : MonoBehaviour
{
    Text cash;
    NumberChange change;

    public void Awake()
    {
        cash = GetComponent<Text>();
        change = GetComponent<NumberChange>();

        UnsafeMsgCenter.Instance.Register("Msg_CashUpdate", OnCashChange);
        UnsafeMsgCenter.Instance.Register("Msg_CashStartChange", OnCashStartChange);
    }

    public void OnDestroy()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_CashUpdate", OnCashChange);
        UnsafeMsgCenter.Instance.Remove("Msg_CashStartChange", OnCashStartChange);
    }

    // Use this for initialization
    void Start()
    {
        OnCashChange(true);
    }

    public void OnCashChange(object data)
    {
        // The payload must be a boxed bool, and a false payload leaves the text unchanged.
        bool isInit = (bool)data;
        if (isInit)
        {
            cash.text = string.Format("{0:N0}", UserData.GetInstance().GetCash());
        }
    }

    public void OnCashStartChange(object data)
    {
        // The payload must be a boxed float, or the cast throws.
        float dt = (float)data;
        change.Change((long)UserData.GetInstance().GetCash(), dt, string.Empty, null);
    }
}
