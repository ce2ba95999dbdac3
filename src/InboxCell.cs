/*
 * Shows one email in a list. Start fills the title, date, attachment marker and read state from
 * data, which must be assigned before Start runs. Clicking marks the mail read in UserData and
 * updates the cell. It then sends Msg_UpdateInboxDot so the home window recounts its badge, and
 * opens the single-email window with the same data.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class InboxCell : MonoBehaviour
{
    [SerializeField] Sprite close;
    [SerializeField] Sprite open;

    [SerializeField] Image icon;
    [SerializeField] GameObject attachment;

    [SerializeField] Text title;
    [SerializeField] Text date;

    [SerializeField] GameObject unread;

    public EmailCellData data { get; set; }

    void Awake()
    {
    }

    void OnDestroy()
    {
    }

    void Start()
    {
        Init();
    }

    void Update()
    {
    }

    void Init()
    {
        title.text = data.title;
        date.text = data.send_date;
        if (data.have_attachment)
        {
            attachment.SetActive(true);
        }
        else
        {
            attachment.SetActive(false);
        }

        // Read mails show the open sprite with no unread marker; unread mails show the closed
        // sprite with the marker.
        if (data.have_read)
        {
            icon.sprite = open;
            unread.SetActive(false);
        }
        else
        {
            icon.sprite = close;
            unread.SetActive(true);
        }
    }

    public void Refresh(EmailCellData cData)
    {
        title.text = data.title;
        date.text = data.send_date;
        if (data.have_attachment)
        {
            attachment.SetActive(true);
        }
        else
        {
            attachment.SetActive(false);
        }

        if (data.have_read)
        {
            icon.sprite = open;
            unread.SetActive(false);
        }
        else
        {
            icon.sprite = close;
            unread.SetActive(true);
        }
    }

    public void OnClickSelf()
    {
        UserData.GetInstance().ReadEmail(data.id);
        
        // The local copy is flagged too, so the cell and the email window opened below both see
        // the mail as read.
        data.have_read = true;
        icon.sprite = open;
        unread.SetActive(false);
        UnsafeMsgCenter.Instance.RunListener("Msg_UpdateInboxDot", null);

        UIManager.Instance.PushWindow(UIWindowName.SingleEmail, false, true, (win) =>
         {
             SingleEmailWindow window = (SingleEmailWindow)win;
             window.EData = data;
         });
    }

    public void DeleteEmail()
    {
        // Removes only this cell's GameObject.
        Destroy(gameObject);
    }
}
