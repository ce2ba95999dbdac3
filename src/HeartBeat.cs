/*
 * Sends a PvP heartbeat request once per second of unscaled time, but only between a start message
 * and a stop message. Awake subscribes to those messages and OnDestroy unsubscribes. The started
 * flag is shared by Update, which sends the requests, and OnHeartBeat, which handles the replies.
 * A successful reply forwards the opponent's emoji and the room's player count to other listeners.
 * A reply showing fewer than two players, or three failed replies in a row, clears started and
 * sends a quit-room message.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeartBeat : MonoBehaviour
{
    bool started = false;
    /// <summary>
    /// Adds up unscaled seconds, so the heartbeat rate does not change with Time.timeScale.
    /// </summary>
    float count = 0;
    /// <summary>
    /// Counts consecutive error replies. It is reset by any successful reply, by start and by stop.
    /// </summary>
    int loseCount = 0;

    void Awake()
    {
        UnsafeMsgCenter.Instance.Register("Msg_StartHeartBeat", OnStartHeartBeat);
        UnsafeMsgCenter.Instance.Register("Msg_StopHeartBeat", OnStopHeartBeat);
    }

    void OnDestroy()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_StartHeartBeat", OnStartHeartBeat);
        UnsafeMsgCenter.Instance.Remove("Msg_StopHeartBeat", OnStopHeartBeat);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (started)
        {
            count += Time.unscaledDeltaTime;
            if (count >= 1)
            {
                // Subtracting instead of zeroing keeps the leftover time: 1.02 becomes 0.02, so
                // requests average one per second. After a 2.5-second frame, the remaining 1.5
                // sends another request on the next frame.
                count -= 1;
                RequestHeartBeat();
            }
        }
    }

    void OnStartHeartBeat(object data)
    {
        loseCount = 0;
        started = true;
    }

    void OnStopHeartBeat(object data)
    {
        loseCount = 0;
        started = false;
    }

    void RequestHeartBeat()
    {
        HttpNetWork.GetInstance().PvpHeartBeat(OnHeartBeat);
    }

    void OnHeartBeat(NetResponse data)
    {
        // if stopped, just return
        if (!started)
        {
            // Replies that arrive after a stop are dropped, so they cannot send another quit or
            // update message.
            return;
        }

        if (!data.IsError)
        {
            loseCount = 0;
            BattleHeartBeat heartBeat = JsonUtility.FromJson<BattleHeartBeatWrapper>(data.Data).data;
            // -1 means the heartbeat carries no emoji.
            if (heartBeat.emoji != -1)
            {
                UnsafeMsgCenter.Instance.RunListener("Msg_SendEmojiOpp", (EmojiEnum)heartBeat.emoji);
            }
            if(heartBeat.playerIndex == 2)
            {
                // With playerIndex 2, fewer than two players means quit at any time. The other
                // branch quits only after RealPVPGameData.gameStarted is true, so it stays in a
                // room of one before the game starts.
                if(heartBeat.playerCount < 2)
                {
                    started = false;
                    UnsafeMsgCenter.Instance.RunListener("Msg_QuitRoom", null);
                }
            }
            else
            {
                if (RealPVPGameData.gameStarted && heartBeat.playerCount < 2)
                {
                    started = false;
                    UnsafeMsgCenter.Instance.RunListener("Msg_QuitRoom", null);
                }
            }
            Debug.Log("RRRRRRRR==========>" + JsonUtility.ToJson(heartBeat));
            UnsafeMsgCenter.Instance.RunListener("Msg_UpdateRoomPlayer", heartBeat.playerCount);
        }
        else
        {
            loseCount++;
            // Example: errors at 1s, 2s and 3s reach 3 here. Clearing started then stops any
            // further requests.
            if (loseCount >= 3)
            {
                started = false;
                loseCount = 0;
                // the battle might be over
                UnsafeMsgCenter.Instance.RunListener("Msg_QuitRoom", null);
            }
        }
    }
}
