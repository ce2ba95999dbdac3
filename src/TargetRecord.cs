/*
 * Maps numeric target ids, as strings "1" to "21", to target prefab names. The static constructor
 * fills the map once, before the class is first used.
 */
using System.Collections.Generic;

public class TargetRecord
{
	public static Dictionary<string, string> TargetMapper;
	static TargetRecord()
	{
		Dictionary<string,string> dict = new Dictionary<string,string>();
		dict.Add("1","Target_Basic");
		dict.Add("2","Target_Vertical");
		dict.Add("3","Target_S");
		dict.Add("4","Target_BarMove");
		dict.Add("5","Target_TriangleYeg");
		dict.Add("6","Target_Circle");
		dict.Add("7","Target_Windmill");
		dict.Add("8","Target_ChineseKnot");
		dict.Add("9","Target_Flower");
		dict.Add("10","Target_Curve1");
		dict.Add("11","Target_Curve2");
		dict.Add("12","Target_Curve3");
		dict.Add("13","Target_SixPointStar");
		dict.Add("14","Target_Star");
		dict.Add("15","Target_FiveStarH");
		dict.Add("16","Target_Hourglass");
		dict.Add("17","Target_DoubleTS");
		dict.Add("18","Target_DoubleTH");
		dict.Add("19","Target_CrossH");
		dict.Add("20","Target_FiveSquareH");
		dict.Add("21","Target_FiveSquareS");
		TargetMapper = dict;
	}
}
