/*
 * Keeps game timers and login-streak records driven by real time. About once per second, Update
 * sends a one-off session event after 335 seconds, counts down a server-set rank timer and checks
 * the bonus timer against UserData's reset time; it fires Msg_ResetRank or Msg_InitDot when one
 * runs out. Server callbacks start timers by stamping Time.realtimeSinceStartup, and the methods
 * ending in ThroughTime return the seconds elapsed since those stamps. On pause the current time
 * is saved to PlayerPrefs; on start or focus Init compares it with now to get offline seconds and
 * advance a consecutive-day counter with Adjust milestone events.
 */
using System;
using UnityEngine;

public class TimeManager : MonoBehaviour {

    public static float RankTime = 0;
    public static float RetRankTime = 0;
    public static float SetRankMoment = 0;
    public static bool serverSetRankTime = false;

	public static float SetCardTimeMoment = 0;
	public static bool serverSetCardTime = false;
	
    public static float SetBonusTimeMoment = 0;
    public static bool serverSetBonusTime = false;
    public static int RetBonusTime = 0;

    public static float ServerSetSpecialMoment = 0;
	
    public static float ServerSetHalloweenBoxMoment = 0;

	public static bool ServerSetPopSpecialAgainTime = false;
	public static float ServerSetPopSpecialAgainMoment = 0;

    public static float GetEntryMoment = 0;

    public static float GetFreeMatchMoment = 0;

    public static float GetWheelVideoMoment = 0;

	/// <summary>
	/// count accumulates unscaled seconds; limite is the one-second period of the checks in Update.
	/// </summary>
	private float count = 0;
	private float limite = 1;

    private float getFreeBoxInfoTime = 0;

	public static bool sessionSended = false;

	public static int time2Last = 0;

    public static DateTime OnlineTime;
    public static DateTime OfflineTime;

	void Start () {

		Init ();
	}
	
	void Update () {
		// While count is at most 1 it only accumulates; once above, 1 is subtracted and the checks
		// run, so overshoot carries over (1.02 becomes 0.02 plus this frame's delta).
		if (count <= limite) {
			count += Time.unscaledDeltaTime;
		} else {
			count -= 1;
			count += Time.unscaledDeltaTime;

			// realtimeSinceStartup counts from app launch and sessionSended is static and not
			// saved, so this fires once per process run after 335 seconds.
			if (Time.realtimeSinceStartup >= 335 && !sessionSended) {
				Statistics.Adjust_Event ("9si5kp");
				sessionSended = true;
			}

            if (serverSetRankTime) {
                // Remaining time is RankTime minus the seconds since it was set; RankTime 600 set
                // at 100 s gives 450 at 250 s.
                RetRankTime = RankTime - (Time.realtimeSinceStartup - SetRankMoment);
                // Only a strictly negative value resets the timer, and clearing the flag makes
                // Msg_ResetRank go out once.
                if (RetRankTime < 0) {
                    serverSetRankTime = false;
                    RetRankTime = 0;
                    RankTime = 0;
                    UnsafeMsgCenter.Instance.RunListener("Msg_ResetRank", null);
                }
            }

            if (serverSetBonusTime) {
                // Whole seconds left are reset_time minus the floored elapsed seconds; reset_time
                // 3600 with 59.7 s elapsed gives 3541.
                RetBonusTime = UserData.GetInstance().bonusData.reset_time - Mathf.FloorToInt(GetBonusThroughTime());
                // At zero or below, the bonus becomes claimable in UserData and Msg_InitDot is
                // broadcast; unlike the rank check, this test uses <=.
                if (RetBonusTime <= 0) {
                    serverSetBonusTime = false;
                    RetBonusTime = 0;
                    UserData.GetInstance().bonus = true;
                    UserData.GetInstance().bonusData.receive = true;
                    UnsafeMsgCenter.Instance.RunListener("Msg_InitDot", null);
                }   
            }

			if (ServerSetPopSpecialAgainTime && !UserData.GetInstance().popup && UserData.GetInstance().special_time > 0) {
			}
	
		}
	}

	/// <summary>
	/// 设置冲榜倒计时
	/// </summary>
	public static void ServerSetRankTime(int t) {
		// t is in seconds; Update counts it down from the moment stamped here.
		RankTime = t;
		SetRankMoment = Time.realtimeSinceStartup;
		serverSetRankTime = true;
	}

    /// <summary>
    /// Sets the card time moment.
    /// </summary>
	public static void ServerSetCardTime() {
		// The card timer only stamps a start; GetCardThroughTime reports elapsed seconds from it,
		// and Update does not count it down.
		SetCardTimeMoment = Time.realtimeSinceStartup;
		serverSetCardTime = true;
	}

    public static void ServerSetBonusTime() {
        SetBonusTimeMoment = Time.realtimeSinceStartup;
        // Setting the flag makes Update start comparing elapsed time with UserData's bonus
        // reset_time.
        serverSetBonusTime = true;
    }

	public static void ServerSetPopupSpecialAgain() {
		ServerSetPopSpecialAgainMoment = Time.realtimeSinceStartup;
		ServerSetPopSpecialAgainTime = true;
	}

	public static float GetCardThroughTime() {
		return Time.realtimeSinceStartup - SetCardTimeMoment;
	}

    public static float GetBonusThroughTime() {
        return Time.realtimeSinceStartup - SetBonusTimeMoment;
    }

    /// <summary>
    /// GetFreeMatchMoment and GetWheelVideoMoment are not set by any method in this class; left at
    /// 0, the result is simply the seconds since startup.
    /// </summary>
    public static float GetFreeMatchThroughTime() {
        return Time.realtimeSinceStartup - GetFreeMatchMoment;
    }

    public static float GetLuckyWheelThroughTime()
    {
        return Time.realtimeSinceStartup - GetWheelVideoMoment;
    }

	//退出时
	public void OnApplicationPause(bool pause) {
		// Saving only when the app pauses records when the player left; Init reads the value back.
		if (pause) {
			QuitCase ();
		}
	}

	public void QuitCase() {
        // Init parses this string with GameUtil.GetTime, so it must stay in the format
        // GameUtil.ConvertDateTimeString writes.
        String nowString = GameUtil.ConvertDateTimeString(System.DateTime.Now);
        PlayerPrefs.SetString("offline_time", nowString);
	}

	public void OnApplicationFocus(bool focus) {
		if (focus) {
			// Regaining focus reruns Init, which recomputes offline seconds and may advance the
			// streak; Start calls it too.
			Init ();
		}
	}

	public static void Init() {
		OfflineTime = System.DateTime.Now;
		OnlineTime = System.DateTime.Now;
		// time2Last stays 0 when no offline time has been saved.
		time2Last = 0;
        String offlineString = PlayerPrefs.GetString("offline_time", string.Empty);
        int isContinue = PlayerPrefs.GetInt("continue", 0);

        if (offlineString != string.Empty)
        {
            OfflineTime = GameUtil.GetTime(offlineString);

            if (OnlineTime < OfflineTime)
            {
                // A saved time later than now, as after the clock is set back, gives 0 rather than
                // a negative gap.
                time2Last = 0;
            }
            else
            {
                // Seconds offline, truncated; a gap of 2 h 5 min gives 7500.
                time2Last = (int)(OnlineTime - OfflineTime).TotalSeconds;
            }

            // The counter advances and offline_time is overwritten with now only when
            // isDayContonue holds; otherwise the counter is neither advanced nor reset here.
            if (GameUtil.isDayContonue(OfflineTime, OnlineTime))
            {
                isContinue++;
                PlayerPrefs.SetInt("continue", isContinue);
                PlayerPrefs.SetString("offline_time", GameUtil.ConvertDateTimeString(OnlineTime));

                // The 10-day and 7-day events are sent once ever, each guarded by its own
                // PlayerPrefs flag; the 3-day branch sends one event every time the count equals 3
                // and a second only the first time.
                if (isContinue == 10 && PlayerPrefs.GetInt("continue10", 0) == 0)
                {
                    Debug.Log("AAAAAAAAA----发送连续10天登陆事件");
                    PlayerPrefs.SetInt("continue10", 1);
                    Statistics.Adjust_Event("v5ypy3");
                }
                else if (isContinue == 7 && PlayerPrefs.GetInt("continue7", 0) == 0)
                {
                    Debug.Log("AAAAAAAAA----发送连续7天登陆事件");
                    PlayerPrefs.SetInt("continue7", 1);
                    Statistics.Adjust_Event("h26ndj");
                }
                else if (isContinue == 3)
                {
                    Statistics.Adjust_Event("2bjudq");
                    Debug.Log("AAAAAAAAA----发送连续3天登陆事件");
                    if (PlayerPrefs.GetInt("continue3", 0) == 0)
                    {
                        PlayerPrefs.SetInt("continue3", 1);
                        Statistics.Adjust_Event("k6zbfg");
                    }
                   
                }

            }
        }
      
	}
}
