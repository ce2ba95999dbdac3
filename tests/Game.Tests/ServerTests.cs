/*
 * Checks login and a refused coin spend against the in-process server. The first test runs the
 * game to Home and compares the user data with a fresh login reply. The second asks to spend one
 * coin more than the player holds, expects code 4, and logs in again to see the balance unchanged.
 */
using UnityEngine;
using Xunit;

public class ServerTests
{
    [Fact]
    public void LoginFillsThePlayer()
    {
        InProc.Fresh();
        // Marking the guide complete lets the start reach Home.
        PlayerPrefs.SetInt(PlayerPreferDefine.CompleteGuide, 1);
        var host = new GameHost();
        host.Start();
        InProc.Until(() => UIManager.Instance.CurWindow == UIWindowName.Home);
        UserData u = UserData.GetInstance();
        Assert.NotEqual("", u.user_id);
        Assert.NotEqual("", u.connection_id);
        Assert.True(HttpNetWork.isLogin);
        UserData.LoginData server = JsonUtility.FromJson<UserData.LoginReply>(InProc.Login()).data;
        Assert.Equal(server.user_id, u.user_id);
        Assert.Equal(server.coin, u.GetCoin());
        Assert.Equal(server.cash, u.GetCash());
    }

    [Fact]
    public void SpendingMoreCoinsThanTheServerHoldsIsNotEnoughCoins()
    {
        InProc.Fresh();
        InProc.Login();
        long coins = UserData.GetInstance().GetCoin();
        NetResponse r = InProc.Send(a => HttpNetWork.GetInstance().DecreaseCurrency(0, (int)coins + 1, a));
        Assert.Equal("Not enough Coins", r.Error);
        Assert.Equal("4", JsonUtility.FromJson<NetBaseData>(r.Data).code);
        InProc.Login();
        Assert.Equal(coins, UserData.GetInstance().GetCoin());
    }
}
