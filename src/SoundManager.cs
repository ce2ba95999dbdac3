/*
 * Acts as a central audio service, created lazily as a plain singleton. It loads and caches clips
 * from Resources/music, plays background music on the lobby and in-game sources owned by
 * BGMPlayer, and passes effects to EffectPlayer. The on/off flags for lobby music, in-game music
 * and effects are ints (1 on, 0 off) kept in PlayerPrefs. Init registers message handlers, so
 * sending PLAY_LobbyBGM, PLAY_IngameBGM or PLAY_EFFECT with a MicData payload starts sound.
 * bgmStack records each clip as music starts, so PlayPreBGM can step back to the previous one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Payload for the play messages: a clip name under Resources/music and a loop flag; the
/// two-argument constructor defaults loop to true, but the parameterless default struct leaves it
/// false.
/// </summary>
public struct MicData
{
	public string path;
	public bool loop;

	public MicData(string filename, bool b = true)
	{
		path = filename;
		loop = b;
	}
}

public class SoundManager:object {

	private Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();
	private Stack<AudioClip> bgmStack = new Stack<AudioClip>();

	private AudioSource bgm_lobby;
	private AudioSource bgm_ingame;
	private EffectPlayer _effPlayer;
	private int lobby_music;
	private int effect;
	private int ingame_music;
	
	private static SoundManager _instance;
	
	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <returns>The instance.</returns>
	public static SoundManager GetInstance()
	{
		if (_instance == null)
		{
			_instance = new SoundManager();
			// Init runs once, right after construction, and creates the BGMPlayer and EffectPlayer
			// objects if they do not exist yet.
			_instance.Init();
		}
		return _instance;
	}

	public AudioClip GetAudioClip(string name){
		if (audioClips.ContainsKey (name)) {
			return audioClips [name];
		} else {
			// A load that finds nothing stores null under the name, so later calls return the
			// cached null without retrying.
			AudioClip ac = (AudioClip)Resources.Load ("music/"+name);
			audioClips.Add (name, ac);
			return ac;
		}
	}

	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init()
	{
		bgm_lobby = BGMPlayer.GetLobbyAudioSource ();
		bgm_ingame = BGMPlayer.GetIngameAudioSource ();
		_effPlayer = EffectPlayer.GetInstance ();

		if (PlayerPrefs.HasKey ("lobby_music")) {
			// Through the HasKey checks, an absent key means 1, so lobby music, in-game music and
			// effects all start enabled on a fresh install.
			lobby_music = PlayerPrefs.GetInt ("lobby_music", 1);
		} else {
			lobby_music = 1;
		}

		if (PlayerPrefs.HasKey ("ingame_music")) {
			ingame_music = PlayerPrefs.GetInt ("ingame_music", 1);
		} else {
			ingame_music = 1;
		}

		if (PlayerPrefs.HasKey ("effect")) {
			effect = PlayerPrefs.GetInt ("effect", 1);
		} else {
			effect = 1;
		}

		UnsafeMsgCenter.Instance.Register ("PLAY_LobbyBGM", PlayLobbyBgmMsg);
		UnsafeMsgCenter.Instance.Register ("PLAY_IngameBGM", PlayIngameBgmMsg);
		UnsafeMsgCenter.Instance.Register ("PLAY_EFFECT", PlayEffectMsg);
	}

	public void PauseAll()
	{
		AudioListener.pause = true;
	}

	public void ResumAll()
	{
		AudioListener.pause = false;
	}

	/// <summary>
	/// Pauses the BGM.
	/// </summary>
	public void PauseBGM()
	{
		bgm_lobby.Pause ();
		bgm_ingame.Pause ();
	}

	/// <summary>
	/// Resumes the BGM.
	/// </summary>
	public void ResumeBGM()
	{
		bgm_lobby.UnPause ();
		bgm_ingame.UnPause ();
	}
		
	public void PlayEffect(AudioClip clip=null, float volumScale = 1, bool loop=false)
	{

		// Effects play only while the effect flag is 1; CloseEffect sets it to 0.
		if (effect == 1) {
			_effPlayer.PlayEffect (clip, volumScale, loop);
		}
	}

	public void PlayEffect(string clipPath, float volumScale = 1, bool loop=false)
	{
		
		if (effect == 1) {
			AudioClip clip = GetAudioClip (clipPath);
			_effPlayer.PlayEffect (clip, volumScale, loop);
		}
	}

	private void PlayBGM(AudioSource bgm, bool loop = true)
	{
		// Only a stopped source is started and gets its loop flag set; a source that is already
		// playing is left as it is.
		if (!bgm.isPlaying) {
			bgm.Play ();
			bgm.loop = loop;
		}
	}

	private void PlayPreBGM(AudioSource bgm)
	{
		// Pops the current clip and restarts bgm with the clip now on top, the one pushed before
		// it.
		if (bgmStack.Count > 0) {
			bgmStack.Pop ();
			AudioClip ac = bgmStack.Peek ();
			bgm.clip = ac;
			bgm.Play ();
		}
	}

	public void SetVolume(float v)
	{
		// Clamps to the range 0..1 (1.4 becomes 1, -0.2 becomes 0) before setting the global
		// listener volume.
		v = v > 1f ? 1f : v;
		v = v < 0 ? 0 : v;

		AudioListener.volume = v;
	}

	public void SetBGMVolume(float v)
	{
		v = v > 1f ? 1f : v;
		v = v < 0 ? 0 : v;
		bgm_lobby.volume = v;
		bgm_ingame.volume = v;
	}

	public void OpenLobbyBGM()
	{
		bgm_lobby.Play ();
		lobby_music = 1;
		PlayerPrefs.SetInt ("lobby_music", lobby_music);

		// Pushes the clip the lobby source holds, making it the top entry that PlayPreBGM steps
		// back from.
		bgmStack.Push (bgm_lobby.clip);
	}

	public void CloseLobbyBGM()
	{
		bgm_lobby.Stop ();
		lobby_music = 0;
		PlayerPrefs.SetInt ("lobby_music", lobby_music);

		// Closing either music channel clears the whole stack, lobby and in-game history alike.
		bgmStack.Clear ();
	}

	public bool isLobbyBGMOpen()
	{
		// Any nonzero stored value counts as open.
		return System.Convert.ToBoolean (lobby_music);
		
	}

	public void OpenIngameBGM()
	{
		// Unlike OpenLobbyBGM, this only sets the flag; in-game music starts with the next
		// PLAY_IngameBGM message.
		ingame_music = 1;
		PlayerPrefs.SetInt ("ingame_music", ingame_music);
	}

	public void CloseIngameBGM()
	{
		bgm_ingame.Stop ();
		ingame_music = 0;
		PlayerPrefs.SetInt ("ingame_music", ingame_music);

		bgmStack.Clear ();
	}
	
	public bool isIngameBGMOpen()
	{
		return System.Convert.ToBoolean (ingame_music);
		
	}

	public void OpenEffect()
	{
		effect = 1;
		PlayerPrefs.SetInt ("effect", 1);
	}

	public void CloseEffect()
	{
		effect = 0;
		PlayerPrefs.SetInt ("effect", 0);
	}

	public void StopEffect()
	{
		_effPlayer.StopEffect ();
	}

	public bool isEffectOpen()
	{
		return System.Convert.ToBoolean (effect);
	}

	private void PlayLobbyBgmMsg(object data)
	{
		bgm_ingame.Stop ();
		MicData micData = (MicData)data;
		// The in-game source is stopped in every case; lobby music then plays only if it is
		// enabled and the name is non-empty and differs from BGMPlayer.BgmName.
		if (isLobbyBGMOpen() && micData.path != BGMPlayer.GetInstance().BgmName && !string.IsNullOrEmpty (micData.path)) {
			AudioClip ac = GetAudioClip (micData.path);
			bgm_lobby.clip = ac;
			PlayBGM (bgm_lobby, micData.loop);
			bgmStack.Push (ac);
		}
	}

	private void PlayIngameBgmMsg(object data)
	{
		bgm_lobby.Stop ();
		MicData micData = (MicData)data;
		// Mirrors PlayLobbyBgmMsg with the two sources swapped.
		if (isIngameBGMOpen() && micData.path != BGMPlayer.GetInstance().BgmName && !string.IsNullOrEmpty (micData.path)) {
			AudioClip ac = GetAudioClip (micData.path);
			bgm_ingame.clip = ac;
			PlayBGM (bgm_ingame, micData.loop);
			bgmStack.Push (ac);
		}
	}

	private void PlayEffectMsg(object data)
	{
		MicData micData = (MicData)data;
		if (!string.IsNullOrEmpty (micData.path)) {
			AudioClip ac = GetAudioClip (micData.path);
			// Goes through PlayEffect, so the effect flag still applies; volume is fixed at 1.
			PlayEffect (ac, 1,micData.loop);
		}
	}

}
