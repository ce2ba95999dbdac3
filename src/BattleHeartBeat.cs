/// <summary>
/// Heartbeat payload for a battle and its network wrapper; emoji starts at -1.
/// </summary>
[System.Serializable]
public class BattleHeartBeat
{
    public int playerIndex;
    public int playerCount;
    public int bet;

    public int emoji = -1;
}

[System.Serializable]
public class BattleHeartBeatWrapper : NetBaseData
{
    public BattleHeartBeat data;
}
