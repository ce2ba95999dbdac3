/*
 * Shared round state, both players, current round and shot, first shooter, with its wrapper.
 */
using System;

[Serializable]
public class PlayerData
{
    public WifiPvp.Player otherPlayer;
    public WifiPvp.Player self;

    public int currentRound;
    public int currentShoot;
    public int firstPlayer;
}

[Serializable]
public class PlayerDataWrapper : NetBaseData
{
    public PlayerData data;
}
