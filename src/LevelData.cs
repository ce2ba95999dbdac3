using System;

/// <summary>
/// Progress of one single-player level: stars earned and which of its three tasks are done.
/// </summary>
[Serializable]
public class LevelData
{
    public int levelId;
    public int Star;
    public int Score;
    public bool OneComplete;
    public bool TwoComplete;
    public bool ThreeComplete;

    public LevelData(int levelId, int star, int score)
    {
        this.levelId = levelId;
        Star = star;
        Score = score;
    }
}
