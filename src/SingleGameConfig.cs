/*
 * Tracks one single-player level run. InitCurData loads the level's saved record and next-level
 * config and resets all counters. Each shot is passed to OneShootResult (or OneShootResultSp),
 * which updates hit tallies and re-checks the three tasks, raising a message once per task
 * completed. At the end, CalResult or CalResultSp turns the completed tasks into stars and coins,
 * saves an improved record, unlocks the next level, and asks for an upload when logged in.
 */
using UnityEngine;

public class SingleGameConfig
{
	public static Target CurTarget;
	public static Gift CurGift;
	public static Transform Hand;
	public static Breath HandBreath;
	public int LevelId;
	public LevelData data;
	public LevelData CurData;

	public int ColorTime = 1;
	public static LevelInfo config;
	public static LevelInfo nextConfig;

	public int HitNum;
	public int CurBull;
	public int TotalBull;
	public int Coin;
	public int MissNum;
	public int MoreThan9;
	public int MoreThan10;
	public int BullEye;

	public bool HaveAim;
	public int red;
	public int yellow;
	public int blue;

	public ArrowLevel DefWind;

	/// <summary>
	/// Resources path of the scene prefab, built from config.sceneId. It needs config to be set.
	/// </summary>
	public string SelectCJ
	{
		get { return "prefab/cj/scene-" + config.sceneId;}
	}

	public float Wind
	{ get; set; }

	public int WindDir
	{ get; set; }

	public string JianBa
	{
		get
		{
			return "prefab/Target/Target_" + config.TargetType;
		}
	}

	private static SingleGameConfig _instance;
	public static SingleGameConfig GetInstance()
	{
		if(_instance == null)
		{
			_instance = new SingleGameConfig();
		}
		return _instance;
	}

	public void InitCurData()
	{
		// config must be assigned before this call, and its levelId must already be in
		// UnlockLevelDic.
		data = GameData.GetInstance().UnlockLevelDic[config.levelId];
		if(config.levelId < ProjectConst.MaxLevels)
		{
			// The next level's config is loaded only below ProjectConst.MaxLevels. Otherwise it is
			// null, and neither result method will unlock anything.
			nextConfig = Resources.Load("levels/level_" + (config.levelId + 1)) as LevelInfo;
		}else
		{
			nextConfig = null;
		}
		CurData = new LevelData(config.levelId, 0, 0);
		CurData.OneComplete = false;
		CurData.TwoComplete = false;
		CurData.ThreeComplete = false;
		CurData.Score = 0;
		CurData.Star = 0;
		HitNum = config.hitChance;
		Coin = 0;
		CurBull = 0;
		TotalBull = 0;
		MissNum = 0;
		MoreThan9 = 0;
		MoreThan10 = 0;
		BullEye = 0;
		red = 0;
		yellow = 0;
		blue = 0;
		HaveAim = false;

		GameShare.moveSpeed = config.targetMoveSpeed;

		DefWind = UserData.GetInstance().GetEquipArrowData();
	}

	/// <summary>
	/// Shooting stops once all three tasks are done or when no hits are left.
	/// </summary>
	public bool CanShoot()
	{
		if(CurData.OneComplete && CurData.TwoComplete && CurData.ThreeComplete)
		{
			return false;
		}
		if(HitNum > 0)
		{
			return true;
		}
		return false;
	}

	public void Shoot()
	{
		AddHit(-1);
	}

	/// <summary>
	/// A negative num spends hits. Listeners are notified on every change.
	/// </summary>
	public void AddHit(int num)
	{
		HitNum += num;
		UnsafeMsgCenter.Instance.RunListener("Msg_HitNum");
	}

	public void TaskOneJudge()
	{
		// The flag guard means each task's completion message fires at most once per run.
		if(!CurData.OneComplete)
		{
			if(TotalBull >= config.taskOneScore)
			{
				CurData.OneComplete = true;
				UnsafeMsgCenter.Instance.RunListener("Msg_TaskComplte",1);
			}
		}
	}

	public void TaskTwoJudge()
	{
		if(!CurData.TwoComplete)
		{
			//type为1是累积环
			if(config.taskTwoType == 1 && TotalBull >= config.taskTwoNum)
			{
				CurData.TwoComplete = true;
				UnsafeMsgCenter.Instance.RunListener("Msg_TaskComplte",2);
			}
			//type为2是９环以上次数
			if(config.taskTwoType == 2 && MoreThan9 >= config.taskTwoNum)
			{
				CurData.TwoComplete = true;
				UnsafeMsgCenter.Instance.RunListener("Msg_TaskComplte",2);
			}
			//type为3是10环以上次数
			if(config.taskTwoType == 3 && MoreThan10 >= config.taskTwoNum)
			{
				CurData.TwoComplete = true;
				UnsafeMsgCenter.Instance.RunListener("Msg_TaskComplte",2);
			}
			//type为4是靶心次数
			if(config.taskTwoType == 4 && BullEye >= config.taskTwoNum)
			{
				CurData.TwoComplete = true;
				UnsafeMsgCenter.Instance.RunListener("Msg_TaskComplte",2);
			}
		}
	}

	public void TaskThreeJudge()
	{
		if(!CurData.ThreeComplete)
		{
			//type为1是累积环
			if(config.taskThreeType == 1 && TotalBull >= config.taskThreeNum)
			{
				CurData.ThreeComplete = true;
				UnsafeMsgCenter.Instance.RunListener("Msg_TaskComplte",3);
			}
			//type为2是９环以上次数
			if(config.taskThreeType == 2 && MoreThan9 >= config.taskThreeNum)
			{
				CurData.ThreeComplete = true;
				UnsafeMsgCenter.Instance.RunListener("Msg_TaskComplte",3);
			}
			//type为3是10环以上次数
			if(config.taskThreeType == 3 && MoreThan10 >= config.taskThreeNum)
			{
				CurData.ThreeComplete = true;
				UnsafeMsgCenter.Instance.RunListener("Msg_TaskComplte",3);
			}
			//type为4是靶心次数
			if(config.taskThreeType == 4 && BullEye >= config.taskThreeNum)
			{
				CurData.ThreeComplete = true;
				UnsafeMsgCenter.Instance.RunListener("Msg_TaskComplte",3);
			}
		}
	}

	/// <summary>
	/// Thresholds overlap. A 10 adds 10 to TotalBull and counts in both MoreThan9 and MoreThan10.
	/// Only 11 counts as BullEye. A score of 0 or below counts as a miss, and negative scores are
	/// not added to the total.
	/// </summary>
	public void OneShootResult(int bull)
	{
		CurBull = bull;
		if(bull >= 0)
		{
			TotalBull += bull;
		}
		if(bull <= 0)
		{
			MissNum ++;
		}
		if(bull >= 9)
		{
			MoreThan9 ++;
		}
		if(bull >= 10)
		{
			MoreThan10 ++;
		}
		if(bull >= 11)
		{
			BullEye ++;
		}
		UnsafeMsgCenter.Instance.RunListener("Msg_BullNum");
		TaskOneJudge();
		TaskTwoJudge();
		TaskThreeJudge();
	}

	/// <summary>
	/// Unlike OneShootResult, this adds the score even when negative and updates none of the miss
	/// or threshold tallies.
	/// </summary>
	public void OneShootResultSp(int bull)
	{
		CurBull = bull;
		TotalBull += bull;
		UnsafeMsgCenter.Instance.RunListener("Msg_BullNum");
		TaskOneJudge();
		TaskTwoJudge();
		TaskThreeJudge();
	}

	public void CalResult()
	{
		// Star starts at 0 from InitCurData and is only incremented here, so this should run once
		// per play. Stars are earned only when task one is done. For example, level 10 with two
		// stars gives 200 + 10 * 12 = 320 coins.
		CurData.Score = TotalBull;
		if(CurData.OneComplete)
		{
			CurData.Star++;
			if(CurData.TwoComplete)
			{
				CurData.Star++;
			}
			if(CurData.ThreeComplete)
			{
				CurData.Star++;
			}
		}else
		{
			CurData.Star = 0;
		}
		if(CurData.Star == 1)
		{
			Coin = 200 + config.levelId * 5;
		}else if(CurData.Star == 2)
		{
			Coin = 200 + config.levelId * 12;
		}else if(CurData.Star == 3)
		{
			Coin = 200 + config.levelId * 20;
		}else
		{
			Coin = 0;
		}

		bool isChange = false;

		// The saved record changes only when the star count improves.
		int nowStar = data.Star;
		if(CurData.Star > nowStar)
		{
			nowStar = CurData.Star;
			GameData.GetInstance().ChangeLevelInfo(CurData);
			isChange = true;
		}

		if(nextConfig != null && !GameData.GetInstance().IsLevelUnlock(config.levelId + 1))
		{
			GameData.GetInstance().UnlockLevel(config.levelId + 1);
			isChange = true;
		}
		if(isChange && HttpNetWork.isLogin)
		{
			UnsafeMsgCenter.Instance.RunListener("Msg_UploadLevel");
		}
	}

	public bool AllComplete()
	{
		return CurData.OneComplete && CurData.TwoComplete && CurData.ThreeComplete;
	}

	public void CalResultSp()
	{
		// Here, task type 4 is judged at the end by misses: it completes when MissNum is below the
		// task number, and only if task one is done.
		if(CurData.OneComplete)
		{
			if(config.taskTwoType == 4 && MissNum < config.taskTwoNum)
			{
				CurData.TwoComplete = true;
			}
			if(config.taskThreeType == 4 && MissNum < config.taskThreeNum)
			{
				CurData.ThreeComplete = true;
			}
		}
		CurData.Score = TotalBull;
		if(CurData.OneComplete)
		{
			CurData.Star++;
			if(CurData.TwoComplete)
			{
				CurData.Star++;
			}
			if(CurData.ThreeComplete)
			{
				CurData.Star++;
			}
		}else
		{
			CurData.Star = 0;
		}
		// For example, level 999 with two stars gives 200 + 999 * 2 * 10 = 20180 coins, and zero
		// stars still gives 200.
		Coin = 200 + config.levelId * CurData.Star * 10;

		bool isChange = false;
		int nowScore = data.Score;
		if(CurData.Score > nowScore)
		{
			nowScore = CurData.Score;
			isChange = true;
		}
		int nowStar = data.Star;
		if(CurData.Star > nowStar)
		{
			nowStar = CurData.Star;
			isChange = true;
		}
		if(isChange)
		{
			data.Score = nowScore;
			data.Star = nowStar;
			GameData.GetInstance().ChangeLevelInfo(data);
		}

		// The next level unlocks only when it exists, is still locked, and the player's total
		// stars reach its unlockStar.
		if(!GameData.GetInstance().IsLevelUnlock(config.levelId + 1) && nextConfig != null && UserData.GetInstance().GetAllStar() >= nextConfig.unlockStar)
		{
			GameData.GetInstance().UnlockLevel(config.levelId + 1);
			isChange = true;
		}
		if(isChange && HttpNetWork.isLogin)
		{
			UnsafeMsgCenter.Instance.RunListener("Msg_UploadLevel");
		}
	}

	public bool IsSpLevel()
	{
		return config.levelId == 999;
	}
}
