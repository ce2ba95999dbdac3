using System;

/// <summary>
/// Record player's shooting data per shoot (per shoot)
/// </summary>
[Serializable]
public class OneRoundShotDataPvP
{
    // Shoot data (result, distance, angle)
    public OneShotData shootData;

    // Player index
    public int playerIndex;

    // Round info
    public int round;

    // Shoot info
    public int shoot;
}
