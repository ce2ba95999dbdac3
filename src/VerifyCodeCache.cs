/*
 * Per-user singleton that holds a queue of verification codes fetched ahead of time from the
 * server, and requests another code whenever fewer than three remain. New loads the cache from
 * PlayerPrefs under the user id plus a fixed key, and falls back to an empty cache. GetCode hands
 * out the oldest code and tops the queue up again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class VerifyCodeCache  {

	private static VerifyCodeCache _instance = null;
	private bool requetingCode = false;

	/// <summary>
	/// While the user id is empty, New returns null, so this also returns null; the next call tries
	/// again.
	/// </summary>
	public static VerifyCodeCache GetInstance()
	{
		if (_instance == null)
		{
			_instance = New();
		}
		return _instance;
	}

	


	const string PerfKey = "verifyCodeCahce";

	private void Save()
	{
		string json = JsonUtility.ToJson(this);
		string user_id = UserData.GetInstance().user_id;
		// Saving is skipped when there is no user id, since the key is built from it.
		if (string.IsNullOrEmpty(user_id) == true) {
			Debug.LogError ("user id is null,do not save and ignore.");
			return;
		}
		PlayerPrefs.SetString(user_id+PerfKey, json);
	}

	public static VerifyCodeCache New()
	{
		
		string user_id = UserData.GetInstance().user_id;
		if (string.IsNullOrEmpty(user_id) == true) {
			return null;
		}

		string json = PlayerPrefs.GetString(user_id+PerfKey);
		var instance = JsonUtility.FromJson<VerifyCodeCache>(json);
		// When nothing can be loaded, a new empty cache is used.
		if (instance == null) instance = new VerifyCodeCache();
		// Starts a request straight away if fewer than three codes are stored.
		instance.Refresh();
		return instance;
	}

	public Queue<string> codes = new Queue<string>();
	public string usingCode = string.Empty;

	void AddNewCode(string code)
	{ 
		codes.Enqueue(code);
	}

	void RequestCode()
	{
		// True while a request is in flight; reset in the callback whether or not the request
		// succeeded.
		requetingCode = true;

		HttpNetWork.GetInstance().GetVertificationCode(response =>
		{
			requetingCode = false;
			// A failed response adds nothing; the next Refresh requests again.
			if(response.IsError == false)
			{
				VertificationCondom condom = JsonUtility.FromJson<VertificationCondom>(response.Data);
				var data = condom.data;
				AddNewCode(data.code);
			}
		});
	}




	/// <summary>
	/// Returns null when the queue is empty and starts a request, so a later call can succeed.
	/// Otherwise it dequeues a code, keeps it as usingCode and refills; for example, 3 stored codes
	/// leave 2, which triggers a request.
	/// </summary>
	public string GetCode()
	{
		if (codes.Count == 0)
		{
			Refresh();
			return null;
		}
		usingCode = codes.Dequeue();
		Refresh();
		return usingCode;
	}

	public void Refresh()
	{
		// Each call made while the count is under three sends its own request, so several calls in
		// a row can each request a code.
		if (codes.Count < 3)
		{
			RequestCode();
		}
	}

	public void Cusume(string code)
	{
		// The code argument is not read; only usingCode is cleared before refilling.
		usingCode = string.Empty;
		Refresh();
	}
}
