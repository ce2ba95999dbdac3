/*
 * Game-over payload, a finished flag and one player's data, plus its wrapper.
 */
using System;

[Serializable]
public class GameOverData
{
    public bool isFinished;

    public SinglePlayerData player;
}

[Serializable]
public class GameOverDataWrapper : NetBaseData
{
    public GameOverData data;
}
