/*
 * Switches between a national and a global ranking panel with two toggles, and shows a reset
 * countdown that is refreshed once a second. Awake connects the toggle listeners and Start forces
 * the national view. OnEnable pushes the RandomGift window when day_active is set, and OnBack
 * hands the back press to whichever panel is active.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;

public class RankWindow : MonoBehaviour
{
    [SerializeField] Toggle nationalToggle;
    [SerializeField] Toggle globalToggle;
    [SerializeField] GameObject nationalPanel;
    [SerializeField] GameObject globalPanel;

    [SerializeField] Text nationalOnTxt;
    [SerializeField] Text nationalOffTxt;
    [SerializeField] Text globalOnTxt;
    [SerializeField] Text globalOffTxt;
    [SerializeField] Text resetTime;
    [SerializeField] GameObject resetTimeObj;

    /// <summary>
    /// count collects unscaled seconds. The text is rebuilt each time it reaches limite, which is
    /// one second.
    /// </summary>
    float count;
    float limite = 1;
    int day;
    int hour;
    int minutes;
    int innerDaySec;

    public void Awake()
    {
        nationalToggle.onValueChanged.AddListener(OnNationalToggleChange); 
        globalToggle.onValueChanged.AddListener(OnGlobalToggleChange);
    }

    public void Start()
    {
        nationalToggle.isOn = true;
        globalToggle.isOn = false;
        globalPanel.SetActive(false);
        nationalPanel.SetActive(true);
        globalOffTxt.gameObject.SetActive(true);
        globalOnTxt.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        if(UserData.GetInstance().day_active){
            UIManager.Instance.PushWindow(UIWindowName.RandomGift, false, true);
        }
    }

    public bool OnBack()
    {
        if(nationalPanel.activeInHierarchy){
            // Both branches look up RankNationalPage, so the global panel must carry that
            // component too.
            return nationalPanel.GetComponent<RankNationalPage>().OnBack();
        }
        else{
            return globalPanel.GetComponent<RankNationalPage>().OnBack(); 
        }
    }

    void Update()
    {
        // Unscaled time keeps the countdown running even when Time.timeScale is 0.
        count += Time.unscaledDeltaTime;
        if(count >= limite)
        {
            count = 0;
            // Example: a RetRankTime of 90061.2 rounds up to 90062, which gives 1 day and 3662
            // seconds left over, so 1 hour and 1 minute.
            day = Mathf.CeilToInt(TimeManager.RetRankTime) / 86400;
            innerDaySec = Mathf.CeilToInt(TimeManager.RetRankTime) % 86400;
            hour = innerDaySec / 3600;
            minutes = (innerDaySec % 3600) / 60;
            resetTime.text = LocalizationManager.GetTermTranslation("Reset after:") + string.Format(" {0:D0}d {1:D0}h {2:D0}m", day, hour, minutes);
        }
    }

    void OnNationalToggleChange(bool b)
    {
        // Skips the work when the panel already matches the toggle, so the sound and the text swap
        // happen only on a real change.
        if(nationalPanel.activeSelf == b) return;
        if(b){
            if(SoundManager.GetInstance().isEffectOpen()){
                nationalToggle.GetComponent<AudioSource>().Play();
            }
            // The reset countdown is shown whenever either panel is switched on. Neither handler
            // hides it.
            resetTimeObj.SetActive(true);
            nationalPanel.SetActive(true);
            nationalOnTxt.gameObject.SetActive(true);
            nationalOffTxt.gameObject.SetActive(false);
        }  else {
            nationalPanel.SetActive(false);
            nationalOnTxt.gameObject.SetActive(false);
            nationalOffTxt.gameObject.SetActive(true);
        }
    }

    void OnGlobalToggleChange(bool b)
    {
        if(globalPanel.activeSelf == b) return;
        if(b){
            if(SoundManager.GetInstance().isEffectOpen()){
                nationalToggle.GetComponent<AudioSource>().Play();
            }
            resetTimeObj.SetActive(true); 
            globalPanel.SetActive(true);
            globalOnTxt.gameObject.SetActive(true);
            globalOffTxt.gameObject.SetActive(false);
        }else{
            globalPanel.SetActive(false);
            globalOffTxt.gameObject.SetActive(true);
            globalOnTxt.gameObject.SetActive(false);
        }

    }
    
    void Init()
    {

    }
}
