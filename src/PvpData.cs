using System;
using System.Collections.Generic;

// Match data: the opponent record of a PvE match (PvpCondom), per-round states, uploads, and the wifi match players.

[Serializable]
public class TargetData
{
    public string name;
    public float speed;
}

/// <summary>
/// One round's conditions: target distance and wind speed (the sign gives the direction).
/// </summary>
[Serializable]
public class OneRoundState
{
    public float distance;
    public float speed;
}

[Serializable]
public class PvpOppInfo
{
    public string name;
    public string country;
    public int head_id;
    public string icon_url;
    public int equip_bow;
    public int equip_arrow;
    public int equip_sight;
}

/// <summary>
/// The opponent's recorded shots of one round (distances from the centre); vaild false means none were kept.
/// </summary>
[Serializable]
public class PvpRoundData
{
    public bool vaild;
    public float[] shots;
}

[Serializable]
public class PvpData
{
    public PvpOppInfo opp_info;
    public PvpRoundData[] rounds;
    public OneRoundState[] status;
    public TargetData target;
}

[Serializable]
public class OneRoundShotData
{
    public int result;
    public float distance;
}

[Serializable]
public class PvpOneRoundData
{
    public int round;
    public int field;
    public OneRoundShotData[] shots;
}

/// <summary>
/// The player's own challenge, uploaded with LitJson; result 1 win, 2 draw, 0 loss; score "self:opp".
/// </summary>
[Serializable]
public class ChallengeUploadData
{
    public PlayerInfoData my_info;
    public List<List<OneShotData>> grades;
    public int result;
    public string score;
}

public static class WifiPvp
{
    /// <summary>
    /// One side of a wifi match (read with LitJson): shots per round, sets won, and whether it has finished.
    /// </summary>
    [Serializable]
    public class Player
    {
        public List<List<OneShotData>> score;
        public int bigScore;
        public bool isGameOver;
    }
}
