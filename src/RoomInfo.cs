/*
 * Room info payload and its wrapper: player count, the other player's data and the bet.
 */
using System;

[System.Serializable]
public class RoomInfoWrapper : NetBaseData
{
    public RoomInfo data;
}

[Serializable]
public class RoomInfo
{
    // 房间里是否有玩家，大于0表示你已经进入房间，否则等待其他玩家进来
    public int player_count;

    // 其他玩家信息，name+id?头像？
    public SinglePlayerData other_player;

    // bid
    public int bet;
}
