/*
 * Caches assets loaded from Resources by path in static dictionaries shared by all callers.
 * LoadAsync starts at most one request per path and merges the callbacks of overlapping calls.
 * LoadSync loads immediately. Later calls for a cached path receive the stored asset at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResourcesManager
{
	public class ResReference
	{
		public UnityEngine.Object res;

		public ResReference(string s)
		{
			path = s;
			reference = 0;
			res = null;
		}

		public string path
		{
			get;
			private set;
		}

		public int reference
		{
			get;
			private set;
		}

		public void Retain()
		{
			reference++;
		}

		public void Release()
		{
			reference--;
			// Clamping at zero means each extra Release also removes the path from the cache
			// again.
			reference = reference >= 0 ? reference : 0;
			if (reference == 0)
			{
				RemoveFromResDic(path);
			}
		}
	}

	static Dictionary<string, UnityEngine.Object> loadedRes = new Dictionary<string, UnityEngine.Object>();
	/// <summary>
	/// Maps a path that is loading to the combined callbacks waiting for it. A null value means the
	/// load is running but no callback is waiting yet.
	/// </summary>
	static Dictionary<string, Delegate> loadingRes = new Dictionary<string, Delegate>();

	public ResourcesManager()
	{

	}

	public static IEnumerator LoadAsync(string res, Action<UnityEngine.Object> cb)
	{
		if (!loadedRes.ContainsKey(res))
		{
			// A repeat call for a loading path only adds its callback and finishes without
			// yielding. The first call's coroutine later invokes the combined delegate, so both
			// callbacks receive the asset.
			if (loadingRes.ContainsKey(res))
			{
				if (loadingRes[res] != null)
				{
					if (cb != null)
					{
						loadingRes[res] = (Action<UnityEngine.Object>)Delegate.Combine(loadingRes[res], cb);
					}
				}
				else
				{
					loadingRes[res] = cb;
				}
			}
			else
			{
				loadingRes.Add(res, cb);
				ResourceRequest req = Resources.LoadAsync(res);
				yield return req;
				// The asset is cached before the callbacks run, so a callback that asks for the
				// same path is answered immediately.
				loadedRes.Add(res, req.asset);
				if (loadingRes[res] != null)
				{
					((Action<UnityEngine.Object>)loadingRes[res])(req.asset);
				}
				loadingRes.Remove(res);
			}
		}
		else
		{
			if (cb != null)
			{
				cb(loadedRes[res]);
			}
			yield break;
		}
	}

	public static IEnumerator LoadAsync<T>(string res, Action<T> cb) where T : UnityEngine.Object
	{
		if (!loadedRes.ContainsKey(res))
		{
			if (loadingRes.ContainsKey(res))
			{
				if (loadingRes[res] != null)
				{
					if (cb != null)
					{
						loadingRes[res] = (Action<T>)Delegate.Combine(loadingRes[res], cb);
					}
				}
				else
				{
					loadingRes[res] = cb;
				}
			}
			else
			{
				loadingRes.Add(res, cb);
				ResourceRequest req = Resources.LoadAsync<T>(res);
				yield return req;
				loadedRes.Add(res, req.asset);
				if (loadingRes[res] != null)
				{
					((Action<T>)loadingRes[res])(req.asset as T);
				}
				loadingRes.Remove(res);
			}
		}
		else
		{
			if (cb != null)
			{
				cb(loadedRes[res] as T);
			}
			yield break;
		}
	}

	public static void LoadSync(string res, Action<UnityEngine.Object> cb)
	{
		if (!loadedRes.ContainsKey(res))
		{
			UnityEngine.Object obj = Resources.Load(res);
			loadedRes.Add(res, obj);
			if (cb != null)
			{
				cb(obj);
			}
		}
		else
		{
			if (cb != null)
			{
				cb(loadedRes[res]);
			}
		}
	}

	private static void RemoveFromResDic(string s)
	{
		if (loadedRes.ContainsKey(s))
		{
			loadedRes.Remove(s);
		}
	}

	public static void RemoveAll()
	{
		loadedRes.Clear();
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}
}
