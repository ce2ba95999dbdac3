/*
 * Plays sound effects through a pool of child AudioSources under one persistent object. Each play
 * takes a source from the unused stack or creates one, marks it active and tracks it in
 * usedSources. It also starts a realtime coroutine that, after the clip's length, deactivates the
 * source and returns it to the stack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class EffectPlayer : MonoBehaviour {
	private static EffectPlayer _instance;
	private List<AudioSource> usedSources = new List<AudioSource>();
	private Stack<AudioSource> unusedSources = new Stack<AudioSource>();

	public static EffectPlayer GetInstance(){
		if (_instance == null) {
			GameObject obj = new GameObject ();
			DontDestroyOnLoad (obj);
			_instance = obj.AddComponent<EffectPlayer> ();
			obj.name = _instance.GetType ().Name;
		}

		return _instance;
	}

	AudioSource GetFreeAudioSource(){
		if (unusedSources.Count > 0) {
			return unusedSources.Pop ();
		}

		// New sources are parented to this object, so they persist with it; playOnAwake is off, so
		// reactivating a pooled source does not start sound by itself.
		GameObject obj = new GameObject("effSource");
		obj.transform.SetParent (transform,false);
		AudioSource tmpAudio = obj.AddComponent<AudioSource>();
		tmpAudio.loop = false;
		tmpAudio.playOnAwake = false;

		return tmpAudio;
	}

	void CollectAudioSource(AudioSource audio){
		audio.gameObject.SetActive (false);
		usedSources.Remove (audio);
		unusedSources.Push (audio);
	}

	IEnumerator DelayCollect(float delay, AudioSource audio){
		// WaitForSecondsRealtime ignores Time.timeScale, so sources are reclaimed on schedule even
		// when time scale is zero.
		yield return new WaitForSecondsRealtime (delay);
		CollectAudioSource (audio);
	}

	public void PlayEffect(AudioClip clip, float volum, bool loop){
		AudioSource tmpAudio = GetFreeAudioSource ();
		tmpAudio.gameObject.SetActive (true);
		usedSources.Add (tmpAudio);

		tmpAudio.clip = clip;
		tmpAudio.loop = loop;
		tmpAudio.volume = volum;
		tmpAudio.Play ();

		StartCoroutine (DelayCollect(clip.length, tmpAudio));
	}

	public void PlayEffect(string clipPath, float volum, bool loop){
		AudioClip clip = SoundManager.GetInstance ().GetAudioClip (clipPath);
		AudioSource tmpAudio = GetFreeAudioSource ();
		tmpAudio.gameObject.SetActive (true);
		usedSources.Add (tmpAudio);

		tmpAudio.clip = clip;
		tmpAudio.loop = loop;
		tmpAudio.volume = volum;
		tmpAudio.Play ();

		StartCoroutine (DelayCollect(clip.length, tmpAudio));
	}

	/// <summary>
	/// Stops every source still in use but leaves it in usedSources; its pending coroutine still
	/// returns it to the pool.
	/// </summary>
	public void StopEffect(){
		int len = usedSources.Count;
		for (int i = 0; i < len; i++) {
			usedSources[i].Stop();
		}
	}

}
