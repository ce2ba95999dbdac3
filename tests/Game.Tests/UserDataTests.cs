using System.IO;
using UnityEngine;
using Xunit;

public class UserDataTests
{
    const string Reply = "{\"code\":\"200\",\"success\":\"true\",\"data\":{\"user_id\":\"7\",\"user_name\":\"Ann\",\"connection_id\":\"c1\","
        + "\"coin\":1234,\"cash\":56,\"bow\":102,\"arrow\":203,\"sight\":304,\"country\":\"FR\"}}";

    [Fact]
    public void ALoginReplyFillsCoinsCashAndEquipmentAndTheyAreKept()
    {
        InProc.Fresh();
        UserData.GetInstance().JsonToUserData(Reply);
        InProc.Restart();
        UserData u = UserData.GetInstance();
        Assert.Equal(1234, u.GetCoin());
        Assert.Equal(56, u.GetCash());
        Assert.Equal((102, 203, 304), (u.GetEquipBow(), u.GetEquipArrow(), u.GetEquipSight()));
        Assert.Equal(10201, u.GetEquipBowData().id);
    }

    [Fact]
    public void BuyingTheAimWithTooLittleCashIsRefused()
    {
        InProc.Fresh();
        InProc.UIRoot();
        BuyAimWindow w = InProc.Open<BuyAimWindow>(UIWindowName.BuyAim);
        UserData.GetInstance().SetCash(199);
        w.OnClickContinue();
        InProc.Until(() => UIManager.Instance.CurWindow != UIWindowName.BuyAim, 60);
        Assert.Equal(UIWindowName.CashNotEnough, UIManager.Instance.CurWindow);
        Assert.Equal(0, EngineLoop.PendingRequests);
        Assert.Equal(199, UserData.GetInstance().GetCash());
        Assert.False(SingleGameConfig.GetInstance().HaveAim);
    }

    [Fact]
    public void ThePendingPvpRecordSurvivesARestartAndIsClearedOnceUploaded()
    {
        InProc.Fresh();
        string reply = InProc.Login();
        InProc.Send(a => HttpNetWork.GetInstance().GetMatchResult(1, false, a));
        LocalPvpResultRecord rec = UserData.GetInstance().pvpRecord;
        rec.user_id = UserData.GetInstance().user_id;
        rec.field = 1;
        rec.round = 2;
        UserData.GetInstance().WritePvpRecord();
        PlayerPrefs.SetInt(PlayerPreferDefine.CompleteGuide, 1);

        InProc.Restart();
        UserData.GetInstance().JsonToUserData(reply);
        Assert.Equal(1, UserData.GetInstance().pvpRecord.field);
        Assert.Equal(2, UserData.GetInstance().pvpRecord.round);

        InProc.Restart();
        new GameHost().Start();
        InProc.Until(() => UIManager.Instance.CurWindow == UIWindowName.Home);
        Assert.Equal(UIWindowName.Home, UIManager.Instance.CurWindow);
        Assert.Equal(0, UserData.GetInstance().pvpRecord.field);
        Assert.Contains("\"field\":0", File.ReadAllText(Path.Combine(Application.persistentDataPath, "pvpRecord.txt")));
    }
}
