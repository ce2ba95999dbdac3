/// <summary>
/// State of the real-time (wifi) match: player indices, both players' data, the target and each round's conditions.
/// </summary>
public static class RealPVPGameData
{
	public static int my_index = 1;
	public static int other_index = 2;
	public static int first_index = 1;
	public static bool gameStarted;
	public static SinglePlayerData selfData;
	public static SinglePlayerData oppData;
	public static TargetData targetData;
	public static OneRoundState[] oneRoundStates;

	/// <summary>
	/// The current round's target distance; the shoot-off (round 4 and later) uses the last state.
	/// </summary>
	public static float GetTargetDistance()
	{
		int index = UnityEngine.Mathf.Clamp(OneVsOneGameConfig.round - 1, 0, oneRoundStates.Length - 1);
		return oneRoundStates[index].distance;
	}
}
