/*
 * Checks that the coins, cash and equipment ids from a login reply survive a restart through
 * UserData.
 */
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
        // The bow data looked up for bow 102 carries id 10201.
        Assert.Equal(10201, u.GetEquipBowData().id);
    }
}
