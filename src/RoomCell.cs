/*
 * Shows one room in a room list: its entry name, entry fee, room number and player count out of 2.
 * Refresh swaps the data and redraws the row. Join broadcasts Msg_JoinRoom with the room as the
 * payload.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class RoomCell : MonoBehaviour
{

    [SerializeField] Text arana;
    [SerializeField] Text owner;
    [SerializeField] Text playerCount;
    [SerializeField] Text bet;

    bool started;

    /// <summary>
    /// Must be assigned before Start, because Init reads it right away.
    /// </summary>
    public room roomData{ get; set;}
	// Use this for initialization
	void Start ()
    {
        Init();
        started = true;
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    void Init()
    {
        arana.text = LocalizationManager.GetTermTranslation(roomData.entryName);
        bet.text   = LocalizationManager.GetTermTranslation("ENTRY FEE:")+roomData.bet;
        owner.text = LocalizationManager.GetTermTranslation("room_number")+ roomData.show_id;
        // The capacity is fixed at two. Example: a count of 1 shows "1/2".
        playerCount.text = roomData.count.ToString() + "/2";
    }
    
    public void Refresh(room r)
    {
        roomData = r;
        Init();
    }

    public void OnClickJoin()
    {
        Debug.Log(roomData.ip);
        UnsafeMsgCenter.Instance.RunListener("Msg_JoinRoom", roomData);
    }
}
