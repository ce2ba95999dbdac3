/*
 * Runs a message-driven one-vs-one shooting scene. Awake clears cached textures and resources,
 * adds FollowTarget to the main camera and registers handlers with UnsafeMsgCenter. When the
 * loading UI enters, InitGame loads the hand rig and then an arrow, and announces
 * Msg_SingleGameLoadOver. Later messages reset the camera and hand, spawn arrows, set wind from
 * the opponent's recorded round, and upload the PvP result after fetching a verification code.
 * State shared with other scripts lives in OneVsOneGameConfig, and CLOSE_ONEVSONE undoes every
 * registration before destroying the object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class ARGame : MonoBehaviour
{
    /// <summary>
    /// Main camera transform. The hand rig is parented to it and the FollowTarget component is
    /// attached to it.
    /// </summary>
    Transform ShootCamera;
    [HideInInspector]
    CombineHand combine1;
    Breath breath1;

    SingleHeroContrl contrl1;
    /// <summary>
    /// Collects every arrow spawned for player 1 by LoadArrow and SetArrow.
    /// </summary>
    List<GameObject> arrows1 = new List<GameObject>();

    bool playClock = true;

    bool startCount = false;
    public void Awake()
    {
        SDKManager.SetChallengeEnable(false);

        UserData.GetInstance().ClearTextureCacha();

        ResourcesManager.RemoveAll();

        ShootCamera = Camera.main.transform;
        // OnReady fetches this component with GetComponent, so it must exist before any Msg_Ready
        // arrives. OnCloseSelf removes it.
        ShootCamera.gameObject.AddComponent<FollowTarget>();
        
        // Each Register below pairs with a Remove in OnCloseSelf that uses the same method, so the
        // removal matches. CalWind is registered for two different messages.
        UnsafeMsgCenter.Instance.Register("Msg_Ready", OnReady);

        UnsafeMsgCenter.Instance.Register("Msg_WindAnimOver", OnWindAnimOver);
        UnsafeMsgCenter.Instance.Register("Msg_ContinueGame", CalWind);
        UnsafeMsgCenter.Instance.Register("Msg_LoadingUIExitOver", StartGame);
        UnsafeMsgCenter.Instance.Register("Msg_LoadingUIDidEnter", InitGame);

        UnsafeMsgCenter.Instance.Register("Msg_GameUIEnter", OnGameUIEnter);
        UnsafeMsgCenter.Instance.Register("Msg_TurnAnimOver", CalWind);

        UnsafeMsgCenter.Instance.Register("Msg_Shoot", OnShoot);


        UnsafeMsgCenter.Instance.Register("CLOSE_ONEVSONE", OnCloseSelf);
    }

    public void OnDestroy()
    {
        
    }

    void OnCloseSelf(object data)
    {
        // The component sits on the main camera, so it is removed explicitly rather than relying
        // on destroying this object.
        Destroy(ShootCamera.GetComponent<FollowTarget>());
        UnsafeMsgCenter.Instance.Remove("Msg_Ready", OnReady);

        UnsafeMsgCenter.Instance.Remove("Msg_WindAnimOver", OnWindAnimOver);
        UnsafeMsgCenter.Instance.Remove("Msg_ContinueGame", CalWind);
        UnsafeMsgCenter.Instance.Remove("Msg_LoadingUIExitOver", StartGame);
        UnsafeMsgCenter.Instance.Remove("Msg_LoadingUIDidEnter", InitGame);

        UnsafeMsgCenter.Instance.Remove("Msg_GameUIEnter", OnGameUIEnter);
        UnsafeMsgCenter.Instance.Remove("Msg_TurnAnimOver", CalWind);

        UnsafeMsgCenter.Instance.Remove("Msg_Shoot", OnShoot);


        // The handler currently running is removed last, then the object is destroyed.
        UnsafeMsgCenter.Instance.Remove("CLOSE_ONEVSONE", OnCloseSelf);

        Destroy(this.gameObject);
    }

    void StartGame(object data)
    {
        
    }

    void OnGameUIEnter(object data)
    {

	}

    // Use this for initialization
    void Start()
    {
        

    }

    // Update is called once per frame
    void Update()
    {
        
        if(startCount)
        {
            
             
        }
    }
    
    public void InitGame(object data = null)
    {
        
        // The parameter defaults to null so this can serve as the Msg_LoadingUIDidEnter handler
        // and also be called directly.
        StartCoroutine(LoadAssets());
        
    }

    public IEnumerator LoadAssets()
    {
        // LoadHand must finish first because LoadArrow copies OneVsOneGameConfig.HandBreath1,
        // which LoadHand assigns.
        yield return StartCoroutine(LoadHand());
        yield return StartCoroutine(LoadArrow());
        
        // Sent after both loads finish, even if either asset was missing and nothing was spawned.
        UnsafeMsgCenter.Instance.RunListener("Msg_SingleGameLoadOver", null);

    }

    public void SetArrow()
    {
        // If GetEquipArrow returns 3, the path becomes "prefab/arrow/arrow_3". This synchronous
        // version is used for arrows spawned after loading.
        string path = "prefab/arrow/arrow_" + (UserData.GetInstance().GetEquipArrow());
        GameObject targetObj1 = Resources.Load(path) as GameObject;
        if (targetObj1)
        {
            GameObject Arrow = GameObject.Instantiate(targetObj1) as GameObject;
            // Passing false keeps the prefab's local transform. The world position set below then
            // overrides where it sits.
            Arrow.transform.SetParent(this.transform, false);
            var ac = Arrow.AddComponent<ArrowCotrl>();
            ac.HandBreath = OneVsOneGameConfig.HandBreath1;
            ac.CurTarget = OneVsOneGameConfig.CurTarget1;
            ac.PlayerIndex = 1;
            arrows1.Add(Arrow);
            Arrow.transform.position = new Vector3(0, -5, 0);


        }
    }

    IEnumerator LoadArrow()
    {
        string path = "prefab/arrow/arrow_" + (UserData.GetInstance().GetEquipArrow());
        ResourceRequest request = Resources.LoadAsync<GameObject>(path);
        
        // Suspends the coroutine until the asynchronous load completes.
        yield return request;
        Object targetObj = request.asset;
        // A missing asset spawns no arrow and reports nothing.
        if (targetObj)
        {
            GameObject Arrow = GameObject.Instantiate(targetObj) as GameObject;
            Arrow.transform.SetParent(this.transform, false);
            var ac = Arrow.AddComponent<ArrowCotrl>();
            ac.HandBreath = OneVsOneGameConfig.HandBreath1;
            ac.CurTarget = OneVsOneGameConfig.CurTarget1;
            ac.PlayerIndex = 1;
            arrows1.Add(Arrow);
            Arrow.transform.position = new Vector3(0, -5, 0);


        }
    }

    IEnumerator LoadHand()
    {
        string path = "prefab/hero/bones";
        ResourceRequest request = Resources.LoadAsync<GameObject>(path);
      
        yield return request;
        GameObject targetObj = request.asset as GameObject;
        if (targetObj)
        {
            GameObject hand1 = GameObject.Instantiate(targetObj) as GameObject;
            contrl1 = hand1.AddComponent<SingleHeroContrl>();
            // Passes the bow, sight and arrow data for the player's current equipment to the
            // controller.
            contrl1.SetEquipInfo(UserData.GetInstance().GetEquipBowData(), UserData.GetInstance().GetEquipSightData(), UserData.GetInstance().GetEquipArrowData());

            OneVsOneGameConfig.Hand1 = hand1.transform;
            // The rig is parented to the camera and its local transform is zeroed, so it moves and
            // turns with the camera.
            OneVsOneGameConfig.Hand1.SetParent(ShootCamera, false);
            OneVsOneGameConfig.Hand1.localEulerAngles = Vector3.zero;
            OneVsOneGameConfig.Hand1.localPosition = Vector3.zero;
            OneVsOneGameConfig.Hand1.localScale = Vector3.one;
            // Requires a child named "bones" carrying both Breath and CombineHand.
            OneVsOneGameConfig.HandBreath1 = OneVsOneGameConfig.Hand1.Find("bones").GetComponent<Breath>();
            combine1 = OneVsOneGameConfig.Hand1.Find("bones").GetComponent<CombineHand>();
            // Skin paths are built from the equipped ids the same way as the arrow path, for
            // example bow 2 gives "prefab/bow/gong_2".
            combine1.ArrowSkin = "prefab/arrow/arrow_" + UserData.GetInstance().GetEquipArrow();
            combine1.BowSkin = "prefab/bow/gong_" + UserData.GetInstance().GetEquipBow();
            combine1.SightSkin = "prefab/miaozhun/maozhun_" + UserData.GetInstance().GetEquipSight();
            // The rig is fully configured but left inactive.
            hand1.SetActive(false);


        }

    }

    
   

    void OnShoot(object data)
    {
        startCount = false;
       
        
    }

    public void OnReady(object data)
    {
        
        // Needs contrl1 from LoadHand, so Msg_Ready must come after loading has finished.
        ShootCamera.GetComponent<FollowTarget>().StopLook();
        ShootCamera.GetComponent<FollowTarget>().ResetPos();
        
        contrl1.ResetPos();
        
        // A new arrow is spawned for the next shot only while the PvP match has not ended.
        if (!OneVsOneGameConfig.pvpover)
        {
            SetArrow();
        }
        
        
       
    }

    void CalWind(object data = null)
    {
        // round is 1-based, so round 1 reads status[0]. For a speed of -2.5, Wind is 2.5 and
        // WindDir is 0. A speed of 0 also gives WindDir 0.
        var speed = OneVsOneGameConfig.oppRecordData.status[OneVsOneGameConfig.round - 1].speed;
        OneVsOneGameConfig.GetInstance().Wind = Mathf.Abs(speed);
        if(speed > 0)
        {
            OneVsOneGameConfig.GetInstance().WindDir = 1;
        }
        else
        {
            OneVsOneGameConfig.GetInstance().WindDir = 0;
        }
        
        // Sent only after Wind and WindDir are set, so the animation shows the new values.
        UnsafeMsgCenter.Instance.RunListener("Msg_ShowWindAnim", null);
    }

    public void OnWindAnimOver(object data = null)
    {

    }


    void Onupload(NetResponse data)
    {
        if (data.IsError)
        {
            Debug.Log("error");
        }
        else
        {
            Debug.Log("success");
        }
    }


   

    void ReGetVertification()
    {
        // Also serves as the Retry button callback. The response is handled by
        // OnGetVertificationCode.
        BaseAllSceneSingleton<HttpNetWork>.GetInstance().GetVertificationCode(OnGetVertificationCode);


    }
    void OnGetVertificationCode(NetResponse data)
    {
        if (data.IsError)
        {
            // On failure, the left button re-requests the code and the right button ends the
            // session through OnCancel.
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
            {
                TipsDoubleButtonWindow res = (TipsDoubleButtonWindow)win;
                res.SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Retry"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
                res.OnClickLeftButton = ReGetVertification;
                res.OnClickRightButton = OnCancel;
            });
        }
        else
        {

            VertificationCondom res = JsonUtility.FromJson<VertificationCondom>(data.Data);
            var vertificationData = res.data;
            // The code is stored statically so OnRetry can upload again without fetching a new
            // one.
            HttpNetWork.vertificationCode = vertificationData.code;
            // Sends the current entry id, a false flag and round - 1, with OnUploadRes handling
            // the reply.
            BaseAllSceneSingleton<HttpNetWork>.GetInstance().UploadPvpResult(
                HttpNetWork.vertificationCode, 
                OneVsOneGameConfig.curEntry.id, false, OneVsOneGameConfig.round-1, OnUploadRes);
        }
    }

    void OnRetry()
    {
        // Reuses the stored verification code and the same arguments as the first upload.
        BaseAllSceneSingleton<HttpNetWork>.GetInstance().UploadPvpResult(
                HttpNetWork.vertificationCode,
                OneVsOneGameConfig.curEntry.id, false, OneVsOneGameConfig.round - 1, OnUploadRes);
    }

    void OnCancel()
    {
        UnsafeMsgCenter.Instance.RunListener("Msg_BreakConnect", null);
        
    }

    public void OnUploadRes(NetResponse data)
    {
        if (data.IsError)
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) =>
            {
                TipsDoubleButtonWindow res = (TipsDoubleButtonWindow)win;
                res.SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Retry"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
                res.OnClickLeftButton = OnRetry;
                res.OnClickRightButton = OnCancel;
            });
        }
        else
        {
            var res = JsonUtility.FromJson<PvpRewardCondom>(data.Data);
            // The reply counts as accepted only when success is the string "true" and code is
            // "200". Otherwise a one-button dialog appears, and its button also ends the session.
            if (res.success != "true" || res.code != "200")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (win) =>
                {
                    TipsSingleButtonWindow res1 = (TipsSingleButtonWindow)win;
                    res1.SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Continue"));
                    res1.OnClickButton = OnCancel;
                });
            }
            else
            {
                // Success sends the same message as cancelling, so upload ends in Msg_BreakConnect
                // unless the player keeps retrying.
                UnsafeMsgCenter.Instance.RunListener("Msg_BreakConnect", null);
            }

        }

    }

    

}
