/*
 * Static state shared by the camera, the guide and game code, such as the current mode and whether
 * the last shot hit a collider.
 */
using UnityEngine;

public class GameShare
{
	/// <summary>
	/// Modes 3 and above count as PvP; the default mode 1 does not.
	/// </summary>
	public static bool IsPvpMode()
	{
		return GameShare.CurMode >= 3;
	}

	public static int CurMode = 1;

	public static bool SkuPriceGot;

	public static int overTime;

	public static float ArrowStartLen = 2f;

	public static float PreLen;

	public static float moveSpeed = 1f;

	public static Texture2D player1Tex;

	public static int RunLimite = 1;

	public static float HitDistance;

	public static float HitAngle;

	public static Vector3 hitPos;

	public static bool HitCollider;

	public static Target HitTarget;

	public static bool isWin = true;

	public static bool startAutoRun;

	public static int curRunTime;

	public static int entryIndex = 1;

	public static bool isDraw;
}
