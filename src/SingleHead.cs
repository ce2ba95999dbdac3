/*
 * Drives one selectable avatar in a list, using its sibling index as the avatar id. It shows the
 * lock, the selection frame and, for index 0, the player's downloaded photo. Selecting an avatar
 * uploads the choice, and a successful upload broadcasts Msg_SelectHead so every instance updates
 * its frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 头像物体
public class SingleHead : MonoBehaviour
{
    [SerializeField]
    private GameObject selectObj;
    [SerializeField]
    private Image head;
    private GameObject lockObj;

    /// <summary>
    /// The lock child must be named "lock"; the handlers registered here are removed again in
    /// OnDestroy.
    /// </summary>
    private void Awake()
    {
        lockObj = transform.Find("lock").gameObject;

        UnsafeMsgCenter.Instance.Register("Msg_HeadDownloaded", OnHeadDownloaded);
        UnsafeMsgCenter.Instance.Register("Msg_SelectHead", OnSelectHead);
    }

    private void OnDestroy()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_HeadDownloaded", OnHeadDownloaded);
        UnsafeMsgCenter.Instance.Remove("Msg_SelectHead", OnSelectHead);
    }

    void Start()
    {
        Init();
    }
    
    void Update()
    {
        
    }

    /// <summary>
    /// Only index 0 shows the photo: it uses the cached texture, or asks for a download by Facebook
    /// id through Msg_DownLoadHead and waits for Msg_HeadDownloaded.
    /// </summary>
    private void Init()
    {
        // 设置头像图片
        if (transform.GetSiblingIndex() == 0)
        {
            if (GameShare.player1Tex != null)
            {
                head.color = Color.white;
                head.sprite = Sprite.Create(GameShare.player1Tex, new Rect(0, 0, GameShare.player1Tex.width, GameShare.player1Tex.height), new Vector2(0.5f, 0.5f)); 
            }
            else if (!GameUtil.IsNullOrEmpty(UserData.GetInstance().facebook_id))
            {
                TextureDownloadUnit data = new TextureDownloadUnit(UserData.GetInstance().facebook_id,
                    "http://graph.facebook.com/" + UserData.GetInstance().facebook_id + "/picture?type=large");

                UnsafeMsgCenter.Instance.RunListener("Msg_DownLoadHead", data);
            }
        }

        // Indices above the unlock count are locked, e.g. with GetUnlockHead() at 3, index 4 is
        // locked and index 3 is open.
        if (transform.GetSiblingIndex() > UserData.GetInstance().GetUnlockHead())
        {
            lockObj.SetActive(true);
        }
        else
        {
            lockObj.SetActive(false);
        }

        if (transform.GetSiblingIndex() == UserData.GetInstance().selectHead)
        {
            Select();
        }
        else
        {
            UnSelect();
        }
    }

    /// <summary>
    /// Ignores results for other ids, for any avatar but index 0, and when no texture is cached
    /// yet.
    /// </summary>
    private void OnHeadDownloaded(object dat)
    {
        string id = (string)dat;
        if (id != UserData.GetInstance().facebook_id || transform.GetSiblingIndex() != 0 || GameShare.player1Tex == null)
        {
            return;
        }
        head.color = Color.white;
        head.sprite = Sprite.Create(GameShare.player1Tex, new Rect(0, 0, GameShare.player1Tex.width, GameShare.player1Tex.height), new Vector2(0.5f, 0.5f));
    }

    public void Select()
    {
        selectObj.SetActive(true);
    }

    public void UnSelect()
    {
        selectObj.SetActive(false);
    }

    /// <summary>
    /// Taps on the avatar already selected or on a locked one do nothing. Otherwise a waiting
    /// window covers input until OnUploadHead pops it.
    /// </summary>
    public void OnClickSelf()
    {
        int index = transform.GetSiblingIndex();
        if (index != UserData.GetInstance().selectHead && index <= UserData.GetInstance().GetUnlockHead())
        {
            // 上传切换头像
            Debug.Log("SELECT HEAD ----: " + index);

            UIManager.Instance.PushWindow(UIWindowName.Waiting);
            HttpNetWork.GetInstance().UploadHead(index, OnUploadHead);
        }
    }

    private void OnSelectHead(object data)
    {
        int index = (int)data;
        if (transform.GetSiblingIndex() != index)
        {
            UnSelect();
        }
        else
        {
            Select();
        }
    }

    /// <summary>
    /// On error the waiting window is popped and a dialog shows the error; its left button
    /// ("Retry") runs OnClickSelf again. On success the index is stored and broadcast before the
    /// download message is sent.
    /// </summary>
    private void OnUploadHead(NetResponse data)
    {
        if (data.IsError)
        {
            UIManager.Instance.PopWindow(true);
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, false, (BaseWindow win) =>
            {
                TipsDoubleButtonWindow w = (TipsDoubleButtonWindow)win;
                w.SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Retry"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
                w.OnClickLeftButton = OnClickSelf;
                w.OnClickRightButton = null;
            });
        }
        else
        {
            UIManager.Instance.PopWindow(true);
            int index = transform.GetSiblingIndex();
            UserData.GetInstance().selectHead = index;
            UnsafeMsgCenter.Instance.RunListener("Msg_SelectHead", transform.GetSiblingIndex());
            if (index == 0)
            {
                UnsafeMsgCenter.Instance.RunListener("Msg_HeadDownloaded", UserData.GetInstance().facebook_id);
            }
            else
            {                
                UnsafeMsgCenter.Instance.RunListener("Msg_HeadDownloaded", UserData.GetInstance().user_id);
            }
        }
    }
}
