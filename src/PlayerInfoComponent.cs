/*
 * Keeps a player's name, country flag and avatar in step with UserData. Awake registers four
 * message handlers and OnDestroy removes them. Start fills all three widgets once and sets inited,
 * and after that OnEnable refreshes them each time the object is re-enabled. The avatar is the
 * chosen built-in head if there is one, otherwise the texture in GameShare.player1Tex, otherwise a
 * download request whose result OnHeadDownloaded applies.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfoComponent : MonoBehaviour
{
	private void Awake()
	{
		UnsafeMsgCenter.Instance.Register("Msg_NationUpdate", new funmsg(this.OnNationChange));
		UnsafeMsgCenter.Instance.Register("Msg_HeadDownloaded", new funmsg(this.OnHeadDownloaded));
		UnsafeMsgCenter.Instance.Register("Msg_FBRequested", new funmsg(this.OnFBRequested));
		UnsafeMsgCenter.Instance.Register("Msg_NameUpdate", new funmsg(this.OnNameChange));
	}

	public void OnDestroy()
	{
		base.StopAllCoroutines();
		UnsafeMsgCenter.Instance.Remove("Msg_NationUpdate", new funmsg(this.OnNationChange));
		UnsafeMsgCenter.Instance.Remove("Msg_HeadDownloaded", new funmsg(this.OnHeadDownloaded));
		UnsafeMsgCenter.Instance.Remove("Msg_FBRequested", new funmsg(this.OnFBRequested));
		UnsafeMsgCenter.Instance.Remove("Msg_NameUpdate", new funmsg(this.OnNameChange));
	}

	private void Start()
	{
		this.OnNationChange(null);
		this.OnNameChange(null);
		this.OnHeadChange(null);
		// Unity runs OnEnable before Start, so inited is still false on that first OnEnable and
		// the widgets are filled only once here.
		this.inited = true;
	}

	private void OnEnable()
	{
		if (this.inited)
		{
			this.OnNationChange(null);
			this.OnNameChange(null);
			this.OnHeadChange(null);
		}
	}

	private void Update()
	{
	}

	private void OnHeadDownloaded(object dat)
	{
		string userId = (string)dat;
		// Ignores downloads for any other user; either the Facebook id or the user id counts as a
		// match.
		if (userId != UserData.GetInstance().facebook_id && userId != UserData.GetInstance().user_id)
		{
			return;
		}
		// A chosen built-in head takes priority over the downloaded picture.
		if (UserData.GetInstance().selectHead != 0)
		{
			this.head.color = Color.white;
			this.head.sprite = Resources.Load<Sprite>("head/head_" + UserData.GetInstance().selectHead);
			return;
		}
		if (GameShare.player1Tex == null)
		{
			return;
		}
		this.head.color = Color.white;
		// The sprite covers the whole texture, with its pivot at the centre.
		this.head.sprite = Sprite.Create(GameShare.player1Tex, new Rect(0f, 0f, (float)GameShare.player1Tex.width, (float)GameShare.player1Tex.height), new Vector2(0.5f, 0.5f));
	}

	private void OnFBRequested(object dat)
	{
		string text = (string)dat;
		if (text != UserData.GetInstance().facebook_id)
		{
			return;
		}
		this.myName.text = UserData.GetInstance().facebook_name;
	}

	public void OnNationChange(object data)
	{
		if (this.flag == null)
		{
			return;
		}
		string nation = UserData.GetInstance().GetNation();
		// An empty nation falls back to "AC".
		if (GameUtil.IsNullOrEmpty(nation))
		{
			nation = "AC";
		}
		// "TPE" loads its own flag only when the system language is Chinese or ChineseSimplified;
		// otherwise the TW flag is used.
		if (nation == "TPE")
		{
			if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified)
			{
				nation = "game_flag/" + nation;
			}
			else
			{
				nation = "game_flag/TW";
			}
		}
		else
		{
			nation = "game_flag/" + nation;
		}
		Sprite sprite = Resources.Load<Sprite>(nation);
		this.flag.sprite = sprite;
	}

	public void OnNameChange(object data)
	{
		if (this.myName == null)
		{
			return;
		}
		// When logged in to Facebook but no Facebook name is stored yet, user_name is shown for
		// now and the profile is requested. OnFBRequested swaps in the Facebook name when the
		// reply for this id arrives.
		if (Facebook.Unity.FB.IsLoggedIn)
		{
			if (GameUtil.IsNullOrEmpty(UserData.GetInstance().facebook_name))
			{
				Debug.Log("FFFFFFF----开始拉取facebook个人信息");
				this.myName.text = UserData.GetInstance().user_name;
				UnsafeMsgCenter.Instance.RunListener("Msg_RequesteFB", UserData.GetInstance().facebook_id);
			}
			else
			{
				Debug.Log("FFFFFFF----已经拉取facebook个人信息");
				this.myName.text = UserData.GetInstance().facebook_name;
			}
		}
		else
		{
			this.myName.text = UserData.GetInstance().user_name;
		}
	}

	public void OnHeadChange(object data)
	{
		if (this.head == null)
		{
			return;
		}
		// Same order as OnHeadDownloaded. With no built-in head and no texture, a download is
		// requested only if a Facebook id exists; otherwise the image is left as it is.
		if (UserData.GetInstance().selectHead != 0)
		{
			this.head.color = Color.white;
			this.head.sprite = Resources.Load<Sprite>("head/head_" + UserData.GetInstance().selectHead);
		}
		else if (GameShare.player1Tex != null)
		{
			this.head.color = Color.white;
			this.head.sprite = Sprite.Create(GameShare.player1Tex, new Rect(0f, 0f, (float)GameShare.player1Tex.width, (float)GameShare.player1Tex.height), new Vector2(0.5f, 0.5f));
		}
		else if (!GameUtil.IsNullOrEmpty(UserData.GetInstance().facebook_id))
		{
			TextureDownloadUnit data2 = new TextureDownloadUnit(UserData.GetInstance().facebook_id, "http://graph.facebook.com/" + UserData.GetInstance().facebook_id + "/picture?type=large");
			UnsafeMsgCenter.Instance.RunListener("Msg_DownLoadHead", data2);
		}
	}

	[SerializeField]
	private Text myName;

	[SerializeField]
	private Image flag;

	[SerializeField]
	private Image head;

	/// <summary>
	/// Guards OnEnable so it refreshes only after Start has run.
	/// </summary>
	private bool inited;
}
