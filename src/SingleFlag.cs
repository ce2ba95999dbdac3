/*
 * Flag button that reads its nation code from the sprite name and lets FlagWindow pick it. A "TW"
 * sprite is renamed "TPE", and TPEFlag is shown only when the system language is Chinese.
 */
using UnityEngine;
using UnityEngine.UI;
public class SingleFlag : MonoBehaviour
{
    public GameObject frame;
    public FlagWindow flagWindow;
    public GameObject TPEFlag;

    [HideInInspector]
    public string nation;
    private bool isSelect;
    public bool IsSelect { get { return isSelect; } }

    private void Start()
    {
        nation = GetComponent<Image>().sprite.name;
        if (nation == "TW")
        {
            nation = "TPE";
            if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified)
            {
                TPEFlag.SetActive(true);
            }
            else
            {
                TPEFlag.SetActive(false);
            }
        }
    }
    void Update()
    {

    }

    public void OnClickFlag()
    {
        // Clicking a flag that is already selected does nothing.
        if (!isSelect)
        {
            flagWindow.ClickFlag(this);
        }
    }
    public void Select()
    {
        isSelect = true;
        frame.SetActive(true);
    }
    public void UnSelect()
    {
        isSelect = false;
        frame.SetActive(false);
    }
}
