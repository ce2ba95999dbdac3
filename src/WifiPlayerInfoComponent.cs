/*
 * Shows one player's name and head image from playerData. When logged in, the name and picture
 * come from Facebook where possible; otherwise the name falls back to user_name, then name, and
 * the head to a built-in sprite. It subscribes to head-download and Facebook-info messages on
 * UnsafeMsgCenter in Awake and unsubscribes in OnDestroy, and ignores messages whose id is not
 * this player's facebook_id. Start draws the panel once and sets inited, and later OnEnable calls
 * redraw it, so playerData must be assigned before the first Start and before each re-enable.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public class WifiPlayerInfoComponent : MonoBehaviour
{
    [SerializeField] Text myName;
    [SerializeField] Image head;

    /// <summary>
    /// Unity runs OnEnable before Start when the object is first activated, so this flag skips that
    /// first OnEnable and leaves the first draw to Start.
    /// </summary>
    bool inited;

    public SinglePlayerData playerData { get; set; }

    private void Awake()
    {
        UnsafeMsgCenter.Instance.Register("Msg_HeadDownloaded", OnHeadDownloaded);
        UnsafeMsgCenter.Instance.Register("Msg_FBRequested", OnFBRequested);
    }



    public void OnDestroy()
    {
        StopAllCoroutines();
        UnsafeMsgCenter.Instance.Remove("Msg_HeadDownloaded", OnHeadDownloaded);
        UnsafeMsgCenter.Instance.Remove("Msg_FBRequested", OnFBRequested);
    }

    private void Start()
    {
        OnNameChange(null);
        OnHeadChange(null);
        inited = true;
    }

    private void OnEnable()
    {
        if (inited)
        {
            OnNameChange(null);
            OnHeadChange(null);
        }
    }

    private void Update()
    {
    }

    void OnHeadDownloaded(object dat)
    {
        // The message payload is the facebook_id that finished downloading. A nonzero head number
        // still takes precedence over the downloaded texture.
        string id = (string)dat;
        if (id != playerData.facebook_id)
            return;
        if (playerData.head != 0) {
            head.color = Color.white;
            head.sprite = Resources.Load<Sprite>("head/head_" + playerData.head);
        }
        else {
            head.color = Color.white;
            // Builds a sprite covering the whole cached texture, with its pivot at the centre.
            Texture2D tex = UserData.GetInstance().GetTexture(playerData.facebook_id);
            head.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }
    }

    void OnFBRequested(object dat)
    {
        string id = (string)dat;
        if (id != playerData.facebook_id)
            return;
        // Replaces the fallback name once the Facebook info for this id has been fetched.
        myName.text = UserData.GetInstance().GetRankFBName(id);
    }

    #region OnDataChange

    public void OnNameChange(object data)
    {
        // Without a name text there is nothing to update. Every path below uses the same fallback:
        // user_name when it is non-empty, otherwise name.
        if (myName == null)
            return;
        if (HttpNetWork.isLogin)
        {
            //显示他自己的名字
            if (FB.IsLoggedIn)
            {
                if (GameUtil.IsNullOrEmpty(playerData.facebook_id)) {
                    if (GameUtil.IsNullOrEmpty(playerData.user_name))
                        this.myName.text = playerData.name;
                    else
                        this.myName.text = playerData.user_name;
                } 
                else {
                    // A cached Facebook name is used directly. If none is cached, the fallback
                    // name is shown now and Msg_RequesteFB is sent, and OnFBRequested later
                    // replaces the text.
                    string fbname = UserData.GetInstance().GetRankFBName(playerData.facebook_id);
                    if (GameUtil.IsNullOrEmpty(fbname)) {
                        Debug.Log("FFFFFFF----开始拉取facebook个人信息");

                        if (GameUtil.IsNullOrEmpty(playerData.user_name))
                            this.myName.text = playerData.name;
                        else
                            this.myName.text = playerData.user_name;

                        UnsafeMsgCenter.Instance.RunListener("Msg_RequesteFB", playerData.facebook_id);
                    }
		     else {
                        Debug.Log("FFFFFFF----已经拉取facebook个人信息");
                        myName.text = fbname;
                    }

                }
            }
            else {
                if (GameUtil.IsNullOrEmpty(playerData.user_name))
                    this.myName.text = playerData.name;
                else
                    this.myName.text = playerData.user_name;
            }


        }
        else //endof isLogin
            if (GameUtil.IsNullOrEmpty(playerData.user_name))
                this.myName.text = playerData.name;
            else
                this.myName.text = playerData.user_name;
    }

    public void OnHeadChange(object data)
    {
        if (head == null)
            return;
        // When not logged in, head 0 uses the default head_1 sprite and any other value n loads
        // head_n.
        if (!HttpNetWork.isLogin) {
            if (playerData.head == 0) {
                head.color = Color.white;
                head.sprite = Resources.Load<Sprite>("head/head_1");
            }
            else {
                head.color = Color.white;
                head.sprite = Resources.Load<Sprite>("head/head_" + playerData.head);
            }
            return;
        }

        if (playerData.head != 0) {
            head.color = Color.white;
            head.sprite = Resources.Load<Sprite>("head/head_" + playerData.head);
        } else
            if (GameUtil.IsNullOrEmpty(playerData.facebook_id)) {
                head.color = Color.white;
                head.sprite = Resources.Load<Sprite>("head/head_1");
            } else {
                // A cached texture is shown at once. Otherwise a download of the large Facebook
                // profile picture is queued through Msg_DownLoadHead, and the image is left
                // unchanged until OnHeadDownloaded receives this id.
                Texture2D tex = UserData.GetInstance().GetTexture(playerData.facebook_id);
                if (tex != null) {
                    head.color = Color.white;
                    head.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                } else {
                    TextureDownloadUnit unit = new TextureDownloadUnit(playerData.facebook_id, "http://graph.facebook.com/" + playerData.facebook_id + "/picture?type=large");
                    UnsafeMsgCenter.Instance.RunListener("Msg_DownLoadHead", unit);
                }
            }
    }

    #endregion


}
