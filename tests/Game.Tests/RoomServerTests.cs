/*
 * Posts both players' requests through HttpNetWork to a room server running in this process,
 * switching RealPVPGameData.my_index before each call. The constructor resets state, logs in and
 * takes the entry of the first match config. It then finds a free loopback port, starts
 * MyHttpServer on it and points HttpNetWork at the same address. Dispose stops the server after
 * each test. Replies are JSON parsed into the matching wrapper type.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using LitJson;
using UnityEngine;
using Xunit;

// The WiFi room server in this process, both players posting through HttpNetWork as player_index 1 and 2.
public class RoomServerTests : IDisposable
{
    public RoomServerTests()
    {
        InProc.Fresh();
        InProc.Login();
        OneVsOneGameConfig.curEntry = GameData.GetInstance().MatchDic.Values.First().entry;
        // Port 0 makes the system choose a free port; the listener stops right away so the server
        // can bind that port.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        MyHttpServer.Instance.Setup(port);
        HttpNetWork.localIP = "http://127.0.0.1:" + port;
    }

    public void Dispose() => MyHttpServer.Instance.Stop();

    /// <summary>
    /// Sets the shared static player index before the call, then returns the response InProc.Send
    /// gathers from the callback.
    /// </summary>
    static NetResponse As(int index, Action<HttpNetWork, Action<NetResponse>> send)
    {
        RealPVPGameData.my_index = index;
        return InProc.Send(a => send(HttpNetWork.GetInstance(), a));
    }

    /// <summary>
    /// Builds a valid shot whose distance is 10 minus its grade (grade 10 gives 0, grade 5 gives
    /// 5). The shooter uploads it, while the other side asks for the opponent's data.
    /// </summary>
    static PlayerDataWrapper Shot(int index, int round, int shoot, int result, bool upload)
    {
        var shot = new OneRoundShotDataPvP { playerIndex = index, round = round, shoot = shoot, shootData = new OneShotData { valid = true, result = result, distance = 10 - result } };
        NetResponse r = As(index, (h, a) => { if (upload) h.UploadOneShotGrade(shot, a); else h.GetOtherPlayerData(shot, a); });
        return JsonMapper.ToObject<PlayerDataWrapper>(r.Data);
    }

    [Fact]
    public void TwoPlayersPlayAMatchThatEndsOnATwoSetLead()
    {
        Assert.Equal("200", JsonUtility.FromJson<NetBaseData>(As(1, (h, a) => h.CreateRoom(0, a)).Data).code);
        Assert.Equal("200", JsonUtility.FromJson<NetBaseData>(As(2, (h, a) => h.JoinRoom(a)).Data).code);
        Assert.False(JsonUtility.FromJson<RoomStatusWrapper>(As(1, (h, a) => h.ReadyRoom(a)).Data).data.isStart);
        RoomStatus start = JsonUtility.FromJson<RoomStatusWrapper>(As(2, (h, a) => h.ReadyRoom(a)).Data).data;
        Assert.True(start.isStart);
        PlayerDataWrapper last = null;
        for (int round = 1; round <= 2; round++)
            for (int shoot = 1; shoot <= 4; shoot++)
            {
                // Shooters alternate from firstIndex: with firstIndex 2, shots 1 and 3 are player
                // 2's and shots 2 and 4 are player 1's; 3 minus an index gives the other player.
                int shooter = shoot % 2 == 1 ? start.firstIndex : 3 - start.firstIndex;
                // Before the shooter uploads, the waiting player's request answers 201; after the
                // upload the same request answers 200.
                Assert.Equal("201", Shot(3 - shooter, round, shoot, 0, false).code);
                // Player 1 scores 10 and player 2 scores 5 on every shot, so player 1 takes both
                // sets.
                last = Shot(shooter, round, shoot, shooter == 1 ? 10 : 5, true);
                Assert.Equal("200", last.code);
                // Only the fourth shot of set two ends the game, on the 2–0 lead.
                Assert.Equal(round == 2 && shoot == 4, last.data.self.isGameOver);
                Assert.Equal("200", Shot(3 - shooter, round, shoot, 0, false).code);
            }
        WifiPvp.Player one = last.data.self, two = last.data.otherPlayer;
        // The last upload came from player 3 − firstIndex, so with firstIndex 1 "self" is player 2
        // and the pair is swapped.
        if (start.firstIndex == 1) (one, two) = (two, one);
        Assert.Equal((2, 0), (one.bigScore, two.bigScore));
        foreach (int i in new[] { 1, 2 })
            Assert.True(JsonUtility.FromJson<GameOverDataWrapper>(As(i, (h, a) => h.RequestWifiResult(a)).Data).data.isFinished);
    }

    [Fact]
    public void AThirdJoinIsRefusedAsRoomFull()
    {
        As(1, (h, a) => h.CreateRoom(0, a));
        As(2, (h, a) => h.JoinRoom(a));
        // Joining again as player 2 makes a third join. The HTTP call succeeds, but the reply
        // carries code 1002 and success false.
        NetResponse r = As(2, (h, a) => h.JoinRoom(a));
        Assert.False(r.IsError);
        RoomInfoWrapper reply = JsonUtility.FromJson<RoomInfoWrapper>(r.Data);
        Assert.Equal(("1002", "false"), (reply.code, reply.success));
    }
}
