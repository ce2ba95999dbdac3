using System;

/// <summary>
/// firstIndex must match the server key exactly to be filled by name.
/// </summary>
[Serializable]
public class GameReadyRps
{
    // The one choose shooting first
    public int firstIndex;
}

[Serializable]
public class GameReadyRpsWrapper : NetBaseData
{
    public GameReadyRps data;
}
