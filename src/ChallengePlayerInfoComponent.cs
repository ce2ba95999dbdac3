/*
 * Shows the opponent's name and avatar from OneVsOneGameConfig.oppRecordData.opp_info. Start fills
 * both once and sets inited, and OnEnable refreshes them on later activations. A nonzero head
 * index picks a bundled sprite; otherwise a Facebook id leads to a cached texture or a download
 * request sent through UnsafeMsgCenter. The Msg_HeadDownloaded and Msg_FBRequested handlers,
 * registered in Awake and removed in OnDestroy, update the view when results for this opponent
 * arrive. Every path reads oppRecordData.opp_info, so that record must be set while the component
 * is alive.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class ChallengePlayerInfoComponent : MonoBehaviour
{
    [SerializeField]
    private Text myName;
    [SerializeField]
    private Image head;
    /// <summary>
    /// Guards OnEnable, which Unity runs before Start on the first activation. The first fill
    /// therefore happens in Start, and OnEnable only refreshes on later activations.
    /// </summary>
    private bool inited = false;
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

    /// <summary>
    /// The message is broadcast for any player, so ids that are not this opponent's Facebook id are
    /// ignored.
    /// </summary>
    private void OnHeadDownloaded(object dat)
    {
        string fbid = (string)dat;
        if (fbid != OneVsOneGameConfig.oppRecordData.opp_info.facebook_id) //全局状态的个人头像下载
        {
            return;
        }

        // A nonzero head index takes precedence over the downloaded picture, the same rule
        // OnHeadChange uses.
        if (OneVsOneGameConfig.oppRecordData.opp_info.head != 0)
        {
            head.color = Color.white;
            head.sprite = Resources.Load<Sprite>("head/head_" + OneVsOneGameConfig.oppRecordData.opp_info.head);
        }
        else
        {
            head.color = Color.white;
            // Reads the texture cached under this Facebook id and wraps the whole texture in a
            // sprite with a centred pivot.
            Texture2D t2d = UserData.GetInstance().GetTexture(OneVsOneGameConfig.oppRecordData.opp_info.facebook_id);
            head.sprite = Sprite.Create(t2d, new Rect(0, 0, t2d.width, t2d.height), new Vector2(0.5f, 0.5f));
        }
    }

    private void OnFBRequested(object dat)
    {
        string fbid = (string)dat;
        if (fbid != OneVsOneGameConfig.oppRecordData.opp_info.facebook_id) //全局状态的个人名称变化
        {
            return;
        }
        // Also writes the fetched name back into opp_info.user_name, so the later fallback paths
        // in OnNameChange show it.
        myName.text = UserData.GetInstance().GetRankFBName(fbid);
        OneVsOneGameConfig.oppRecordData.opp_info.user_name = myName.text;

    }

    /// <summary>
    /// Shows user_name when not logged in to Facebook or when the opponent has no Facebook id.
    /// Otherwise it uses the cached Facebook name; if none is cached, it shows user_name for now
    /// and raises Msg_RequesteFB, and OnFBRequested fills the name in later. The parameter is
    /// ignored.
    /// </summary>
    public void OnNameChange(object data)
    {
        if (myName == null)
            return;

        if (FB.IsLoggedIn)
        {
            if (GameUtil.IsNullOrEmpty(OneVsOneGameConfig.oppRecordData.opp_info.facebook_id))
            {
                myName.text = OneVsOneGameConfig.oppRecordData.opp_info.user_name;
            }
            else
            {
                string fbName = UserData.GetInstance().GetRankFBName(OneVsOneGameConfig.oppRecordData.opp_info.facebook_id);
                if (GameUtil.IsNullOrEmpty(fbName))
                {
                    Debug.Log("FFFFFFF----开始拉取facebook个人信息");
                    myName.text = OneVsOneGameConfig.oppRecordData.opp_info.user_name;
                    UnsafeMsgCenter.Instance.RunListener("Msg_RequesteFB", OneVsOneGameConfig.oppRecordData.opp_info.facebook_id);
                }
                else
                {
                    Debug.Log("FFFFFFF----已经拉取facebook个人信息");
                    myName.text = fbName;
                }
            }
        }
        else
        {
            myName.text = OneVsOneGameConfig.oppRecordData.opp_info.user_name;
        }
    }

    /// <summary>
    /// Avatar order: a nonzero head gives sprite head/head_N (e.g. 3 gives head/head_3); no
    /// Facebook id gives head/head_1; a cached texture is turned into a sprite. Otherwise a
    /// TextureDownloadUnit for the large profile picture is sent on Msg_DownLoadHead, and the image
    /// stays unchanged until OnHeadDownloaded.
    /// </summary>
    public void OnHeadChange(object data)
    {
        if (head == null)
            return;

        if (OneVsOneGameConfig.oppRecordData.opp_info.head != 0)
        {
            head.color = Color.white;
            head.sprite = Resources.Load<Sprite>("head/head_" + OneVsOneGameConfig.oppRecordData.opp_info.head);            
        }
        else
        {
            if (GameUtil.IsNullOrEmpty(OneVsOneGameConfig.oppRecordData.opp_info.facebook_id))
            {
                head.color = Color.white;
                head.sprite = Resources.Load<Sprite>("head/head_1");
            }
            else
            {
                Texture2D ttt = UserData.GetInstance().GetTexture(OneVsOneGameConfig.oppRecordData.opp_info.facebook_id);
                if (ttt != null)
                {
                    head.color = Color.white;
                    head.sprite = Sprite.Create(ttt, new Rect(0, 0, ttt.width, ttt.height), new Vector2(0.5f, 0.5f));
                }
                else
                {
                    TextureDownloadUnit ttu = new TextureDownloadUnit(OneVsOneGameConfig.oppRecordData.opp_info.facebook_id, "http://graph.facebook.com/" + OneVsOneGameConfig.oppRecordData.opp_info.facebook_id + "/picture?type=large");
                    UnsafeMsgCenter.Instance.RunListener("Msg_DownLoadHead", ttu);
                }
            }
        }
    }
}
