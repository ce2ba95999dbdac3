/*
 * On first request, creates a persistent GameObject that carries this component and two
 * AudioSources, one for lobby music and one for in-game music, and hands them out through static
 * getters; BgmName is a plain stored string.
 */
using UnityEngine;

public class BGMPlayer :MonoBehaviour {

 	private static BGMPlayer _instance;
	private static AudioSource lobby_source;
	private static AudioSource ingame_source;

	private string bgmName = string.Empty;
	public string BgmName
	{
		get{ return bgmName;}
		set{ bgmName = value;}
	}
	
	
	
	public virtual void Awake()
	{
        
	}
	
	public virtual void Start()
	{
	}
	
	
	public virtual void Update()
	{
	}
	
	void OnDestroy() {
	}
	
	void OnEnable() {
	}
	
	void OnDisable() {
	}
	
	public static BGMPlayer GetInstance()
	{
        if (_instance == null)
		{
			GameObject obj = new GameObject();
			// DontDestroyOnLoad keeps the object and both sources alive across scene loads, so the
			// static source fields stay valid.
			DontDestroyOnLoad(obj);
			_instance = obj.AddComponent<BGMPlayer>();
			lobby_source = obj.AddComponent<AudioSource>();
			ingame_source = obj.AddComponent<AudioSource>();
			obj.name = _instance.GetType().Name;
		}
		return _instance;
	}

	/// <summary>
	/// Calls GetInstance first, so a source is never returned before it exists.
	/// </summary>
	public static AudioSource GetLobbyAudioSource(){
		if (_instance == null)
		{
			GetInstance();
		}
		return lobby_source;
	}

	public static AudioSource GetIngameAudioSource(){
		if (_instance == null)
		{
			GetInstance();
		}
		return ingame_source;
	}
}
