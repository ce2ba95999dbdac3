/*
 * Holds all one-versus-one match state in static fields: both players' per-round arrow results,
 * turn and round counters, set scores and the match, recording and reward data from the server.
 * Init resets the counters and allocates the two grade tables of four rounds with two arrow slots
 * each. Each arrow result is passed to SetCurrentGrade or SetCurrentGradeOpp, which use TurnIndex
 * to pick the slot. When the player shooting second closes a round, CalcBigScore recounts the set
 * scores. Other helpers read those tables back, convert them into upload or recording objects, and
 * choose the target distance by game mode.
 */
using System.Collections.Generic;
using UnityEngine;

public class OneVsOneGameConfig
{
	public static int pvpEntry = 1;
	private static OneVsOneGameConfig _instance;
	public static Texture2D player2Tex = null;
	public static Target CurTarget1;
	public static Transform Hand1;
	public static Breath HandBreath1;
	public static Target CurTarget2;
	public static Transform Hand2;
	public static Breath HandBreath2;

	public static EntryData curEntry = null;

	public static int CurGrade;
	public static int turnCount = 0;
	public static int LogicTurnCount = 0;

	public static int palyer1ShotIndex = 0;
	public static int palyer2ShotIndex = 0;

	//多轮
	public static int turn = 1;
	public static int round = 1;
	public static int LogicRound = 1;
	public static bool ready = false;
	public static float counter = 15f; //倒计时
	public static float limite = 20f;//限制时间
	public static int totalRounds = 1;
	public static bool roundIncreaed = false;
	public static bool pvpover = false;
	public static bool willShootOff = false;

	//存储多轮数据
	public static PlayerData battleData;

	//所有局详细数据
	public static List<List<OneShotData>> Player1Grades;
	public static List<List<OneShotData>> Player2Grades;
	//大局比分
	public static int Player1WonSet;
	public static int Player2WonSet;

	//匹配到的信息
	public static bool hasGetWifiResult;
	//消除嵌套后的数据结构
	public static PvpCondom resData;

	//Challenge 挑战数据
	public static string challenge_id = null;
	//对手录像数据
	public static DataPvpData oppRecordData = null;
	//自己的录像数据
	public static DataPvpData selfRecordData = null;
	//对战结束，奖励信息
	public static PvpRewardData rewardData;
	//对战输了，可领取宝箱
	public static LoseGiftData loseGift = null;

	/// <summary>
	/// Instance property, unlike the static fields around it, so it is reached through
	/// GetInstance().
	/// </summary>
	public float Wind
	{ get; set; }

	public int WindDir
	{ get; set; }

	/// <summary>
	/// Lazily creates one shared instance on first call.
	/// </summary>
	public static OneVsOneGameConfig GetInstance()
	{
		if(_instance == null)
		{
			_instance = new OneVsOneGameConfig();
		}
		return _instance;
	}

	/// <summary>
	/// Counts how many of the four rounds have a result in Player1Grades slot 0.
	/// </summary>
	public static int GetTotalRoundsNormal()
	{
		int result = 0;
		for(int i = 0; i < 1 + 3; i ++)
		{
			if(Player1Grades[i][0] != null)
			{
				result ++;
			}
		}
		return result;
	}

	/// <summary>
	/// Counts the same thing as GetTotalRoundsNormal, but over the opponent recording's grades.
	/// </summary>
	public static int GetTotalRoundsChallenge()
	{
		int result = 0;
		for(int i = 0; i < 1 + 3; i ++)
		{
			if(oppRecordData.grades[i][0] != null)
			{
				result ++;
			}
		}
		return result;
	}

	//挑战，pve，将数据转换
	public static void ConvertToDataPvpData(PvpCondom pvpData)
	{
		// The local user's profile goes into opp_info, so this record takes the same shape as an
		// opponent recording. The grades are the live Player1Grades list, assigned by reference.
		selfRecordData = new DataPvpData();
		//玩家自己的装备和信息
		PlayerInfoData info = new PlayerInfoData();
		info.country = UserData.GetInstance().GetNation();
		info.arrow = UserData.GetInstance().GetEquipArrow();
		info.bow = UserData.GetInstance().GetEquipBow();
		info.sight = UserData.GetInstance().GetEquipSight();
		info.facebook_id = UserData.GetInstance().facebook_id;
		info.head = UserData.GetInstance().selectHead;
		info.user_name = UserData.GetInstance().user_name;
		selfRecordData.opp_info = info;
		//录像和其他数据
		selfRecordData.target = pvpData.data.target;
		selfRecordData.status = pvpData.data.status;
		selfRecordData.grades = Player1Grades;
		selfRecordData.enrty = curEntry;
	}

	/// <summary>
	/// Same as the overload above, but reads target and status straight from a DataPvpData.
	/// </summary>
	public static void ConvertToDataPvpData(DataPvpData pvpData)
	{
		selfRecordData = new DataPvpData();
		//玩家自己的装备和信息
		PlayerInfoData info = new PlayerInfoData();
		info.country = UserData.GetInstance().GetNation();
		info.arrow = UserData.GetInstance().GetEquipArrow();
		info.bow = UserData.GetInstance().GetEquipBow();
		info.sight = UserData.GetInstance().GetEquipSight();
		info.facebook_id = UserData.GetInstance().facebook_id;
		info.head = UserData.GetInstance().selectHead;
		info.user_name = UserData.GetInstance().user_name;
		selfRecordData.opp_info = info;
		//录像和其他数据
		selfRecordData.target = pvpData.target;
		selfRecordData.status = pvpData.status;
		selfRecordData.grades = Player1Grades;
		selfRecordData.enrty = curEntry;
	}
	//生成上传的自己的数据
	public static ChallengeUploadData GetSelfUploadData()
	{
		ChallengeUploadData data = new ChallengeUploadData();
		//自己的信息
		PlayerInfoData info = new PlayerInfoData();
		info.country = UserData.GetInstance().GetNation();
		info.arrow = UserData.GetInstance().GetEquipArrow();
		info.bow = UserData.GetInstance().GetEquipBow();
		info.sight = UserData.GetInstance().GetEquipSight();
		info.facebook_id = UserData.GetInstance().facebook_id;
		info.head = UserData.GetInstance().selectHead;
		info.user_name = UserData.GetInstance().user_name;
		data.my_info = info;
		//录像和其他数据
		data.grades = Player1Grades;
		// result is 1 when the local player won more sets, 2 on a tie and 0 otherwise. For
		// example, 2 sets to 1 gives result 1 and score "2:1".
		int result = 0;
		if(Player1WonSet > Player2WonSet)
		{
			result = 1;
		}else if(Player1WonSet == Player2WonSet)
		{
			result = 2;
		}
		string score = Player1WonSet + ":" + Player2WonSet;
		data.result = result;
		data.score = score;
		return data;
	}
	//获取一局的自己的分数，如果两支都REST则返回-1 
	public static int GetRoundTotalScoreSelf(int round)
	{
		int score = 0;
		// round is 1-based. Negative arrow results count as 0, so shots 9 and -1 give 9. An empty
		// slot is skipped, and -1 is returned only when both slots are empty.
		List<OneShotData> shots = Player1Grades[round - 1];
		if(shots[0] == null && shots[1] == null)
		{
			return -1;
		}
		for(int i = 0;i < 2; i ++)
		{
			if(shots[i] != null)
			{
				int singleS = shots[i].result;
				singleS = singleS >= 0 ? singleS : 0;
				score += singleS;
			}
		}
		return score;
	}
	//获取一局的对手的分数，如果两支都REST则返回-1 
	public static int GetRoundTotalScoreOpp(int round)
	{
		int score = 0;
		List<OneShotData> shots = Player2Grades[round - 1];
		if(shots[0] == null && shots[1] == null)
		{
			return -1;
		}
		for(int i = 0;i < 2; i ++)
		{
			if(shots[i] != null)
			{
				int singleS = shots[i].result;
				singleS = singleS >= 0 ? singleS : 0;
				score += singleS;
			}
		}
		return score;
	}

	//添加一支箭的数据
	public static void SetCurrentGrade(OneShotData shotData)
	{
		if(shotData == null)
		{
			Debug.Log("空了！！！！！！！！！！！");
		}
		// turnCount + 1 of 1 or 2 maps to slot 0, and 3 or 4 maps to slot 1. Round 4 always maps
		// to slot 0.
		int index = TurnIndex(turnCount + 1, RealPVPGameData.my_index);
		Player1Grades[round - 1][index] = shotData;
		// Set scores are recounted only after the second shooter's last arrow of the round. When
		// the local player is not first, that arrow is slot 1, or slot 0 in round 4.
		if(index == 0)
		{
			if(round == 0 + 4 && !IsMeFirst())
			{
				CalcBigScore();
			}
		}else
		{
			if(!IsMeFirst())
			{
				CalcBigScore();
			}
		}
	}
	//添加一支箭的数据
	public static void SetCurrentGradeOpp(OneShotData shotData)
	{
		if(shotData == null)
		{
			Debug.Log("空了！！！！！！！！！！！");
		}
		// Mirror of SetCurrentGrade for the opponent. The recount fires here when the local player
		// shot first, because the opponent then closes the round.
		int index = TurnIndex(turnCount + 1, RealPVPGameData.other_index);
		Player2Grades[round - 1][index] = shotData;
		if(index == 0)
		{
			if(round == 0 + 4 && IsMeFirst())
			{
				CalcBigScore();
			}
		}else
		{
			if(IsMeFirst())
			{
				CalcBigScore();
			}
		}
	}

	/// <summary>
	/// With integer division, turncount / 2 == 0 holds only for turncount 0 and 1. The first player
	/// gets the opposite answer from the other player.
	/// </summary>
	public static bool IsTurnBelong2Player(int turncount, int playerIndex)
	{
		bool odd = turncount / 2 == 0;
		if(RealPVPGameData.first_index == playerIndex)
		{
			return !odd;
		}else
		{
			return odd;
		}
	}

	//轮次转换取数组下标
	//轮次与先后手
	//固定同步
	public static int TurnIndex(int turncount, int playerIndex)
	{
		// The playerIndex argument does not affect the result; only round and turncount decide the
		// slot.
		if(round == 0 + 4)
		{
			//短 剩余一个时只一箭
			return 0;
		}else
		{
			//不是短
			if(turncount <= 2)
			{
				//第一组
				return 0;
			}else
			{
				//第二组
				return 1;
			}
		}
	}

	//计算大局比分  
	public static void CalcBigScore()
	{
		int scoreSelf = 0;
		int scoreOpp = 0;
		// Init always builds four rounds, so rounds 1 to 3 are compared by arrow total, and round
		// 4 is handled after the loop.
		int count = Player1Grades.Count;
		int tempCount = count;
		if(tempCount == 4) tempCount = 3;
		for(int i = 0; i < tempCount; i ++)
		{
			int selfS = GetRoundTotalScoreSelf(i + 1);
			int OppS = GetRoundTotalScoreOpp(i + 1);
			// A round where both totals are -1 (no arrows) adds nothing. A tie gives both players
			// a set. For example, self 9+8=17 against opponent 10+6=16 gives the local player the
			// set.
			if(selfS == OppS && selfS == -1)
			{
				//无效
				Debug.Log("计算大比分：  " + "第" + (i + 1) + "局 _______ 无效");
			}else if(selfS == OppS)
			{
				Debug.Log("计算大比分：  " + "第" + (i + 1) + "局 _______ 平局");
				//平局双方大比分增加
				scoreSelf += 1;
				scoreOpp += 1;
			}else if(selfS > OppS)
			{
				Debug.Log("计算大比分： " + "第 " + (i + 1) + "局 _______ 自己胜利");
				scoreSelf += 1;
			}else
			{
				Debug.Log("计算大比分：  " + "第" + (i + 1) + "局 _______ 对手胜利");
				scoreOpp += 1;
			}
		}
		//第四局
		if(count == 4)
		{
			// Round 4 is decided by the distance of its single arrow. A null or invalid arrow
			// loses to a valid one, and two invalid arrows tie. Between two valid arrows, the
			// smaller distance wins, and equal distances go to the local player.
			OneShotData selfShotData = GetSelfGrade(4, 1);
			OneShotData OppShotData = GetOppGrade(4, 1);
			if(selfShotData == null && OppShotData == null)
			{
				//无效
				Debug.Log("计算大比分：  " + "第4局 _______ 无效");
			}else if((OppShotData == null || !OppShotData.valid) && (selfShotData == null || !selfShotData.valid))
			{
				Debug.Log("计算大比分：  " + "第4局 _______ 平局");
				//平局双方大比分增加
				scoreSelf += 1;
				scoreOpp += 1;
			}else if(OppShotData == null || !OppShotData.valid)
			{
				Debug.Log("计算大比分：  " + "第4局 _______ 自己胜利");
				scoreSelf += 1;
			}else if(selfShotData == null || !selfShotData.valid)
			{
				Debug.Log("计算大比分：  " + "第4局 _______ 对手胜利");
				scoreOpp += 1;
			}else if(selfShotData.distance <= OppShotData.distance)
			{
				Debug.Log("计算大比分：  " + "第4局 _______ 自己胜利");
				scoreSelf += 1;
			}else
			{
				Debug.Log("计算大比分：  " + "第4局 _______ 对手胜利");
				scoreOpp += 1;
			}
		}
		// Set scores are overwritten, not added to, so calling this again after more arrows is
		// consistent.
		Player1WonSet = scoreSelf;
		Player2WonSet = scoreOpp;
	}

    public static OneShotData GetSelfCurrentGrade()
    {
    	int index = TurnIndex(turnCount + 1, RealPVPGameData.my_index);
		return Player1Grades[round - 1][index];
    }

	public static OneShotData GetSelfGrade(int round, int shoot)
	{
		return Player1Grades[round - 1][shoot - 1];
	}
	
	public static OneShotData GetOppGrade(int round, int shoot)
	{
		return Player2Grades[round - 1][shoot - 1];
	}
    
    public static OneShotData GetOppCurrentGrade()
    {
    	// Mode 4 reads the opponent's shot from battleData. Other modes read it from the opponent
    	// recording.
    	if(GameShare.CurMode == 4)
    	{
			int index = TurnIndex(turnCount + 1, RealPVPGameData.other_index);
			return battleData.otherPlayer.score[round - 1][index];
		}else
		{
	        int index = TurnIndex(turnCount + 1, RealPVPGameData.other_index);
	        return oppRecordData.grades[round - 1][index];
		}
    }

    //获取倒数第二支箭，但要注意短时全部是上一局的箭
	public static OneShotData GetOppPreGrade()
	{
		// When turnCount is 0, a new round has just started, so the lookup steps back to the
		// previous round with truecount 4. Because that round is earlier than the current one,
		// slot 1 (its last arrow) is chosen.
		int truecount = turnCount;
		int trueround = round - 1;
		if(truecount == 0)
		{
			truecount = 4;
			trueround --;
		}
		if(GameShare.CurMode == 4)
    	{
			int index = trueround < round - 1 ? 1 : TurnIndex(truecount, RealPVPGameData.other_index);
			return battleData.otherPlayer.score[trueround][index];
		}else
		{
	        int index = trueround < round - 1 ? 1 : TurnIndex(truecount, RealPVPGameData.other_index);
	        return oppRecordData.grades[trueround][index];
		}
	}

    public static OneShotData GetOppCurrentGradeLocal()
    {
        int index = TurnIndex(turnCount + 1, RealPVPGameData.other_index);
        return Player2Grades[round - 1][index];
    }

    /// <summary>
    /// Returns 2 when turn is 1, and 1 for any other value.
    /// </summary>
    public static int NextShootTurn()
    {
        int next = 1;
        if (turn == 1)
        {
            next = 2;
        }

        return next;
    }

    //判断是否是自己该出手的回合
    public static bool IsMyTurn()
    {
    	// In modes 4 and above, the turn is compared with the server-assigned index. In lower
    	// modes, player 1 is always the local player.
    	if(GameShare.CurMode >= 4)
    	{
        	return turn == RealPVPGameData.my_index;
        }else
        {
        	return turn == 1;
        }
    }

	public static bool IsMeFirst()
	{
		if(RealPVPGameData.first_index == RealPVPGameData.my_index)
		{
			return true;
		}else
		{
			return false;
		}
	}
	
    /// <summary>
    /// Instance method that resets the shared static state. It must run before any grade setter or
    /// getter, because they index Player1Grades and Player2Grades. turn starts at
    /// RealPVPGameData.first_index, so that value must already be set.
    /// </summary>
    public void Init()
    {
    	//标记结束
    	pvpover = false;
    	willShootOff = false;

    	turn = RealPVPGameData.first_index;
    	totalRounds = 1;
    	turnCount = 0;
    	LogicTurnCount = 0;

    	palyer1ShotIndex = 0;
		palyer2ShotIndex = 0;

    	round = 1;
    	LogicRound = 1;
    	counter = 15;
    	limite = 15;
    	ready = false;
    	roundIncreaed = false;
    	pvpover = false;

    	hasGetWifiResult = false;
    	selfRecordData = null;
    	loseGift = null;
    	Player1WonSet = 0;
        Player2WonSet = 0;

    	// Four rounds with two slots each. Round 4 uses only slot 0, and null marks an arrow not
    	// yet shot.
    	Player1Grades = new List<List<OneShotData>>{
    		new List<OneShotData>{null, null},
			new List<OneShotData>{null, null},
			new List<OneShotData>{null, null},
			new List<OneShotData>{null, null}
    	};
    	Player2Grades = new List<List<OneShotData>>{
    		new List<OneShotData>{null, null},
			new List<OneShotData>{null, null},
			new List<OneShotData>{null, null},
			new List<OneShotData>{null, null}
    	};
    }

    //获取目标间距
    public static float GetTargetDistance()
    {
    	// Mode 4 asks RealPVPGameData. Mode 5 reads the opponent recording's per-round status, and
    	// any other mode reads resData. Rounds past 3 all use status[3].
    	if(GameShare.CurMode == 4)
    	{
			return RealPVPGameData.GetTargetDistance();
		}else if(GameShare.CurMode == 5)
		{
			if(round == 1)
			{
				return OneVsOneGameConfig.oppRecordData.status[0].distance;
			}else if(round == 2)
			{
				return OneVsOneGameConfig.oppRecordData.status[1].distance;
			}else if(round == 3)
			{
				return OneVsOneGameConfig.oppRecordData.status[2].distance;
			}else
			{
				return OneVsOneGameConfig.oppRecordData.status[3].distance;
			}
		}else
		{
			if(round == 1)
			{
				return OneVsOneGameConfig.resData.data.status[0].distance;
			}else if(round == 2)
			{
				return OneVsOneGameConfig.resData.data.status[1].distance;
			}else if(round == 3)
			{
				return OneVsOneGameConfig.resData.data.status[2].distance;
			}else
			{
				return OneVsOneGameConfig.resData.data.status[3].distance;
			}
		}
    }

    //检查 pve的数据
    //如果缺失，则替换为随机值
	public static void CheckData(PvpCondom data)
	{
		// Rounds 1 to 3 that are not valid get two random shots between 0 and 0.8. Round 4 gets a
		// single shot between 0 and 0.5. The data is changed in place and then kept in resData,
		// which GetTargetDistance reads.
		for(int i = 0; i < 3; i ++)
		{
			if(!data.data.rounds[i].vaild)
			{
				data.data.rounds[i].shots = new float[2];
				data.data.rounds[i].shots[0] = UnityEngine.Random.Range(0.0f, 0.8f);
				data.data.rounds[i].shots[1] = UnityEngine.Random.Range(0.0f, 0.8f);
			}
		}
		//第四轮只有一箭
		if(!data.data.rounds[3].vaild)
		{
			data.data.rounds[3].shots = new float[1];
			data.data.rounds[3].shots[0] = UnityEngine.Random.Range(0.0f, 0.5f);
		}

		resData = data;
	}
}
