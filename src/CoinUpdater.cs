/*
 * Keeps a Text showing the user's coins in step with two messages. Msg_CoinUpdate rewrites the
 * text immediately when its payload is true. Msg_CoinStartChange hands the current coin count and
 * a duration to NumberChange. The handlers are registered in Awake and removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CoinUpdater : MonoBehaviour
{
    Text coin;
    NumberChange change;

    public void Awake()
    {
        coin = GetComponent<Text>();
        change = GetComponent<NumberChange>();

        UnsafeMsgCenter.Instance.Register("Msg_CoinUpdate", OnCoinChange);
        UnsafeMsgCenter.Instance.Register("Msg_CoinStartChange", OnCoinStartChange);
    }

    public void OnDestroy()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_CoinUpdate", OnCoinChange);
        UnsafeMsgCenter.Instance.Remove("Msg_CoinStartChange", OnCoinStartChange);
    }

    // Use this for initialization
    void Start()
    {
        OnCoinChange(true);
    }

    public void OnCoinChange(object data)
    {
        // The payload must be a boxed bool; false leaves the text as it was.
        bool isInit = (bool)data;
        if (isInit)
        {
            coin.text = string.Format("{0:N0}", UserData.GetInstance().GetCoin());
        }
    }

    public void OnCoinStartChange(object data)
    {
        // The payload must be a boxed float, or the cast throws.
        float dt = (float)data;
        change.Change(UserData.GetInstance().GetCoin(), dt, string.Empty, null);
    }
}
