/*
 * Runs a two-player archery match in a Unity scene, with player 1 as the local user and player 2
 * as the opponent taken from server data. Awake registers handlers for named messages, so loading,
 * the camera intro, the turn animation, the wind display and the ready step run one after another
 * as those messages arrive. Update counts down the shot timer between the wind animation and the
 * shot. Most match state (turn, round, counters, spawned hands and targets) lives in static fields
 * of OneVsOneGameConfig, which this class reads and writes. At each round end the shots are
 * uploaded, and a long stay in the background ends the match through a verification-code request
 * followed by a result upload.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Facebook.Unity;
using DG.Tweening;

public class OneVsOneGame : MonoBehaviour
{


    /// <summary>
    /// Target objects for players 1 and 2, created in LoadTarget. NextTurn moves their z to the
    /// current target distance whenever a new turn starts before round 5.
    /// </summary>
    public GameObject JianBa1 { get; private set; }
    public GameObject JianBa2 { get; private set; }
    /// <summary>
    /// Distance bars created in LoadDistance. Each stands 3 units nearer than its target and is
    /// moved with it in NextTurn.
    /// </summary>
    public GameObject DisBar1 { get; private set; }
    public GameObject DisBar2 { get; private set; }

    /// <summary>
    /// Main camera transform. FollowTarget is added to it in Awake and destroyed in OnCloseSelf,
    /// and the timeout and ready handlers call into that component.
    /// </summary>
    Transform ShootCamera;
    /// <summary>
    /// Arrows spawned for each player. The last element is the arrow waiting to be shot, which
    /// SelfTimeOut and OppTimeOut destroy and remove, so the list needs at least one entry when
    /// they run.
    /// </summary>
    List<GameObject> arrows1 = new List<GameObject>();
    List<GameObject> arrows2 = new List<GameObject>();

    /// <summary>
    /// Fixed positions filled by RecordCameraPos in Start. Sight, Ruchang and LoadHand read them,
    /// so RecordCameraPos has to run before any of these.
    /// </summary>
    Vector3 StartPos;
    Vector3 ReadyPos1;
    Vector3 ReadyPos2;
    Vector3 SightPos1;
    Vector3 SightPos2;

    [HideInInspector]
    public GameObject Hero1;
    Animator HeroAnimator1;
    CombineHand combine1;
    Breath breath1;
    SingleHeroContrl contrl1;

    [HideInInspector]
    public GameObject Hero2;
    Animator HeroAnimator2;
    CombineHand combine2;
    Breath breath2;
    OneVsOneHeroContrl contrl2;
    GameObject cj;

    /// <summary>
    /// startCount is true while the turn timer runs. OnWindAnimOver sets it, and a shot or an
    /// expired timer clears it. playClock lets the five-second warning fire once per turn and is
    /// re-armed in OnWindAnimOver.
    /// </summary>
    bool startCount;
    bool playClock = true;
    /// <summary>
    /// Counts of app pauses and focus gains, which JudgeBreak compares.
    /// </summary>
    int outIndex;
    int enterIndex;

    public void Awake()
    {
        // Clears cached textures and loaded resources before this match loads its own prefabs.
        SDKManager.SetChallengeEnable(false);
        UserData.GetInstance().ClearTextureCacha();
        ResourcesManager.RemoveAll();

        ShootCamera = Camera.main.transform;

        ShootCamera.gameObject.AddComponent<FollowTarget>();

        // Each handler is subscribed by message name. CalWind is bound to both Msg_ContinueGame
        // and Msg_TurnAnimOver, so either message starts the wind step. OnCloseSelf removes
        // exactly these pairs.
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

   
    /// <summary>
    /// Undoes Awake by passing the same method groups to Remove. In C#, delegates built from the
    /// same method on the same instance compare equal. The game object is destroyed last.
    /// </summary>
    private void OnCloseSelf(object data)
    {
        Destroy(ShootCamera.GetComponent<FollowTarget>());

        UnsafeMsgCenter.Instance.Remove("Msg_Ready", OnReady);
        UnsafeMsgCenter.Instance.Remove("Msg_WindAnimOver", OnWindAnimOver);
        UnsafeMsgCenter.Instance.Remove("Msg_ContinueGame", CalWind);
        UnsafeMsgCenter.Instance.Remove("Msg_LoadingUIExitOver", StartGame);
        UnsafeMsgCenter.Instance.Remove("Msg_LoadingUIDidEnter", InitGame);
        UnsafeMsgCenter.Instance.Remove("Msg_GameUIEnter", OnGameUIEnter);
        UnsafeMsgCenter.Instance.Remove("Msg_TurnAnimOver", CalWind);
        UnsafeMsgCenter.Instance.Remove("Msg_Shoot", OnShoot);
        UnsafeMsgCenter.Instance.Remove("CLOSE_ONEVSONE", OnCloseSelf);

        Destroy(this.gameObject);
    }

    // Use this for initialization
    void Start()
    {
        // Logs a progression start event named after pvpEntry, then puts the camera at its start
        // view.
        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "arena_" + OneVsOneGameConfig.pvpEntry.ToString());
        RecordCameraPos();
        ResetCameraPos();

        // Random.Range with int bounds excludes the upper bound, so first_index is 1 or 2. The
        // local player is set to index 1 and the opponent to index 2.
        RealPVPGameData.first_index = UnityEngine.Random.Range(1, 3);
        RealPVPGameData.my_index = 1;
        RealPVPGameData.other_index = 2;

        OneVsOneGameConfig.GetInstance().Init();
    }

    // Update is called once per frame
    void Update()
    {
        if (startCount)
        {
            // Unscaled time keeps the turn limit running when Time.timeScale changes. On expiry
            // the counter is refilled to limite. Only the local player's timeout is handled here,
            // but the stop and aim-disable messages go out on either turn.
            OneVsOneGameConfig.counter -= Time.unscaledDeltaTime;
            if (OneVsOneGameConfig.counter < 0)
            {
                startCount = false;
                OneVsOneGameConfig.counter = OneVsOneGameConfig.limite;
                if (OneVsOneGameConfig.IsMyTurn())
                {
                SelfTimeOut();
                }
                UnsafeMsgCenter.Instance.RunListener("Msg_StopCount", null);
                UnsafeMsgCenter.Instance.RunListener("Msg_DisableAim",null);
            }
            else if (OneVsOneGameConfig.counter <= 5.0f && playClock && OneVsOneGameConfig.IsMyTurn())
            {
                // With 5 seconds or less left on the local player's turn, the blink fires once,
                // because playClock is cleared here and is reset only in OnWindAnimOver.
                playClock = false;
                UnsafeMsgCenter.Instance.RunListener("Msg_ScreenBlink", true);
            }
        }
    }

    #region Timeout

    /// <summary>
    /// Un-readies both hands, removes player 1's waiting arrow and stores a grade with valid false
    /// and -1 in every field. If GetSelfGrade later returns this record, NextTurn's valid check
    /// sends it as result 0 at distance 1.5.
    /// </summary>
    void SelfTimeOut()
    {
        contrl1.UnReady();
        contrl2.UnReady();
        contrl1.TimeOut();
        Destroy(arrows1[arrows1.Count - 1]);
        arrows1.RemoveAt(arrows1.Count - 1);

        OneShotData res = new OneShotData();
        res.valid = false;
        res.result = -1;
        res.distance = -1;
        res.angle = -1;
        OneVsOneGameConfig.SetCurrentGrade(res);

        ShootCamera.GetComponent<FollowTarget>().TimeOutMove();

    }

    /// <summary>
    /// Mirrors SelfTimeOut for player 2 but stores no grade.
    /// </summary>
    void OppTimeOut()
    {
        contrl1.UnReady();
        contrl2.UnReady();
        contrl2.TimeOut();
        Destroy(arrows2[arrows2.Count - 1]);
        arrows2.RemoveAt(arrows2.Count - 1);

        ShootCamera.GetComponent<FollowTarget>().TimeOutMove();
    }

    #endregion

    /// <summary>
    /// Maps battleData.currentShoot to a turn. A value equal to my_index, or two above it, gives
    /// the local player the turn; for example, currentShoot 3 with my_index 1 gives turn 1. Any
    /// other value gives other_index.
    /// </summary>
    void SetToStateOnUpload()
    {
        int current = OneVsOneGameConfig.battleData.currentShoot;
        if (current == RealPVPGameData.my_index || (current - 2) == RealPVPGameData.my_index)
        {
            OneVsOneGameConfig.turn = RealPVPGameData.my_index;
        }
        else
        {
            OneVsOneGameConfig.turn = RealPVPGameData.other_index;
        }

        if (OneVsOneGameConfig.IsMyTurn())
        {
        }
    }

    /// <summary>
    /// Handles Msg_LoadingUIExitOver. Starts looping background music named "BG" plus pvpEntry as
    /// text, then starts the camera intro.
    /// </summary>
    public void StartGame(object data = null)
    {
        string BGstr = "BG" + OneVsOneGameConfig.pvpEntry.ToString();
        MicData bgm = new MicData(BGstr, true);
        UnsafeMsgCenter.Instance.RunListener("PLAY_IngameBGM", bgm);

        Sight();
    }

    void CalWind(object data = null)
    {
        // Reads the wind for the current round from status[round - 1], so round is 1-based here.
        // The magnitude becomes the strength and the sign becomes the direction: speed -3.2 gives
        // Wind 3.2 and WindDir 0, and a speed of exactly 0 also gives WindDir 0.
        float Speed = OneVsOneGameConfig.resData.data.status[OneVsOneGameConfig.round - 1].speed;
        OneVsOneGameConfig.GetInstance().Wind = Mathf.Abs(Speed);
        if (Speed > 0)
        {
            OneVsOneGameConfig.GetInstance().WindDir = 1;
        }
        else
        {
            OneVsOneGameConfig.GetInstance().WindDir = 0;
        }
        UnsafeMsgCenter.Instance.RunListener("Msg_ShowWindAnim", null);
    }

    void OnShoot(object data)
    {
        // Stopping the countdown here keeps Update from timing out a turn whose arrow has already
        // been shot.
        startCount = false;
    }

    /// <summary>
    /// Handles Msg_GameUIEnter. Snaps the camera to the shooter's ready view, using the same angles
    /// Sight tweens to, and swaps the intro heroes for the first-person hands. It then starts the
    /// turn animation, whose end message leads to CalWind.
    /// </summary>
    void Ruchang()
    {
        if (OneVsOneGameConfig.turn == 1)
        {
            ShootCamera.localPosition = ReadyPos1;
            ShootCamera.localEulerAngles = Vector3.zero;
        }
        else
        {
            ShootCamera.localPosition = ReadyPos2;
            ShootCamera.localEulerAngles = new Vector3(0, 6, 0);
        }
        Hero1.SetActive(false);
        Hero2.SetActive(false);
        OneVsOneGameConfig.Hand1.gameObject.SetActive(true);
        OneVsOneGameConfig.Hand2.gameObject.SetActive(true);
        UnsafeMsgCenter.Instance.RunListener("Msg_ShowTurnAnim", OneVsOneGameConfig.turn);
    }

    /// <summary>
    /// Plays the scene start effect and tweens the camera over 1.5 seconds to the ready view of
    /// whoever shoots first. The game UI window is pushed only when the rotation tween completes.
    /// </summary>
    void Sight()
    {
        MicData piaodongsa = new MicData("scene_start", false);
        UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", piaodongsa);

        if (OneVsOneGameConfig.turn == 1)
        {
            ShootCamera.DOMove(ReadyPos1, 1.5f).SetEase(Ease.OutSine);
            ShootCamera.DORotate(Vector3.zero, 1.5f).SetEase(Ease.OutSine).OnComplete(() =>
            {
                UIManager.Instance.PushWindow(UIWindowName.OneVsOneGame);
            });
        }
        else
        {
            ShootCamera.DOMove(ReadyPos2, 1.5f).SetEase(Ease.OutSine);
            ShootCamera.DORotate(new Vector3(0, 6, 0), 1.5f).SetEase(Ease.OutSine).OnComplete(() =>
            { 
                UIManager.Instance.PushWindow(UIWindowName.OneVsOneGame);
            });
        }


    }

    public void OnGameUIEnter(object data)
    {
        Ruchang();
    }

    #region Load Thing

    public void InitGame(object data = null)
    {
        // Handles Msg_LoadingUIDidEnter by running the asset loaders as a coroutine on this
        // object.
        StartCoroutine(LoadAssets());
    }

    public IEnumerator LoadAssets()
    {
        // Each loader is awaited in turn, so later steps can use what earlier ones set: LoadArrow
        // reads HandBreath1/2 from LoadHand and CurTarget1/2 from LoadTarget.
        // Msg_SingleGameLoadOver is sent only after all six loaders finish.
        yield return StartCoroutine(LoadCJ());
        yield return StartCoroutine(LoadTarget());
        yield return StartCoroutine(LoadDistance());
        yield return StartCoroutine(LoadMan());
        yield return StartCoroutine(LoadHand());
        yield return StartCoroutine(LoadArrow());

        UnsafeMsgCenter.Instance.RunListener("Msg_SingleGameLoadOver", null);
    }

    IEnumerator LoadCJ()
    {
        // The scene prefab is chosen by curEntry.id. If no asset loads, nothing is created and
        // loading carries on.
        ResourceRequest changjingPre = Resources.LoadAsync<GameObject>("prefab/cj/scene-" + OneVsOneGameConfig.curEntry.id);
        yield return changjingPre;
        GameObject ob = changjingPre.asset as GameObject;

        if (ob)
        {
            cj = Instantiate(ob);
            cj.transform.SetParent(transform, true);

            
        }
    }

    IEnumerator LoadTarget()
    {
        // Places two copies of the target prefab named in the server data at x -7 and 7, at the
        // current target distance, keeping the prefab's height. Each Target gets its player index
        // and is published as CurTarget1 or CurTarget2 for the arrows. The target move speed from
        // the same data is written to GameShare before the load.
        float dis = OneVsOneGameConfig.GetTargetDistance();
        GameShare.moveSpeed = OneVsOneGameConfig.resData.data.target.speed;
        ResourceRequest tar = Resources.LoadAsync<GameObject>("prefab/Target/" + OneVsOneGameConfig.resData.data.target.name);
        Debug.Log(OneVsOneGameConfig.resData.data.target.name);
        yield return tar;
        GameObject ob = tar.asset as GameObject;
        if (ob)
        {
            JianBa1 = Instantiate(ob);
            JianBa1.transform.SetParent(transform, true);
            JianBa1.transform.position = new Vector3(-7, JianBa1.transform.position.y, dis);
            OneVsOneGameConfig.CurTarget1 = JianBa1.GetComponent<Target>();
            OneVsOneGameConfig.CurTarget1.PlayerIndex = 1;
        }

        if (ob)
        {
            JianBa2 = Instantiate(ob);
            JianBa2.transform.SetParent(transform, true);
            JianBa2.transform.position = new Vector3(7, JianBa2.transform.position.y, dis);
            OneVsOneGameConfig.CurTarget2 = JianBa2.GetComponent<Target>();
            OneVsOneGameConfig.CurTarget2.PlayerIndex = 2;
        }
        

       
    }

    IEnumerator LoadDistance()
    {
        ResourceRequest pre = Resources.LoadAsync<GameObject>("prefab/Target/DistanceBar");

        yield return pre;

        GameObject ob = pre.asset as GameObject;
        if (ob)
        {

            // Bars show the distance cut to whole metres and sit 3 units nearer than the targets.
            // A distance of 30.7 gives Meter 30 and a z offset of 27. Here offsets are added to
            // the prefab's own position, whereas NextTurn later sets y to 0 and z to dis - 3
            // outright.
            float dis = OneVsOneGameConfig.GetTargetDistance();
            DisBar1 = Instantiate(ob);
            DisBar1.GetComponent<DistanceBar>().Meter = (int)dis;
            DisBar1.transform.SetParent(transform, true);
            DisBar1.transform.position += new Vector3(-5.5f, 0, (int)dis - 3);

            DisBar2 = Instantiate(ob);
            DisBar2.GetComponent<DistanceBar>().Meter = (int)dis;
            DisBar2.transform.SetParent(transform, true);
            DisBar2.transform.position += new Vector3(8.5f, 0, (int)dis - 3);
        }
    }

    /// <summary>
    /// Synchronous counterpart of LoadArrow. OnReady calls it after NextShot has flipped the turn,
    /// so it builds the arrow for the player who shoots next, wires in that player's Breath and
    /// Target, and parks it at y -5 until used.
    /// </summary>
    public void SetArrow()
    {
        string ArrowPath = "prefab/arrow/arrow_" + UserData.GetInstance().GetEquipArrow();

        if (OneVsOneGameConfig.turn == 1)
        {
            GameObject bow11 = Resources.Load(ArrowPath) as GameObject;
            if (bow11)
            {
                GameObject bow = Instantiate(bow11);
                bow.transform.SetParent(transform, false);
                ArrowCotrl contrl11 = bow.AddComponent<ArrowCotrl>();
                contrl11.HandBreath = OneVsOneGameConfig.HandBreath1;
                contrl11.CurTarget = OneVsOneGameConfig.CurTarget1;
                contrl11.PlayerIndex = 1;
                arrows1.Add(bow);
                bow.transform.position = new Vector3(0, -5, 0);
            }
        }
        else
        {
              // Rebuilds the path from the opponent's equipped arrow in the server data, replacing
              // the local player's path built above.
              ArrowPath = "prefab/arrow/arrow_" + OneVsOneGameConfig.resData.data.opp_info.equip_arrow;
          
            GameObject bow22 = Resources.Load(ArrowPath) as GameObject;
            if (bow22)
            {
                GameObject bow2 = Instantiate(bow22);
                bow2.transform.SetParent(transform, false);
                ArrowCotrl contrl2 = bow2.AddComponent<ArrowCotrl>();
                contrl2.HandBreath = OneVsOneGameConfig.HandBreath2;
                contrl2.CurTarget = OneVsOneGameConfig.CurTarget2;
                contrl2.PlayerIndex = 2;
                arrows2.Add(bow2);
                bow2.transform.position = new Vector3(0, -5, 0);
            }
        }
    }
    IEnumerator LoadArrow()
    {
        // Creates, through an async load, the first arrow for whichever player has the turn when
        // loading runs. The setup matches SetArrow.
        if (OneVsOneGameConfig.turn == 1)
        {
            string ArrowPath = "prefab/arrow/arrow_" + UserData.GetInstance().GetEquipArrow();

            ResourceRequest pre = Resources.LoadAsync<GameObject>(ArrowPath);
    
            yield return pre;

            UnityEngine.Object ob = pre.asset;
            if (ob)
            {
                GameObject bow = Instantiate(ob) as GameObject;
                bow.transform.SetParent(transform, false);
                ArrowCotrl contrl = bow.AddComponent<ArrowCotrl>();
                contrl.HandBreath = OneVsOneGameConfig.HandBreath1;
                contrl.CurTarget = OneVsOneGameConfig.CurTarget1;
                contrl.PlayerIndex = 1;
                arrows1.Add(bow);
                bow.transform.position = new Vector3(0, -5, 0);
            }
        }
        else
        {
            string ArrowPath = "prefab/arrow/arrow_" + OneVsOneGameConfig.resData.data.opp_info.equip_arrow;
            
            ResourceRequest pre = Resources.LoadAsync<GameObject>(ArrowPath);
           
            yield return pre;

            UnityEngine.Object ob = pre.asset;
            if (ob)
            {
                GameObject bow = Instantiate(ob) as GameObject;
                bow.transform.SetParent(transform, false);
                ArrowCotrl contrl = bow.AddComponent<ArrowCotrl>();
                contrl.HandBreath = OneVsOneGameConfig.HandBreath2;
                contrl.CurTarget = OneVsOneGameConfig.CurTarget2;
                contrl.PlayerIndex = 2;
                arrows2.Add(bow);
                bow.transform.position = new Vector3(0, -5, 0);
            }
        }
    }

    IEnumerator LoadHand()
    {
        // Builds both first-person hand rigs from one prefab. Player 1 gets the local controller
        // and the user's gear; player 2 gets the opponent controller and gear from the server
        // data. Each rig is parented under this object at its ready position, takes Breath and
        // CombineHand from its bones child, and starts inactive until Ruchang shows it.
        string path = "prefab/hero/bones";
        ResourceRequest pre = Resources.LoadAsync<GameObject>(path);
        yield return pre;
        GameObject ob = pre.asset as GameObject;
        if (ob)
        {
            GameObject hand1 = Instantiate(ob);
            contrl1 = hand1.AddComponent<SingleHeroContrl>();
            contrl1.SetEquipInfo(UserData.GetInstance().GetEquipBowData(), UserData.GetInstance().GetEquipSightData(), UserData.GetInstance().GetEquipArrowData());
            OneVsOneGameConfig.Hand1 = hand1.transform;
            OneVsOneGameConfig.Hand1.SetParent(transform, true);
            OneVsOneGameConfig.Hand1.localEulerAngles = Vector3.zero;
            OneVsOneGameConfig.Hand1.localPosition = ReadyPos1;
            OneVsOneGameConfig.Hand1.localScale = Vector3.one;
            OneVsOneGameConfig.HandBreath1 = OneVsOneGameConfig.Hand1.Find("bones").GetComponent<Breath>();
            combine1 = OneVsOneGameConfig.Hand1.Find("bones").GetComponent<CombineHand>();
            combine1.ArrowSkin = "prefab/arrow/arrow_" + UserData.GetInstance().GetEquipArrow();
            combine1.BowSkin = "prefab/bow/gong_" + UserData.GetInstance().GetEquipBow();
            combine1.SightSkin = "prefab/miaozhun/maozhun_" + UserData.GetInstance().GetEquipSight();
            hand1.SetActive(false);
        }

        if (ob)
        {
            GameObject hand2 = Instantiate(ob);
            contrl2 = hand2.AddComponent<OneVsOneHeroContrl>();
            // Level tables are keyed by item id times 100 plus 1, so bow id 3 gives key 301. The
            // dictionary indexer throws KeyNotFoundException if the key is absent.
            BowLevel bowLv = GameData.GetInstance().BowLevelDic[OneVsOneGameConfig.resData.data.opp_info.equip_bow * 100 + 1];
            SightLevel sightLv = GameData.GetInstance().SightLevelDic[OneVsOneGameConfig.resData.data.opp_info.equip_sight * 100 + 1];
            ArrowLevel arrowLv = GameData.GetInstance().ArrowLevelDic[OneVsOneGameConfig.resData.data.opp_info.equip_arrow * 100 + 1];
            contrl2.SetEquipInfo(bowLv, sightLv, arrowLv);
            OneVsOneGameConfig.Hand2 = hand2.transform;
            OneVsOneGameConfig.Hand2.SetParent(transform, true);
            OneVsOneGameConfig.Hand2.localEulerAngles = Vector3.zero;
            OneVsOneGameConfig.Hand2.localPosition = ReadyPos2;
            OneVsOneGameConfig.Hand2.localScale = Vector3.one;
            OneVsOneGameConfig.HandBreath2 = OneVsOneGameConfig.Hand2.Find("bones").GetComponent<Breath>();
            combine2 = OneVsOneGameConfig.Hand2.Find("bones").GetComponent<CombineHand>();
            combine2.ArrowSkin = "prefab/arrow/arrow_" + OneVsOneGameConfig.resData.data.opp_info.equip_arrow;
            combine2.BowSkin = "prefab/bow/gong_" + OneVsOneGameConfig.resData.data.opp_info.equip_bow;
            combine2.SightSkin = "prefab/miaozhun/maozhun_" + OneVsOneGameConfig.resData.data.opp_info.equip_sight;
            hand2.SetActive(false);
        }

    }

    IEnumerator LoadMan()
    {
        // Both intro heroes come from the same hero_1 prefab and are shifted 7 units left and
        // right of the prefab's own position.
        string piece1 = "prefab/hero/hero_" + 1;
        ResourceRequest pre1 = Resources.LoadAsync<GameObject>(piece1);
        yield return pre1;
        Hero1 = Instantiate(pre1.asset) as GameObject;
        if (Hero1)
        {
            Hero1.SetActive(true);
            Hero1.transform.SetParent(transform, true);
            Hero1.transform.position += new Vector3(-7, 0, 0);
            HeroAnimator1 = Hero1.GetComponent<Animator>();
        }

        Hero2 = Instantiate(pre1.asset) as GameObject;
        if (Hero2)
        {
            Hero2.SetActive(true);
            Hero2.transform.SetParent(transform, true);
            Hero2.transform.position += new Vector3(7, 0, 0);
            HeroAnimator2 = Hero2.GetComponent<Animator>();
        }
    }

    #endregion
    #region LOGir

    /// <summary>
    /// Handles Msg_Ready after a shot. Returns the camera and both hands to rest and, unless the
    /// match is over, advances the turn and spawns the next shooter's arrow. SetArrow must come
    /// after NextShot because it reads the updated turn.
    /// </summary>
    public void OnReady(object data)
    {
        ShootCamera.GetComponent<FollowTarget>().StopLook();
        ShootCamera.GetComponent<FollowTarget>().ResetPos();
        contrl1.ResetPos();
        contrl2.ResetPos();
        if (!OneVsOneGameConfig.pvpover)
        {
            NextShot();
            SetArrow();
        }
    }

    /// <summary>
    /// Starts a turn once the wind has been shown. Only the shooter's hand is readied, hit flags
    /// and the current grade are cleared, and the countdown restarts from limite with the warning
    /// re-armed.
    /// </summary>
    public void OnWindAnimOver(object data = null)
    {
        playClock = true;
        if (OneVsOneGameConfig.turn == 1)
        {
            contrl1.Ready();
            contrl2.UnReady();
        }
        else
        {
            contrl2.Ready();
            contrl1.UnReady();
        }
        GameShare.HitCollider = false;
        OneVsOneGameConfig.CurGrade = 0;
        OneVsOneGameConfig.CurTarget1.HitSurface = null;
        OneVsOneGameConfig.CurTarget2.HitSurface = null;
        OneVsOneGameConfig.counter = OneVsOneGameConfig.limite;
        startCount = true;
        UnsafeMsgCenter.Instance.RunListener("Msg_StartCount", null);

    }

    public void RecordCameraPos()
    {
        // Player 1's views sit at negative x and player 2's at positive x, matching the targets at
        // x -7 and 7.
        StartPos = new Vector3(12, 5, -1.01f);
        SightPos1 = new Vector3(-7.65f, 1.49f, -3.15f);
        SightPos2 = new Vector3(6.35f, 1.49f, -3.15f);
        ReadyPos1 = new Vector3(-6.96f, 1.6917f, -0.3627f);
        ReadyPos2 = new Vector3(6.83f, 1.7f, -0.24f);
    }

    public void ResetCameraPos()
    {
        // Puts the camera back at the overview position and angle used before the intro tween.
        ShootCamera.position = StartPos;
        ShootCamera.localEulerAngles = new Vector3(9.88f, -4, 0);
    }

    /// <summary>
    /// Advances the turn, then refills the shot timer to limite.
    /// </summary>
    void NextShot()
    {
        NextTurn();
        OneVsOneGameConfig.counter = OneVsOneGameConfig.limite;
    }

    /// <summary>
    /// turnCount counts shots in the current round. The shot index of the player who just shot goes
    /// up before the turn flips to the other player. Round 4 ends after 2 shots, one each; other
    /// rounds end after 4, two each. At a round end the local player's shots are uploaded, round
    /// goes up and roundIncreaed is set.
    /// </summary>
    void NextTurn()
    {
        OneVsOneGameConfig.turnCount++;

        if (OneVsOneGameConfig.turn == 1)
        {
            OneVsOneGameConfig.palyer1ShotIndex++;
            OneVsOneGameConfig.turn = 2;
        }
        else
        {
            OneVsOneGameConfig.palyer2ShotIndex++;
            OneVsOneGameConfig.turn = 1;
        }

        if (OneVsOneGameConfig.round == 4)
        {
            if (OneVsOneGameConfig.turnCount == 2)
            {
                PvpOneRoundData pvpRes = new PvpOneRoundData();
                pvpRes.round = 4;
                pvpRes.field = OneVsOneGameConfig.curEntry.id;
                pvpRes.shots = new OneRoundShotData[1];
                pvpRes.shots[0] = new OneRoundShotData();
                // In round 4 only the local player's single shot is uploaded.
                OneShotData dataOne = OneVsOneGameConfig.GetSelfGrade(4, 1);
                // A missing or invalid grade is sent as result 0 at distance 1.5. Any larger
                // distance is capped, so 2.3 is sent as 1.5.
                if (dataOne == null || dataOne.valid == false)
                {
                    dataOne = new OneShotData();
                    dataOne.result = 0;
                    dataOne.distance = 1.5f;
                }
                pvpRes.shots[0].result = dataOne.result;
                pvpRes.shots[0].distance = dataOne.distance;
                if (dataOne.distance > 1.5f)
                {
                    pvpRes.shots[0].distance = 1.5f;
                }
                HttpNetWork.GetInstance().UploadPvpOneRoundResult(JsonUtility.ToJson(pvpRes), Onupload);

                OneVsOneGameConfig.turnCount = 0;
                OneVsOneGameConfig.round++;
                OneVsOneGameConfig.roundIncreaed = true;
            }
        }
        else
        {
            if (OneVsOneGameConfig.turnCount == 4)
            {
                // Shot indexes go back to 0 only on this four-shot path, before the next round
                // begins.
                OneVsOneGameConfig.palyer1ShotIndex = 0;
                OneVsOneGameConfig.palyer2ShotIndex = 0;

                PvpOneRoundData pvpRes = new PvpOneRoundData();
                pvpRes.round = OneVsOneGameConfig.round;
                pvpRes.field = OneVsOneGameConfig.curEntry.id;

                pvpRes.shots = new OneRoundShotData[2];
                pvpRes.shots[0] = new OneRoundShotData();
                OneShotData data = OneVsOneGameConfig.GetSelfGrade(pvpRes.round, 1);
                if (data == null || data.valid == false)
                {
                    data = new OneShotData();
                    data.result = 0;
                    data.distance = 1.5f;
                }
                pvpRes.shots[0].result = data.result;
                pvpRes.shots[0].distance = data.distance;
                if (data.distance > 1.5f)
                {
                    pvpRes.shots[0].distance = 1.5f;
                }

                pvpRes.shots[1] = new OneRoundShotData();
                data = OneVsOneGameConfig.GetSelfGrade(pvpRes.round, 2);
                if (data == null || data.valid == false)
                {
                    data = new OneShotData();
                    data.result = 0;
                    data.distance = 1.5f;
                }
                pvpRes.shots[1].result = data.result;
                pvpRes.shots[1].distance = data.distance;
                if (data.distance > 1.5f)
                {
                    pvpRes.shots[1].distance = 1.5f;
                }

                HttpNetWork.GetInstance().UploadPvpOneRoundResult(JsonUtility.ToJson(pvpRes), Onupload);

                OneVsOneGameConfig.turnCount = 0;
                OneVsOneGameConfig.round++;
                OneVsOneGameConfig.roundIncreaed = true;
                // Msg_SetChange is sent only when a four-shot round ends.
                UnsafeMsgCenter.Instance.RunListener("Msg_SetChange", null);
            }
        }

        // End checks use the new round value. Reaching round 3 ends the match if one player leads
        // by two sets, as at 2-0. Reaching round 4 ends it if the set counts differ. Reaching
        // round 5 ends it in any case.
        if (OneVsOneGameConfig.roundIncreaed)
        {
            if (OneVsOneGameConfig.round == 3)
            {
                OneVsOneGameConfig.CalcBigScore();
                if (Mathf.Abs(OneVsOneGameConfig.Player1WonSet - OneVsOneGameConfig.Player2WonSet) >= 2)
                {
                    OneVsOneGameConfig.pvpover = true;
                }
            }
            else if (OneVsOneGameConfig.round == 4)
            {
                OneVsOneGameConfig.CalcBigScore();
                if (OneVsOneGameConfig.Player1WonSet != OneVsOneGameConfig.Player2WonSet)
                {
                    OneVsOneGameConfig.pvpover = true;
                }
            }
            else if (OneVsOneGameConfig.round == 5)
            {
                OneVsOneGameConfig.CalcBigScore();
                OneVsOneGameConfig.pvpover = true;
            }
        }

        // When the match is over, roundIncreaed stays set and nothing more happens here. Otherwise
        // the flag is cleared and the next shooter's turn animation starts, which leads back to
        // CalWind.
        if (!OneVsOneGameConfig.pvpover)
        {
            OneVsOneGameConfig.roundIncreaed = false;
            UnsafeMsgCenter.Instance.RunListener("Msg_ShowTurnAnim", OneVsOneGameConfig.turn);
        }
        else
        {
            return;
        }

        // Moves targets and bars to the distance for the round now being played, keeping each
        // object's x.
        if (OneVsOneGameConfig.round < 5)
        {
            float dis = OneVsOneGameConfig.GetTargetDistance();
            JianBa1.transform.position = new Vector3(JianBa1.transform.position.x, JianBa1.transform.position.y, dis); 
            JianBa2.transform.position = new Vector3(JianBa2.transform.position.x, JianBa2.transform.position.y, dis); 
            DisBar1.transform.position = new Vector3(DisBar1.transform.position.x, 0, dis - 3);
            DisBar2.transform.position = new Vector3(DisBar2.transform.position.x, 0, dis - 3);
            DisBar1.GetComponent<DistanceBar>().SetMeter((int)dis);
            DisBar2.GetComponent<DistanceBar>().SetMeter((int)dis);
        }
    }

    /// <summary>
    /// Only logs whether a round upload failed or succeeded; play continues either way.
    /// </summary>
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
    #endregion

    /// <summary>
    /// A background trip is counted when pause arrives and again when focus returns. JudgeBreak
    /// treats a return as a break only when the two counts match.
    /// </summary>
    public void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            enterIndex++;
            StartCoroutine(JudgeBreak());

        }
    }

    public void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            outIndex++;
        }
    }

    IEnumerator JudgeBreak()
    {

        



        // If the counts differ, both are reset and nothing happens; a focus gain with no pause
        // before it gives enter 1 and out 0. Otherwise the check waits two frames before reading
        // TimeManager.
        if (outIndex != enterIndex)
        {
            outIndex = 0;
            enterIndex = 0;
            yield break;
        }
        yield return null;
        Debug.Log("DELAY ~");
        yield return null;

        if (OneVsOneGameConfig.pvpover) {
            yield break;
        }
        // Outside the editor and while the match is still running, a time2Last of 15 or more is
        // treated as a disconnect.
        if (!Application.isEditor && !OneVsOneGameConfig.pvpover && TimeManager.time2Last >= 15)
        {
            //断线，弹窗～
            ShowBreak();
            // Logs as an error the user id and the leave and return times in seconds.
            Debug.LogError("匹配断线：UserID: " + UserData.GetInstance().user_id + " 切出时间：" + Facebook.Unity.Utilities.TotalSeconds(TimeManager.OfflineTime) + " 切回时间：" + Facebook.Unity.Utilities.TotalSeconds(TimeManager.OnlineTime));
        }
    }

    /// <summary>
    /// Ends the match by clearing windows, showing the background and waiting windows, sending
    /// CLOSE_ONEVSONE so OnCloseSelf unregisters and destroys this object, pausing music and
    /// requesting a verification code. Unity applies Destroy after the current frame, so the
    /// request still starts from this instance.
    /// </summary>
    public void ShowBreak()
    {
        UIManager.Instance.ClearAllWindow();
        UIManager.Instance.PushWindow(UIWindowName.Bg);
        UIManager.Instance.PushWindow(UIWindowName.Waiting, false, false);
        UnsafeMsgCenter.Instance.RunListener("CLOSE_ONEVSONE", null);
        SoundManager.GetInstance().PauseBGM();
        HttpNetWork.GetInstance().GetVertificationCode(OnGetVertificationCode);
    }

    void ReGetVertification() {
        HttpNetWork.GetInstance().GetVertificationCode(OnGetVertificationCode);
    }

    /// <summary>
    /// On error, a two-button tip offers Retry, which asks for a new code, or Cancel. On success
    /// the code is stored on HttpNetWork and used to upload the result with false and round - 1, so
    /// round 3 sends 2.
    /// </summary>
    void OnGetVertificationCode (NetResponse data)
    {
        if (data.IsError)
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) => {
                TipsDoubleButtonWindow window = win as TipsDoubleButtonWindow;
                window.SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Retry"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
                window.OnClickLeftButton = delegate
                {
                    ReGetVertification();
                };
                window.OnClickRightButton = delegate
                {
                    OnCancel();
                };
            });
        }
        else
        {
            VertificationCondom condom = JsonUtility.FromJson<VertificationCondom>(data.Data);
            HttpNetWork.vertificationCode = condom.data.code;
            HttpNetWork.GetInstance().UploadPvpResult(HttpNetWork.vertificationCode, OneVsOneGameConfig.curEntry.id, false, OneVsOneGameConfig.round - 1, OnUploadRes);
        }
    }

    /// <summary>
    /// Repeats the result upload with the code stored by OnGetVertificationCode rather than
    /// fetching a new one.
    /// </summary>
    void OnRetry()
    {
        HttpNetWork.GetInstance().UploadPvpResult(HttpNetWork.vertificationCode, OneVsOneGameConfig.curEntry.id, false, OneVsOneGameConfig.round - 1, OnUploadRes);
    }

    /// <summary>
    /// Sends Msg_BreakConnect, the message that ends the break flow when the user gives up.
    /// </summary>
    void OnCancel()
    {
        UnsafeMsgCenter.Instance.RunListener("Msg_BreakConnect", null);
    }

    /// <summary>
    /// Transport errors offer to retry the upload or cancel. A reply counts as accepted only when
    /// success equals "true" and code equals "200" as strings. Otherwise a single-button tip ends
    /// in Msg_BreakConnect on Continue, the same message an accepted reply sends directly.
    /// </summary>
    public void OnUploadRes(NetResponse data)
    {
        if (data.IsError)
        {
            UIManager.Instance.PushWindow(UIWindowName.TipsDoubleButton, false, true, (win) => {
                TipsDoubleButtonWindow window = win as TipsDoubleButtonWindow;
                window.SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Retry"), I2.Loc.LocalizationManager.GetTermTranslation("Cancel"));
                window.OnClickLeftButton = delegate
                {
                    OnRetry();
                };
                window.OnClickRightButton = delegate
                {
                    OnCancel();
                };
            });
        }
        else
        {
            PvpRewardCondom condom = JsonUtility.FromJson<PvpRewardCondom>(data.Data);
            if (condom.success != "true" || condom.code != "200")
            {
                UIManager.Instance.PushWindow(UIWindowName.TipsSingleButton, false, true, (win) => {
                    TipsSingleButtonWindow window = win as TipsSingleButtonWindow;
                    window.SetTipInfo(data.Error, I2.Loc.LocalizationManager.GetTermTranslation("Continue"));
                    window.OnClickButton = delegate
                    {
                        OnCancel();
                    };
                });
            }
            else
            {
                UnsafeMsgCenter.Instance.RunListener("Msg_BreakConnect", null);
            }
        }
    }
}
