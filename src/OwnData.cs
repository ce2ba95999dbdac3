/*
 * Stores the player's owned items as JSON in ownData.txt under Application.persistentDataPath.
 * Init seeds three default items (one per category 101, 201 and 301, each at exp 1) whenever the
 * array is empty. ReadFromDisk always returns an initialised object, even when the file is missing
 * or unreadable.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class OwnItem
{
	public int id;
	public int exp;
	public int cate_id;
}

[Serializable]
public class OwnData
{
	public OwnItem[] items;

	public void Init()
	{
		// A null or empty array is replaced, but a non-empty array is kept as loaded.
		if(items== null || items.Length == 0)
		{
			items = new OwnItem[3];
			items[0] = new OwnItem();
			items[0].cate_id = 101;
			items[0].id = 10101;
			items[0].exp = 1;
			items[1] = new OwnItem();
			items[1].cate_id = 201;
			items[1].id = 20101;
			items[1].exp = 1;
			items[2] = new OwnItem();
			items[2].cate_id = 301;
			items[2].id = 30101;
			items[2].exp = 1;
		}
	}

	public string Tojson()
	{
		return JsonUtility.ToJson(this);
	}

	/// <summary>
	/// Returns false after logging if the write throws, so callers can tell a failed save from a
	/// good one.
	/// </summary>
	public bool WriteToDisk()
	{
		string jsonstr = Tojson();
		string path = Application.persistentDataPath + "/ownData.txt";
		try
		{
        	File.WriteAllText(path, jsonstr);
		}
		catch(Exception e)
		{
			Debug.LogError("Write To " + path + " Error! ErrorLog: " + e.Message);
			return false;
		}
		return true;
	}

	public static OwnData ReadFromDisk()
	{
		string path = Application.persistentDataPath + "/ownData.txt";
		if (File.Exists(path))
		{
			// A file that exists but is malformed is logged and the defaults below are used.
			try
			{
				OwnData data = JsonUtility.FromJson<OwnData>(File.ReadAllText(path));
				// FromJson may yield null, which falls through to a fresh default object.
				if (data != null)
				{
					data.Init();
					return data;
				}
			}
			catch(Exception e)
			{
				Debug.LogError("Read From " + path + " Error! ErrorLog: " + e.Message);
			}
		}
		OwnData ret = new OwnData();
		ret.Init();
		return ret;
	}
}
