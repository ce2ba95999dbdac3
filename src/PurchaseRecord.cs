/*
 * Declares plain serializable data records: a purchase with its user, channel, identifier,
 * signature, oder, raw json, item and cash and coin amounts; a list wrapper for purchases; a local
 * PvP result; and a per-user day and count record.
 */
using System;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Security.Cryptography;
using DG.Tweening;
using ICSharpCode.SharpZipLib.GZip;


[System.Serializable]
public class PurchaseRecord
{
	public string user_id;
	public int channel;
	public string identifier;
	public string signature;
	public string oder;
	public string json;
	public int item_id;
    public int cashNum;
    public int coinNum;
};

/// <summary>
/// Unity's JsonUtility cannot serialize a bare top-level array, so the array is wrapped in a class.
/// </summary>
[System.Serializable]
public class PurchaseRecordList
{
	public PurchaseRecord[] list;
};

[System.Serializable]
public class LocalPvpResultRecord
{
    public string user_id;
    public string vertificationCode;
    public int field;
    public int round;
    public bool win;
};

[System.Serializable]
public class PopSpecialRecord
{
    public string user_id;
    public int day;
    public int count;
};
