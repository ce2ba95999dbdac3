/*
 * Shows the flag sprite for the user's nation on an Image, loading it from Resources under
 * "game_flag/". It refreshes once in Start and on every Msg_NationUpdate, whose payload is
 * ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlagUpdater : MonoBehaviour
{
    Image flag;

    public FlagUpdater()
    {
     
    }
    private void Awake()
    {
        flag = GetComponent<Image>();
        UnsafeMsgCenter.Instance.Register("Msg_NationUpdate", OnNationChange);
    }

    public void OnDestroy()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_NationUpdate", OnNationChange);
    }

    void Start()
    {
        OnNationChange(null);
    }

    void Update()
    {

    }

    public void OnNationChange(object data)
    {
        string nation = UserData.GetInstance().GetNation();
        // A null or empty nation falls back to the "AC" sprite.
        if (GameUtil.IsNullOrEmpty(nation))
        {
            nation = "AC";
        }
        
        // "TPE" keeps its own sprite only under a Chinese or ChineseSimplified system language;
        // otherwise it loads "TW". On an English device, for example, "game_flag/TW" is loaded.
        if (nation == "TPE")
        {
            if(Application.systemLanguage == SystemLanguage.ChineseSimplified
                ||Application.systemLanguage == SystemLanguage.Chinese)
            {
                nation = "game_flag/" + nation;
            }
            else
            {
                nation = "game_flag/" + "TW";
            }
        }
        else
        {
            nation = "game_flag/" + nation;
        }
        // If no sprite exists at that path, Resources.Load returns null and the image's sprite is
        // cleared.
        Sprite sp = Resources.Load<Sprite>(nation);
        flag.sprite = sp;
    }
}
