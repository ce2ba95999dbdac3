using System;

// from game center, lobby

/*
user_name: 玩家昵称
facebook_id: 玩家facebook id，不一定有，有的话可以通过这个id拿到玩家头像
head: 头像
bow: 弓，整数，取值0-（购物车表）
arrow: 箭，整数，取值0-（购物车表）
sight: 瞄准器，整数，取值0-（购物车表）
total_coin：玩家总金币，实时同步
bet：玩家投注
entry_id：如果是单机比赛时，玩家进入的场次，整个场次表都要存在gamecenter端
        */
[Serializable]
public class SinglePlayerData
{
    /// <summary>
    /// Field names are the JSON keys and keep the server's snake_case.
    /// </summary>
    public string user_id;
    public string user_name;
    public string facebook_id;
    public string device_id;

    public string name;
    // Maybe useless
    public int player_index;    

    public int head;
    public int bow;
    public int arrow;
    public int sight;

    /// <summary>
    /// total_coin is long, while bet and the other counters are int.
    /// </summary>
    public long total_coin;
    public int bet;
    public int entry_id;
}
