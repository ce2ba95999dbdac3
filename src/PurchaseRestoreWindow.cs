/*
 * Sends stored purchase records to the server for verification one at a time, and plays currency
 * animations for each one that succeeds. Awake copies the saved records and starts at the last
 * one; Start sends it, and OnCashSuccess handles the reply. Processing then moves on either
 * directly through RestoreNext or through the animation chain in OnAnimOver0. Each record that
 * finishes or is dropped is removed, and the remaining list is written back to a per-user file.
 * When none remain the window pops itself, and OnDidExit broadcasts Msg_RestoreClose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using DG.Tweening;
using I2.Loc;

public class PurchaseRestoreWindow : BaseWindow {

    /// <summary>
    /// Working copy of the saved records, processed from the end toward index 0.
    /// </summary>
    List<PurchaseRecord> records = new List<PurchaseRecord>();

    float count = 0;

    int restoreIndex = 0;

    bool isRestoring = false;

    /// <summary>
    /// level is the animation step that has just played, and limit is the step after which the
    /// record is done: 3 for packs, 1 otherwise.
    /// </summary>
    int level = 0;

    int limit = 1;

    float limite = 1.5f;

    public override void Awake()
    {
        base.Awake();
        records.AddRange(UserData.GetInstance().purchaseRecordList.list);
        // Starts at the last record; with 3 records the order is index 2, 1, 0.
        restoreIndex = records.Count - 1;
        // Registered here and removed in OnDestroy, so the window hears animation ends for as long
        // as the object exists.
        UnsafeMsgCenter.Instance.Register("Msg_RewardAnimOver", OnAnimOver0);
    }

    private void OnDestroy()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_RewardAnimOver", OnAnimOver0);
    }

    // Use this for initialization
    public override void Start()
    {
        base.Start();
        Restore(restoreIndex);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public override void OnEnter()
    {
        canvasGroup.interactable = false;
    }

    public override IEnumerator EnterAnimatoion()
    {
        canvasGroup.alpha = 1;
        yield break;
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
        yield break;
    }

    public override void OnDidExit()
    {
        UIManager.Instance.RemoveWindow(this.WindowName);
        UnsafeMsgCenter.Instance.RunListener("Msg_RestoreClose",null);
    }

    /// <summary>
    /// Back does nothing in this window.
    /// </summary>
    public override void OnBack()
    {

    }

    void Restore(int index)
    {
        restoreIndex = index;
        // Marks a restore as running so that OnAnimOver0 reacts to animation ends.
        isRestoring = true;
        // Sends the stored purchase JSON again, and OnCashSuccess receives the reply.
        HttpNetWork.GetInstance().BuyCash(records[restoreIndex].json, OnCashSuccess, string.Empty);
    }

    void RestoreNext()
    {
        // Removing the current index leaves every lower index in place, so stepping to index - 1
        // afterwards stays valid.
        records.RemoveAt(restoreIndex);
        UserData.GetInstance().purchaseRecordList.list = records.ToArray();
        string json = JsonUtility.ToJson(UserData.GetInstance().purchaseRecordList);
        // Writes the shorter list to purchase_<user_id>.txt under the persistent data path after
        // each record, before the next request starts.
        File.WriteAllText(Application.persistentDataPath + "/purchase_" + UserData.GetInstance().user_id + ".txt", json);
        int t = restoreIndex - 1;
        if (t < 0)
        {
            // Index 0 was the last record: after 2, 1 and 0 the step gives -1 and the window
            // closes.
            RestoreOver();

        }
        else
        {
            Restore(t);
        }
    }
    void RestoreOver()
    {
        // The flag is cleared first, so animation ends that arrive after closing are ignored.
        isRestoring = false;
        UIManager.Instance.PopWindow();
    }

    void ReStoreAgain()
    {
        Restore(restoreIndex);
    }

    public void OnCashSuccess(NetResponse data)
    {
        if (data.IsError)
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (w) =>
            {
                TipsDoubleButtonWindow win = w as TipsDoubleButtonWindow;
                string str = LocalizationManager.GetTermTranslation("Verification failed, please try again.(This operation won't produce a new payment). You can also contact us to solve it. Thank you!");
                string left = LocalizationManager.GetTermTranslation("Cancel");
                string right = LocalizationManager.GetTermTranslation("Retry");
                win.SetTipInfo(str, left, right);
                // Cancel drops the record through RestoreNext, and Retry sends the same index
                // again.
                win.OnClickLeftButton = RestoreNext;
                win.OnClickRightButton = ReStoreAgain;
            }); //"验证失败，请重试（此操作不会产生新的付款）。您也可以联系我们处理。谢谢！"
        }
        else
        {
            NetBaseData netbase = JsonUtility.FromJson<NetBaseData>(data.Data);
            if (netbase.code != "200")
            {
                // A reply with a code other than "200" drops the record the same way Cancel does.
                RestoreNext();
            }
            else
            {
                CoinShopData cldata = JsonUtility.FromJson<CoinShopCondom>(data.Data).data;
                // Packs play coin, then cash, then item (level 1→2→3). Plain cash purchases play
                // only the cash animation. Offers start no animation here and move straight on
                // to the next record.
                if (records[restoreIndex].identifier.Contains("pack"))
                {
                    // Server totals are applied before the coin animation plays; the cash and item
                    // steps follow in OnAnimOver0.
                    limit = 3;
                    level = 1;
                    UserData.GetInstance().SetCash(cldata.current_cash, false);
                    UserData.GetInstance().SetCoin(cldata.current_coin, false);
                    UIManager.Instance.PushWindow(UIWindowName.AddCurrency, false, false, (w) => {
                        AddCurrencyWindow win = w as AddCurrencyWindow;
                        win.AnimType = CurrencyAnimType.Coin;
                        win.AddNum = records[restoreIndex].cashNum;
                    });
                }
                else if (records[restoreIndex].identifier.Contains("offer"))
                {
                    limit = 1;
                    level = 1;
                    RestoreNext();
                }
                else
                {
                    limit = 1;
                    level = 1;
                    SDKManager.GetInstance().CountPayEvent();
                    UserData.GetInstance().SetCash(cldata.current_cash, false);
                    UserData.GetInstance().SetCoin(cldata.current_coin, true);
                    UIManager.Instance.PushWindow(UIWindowName.AddCurrency, false, false, (w) => {
                        AddCurrencyWindow win = w as AddCurrencyWindow;
                        win.AnimType = CurrencyAnimType.Cash;
                        win.AddNum = records[restoreIndex].cashNum;
                    });
                }
                
            }
        }
    }

    void OnAnimOver0(object data)
    {
        if (!isRestoring)
        {
            return;
        }
        // level reaches limit once the record's last animation has finished; for a pack, the coin
        // (1), cash (2) and item (3) animations end in turn, and the third end moves on to the
        // next record.
        if (level ==  limit)
        {
            RestoreNext();
            return;
        }
        if (level == 1)
        {
            level = 2;
            UIManager.Instance.PushWindow(UIWindowName.AddCurrency, false, false, (w) => {
                AddCurrencyWindow win = w as AddCurrencyWindow;
                win.AnimType = CurrencyAnimType.Cash;
                win.AddNum = records[restoreIndex].cashNum;
            });
        }
        else if (level == 2)
        {
            level = 3;
            UIManager.Instance.PushWindow(UIWindowName.GetItem, false, false, (w) => {
                GetItemWindow win = w as GetItemWindow;
                RewardData rd = new RewardData();
                rd.item_id = records[restoreIndex].item_id;
                rd.count = 1;
                win.reward = rd;
            });
            UnsafeMsgCenter.Instance.RunListener("Msg_SpecialStateChange",null);
        }
        
    }

}
