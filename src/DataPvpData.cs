using System.Collections.Generic;

[System.Serializable]
public class PlayerInfoData
{
    public string user_name;
    public string country;
    public string facebook_id;

    public int head;
    public int bow;
    public int arrow;
    public int sight;
}

/// <summary>
/// Groups the opponent profile, shot grades, target, per-round states and entry for one challenge
/// payload.
/// </summary>
[System.Serializable]
public class DataPvpData
{
    public PlayerInfoData opp_info;

    // Shooting results per shoot
    public List<List<OneShotData>> grades;

    // Container the targets (info)
    public TargetData target;

    // State of one round shooting game
    public OneRoundState[] status;
    
    public EntryData enrty;
}

[System.Serializable]
public class ChallengeDataWapper : NetBaseData
{
    public DataPvpData data;
}
