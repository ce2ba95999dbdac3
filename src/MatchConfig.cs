using System;

/// <summary>
/// A PVP venue of the config table (GameData.MatchDic), keyed by id from 1.
/// </summary>
[Serializable]
public class MatchConfig
{
	public int id;
	public EntryData entry;
}
