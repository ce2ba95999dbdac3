/*
 * Drives a shooter that takes no touch input: Ready picks pull and release times by
 * GameShare.CurMode, and Update then counts seconds, pulls the bow once at pullTime and fires at
 * releaseTime. Firing (SendDir) builds a planned hit point on CurTarget2 from game config,
 * raycasts toward it, stores a grade and broadcasts "Msg_HitPos", then Shoot stops all updates
 * until the next Ready. LateUpdate adds random sway while isLakai is set by "Msg_OnVertical".
 * SetEquipInfo must run before Start, because Start reads equipBow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

public class OneVsOneHeroContrl : MonoBehaviour
{
    Transform ShootCameraTrans;
    Camera ShootCamera;
    Transform myTransform;
    private Breath hand;
    /// <summary>
    /// Gates both Update and LateUpdate; Ready sets it, and Shoot or UnReady clears it.
    /// </summary>
    private bool canOp = false;
    /// <summary>
    /// Set by "Msg_OnVertical" only while canOp is true, and cleared by Shoot; Breath sways only
    /// while it is set.
    /// </summary>
    private bool isLakai = false;
    private Transform cameraPos;
    private Vector3 cameraOriginPos;
    private Quaternion cameraOriginRotation;
    private Vector3 breathDir;
    private BowLevel equipBow;
    private SightLevel equipSight;
    private ArrowLevel equipArrow;
    /// <summary>
    /// Seconds since Ready; pullTime and releaseTime below are thresholds compared against it.
    /// </summary>
    private float counter = 0;
    private float pullTime = 0;
    private float releaseTime = 0;
    /// <summary>
    /// The rotation clamp is four times this value, so the aim stays within ±24 degrees on each
    /// axis.
    /// </summary>
    private float offsetLimite = 6.0f;
    /// <summary>
    /// Makes the pull happen only once per Ready, even though SelfLogic runs every frame.
    /// </summary>
    private bool first = true;

    void Awake()
    {
        ShootCamera = Camera.main;
        ShootCameraTrans = Camera.main.transform;
        myTransform = transform;
        hand = transform.Find("bones").GetComponent<Breath>();
        UnsafeMsgCenter.Instance.Register("Msg_OnVertical", OnVertical);
        UnsafeMsgCenter.Instance.Register("Msg_PlayerDataGot", OnGetPlayerData);
    }

    void OnDestroy()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_OnVertical", OnVertical);
        UnsafeMsgCenter.Instance.Remove("Msg_PlayerDataGot", OnGetPlayerData);
    }

    void Start()
    {
        // The pull animation always plays one step faster than the bow's pull_speed.
        hand.GetComponent<Animator>().speed = equipBow.pull_speed + 1;
        // Only cate_id 122 gets the extra effect prefab, instantiated and attached to the hand.
        if (equipBow.cate_id == 122)
        {
            GameObject sup_bow_eff = Resources.Load<GameObject>("prefab/bow/gong_eff_122");
            GameObject sup_bow_eff_copy = Instantiate(sup_bow_eff) as GameObject;
            hand.AddBowEff(sup_bow_eff_copy.transform);
        }
    }

    void Update()
    {
        if (!canOp)
            return;
        SelfLogic();
    }

    void LateUpdate()
    {
        if (!canOp)
            return;
        Breath();
    }

    public void SetEquipInfo(BowLevel bow, SightLevel sight, ArrowLevel arrow)
    {
        equipSight = sight;
        equipBow = bow;
        equipArrow = arrow;
    }

    void SelfLogic()
    {
        counter += Time.deltaTime;
        // Shoot clears canOp, so after this shot SelfLogic stops until Ready is called again.
        if (counter >= releaseTime)
        {
            SendDir();
            StartCoroutine(Shoot());
            counter = 0;
        }
        else if (first)
        {
            // Before release, the pull fires once, on the first frame the counter passes pullTime.
            if (counter >= pullTime)
            {
                first = false;
                hand.LaKai(false);
            }
        }
    }


    void Breath()
    {
        if (!isLakai)
            return;
        float x, y;
        // A fresh coin flip each frame swaps sine and cosine, so the sway direction jitters from
        // frame to frame.
        if (UnityEngine.Random.Range(0, 10) < 5)
        {
            x = Mathf.Cos(0.6f*Time.time);
            y = Mathf.Sin(0.8f * Time.time);
        }
        else
        {
            x = Mathf.Sin(0.6f * Time.time);
            y = Mathf.Cos(0.8f * Time.time);
        }
        // The random gain and deltaTime cap the drift at about 4 degrees per second in x and 2 in
        // y.
        x = x * UnityEngine.Random.Range(0.2f, 4) * Time.deltaTime;
        y = y * UnityEngine.Random.Range(0.2f, 2) * Time.deltaTime;
        breathDir = new Vector3(x, y, 0);
        // Euler angles come back in 0 to 360, so a negative tilt shows up above 180.
        Vector3 dir = myTransform.localEulerAngles + breathDir;
        // angleL is 24 and curAngleL is 336. A dir.x of 330 (above 180 and below 336) clamps to
        // 336, 30 clamps to 24, and 340 or 10 pass unchanged.
        float angleL = 4 * offsetLimite;
        float curAngleL = RegularAngle(-angleL);
        if (dir.x < curAngleL && dir.x > 180)
        {
            dir.x = curAngleL;
        }
        if (dir.x > angleL && dir.x < 180)
        {
            dir.x = angleL;
        }
        if (dir.y < curAngleL && dir.y > 180)
        {
            dir.y = curAngleL;
        }
        if (dir.y > angleL && dir.y < 180)
        {
            dir.y = angleL;
        }

        myTransform.localEulerAngles = dir;
    }

    /// <summary>
    /// Maps a negative angle into 0 to 360, for example -24 becomes 336.
    /// </summary>
    float RegularAngle(float angle)
    {
        if (angle < 0)
            return 360 + angle;
        return angle;
    }

    /// <summary>
    /// Maps angles above 180 back to negative, for example 350 becomes -10.
    /// </summary>
    float UnRegularAngle(float angle)
    {
        if (angle > 180)
            return angle - 360;
        return angle;
    }


    /// <summary>
    /// Each mode branch works out a planned hit point, casts a ray to it from the hand's sight
    /// point, records whether a Target was hit, stores a grade and broadcasts "Msg_HitPos".
    /// </summary>
    void SendDir()
    {
        if (GameShare.CurMode == 3)
        {
            // Mode 3 reads a preset shot: the round is 1-based, hence round - 1, and
            // palyer2ShotIndex picks the shot within it.
            Vector3 hitPos = OneVsOneGameConfig.CurTarget2.GetHitPosByDistance(OneVsOneGameConfig.resData.data.rounds[OneVsOneGameConfig.round - 1].shots[OneVsOneGameConfig.palyer2ShotIndex]);

            RaycastHit hit;
            Vector3 hitDir = hitPos - hand.GetZhunxing().position;
            hitDir.Normalize();
            // The mask holds only the "Target" layer's bit, so the ray ignores every other
            // collider.
            int layerMask = 1 << LayerMask.NameToLayer("Target");
            // The ray reaches 13 units beyond the configured target distance.
            float targetDistance = OneVsOneGameConfig.GetTargetDistance() + 13;
            bool isHit = Physics.Raycast(hand.GetZhunxing().position, hitDir, out hit, targetDistance, layerMask);
            if (isHit)
            {
                GameShare.HitCollider = true;
                GameShare.HitTarget = GameUtil.GetComponentInParent<Target>(hit.transform);
            }
            else
            {
                GameShare.HitCollider = false;
            }

            // Only mode 3 keeps the grade computed from hitPos; modes 4 and 5 store their existing
            // grade and discard CalResultPvp's result.
            OneShotData grade = CalResultPvp(hitPos);
            OneVsOneGameConfig.SetCurrentGradeOpp(grade);
            UnsafeMsgCenter.Instance.RunListener("Msg_HitPos", hitPos);

        }
        else if (GameShare.CurMode == 4)
        {
            // When no current grade is set, mode 4 reuses the previous one.
            OneShotData grade = OneVsOneGameConfig.GetOppCurrentGrade();
            if (grade == null)
            {
                grade = OneVsOneGameConfig.GetOppPreGrade();
            }
            Vector3 hitPos = OneVsOneGameConfig.CurTarget2.GetHitPosByDistance(grade.distance, grade.angle);

            RaycastHit hit;
            Vector3 hitDir = hitPos - hand.GetZhunxing().position;
            hitDir.Normalize();
            int layerMask = 1 << LayerMask.NameToLayer("Target");
            float targetDistance = OneVsOneGameConfig.GetTargetDistance() + 13;
            bool isHit = Physics.Raycast(hand.GetZhunxing().position, hitDir, out hit, targetDistance, layerMask);
            if (isHit)
            {
                GameShare.HitCollider = true;
                GameShare.HitTarget = GameUtil.GetComponentInParent<Target>(hit.transform);
            }
            else
            {
                GameShare.HitCollider = false;
            }
            CalResultPvp(hitPos);

            OneVsOneGameConfig.SetCurrentGradeOpp(grade);
            UnsafeMsgCenter.Instance.RunListener("Msg_HitPos", hitPos);
        }
        else if (GameShare.CurMode == 5)
        {
            OneShotData grade = OneVsOneGameConfig.GetOppCurrentGrade();
            Vector3 hitPos = OneVsOneGameConfig.CurTarget2.GetHitPosByDistance(grade.distance, grade.angle);

            RaycastHit hit;
            Vector3 hitDir = hitPos - hand.GetZhunxing().position;
            hitDir.Normalize();
            int layerMask = 1 << LayerMask.NameToLayer("Target");
            float targetDistance = OneVsOneGameConfig.GetTargetDistance() + 13;
            bool isHit = Physics.Raycast(hand.GetZhunxing().position, hitDir, out hit, targetDistance, layerMask);
            if (isHit)
            {
                GameShare.HitCollider = true;
                GameShare.HitTarget = GameUtil.GetComponentInParent<Target>(hit.transform);
            }
            else
            {
                GameShare.HitCollider = false;
            }
            CalResultPvp(hitPos);

            OneVsOneGameConfig.SetCurrentGradeOpp(grade);
            UnsafeMsgCenter.Instance.RunListener("Msg_HitPos", hitPos);
        }
    }

    private OneShotData CalResultPvp(Vector3 hitPos)
    {
        return OneVsOneGameConfig.CurTarget2.GetGradeByHitPosPvp(hitPos, RealPVPGameData.other_index);
    }

    /// <summary>
    /// Yields at once, so all of the work happens during the StartCoroutine call itself. Clearing
    /// canOp and isLakai stops both the timer and the sway.
    /// </summary>
    public IEnumerator Shoot()
    {
        canOp = false;
        isLakai = false;
        hand.Shoot();
        UnsafeMsgCenter.Instance.RunListener("Msg_EnableTargetMove", false);
        UnsafeMsgCenter.Instance.RunListener("Msg_Shoot", null);
        yield break;
    }

    public void ResetPos()
    {
        myTransform.eulerAngles = Vector3.zero;
        hand.Idle();
    }


    public void Ready()
    {
        if (GameShare.CurMode == 3)
        {
            // Example: a pullTime of 1.5 gives a releaseTime between 3.5 and 10, so the release
            // always comes at least 2 seconds after the pull.
            pullTime = UnityEngine.Random.Range(0.2f, 3f);
            releaseTime = UnityEngine.Random.Range(pullTime + 2.0f, 10f);
        }
        else if (GameShare.CurMode == 4)
        {
            // Fixed times: the pull comes almost at once and the release after 20 seconds.
            pullTime = 0.2f;
            releaseTime = 20f;
        }
        else if (GameShare.CurMode == 5)
        {
            OneShotData grade = OneVsOneGameConfig.GetOppCurrentGrade();
            // An invalid grade gets a late pull (18 s) and release (20 s); a valid one gets the
            // same random timing as mode 3.
            if (grade.valid)
            {
                pullTime = UnityEngine.Random.Range(0.2f, 3f);
                releaseTime = UnityEngine.Random.Range(pullTime + 2.0f, 10f);
            }
            else
            {
                pullTime = 18f;
                releaseTime = 20f;
            }
        }

        // Any other mode keeps the previous pull and release times, and only the counter and flags
        // restart.
        counter = 0;
        canOp = true;
        first = true;
    }

    public void UnReady()
    {
        canOp = false;
        counter = 0;
    }


    /// <summary>
    /// Re-enables input one frame end later, without resetting first.
    /// </summary>
    IEnumerator DelayReady()
    {
        yield return new WaitForEndOfFrame();
        canOp = true;
        counter = 0;
    }

    public void OnVertical(object data)
    {
        if (!canOp)
            return;

        isLakai = true;
    }

    public void TimeOut()
    {
        hand.Idle();
    }

    /// <summary>
    /// Pulls the release to 0.2 s after pullTime; if the counter has already passed it, the shot
    /// fires on the next Update.
    /// </summary>
    private void OnGetPlayerData(object data)
    {
        releaseTime = pullTime + 0.2f;
    }
}
