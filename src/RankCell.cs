/*
 * Fills one row of a ranking list with a player's name, avatar, country flag, rank and winnings.
 * The data is assigned before Start or replaced through Refresh, and Init renders it. When the
 * name or avatar is not cached yet, Init broadcasts a request through the message center.
 * OnFBRequested and OnHeadDownloaded then fill the value in, but only for broadcasts that carry
 * this row's id. Tapping the row fetches the player's career record and opens the profile window.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class RankCell : MonoBehaviour
{
    /// <summary>
    /// Must be set before Start runs, because Init and every handler read it.
    /// </summary>
    public RankCellData data { set; get; }

    [SerializeField]
    private Image head;

    [SerializeField]
    private Image flag;

    [SerializeField]
    private Text playerName;

    [SerializeField]
    private Text coin;

    [SerializeField]
    private Text rank;

    /// <summary>
    /// Key of this row's avatar texture, either the Facebook id or the player name;
    /// OnHeadDownloaded compares incoming ids against it.
    /// </summary>
    private string uuid;

    private void Start()
    {
        this.Init();
        // Every subscription made here is removed in OnDestroy.
        I2.Loc.LocalizationManager.OnLocalizeEvent += this.OnLocalize;
        UnsafeMsgCenter.Instance.Register("Msg_HeadDownloaded", this.OnHeadDownloaded);
        UnsafeMsgCenter.Instance.Register("Msg_FBRequested", this.OnFBRequested);
        UnsafeMsgCenter.Instance.Register("Msg_NameUpdate", this.OnNameChange);
    }

    private void OnDestroy()
    {
        this.StopAllCoroutines();
        I2.Loc.LocalizationManager.OnLocalizeEvent -= this.OnLocalize;
        UnsafeMsgCenter.Instance.Remove("Msg_HeadDownloaded", this.OnHeadDownloaded);
        UnsafeMsgCenter.Instance.Remove("Msg_FBRequested", this.OnFBRequested);
        UnsafeMsgCenter.Instance.Remove("Msg_NameUpdate", this.OnNameChange);
    }

    private void OnLocalize()
    {
        // Rebuilds the winnings label in the new language, for example "WIN  1500" with two
        // spaces.
        this.coin.text = LocalizationManager.GetTermTranslation("WIN") + "  " + this.data.gold;
    }

    private void Update()
    {
    }

    public void Refresh(RankCellData newData)
    {
        // The comparison is by reference, so passing the same object again does nothing; otherwise
        // pending flag loads are stopped so that a slower load for the old data cannot overwrite
        // the new flag.
        if(newData == this.data)
        {
            return;
        }
        this.data = newData;
        this.StopAllCoroutines();
        this.Init();
    }

    private void Init()
    {

        // Without a Facebook id, or when not logged in to Facebook, user_name is used, falling
        // back to name; otherwise the cached Facebook name is used, or user_name is shown while a
        // name request is broadcast for OnFBRequested to answer.
        if (GameUtil.IsNullOrEmpty(this.data.facebook_id) || !Facebook.Unity.FB.IsLoggedIn)
        {
            if(!GameUtil.IsNullOrEmpty(this.data.user_name))
            {
                this.playerName.text = this.data.user_name;
            }
            else
            {
                this.playerName.text = this.data.name;
            }
        }
        else
        {
            string rankName = UserData.GetInstance().GetRankFBName(this.data.facebook_id);
            if (rankName != string.Empty)
            {
                this.playerName.text = rankName;
                Debug.Log("FFFFFFFFFFFFF_RANKNAME: " + this.data.facebook_id + "___" + rankName);
            }
            else
            {
                this.playerName.text = this.data.user_name;
                UnsafeMsgCenter.Instance.RunListener("Msg_RequesteFB", this.data.facebook_id);
            }
        }
        // Avatar priority: a built-in head sprite when head_id is non-zero, then the Facebook
        // picture keyed by id, then head_url keyed by player name; a cached texture is used at
        // once, otherwise a download is requested, and with none of these the image stays as it
        // was.
        if (this.data.head_id != 0)
        {
            this.head.color = Color.white;
            this.head.sprite = Resources.Load<Sprite>("head/head_" + this.data.head_id);
        }
        else if (!GameUtil.IsNullOrEmpty(this.data.facebook_id))
        {
            this.uuid = this.data.facebook_id;
            Texture2D texture = UserData.GetInstance().GetTexture(uuid);
            if (texture != null)
            {
                this.head.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                this.head.color = Color.white;
            }
            else
            {
                TextureDownloadUnit unit = new TextureDownloadUnit(uuid, "http://graph.facebook.com/" + this.data.facebook_id + "/picture?type=large");
                UnsafeMsgCenter.Instance.RunListener("Msg_DownLoadHead", unit);
            }
        }
        else if (!GameUtil.IsNullOrEmpty(this.data.head_url))
        {
            this.uuid = this.data.name;
            Texture2D texture = UserData.GetInstance().GetTexture(uuid);
            if (texture != null)
            {
                this.head.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                this.head.color = Color.white;
            }
            else
            {
                TextureDownloadUnit unit = new TextureDownloadUnit(uuid, this.data.head_url);
                UnsafeMsgCenter.Instance.RunListener("Msg_DownLoadHead", unit);
            }
        }
        this.rank.text = this.data.rank;
        this.coin.text = LocalizationManager.GetTermTranslation("WIN") + "  " + this.data.gold;
        // "TW" is rewritten to "TPE" in the data itself; a simplified or generic Chinese system
        // language then loads the "TPE" flag, and any other language loads the "TW" flag.
        if (this.data.country == "TW")
        {
            this.data.country = "TPE";
        }
        if (this.data.country == "TPE")
        {
            if (Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.Chinese)
            {
                this.StartCoroutine(ResourcesManager.LoadAsync<Sprite>("game_flag/" + this.data.country, OnLoadFlag));
            }
            else
            {
                
                this.StartCoroutine(ResourcesManager.LoadAsync<Sprite>("game_flag/TW", OnLoadFlag));
            }
        }
        else
        {
            this.StartCoroutine(ResourcesManager.LoadAsync<Sprite>("game_flag/" + this.data.country, OnLoadFlag));
        }
    }

    private void OnNameChange(object dat)
    {
        // Only the row belonging to the current user follows name changes.
        if(this.data.user_id == UserData.GetInstance().user_id)
        {
            this.playerName.text = UserData.GetInstance().user_name;
        }
    }

    private void OnLoadFlag(Sprite obj)
    {
        this.flag.sprite = obj;
    }

    private void OnHeadDownloaded(object dat)
    {
        // The message carries the id of the finished download, and other rows ignore it.
        string uuidOk = (string)dat;
        if(uuidOk != this.uuid)
        {
            return;
        }
        if (this.data.head_id != 0)
        {
            this.head.color = Color.white;
            this.head.sprite = Resources.Load<Sprite>("head/head_" + this.data.head_id);
        }
        else
        {
            Texture2D texture = null;
            // The current user's own avatar comes from GameShare.player1Tex instead of the texture
            // cache.
            if (this.uuid == UserData.GetInstance().facebook_id)
            {
                texture = GameShare.player1Tex;
            }
            else
            {
                texture = UserData.GetInstance().GetTexture(uuid);
            }

            // If no texture is found, the avatar is left unchanged.
            if (texture != null)
            {
                this.head.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                this.head.color = Color.white;
            }
        }
    }

    private void OnFBRequested(object dat)
    {
        string id = (string)dat;
        if (id != this.data.facebook_id)
        {
            return;
        }
        // The name is read again from the Facebook-name cache once the request for this row's id
        // has completed.
        this.playerName.text = UserData.GetInstance().GetRankFBName(this.data.facebook_id);
    }

    public void OnClickSelf()
    {
        // The Waiting window is popped by OnGetCareerInfo; the user's own row uses GetCareerInfo,
        // and other rows ask by user_id.
        UIManager.Instance.PushWindow(UIWindowName.Waiting);
        if(this.data.user_id == UserData.GetInstance().user_id)
        {
            HttpNetWork.GetInstance().GetCareerInfo(OnGetCareerInfo);
        }
        else
        {
            HttpNetWork.GetInstance().GetRankCareerInfo(this.data.user_id, OnGetCareerInfo);
        }
        
    }

    private void OnGetCareerInfo(NetResponse dat)
    {
        // On a network error Retry calls OnClickSelf again, which pushes a new Waiting window.
        if (dat.IsError)
        {
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, win =>
            {
                TipsDoubleButtonWindow win2 = (TipsDoubleButtonWindow)win;
                win2.SetTipInfo(dat.Error, LocalizationManager.GetTermTranslation("Retry"), LocalizationManager.GetTermTranslation("Cancel"));
                win2.OnClickLeftButton = OnClickSelf;
                win2.OnClickRightButton = null;
            });
        }
        else
        {
            UIManager.Instance.PopWindow(true);
            NetBaseData baseData = JsonUtility.FromJson<NetBaseData>(dat.Data);
            // Any code other than "200" shows a single-button tip and stops.
            if (baseData.code != "200")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, false, win =>
                {
                    TipsSingleButtonWindow win2 = (TipsSingleButtonWindow)win;
                    win2.SetTipInfo(dat.Error, LocalizationManager.GetTermTranslation("Continue"));
                    win2.OnClickButton = null;
                });

                return;
            }

            CareerData cData = JsonUtility.FromJson<CareerCondom>(dat.Data).data;
            // For the user's own row the career data is stored in UserData and the profile opens
            // without parameters; for others the window receives the career data and this row's
            // data.
            if (this.data.user_id == UserData.GetInstance().user_id)
            {
                UserData.GetInstance().careerData = JsonUtility.FromJson<CareerCondom>(dat.Data).data;
                UIManager.Instance.PushWindow(UIWindowName.Profile, true, true);
            }
            else
            {
                UIManager.Instance.PushWindow(UIWindowName.Profile, true, true, win =>
                {
                    ProfileWindow win2 = (ProfileWindow)win;
                    win2.CData = cData;
                    win2.RData = this.data;
                    if (this.data.user_id == UserData.GetInstance().user_id)
                    {
                        win2.IsSelf = true;
                    }
                    else
                    {
                        win2.IsSelf = false;
                    }
                });
            }
        }
    }
}
