/*
 * Maps gameplay and UI sound events to clip name strings held in public static fields.
 */
using UnityEngine;

public class AudioDefine{
	/// <summary>
	/// These fields are static but neither readonly nor const, so any code can reassign a name at
	/// run time and change which clip every later reader gets.
	/// </summary>
	public static string skill_Warn = "warn";
	public static string skill_Prepare = "skill_attack04";
	public static string skill_Shield = "sheld03";
	public static string skill_ShieldLei = "sheld02";
	public static string skill_Super = "skill_giant";
	public static string skill_ShieldBroke = "sheldDes";
    public static string get_Tool = "getTool";
    public static string skill_Rush = "rush";
	/// <summary>
	/// skill_Blink and skill_Rush hold the same name, so both play one clip; bamboo_Out and
	/// bamboo_Shoot, and panel_PopOut and panel_PopIn, likewise share a clip.
	/// </summary>
	public static string skill_Blink = "rush";
    public static string item_Boom = "battle_boom03";
	public static string get_Coin = "battle_gold";
	public static string bamboo_Out = "block_attack02";
	public static string bamboo_Shoot = "block_attack02";
    public static string kill_Fruit = "battle_fruit";
	public static string kill_Sushi = "battle_sushi";

	public static string panel_Win = "ui_reward01";
    public static string bgm_Win = "battleWin";
    public static string bgm_Lose = "battleLose";
	public static string panel_Revive = "lose";
	public static string panel_PopOut = "ui_out001";
	public static string panel_PopIn = "ui_out001";

	public static string btn_Normal = "ui_click003";

	//new
    public static string ui_GetHeart = "ui_getheart";
    public static string ui_GetGold = "ui_getgold";
    public static string ui_bgShop = "bgShop"; 
    public static string ui_levelUp = "ui_levelUp";
	/// <summary>
	/// ui_Star names the same clip as panel_Win.
	/// </summary>
	public static string ui_Star = "ui_reward01";
	public static string ui_Card = "ui_card";

	public static string ui_Dajiang = "ui_dajiang";

	public static string ui_fight001 = "ui_fight001";
	public static string ui_fight002 = "ui_fight002";
}
