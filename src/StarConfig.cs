using System;

/// <summary>
/// A star chest of the map (GameData.StarDataDic), keyed by id from 1: the total stars that open it and its
/// box quality (1 to 4).
/// </summary>
[Serializable]
public class StarConfig
{
	public int id;
	public int star;
	public int quality;
}
