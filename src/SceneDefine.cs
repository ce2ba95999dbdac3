/*
 * Lists scene name strings as const fields, which lets code use them as switch case labels.
 */
using UnityEngine;

public class SceneDefine
{
	public const string Scene_Init = "init";
	public const string Scene_Start = "start";
	public const string Scene_Map = "map";
	public const string Scene_SuperMap = "supermap";
	public const string Scene_Battle = "game";
	public const string Scene_Loading = "loading";

	public const string Scene_PvpMap = "pvpmap";
	public const string Scene_PvpSearch = "pvpmatch";
	public const string Scene_Pvp = "pvp";
	public const string Scene_Shezhun = "shezhun";

	public const string Scene_Rank = "rank";
}
