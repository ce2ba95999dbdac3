using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using LitJson;
using UnityEngine;

/// <summary>
/// The WiFi room server run by the room's creator (player 1): keeps the room, its two players and the match, and
/// answers HttpNetWork's /room/* and /game/* posts on its own listener thread. Every reply carries the NetBaseData
/// envelope; room state is only touched under the lock.
/// Match: sets 1 to 3 have four alternate shots (first player, other, first, other: two arrows each), set 4 is the
/// one-arrow shoot-off. A set is won on points (a level set counts for both), the shoot-off by the valid arrow nearer
/// the centre. The match ends after set 2 on a lead of two, after set 3 on any lead, and after the shoot-off.
/// </summary>
public class MyHttpServer
{
    public static MyHttpServer Instance = new MyHttpServer();
    const int Unheard = 5;

    HttpListener listener;
    readonly object locker = new object();
    readonly System.Random random = new System.Random();
    List<LevelInfo> levels = new List<LevelInfo>();
    int venueCount = 1;

    SinglePlayerData[] players;
    bool[] ready;
    int[] emoji;
    int[] unheard;
    int bet;
    int entryId;

    bool started;
    bool over;
    bool settled;
    bool refused;
    bool uploading;
    int firstIndex;
    int winner;
    int nextRound;
    int nextShoot;
    TargetData target;
    OneRoundState[] states;
    SinglePlayerData[] inMatch;
    WifiPvp.Player[] scores;

    public MyHttpServer()
    {
        ResetRoom();
    }

    public void Setup(int port)
    {
        Stop();
        levels = new List<LevelInfo>();
        foreach (LevelInfo level in GameData.GetInstance().LevelDic.Values)
        {
            if (level != null) levels.Add(level);
        }
        venueCount = Math.Max(1, GameData.GetInstance().MatchDic.Count);
        lock (locker) ResetRoom();
        // The LAN address the peers post to, as HomeSearchWindow announces it; loopback alone if it can't be bound.
        listener = Open(port, Network.player.ipAddress) ?? Open(port, null);
        if (listener == null) return;
        Thread thread = new Thread(Listen);
        thread.IsBackground = true;
        thread.Start(listener);
    }

    public void Stop()
    {
        if (listener == null) return;
        listener.Close();
        listener = null;
    }

    /// <summary>
    /// Called once a second on the main thread while HttpServer.checkUploadState: reports the bet's winner to the
    /// game server, and clears the flag once the server has answered.
    /// </summary>
    public void UploadWifiResult()
    {
        string win, lose;
        int stake;
        lock (locker)
        {
            if (!over || settled)
            {
                HttpServer.checkUploadState = false;
                return;
            }
            if (uploading) return;
            uploading = true;
            win = inMatch[winner].user_id;
            lose = inMatch[3 - winner].user_id;
            stake = bet;
        }
        HttpNetWork.GetInstance().UploadWifiPvpResult(win, lose, stake, OnUploadWifiResult);
    }

    void OnUploadWifiResult(NetResponse response)
    {
        lock (locker) uploading = false;
        // A network error is tried again on the next call.
        if (response.IsError) return;
        ResultWapper result = JsonUtility.FromJson<ResultWapper>(response.Data);
        VerifyCodeCache.GetInstance().Cusume(null);
        // "1": the verification code was refused; the next try takes a fresh one.
        if (result == null || result.code == "1") return;
        lock (locker)
        {
            // Any other refusal (e.g. "4", the loser short of coins) moves no coins: the bet stays unsettled.
            refused = result.code != "200";
            if (!refused && result.data != null && result.data.list != null)
            {
                foreach (OneResult one in result.data.list)
                {
                    for (int i = 1; i <= 2; i++)
                    {
                        if (inMatch[i] != null && inMatch[i].user_id == one.user_id) inMatch[i].total_coin = one.current_coin;
                    }
                }
            }
            settled = !refused;
            HttpServer.checkUploadState = false;
        }
    }

    static HttpListener Open(int port, string lan)
    {
        HttpListener l = new HttpListener();
        l.Prefixes.Add("http://127.0.0.1:" + port + "/");
        if (lan != null && lan != "127.0.0.1") l.Prefixes.Add("http://" + lan + ":" + port + "/");
        try
        {
            l.Start();
            return l;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Room server can't listen on " + string.Join(" ", l.Prefixes) + ": " + e.Message);
            l.Close();
            return null;
        }
    }

    void Listen(object state)
    {
        HttpListener l = (HttpListener)state;
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = l.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                Answer(context);
            }
            catch (Exception e)
            {
                Debug.LogError("Room server: " + e);
                context.Response.Abort();
            }
        }
    }

    void Answer(HttpListenerContext context)
    {
        string body;
        using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
        {
            body = reader.ReadToEnd();
        }
        string reply;
        lock (locker) reply = Route(context.Request.Url.AbsolutePath, body);
        HttpListenerResponse response = context.Response;
        if (reply == null)
        {
            response.StatusCode = 404;
        }
        else
        {
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            response.ContentType = "application/json";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
        response.Close();
    }

    string Route(string path, string body)
    {
        if (path == "/game/upload") return Upload(JsonUtility.FromJson<OneRoundShotDataPvP>(body));
        if (path == "/game/getPlayerData") return GetPlayerData(JsonUtility.FromJson<OneRoundShotDataPvP>(body));
        NameValueCollection form = HttpUtility.ParseQueryString(body);
        switch (path)
        {
            case "/room/create": return Create(form);
            case "/room/join": return Join(form);
            case "/room/info": return Info(form);
            case "/room/ready": return Ready(form);
            case "/room/quit": return Quit(form);
            case "/room/heartbeat": return Beat(form);
            case "/game/ready": return GameReady(form);
            case "/game/emoji": return Emoji(form);
            case "/game/isFinished": return IsFinished(form);
        }
        return null;
    }

    #region room

    string Create(NameValueCollection form)
    {
        ResetRoom();
        SinglePlayerData p = new SinglePlayerData();
        Fill(p, form);
        p.player_index = 1;
        bet = p.bet;
        entryId = p.entry_id;
        players[1] = p;
        unheard[1] = 0;
        return Reply(new RoomInfoWrapper { data = RoomInfoFor(1) }, "200");
    }

    string Join(NameValueCollection form)
    {
        if (players[1] == null) return Reply(new RoomInfoWrapper { data = RoomInfoFor(2) }, "1001");
        if (players[2] != null || started) return Reply(new RoomInfoWrapper { data = RoomInfoFor(2) }, "1002");
        SinglePlayerData p = new SinglePlayerData();
        Fill(p, form);
        p.player_index = 2;
        p.bet = bet;
        p.entry_id = entryId;
        players[2] = p;
        unheard[2] = 0;
        ready[1] = ready[2] = false;
        return Reply(new RoomInfoWrapper { data = RoomInfoFor(2) }, "200");
    }

    string Info(NameValueCollection form)
    {
        int idx = Index(form);
        if (idx == 0 || players[idx] == null) return Reply(new RoomInfoWrapper { data = RoomInfoFor(idx) }, "1001");
        Fill(players[idx], form);
        return Reply(new RoomInfoWrapper { data = RoomInfoFor(idx) }, "200");
    }

    string Ready(NameValueCollection form)
    {
        int idx = Index(form);
        if (idx == 0 || players[idx] == null) return Reply(new RoomStatusWrapper { data = new RoomStatus() }, "1001");
        Fill(players[idx], form);
        if (Count() == 2) ready[idx] = true;
        if (!started && ready[1] && ready[2]) StartMatch();
        RoomStatus status = new RoomStatus { isStart = started, other_player = players[3 - idx] };
        if (started)
        {
            status.firstIndex = firstIndex;
            status.targetData = target;
            status.oneRoundStates = states;
        }
        return Reply(new RoomStatusWrapper { data = status }, "200");
    }

    string Quit(NameValueCollection form)
    {
        int idx = Index(form);
        if (idx != 0) Leave(idx);
        return Reply(new NetBaseData(), "200");
    }

    void Leave(int idx)
    {
        players[idx] = null;
        ready[1] = ready[2] = false;
        emoji[1] = emoji[2] = -1;
    }

    string Beat(NameValueCollection form)
    {
        int idx = Index(form);
        BattleHeartBeat beat = new BattleHeartBeat { playerIndex = idx, bet = bet };
        if (idx == 0 || players[idx] == null) return Reply(new BattleHeartBeatWrapper { data = beat }, "1001");
        // A player's last hearing is counted in the other's beats (one a second of that phone's time): one not heard
        // for more than Unheard of them (its game ended without leaving) leaves as Quit() does.
        unheard[idx] = 0;
        if (players[3 - idx] != null && ++unheard[3 - idx] > Unheard) Leave(3 - idx);
        beat.playerCount = Count();
        // The emoji the other player sent since the last beat, handed over once.
        beat.emoji = emoji[idx];
        emoji[idx] = -1;
        return Reply(new BattleHeartBeatWrapper { data = beat }, "200");
    }

    RoomInfo RoomInfoFor(int idx)
    {
        return new RoomInfo { player_count = Count(), bet = bet, other_player = idx == 0 ? null : players[3 - idx] };
    }

    int Count()
    {
        return (players[1] != null ? 1 : 0) + (players[2] != null ? 1 : 0);
    }

    #endregion

    #region game

    string GameReady(NameValueCollection form)
    {
        int idx = Index(form);
        GameReadyRpsWrapper reply = new GameReadyRpsWrapper { data = new GameReadyRps { firstIndex = firstIndex } };
        return Reply(reply, started && idx != 0 ? "200" : "1001");
    }

    string Emoji(NameValueCollection form)
    {
        int idx = Index(form);
        if (idx == 0 || players[idx] == null) return Reply(new NetBaseData(), "1001");
        emoji[3 - idx] = Int(form, "emoji", -1);
        return Reply(new NetBaseData(), "200");
    }

    string IsFinished(NameValueCollection form)
    {
        int idx = Index(form);
        GameOverData data = new GameOverData { isFinished = started && over && settled };
        // A refused bet has no result to give: after three tries each phone shows the match without coins
        // (WifiGameWindow.OnRequestRes).
        if (refused) return null;
        if (idx == 0) return Reply(new GameOverDataWrapper { data = data }, "1001");
        data.player = inMatch[idx] ?? players[idx];
        return Reply(new GameOverDataWrapper { data = data }, "200");
    }

    /// <summary>
    /// A shot of the uploader's own: the next one in order is kept (200, with its round and shot); one already kept
    /// is answered the same; any other gets 1004 with the shot expected next.
    /// </summary>
    string Upload(OneRoundShotDataPvP shot)
    {
        int idx = shot.playerIndex == 1 || shot.playerIndex == 2 ? shot.playerIndex : 0;
        if (!started || idx == 0) return Battle(idx, shot.round, shot.shoot, "1001");
        if (Shooter(shot.shoot) == idx && Recorded(shot.round, shot.shoot)) return Battle(idx, shot.round, shot.shoot, "200");
        if (over) return Battle(idx, nextRound, nextShoot, "1005");
        if (shot.round != nextRound || shot.shoot != nextShoot || Shooter(shot.shoot) != idx) return Battle(idx, nextRound, nextShoot, "1004");
        Record(idx, shot.round, shot.shoot, shot.shootData);
        return Battle(idx, shot.round, shot.shoot, "200");
    }

    /// <summary>
    /// The opponent's shot the asker waits for: 200 once it is kept (with the shot after it), 201 while it is still
    /// to come, 1004 with the shot expected next when the asker is out of step.
    /// </summary>
    string GetPlayerData(OneRoundShotDataPvP shot)
    {
        int idx = shot.playerIndex == 1 || shot.playerIndex == 2 ? shot.playerIndex : 0;
        int round = shot.round, shoot = shot.shoot;
        if (!started || idx == 0) return Battle(idx, round, shoot, "1001");
        if (Shooter(shoot) != idx && Recorded(round, shoot))
        {
            After(ref round, ref shoot);
            return Battle(idx, round, shoot, "200");
        }
        if (over) return Battle(idx, round, shoot, "1005");
        if (round == nextRound && shoot == nextShoot && Shooter(shoot) != idx) return Battle(idx, round, shoot, "201");
        return Battle(idx, nextRound, nextShoot, "1004");
    }

    void StartMatch()
    {
        started = true;
        firstIndex = random.Next(1, 3);
        nextRound = 1;
        nextShoot = 1;
        inMatch = new SinglePlayerData[] { null, players[1], players[2] };
        LevelInfo level = Level();
        string name = "Target_" + level.TargetType;
        target = new TargetData { name = TargetRecord.TargetMapper.ContainsValue(name) ? name : TargetRecord.TargetMapper["1"], speed = level.targetMoveSpeed };
        states = new OneRoundState[4];
        for (int i = 0; i < states.Length; i++)
        {
            LevelInfo l = Level();
            float wind = l.WindMin + (float)random.NextDouble() * (l.WindMax - l.WindMin);
            states[i] = new OneRoundState { distance = l.TargetDistance, speed = random.Next(2) == 0 ? wind : -wind };
        }
    }

    // A level of the room's venue: the levels are shared out among the venues in order.
    LevelInfo Level()
    {
        int per = Math.Max(1, levels.Count / venueCount);
        int first = Math.Clamp(entryId - 1, 0, venueCount - 1) * per;
        return levels[Math.Min(levels.Count - 1, first + random.Next(per))];
    }

    void Record(int idx, int round, int shoot, OneShotData data)
    {
        if (data == null) data = new OneShotData { valid = false, result = -1, distance = -1, angle = -1 };
        scores[idx].score[round - 1][round == 4 ? 0 : (shoot - 1) / 2] = data;
        nextRound = round;
        nextShoot = shoot;
        After(ref nextRound, ref nextShoot);
        if (shoot < ShotsIn(round)) return;
        CountSets();
        int lead = scores[1].bigScore - scores[2].bigScore;
        over = round == 4 || round == 3 && lead != 0 || round == 2 && Math.Abs(lead) >= 2;
        if (!over) return;
        scores[1].isGameOver = scores[2].isGameOver = true;
        winner = lead > 0 ? 1 : lead < 0 ? 2 : 0;
        settled = bet <= 0 || winner == 0;
        if (!settled) HttpServer.checkUploadState = true;
    }

    void CountSets()
    {
        int one = 0, two = 0;
        for (int r = 0; r < 3; r++)
        {
            int a = RoundScore(scores[1].score[r]), b = RoundScore(scores[2].score[r]);
            if (a == -1 && b == -1) continue;
            if (a >= b) one++;
            if (b >= a) two++;
        }
        OneShotData x = scores[1].score[3][0], y = scores[2].score[3][0];
        if (x != null || y != null)
        {
            bool xv = x != null && x.valid, yv = y != null && y.valid;
            if (!yv || xv && x.distance <= y.distance) one++;
            if (!xv || yv && y.distance <= x.distance) two++;
        }
        scores[1].bigScore = one;
        scores[2].bigScore = two;
    }

    // -1 when neither arrow of the set was shot; misses count 0.
    static int RoundScore(List<OneShotData> shots)
    {
        if (shots[0] == null && shots[1] == null) return -1;
        int sum = 0;
        foreach (OneShotData s in shots)
        {
            if (s != null) sum += Math.Max(s.result, 0);
        }
        return sum;
    }

    int Shooter(int shoot)
    {
        return shoot % 2 == 1 ? firstIndex : 3 - firstIndex;
    }

    static int ShotsIn(int round)
    {
        return round == 4 ? 2 : 4;
    }

    bool Recorded(int round, int shoot)
    {
        if (round < 1 || round > 4 || shoot < 1 || shoot > ShotsIn(round)) return false;
        return round < nextRound || round == nextRound && shoot < nextShoot;
    }

    // The shot after round/shoot; the shoot-off's last stays in set 4.
    static void After(ref int round, ref int shoot)
    {
        if (round < 4 && shoot == 4)
        {
            round++;
            shoot = 1;
        }
        else
        {
            shoot++;
        }
    }

    string Battle(int idx, int round, int shoot, string code)
    {
        PlayerData data = new PlayerData { self = Score(idx), otherPlayer = Score(idx == 0 ? 0 : 3 - idx), currentRound = round, currentShoot = shoot, firstPlayer = firstIndex };
        return Reply(new PlayerDataWrapper { data = data }, code);
    }

    WifiPvp.Player Score(int idx)
    {
        return idx != 0 && scores[idx] != null ? scores[idx] : NewScore();
    }

    static WifiPvp.Player NewScore()
    {
        WifiPvp.Player p = new WifiPvp.Player();
        p.score = new List<List<OneShotData>>();
        for (int i = 0; i < 4; i++) p.score.Add(new List<OneShotData> { null, null });
        return p;
    }

    #endregion

    void ResetRoom()
    {
        players = new SinglePlayerData[3];
        ready = new bool[3];
        emoji = new int[] { -1, -1, -1 };
        unheard = new int[3];
        bet = 0;
        entryId = 0;
        started = over = settled = refused = uploading = false;
        firstIndex = 1;
        winner = 0;
        nextRound = nextShoot = 1;
        target = null;
        states = null;
        inMatch = new SinglePlayerData[3];
        scores = new WifiPvp.Player[] { null, NewScore(), NewScore() };
    }

    static string Reply(NetBaseData reply, string code)
    {
        reply.code = code;
        reply.success = code == "200" || code == "201" ? "true" : "false";
        return JsonMapper.ToJson(reply);
    }

    static int Index(NameValueCollection form)
    {
        int idx = Int(form, "player_index", 0);
        return idx == 1 || idx == 2 ? idx : 0;
    }

    static int Int(NameValueCollection form, string key, int value)
    {
        int v;
        return int.TryParse(form[key], out v) ? v : value;
    }

    // The room fields a request carries; the ones it leaves out keep their value.
    static void Fill(SinglePlayerData p, NameValueCollection form)
    {
        p.user_id = form["user_id"] ?? p.user_id;
        p.user_name = form["user_name"] ?? p.user_name;
        p.facebook_id = form["facebook_id"] ?? p.facebook_id;
        p.device_id = form["device_id"] ?? p.device_id;
        p.name = form["name"] ?? p.name;
        p.head = Int(form, "head", p.head);
        p.bow = Int(form, "bow", p.bow);
        p.arrow = Int(form, "arrow", p.arrow);
        p.sight = Int(form, "sight", p.sight);
        p.bet = Int(form, "bet", p.bet);
        p.entry_id = Int(form, "entry_id", p.entry_id);
        long coin;
        if (long.TryParse(form["total_coin"], out coin)) p.total_coin = coin;
    }
}
