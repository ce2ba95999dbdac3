using System;

// 房间是否开始 vs 服务器传来的TargetData数据非空
[System.Serializable]
public class RoomStatus
{
    // Is started or not
    public bool isStart;
    
    // First house for shooting
    public int firstIndex;
    
    // Target data
    public TargetData targetData;

    // State for per round game
    public OneRoundState[] oneRoundStates;
    
    // Your opponents' info
    public SinglePlayerData other_player;
}

/// <summary>
/// JsonUtility maps data by name, and nested types must also be [Serializable] to be filled.
/// </summary>
[Serializable]
public class RoomStatusWrapper : NetBaseData
{
    public RoomStatus data;
}
