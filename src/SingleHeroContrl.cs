/*
 * Runs the player's touch- or mouse-driven shot. A press outside the UI starts the pull and
 * narrows the field of view. "Msg_OnVertical" then tweens the camera to ZoomPos and, once that
 * finishes, sets cameraFollowPos, which lets dragging rotate the bow and makes LateUpdate pin the
 * camera to the hand's camera point. Releasing while following raycasts with a wind offset
 * (SendDir) and fires (Shoot). Releasing earlier cancels and tweens the camera back, and canOp
 * returns when that rotation finishes. Fields for the touch anchor, the previous and current
 * positions and the tweens are shared across these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class SingleHeroContrl : MonoBehaviour
{
    Transform ShootCameraTrans;
    Camera ShootCamera;
    Transform myTransform;
    private Breath hand;
    private Tweener CameraViewTween;
    private Tweener CameraMoveTween;
    private Tweener CameraRotateTween;
    private bool canOp = false;
    /// <summary>
    /// True only after the zoom tween completes. It gates aiming and camera pinning, and decides
    /// fire versus cancel on release.
    /// </summary>
    private bool cameraFollowPos = false;
    private Transform cameraPos;
    private Vector3 cameraOriginPos;
    private Quaternion cameraOriginRotation;
    /// <summary>
    /// Set once an anchor touch is recorded; SelfLogic ignores the press until it is true.
    /// </summary>
    private bool validTouch = false;
    /// <summary>
    /// (-999, -999) marks an unset position; SetStartTouchPos only writes the anchor while it holds
    /// that value.
    /// </summary>
    private Vector2 curTouchPos = new Vector2(-999, -999);
    /// <summary>
    /// Previous-frame and current-frame touch positions, used to tell whether the finger is still.
    /// </summary>
    private Vector2 curTouchPos1 = new Vector2(-999, -999);
    private Vector2 curTouchPos2 = new Vector2(-999, -999);
    private Vector2 touchOffset;
    /// <summary>
    /// Counts consecutive near-still frames; the sway starts once it reaches 30.
    /// </summary>
    private int miniBreathCount = 0;
    private Vector3 breathDir;
    private BowLevel equipBow;
    private SightLevel equipSight;
    private ArrowLevel equipArrow;
    /// <summary>
    /// Gives a clamp of 32 degrees (4 × 8) on each axis.
    /// </summary>
    private float offsetLimite = 8.0f;
    private bool first = true;

    /// <summary>
    /// Local camera target for the zoom tween; in PvP, OnVertical replaces it depending on whose
    /// turn it is.
    /// </summary>
    private Vector3 ZoomPos = new Vector3(0.05f, 1.71f, 0.1f);

    void Awake()
    {
        ShootCamera = Camera.main;
        ShootCameraTrans = Camera.main.transform;
        myTransform = transform;
        hand = transform.Find("bones").GetComponent<Breath>();
        UnsafeMsgCenter.Instance.Register("Msg_OnVertical", OnVertical);
    }

    void OnDestroy()
    {
        UnsafeMsgCenter.Instance.Remove("Msg_OnVertical", OnVertical);
    }

    void Start()
    {
        // This speed also divides the field-of-view and camera-move durations, so a faster bow
        // zooms faster.
        hand.GetComponent<Animator>().speed = equipBow.pull_speed;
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
        if (cameraFollowPos)
        {
            ShootCameraTrans.position = cameraPos.position;
            ShootCameraTrans.rotation = cameraPos.rotation;
        }
    }

    public void SetEquipInfo( BowLevel bow, SightLevel sight, ArrowLevel arrow)
    {
        equipSight = sight;
        equipBow = bow;
        equipArrow = arrow;
    }

    void SelfLogic()
    {
        // Only ever true on the touch-down frame, because IsTouchOnUI returns false otherwise.
        bool isTouchOnUI = IsTouchOnUI();
        // Saves the camera pose for a later cancel, anchors the touch and zooms the view. Example:
        // a sight zoom of 20 and an animator speed of 2 tween the field of view to 40 over 1
        // second.
        if (!isTouchOnUI && IsTouchDown())
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_EnablePasue", false);
            cameraOriginPos = ShootCameraTrans.position;
            cameraOriginRotation = ShootCameraTrans.rotation;
            miniBreathCount = 0;
            first = true;
            SetStartTouchPos();
            hand.LaKai(true);
            CameraViewTween = ShootCamera.DOFieldOfView(60 - UserData.GetInstance().GetEquipSightData().zoom, 2f / hand.GetComponent<Animator>().speed);
            MSGCenter.GetInstance().RunListener("Msg_EnableBlank", false);
        }

        if (isTouchOnUI)
            return;

        if (!validTouch)
            return;

        if (cameraFollowPos && IsPress() && validTouch)
        {
            GetCurTouchPos();
            // A move of at most 0.01 px since the last frame counts as still.
            if (touchOffset.magnitude <= 0.01f)
            {
                miniBreathCount++;
                if (miniBreathCount >= 30)
                    Breath();
            }
            else
            {
                miniBreathCount = 0;
            }

            // Drag offset from the anchor. Swapping the components makes a vertical drag pitch (x)
            // and a horizontal drag yaw (y); normalizing keeps only the direction, and the
            // magnitude feeds hSpeed.
            Vector2 offset = curTouchPos2 - curTouchPos;
            Vector3 y = new Vector3(-offset.y, offset.x, 0);
            y.Normalize();
            float hSpeed = 0;
            float moveRatio = 0.4f;//(当前镜头靠近前视镜)


            // With moveRatio 0.4, max is 150, min is 65 and baseRatio is 0.101. An offset of 100
            // gives 100·0.101·100·0.01 ≈ 10.1 deg/s, and 300 gives 300·0.101·150·0.01 ≈ 45.5
            // deg/s.
            float offsetMaxSize = 300 * (moveRatio + 0.1f);//偏移
            float offsetMinSize = 100 * (1.05f - moveRatio);//偏移
            float baseRatio = 0.1f * (1.05f - moveRatio) + 0.06f * (1 - moveRatio);
            float _mag = offset.magnitude > offsetMaxSize ? offsetMaxSize : offset.magnitude;
            float _minmag = offset.magnitude < offsetMinSize ? offsetMinSize : offset.magnitude;
            hSpeed = _minmag * baseRatio * _mag * 0.01f;

            Vector3 dir = myTransform.localEulerAngles + y * Time.deltaTime * hSpeed;


            // angleL is 32 and curAngleL is 328. curAngleL2 is 334.4, so negative pitch stops at
            // 25.6 degrees. Hitting any limit re-anchors the touch at the finger, so the offset
            // restarts near zero instead of pushing further.
            float angleL = 4 * offsetLimite;
            float curAngleL = RegularAngle(-angleL);
            float curAngleL2 = RegularAngle(-angleL * 0.8f); //预留边界值，减少溢出可能
            if (dir.x < curAngleL2 && dir.x > 180)
            {
                dir.x = curAngleL2;
                ResetStartTouchPosOutRange();
            }
            if (dir.x > angleL && dir.x < 180)
            {
                dir.x = angleL;
                ResetStartTouchPosOutRange();
            }
            if (dir.y < curAngleL && dir.y > 180)
            {
                dir.y = curAngleL;
                ResetStartTouchPosOutRange();
            }
            if (dir.y > angleL && dir.y < 180)
            {
                dir.y = angleL;
                ResetStartTouchPosOutRange();
            }
            myTransform.localEulerAngles = dir;
        }
        else if (IsTouchUp() && validTouch)
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_DisableAim", null);
            first = false;
            canOp = false;
            if (cameraFollowPos)
            {
                cameraFollowPos = false;
                SendDir();
                Shoot();
            }
            else
            {
                UnsafeMsgCenter.Instance.RunListener("Msg_EnablePasue", true);
                cameraFollowPos = false;
                hand.Idle();            
                CameraViewTween.Kill();
                CameraViewTween = ShootCamera.DOFieldOfView(60, 0.5f).SetEase(Ease.InSine);
                CameraMoveTween.Kill();
                CameraMoveTween = ShootCameraTrans.DOMove(cameraOriginPos,0.5f).SetEase(Ease.InSine).OnComplete(()=> {
                    ShootCameraTrans.position = cameraOriginPos;
                });
                CameraRotateTween.Kill();
                CameraRotateTween = ShootCameraTrans.DORotateQuaternion(cameraOriginRotation, 0.5f).SetEase(Ease.InSine).OnComplete(()=> {
                    canOp = true;
                });
                MSGCenter.GetInstance().RunListener("Msg_EnableBlank", true);
            }
            // Both outcomes clear the anchor, so the next press starts a fresh drag.
            ResetStartTouchPos();
        }
    }

    /// <summary>
    /// Kills all camera tweens and leaves the camera wherever it stopped.
    /// </summary>
    public void TimeOut()
    {
        cameraFollowPos = false;
        hand.Idle();
        CameraViewTween.Kill();
        CameraMoveTween.Kill();
        CameraRotateTween.Kill();
    }

    /// <summary>
    /// A slow fixed sway of at most 0.25 deg/s in x and 0.1 in y. Its lower x bound is 328, not the
    /// 334.4 used when dragging.
    /// </summary>
    void Breath()
    {
        float x = Mathf.Cos(1.0f / 2.0f * Time.time);
        float y = Mathf.Sin(1.0f * Time.time);
        x = x * 0.25f * Time.deltaTime;
        y = y * 0.1f * Time.deltaTime;
        breathDir = new Vector3(x, y, 0);
        Vector3 dir = myTransform.localEulerAngles + breathDir;
        float angleL = 4 * offsetLimite;
        float curAngleL = RegularAngle(-angleL);
        if (dir.x < curAngleL && dir.x > 180)
        {
            dir.x = curAngleL;
            ResetStartTouchPosOutRange();
        }
        if (dir.x > angleL && dir.x < 180)
        {
            dir.x = angleL;
            ResetStartTouchPosOutRange();
        }
        if (dir.y < curAngleL && dir.y > 180)
        {
            dir.y = curAngleL;
            ResetStartTouchPosOutRange();
        }
        if (dir.y > angleL && dir.y < 180)
        {
            dir.y = angleL;
            ResetStartTouchPosOutRange();
        }

        myTransform.localEulerAngles = dir;
    }

    float RegularAngle(float angle)
    {
        if (angle < 0)
            return 360 + angle;
        return angle;
    }

    float UnRegularAngle(float angle)
    {
        if (angle > 180)
            return angle - 360;
        return angle;
    }

    bool IsTouchDown()
    {
        // Mouse button 0, or the first touch in its Began phase.
        return Input.GetMouseButtonDown(0) || Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began;
    }

    bool IsPress()
    {
        // For touch, this is true only in the Moved phase, so a finger held still does not count
        // as a press.
        return Input.GetMouseButton(0) || Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved;
    }

    bool IsTouchUp()
    {
        return Input.GetMouseButtonUp(0) || Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended;
    }


    /// <summary>
    /// On Android and iPhone it tests the first touch's fingerId; elsewhere it tests the mouse
    /// pointer.
    /// </summary>
    bool IsTouchOnUI()
    {
        if (IsTouchDown())
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (Input.touchCount > 0)
                {
                    if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId) == true)
                    {
                        return true;
                    }
                }
                return false;
            }
            if (EventSystem.current.IsPointerOverGameObject())
                return true;
            return false;
        }
        return false;
    }

    void SetStartTouchPos()
    {
        // The anchor is only written when it is still unset, so a repeated touch-down does not
        // move it.
        if (Input.GetMouseButtonDown(0) && curTouchPos == new Vector2(-999, -999))
        {
            validTouch = true;
            curTouchPos = Input.mousePosition;
        }

        if (Input.touchCount > 0)
        {
            Touch touches = Input.GetTouch(0);

            if (touches.phase == TouchPhase.Began && curTouchPos == new Vector2(-999, -999))
            {
                validTouch = true;
                curTouchPos = Input.GetTouch(0).position;
            }
        }
    }

    /// <summary>
    /// Overwrites the anchor with the current pointer while the button is held or the finger is
    /// moving.
    /// </summary>
    void ResetStartTouchPosOutRange()
    {
        if (Input.GetMouseButton(0))
        {
            validTouch = true;
            curTouchPos = Input.mousePosition;
        }

        if (Input.touchCount > 0)
        {
            Touch touches = Input.GetTouch(0);

            if (touches.phase == TouchPhase.Moved)
            {
                validTouch = true;
                curTouchPos = Input.GetTouch(0).position;
            }
        }
    }

    void ResetStartTouchPos()
    {
        validTouch = false;
        curTouchPos = new Vector2(-999, -999);
        curTouchPos1 = new Vector2(-999, -999);
        curTouchPos2 = new Vector2(-999, -999);
    }

    void GetCurTouchPos()
    {
        // Shifts the current sample to previous. On the first sample after a pull, previous is set
        // equal to current so touchOffset starts at zero.
        curTouchPos1 = curTouchPos2;
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Input.touchCount != 0)
            {
                curTouchPos2 = Input.GetTouch(0).position;
            }
        }
        else
        {
            curTouchPos2 = Input.mousePosition;
        }
        if (first)
        {
            curTouchPos1 = curTouchPos2;
            first = false;
        }
        touchOffset = curTouchPos2 - curTouchPos1;
    }

    void SendDir()
    {
        GameShare.HitCollider = false;
        RaycastHit hit;
        // Aims from the camera through the hand's sight point.
        Vector3 hitDir = hand.GetZhunxing().position - ShootCameraTrans.position;
        hitDir.Normalize();
        int layerMask = 1 << LayerMask.NameToLayer("Target");

        float targetDistance = 0;
        float wind;
        int windDir = 0; 
        if (!GameShare.IsPvpMode())
        {
            targetDistance = SingleGameConfig.config.TargetDistance + 13;
            // Arrow defend scales the wind down, for example wind 5 and defend 20 give 4. Negative
            // results are clamped to 0.
            wind = SingleGameConfig.GetInstance().Wind * (1.0f - equipArrow.defend / 100.0f);
            windDir = SingleGameConfig.GetInstance().WindDir;
        }
        else
        {
            targetDistance = OneVsOneGameConfig.GetTargetDistance() + 13;
            wind = OneVsOneGameConfig.GetInstance().Wind * (1.0f - equipArrow.defend / 100.0f);
            windDir = OneVsOneGameConfig.GetInstance().WindDir;
        }
        if (wind <= 0)
            wind = 0;
        bool isHit = false;
        // The ray origin shifts along world x by wind × 0.06 (0.24 in the example), left for
        // windDir 0 and right otherwise.
        if(windDir==0)
             isHit = Physics.Raycast(ShootCameraTrans.position - new Vector3(wind * 0.06f, 0, 0), hitDir, out hit, targetDistance, layerMask);
        else
            isHit = Physics.Raycast(ShootCameraTrans.position + new Vector3(wind * 0.06f, 0, 0), hitDir, out hit, targetDistance, layerMask);


        if (isHit)
        {
            Vector3 hitPos = hit.point;
            GameShare.HitCollider = true;
            if (!GameShare.IsPvpMode())
            {
                GameShare.HitTarget = GameUtil.GetComponentInParent<Target>(hit.transform);
                Debug.LogWarning("靶心位置："+GameShare.HitTarget.GetTargetCenter(0).position+ " 击中位置：" + hitPos);
                UnsafeMsgCenter.Instance.RunListener("Msg_HitPos", hitPos);
            }
            else
            {
                GameShare.HitTarget = GameUtil.GetComponentInParent<Target>(hit.transform);
                OneShotData grade = CalResultPvp(hitPos);
                OneVsOneGameConfig.SetCurrentGrade(grade);
                UnsafeMsgCenter.Instance.RunListener("Msg_HitPos", hitPos);
            }
        }
        else
        {
            GameShare.HitCollider = false;
            // On a miss, the point lies at full ray length from the camera position without the
            // wind shift.
            Vector3 hitPos = ShootCameraTrans.position + hitDir * targetDistance;
            if (GameShare.IsPvpMode())
            {
                OneShotData grade = CalResultPvp(hitPos);
                OneVsOneGameConfig.SetCurrentGrade(grade);
            }
            UnsafeMsgCenter.Instance.RunListener("Msg_HitPos", hitPos);
        }
    }

    private OneShotData CalResultPvp(Vector3 hitPos)
    {
        // Grades against CurTarget1 using my_index.
        return OneVsOneGameConfig.CurTarget1.GetGradeByHitPosPvp(hitPos, RealPVPGameData.my_index);
    }


    public void Shoot()
    {
        canOp = false;
        cameraFollowPos = false;
        // Resets the field of view instantly, without a tween.
        ShootCamera.fieldOfView = 60;
        hand.Shoot();
        if (!GameShare.IsPvpMode())
        {
            SingleGameConfig.GetInstance().Shoot();
        }
        UnsafeMsgCenter.Instance.RunListener("Msg_EnableTargetMove", false);
        UnsafeMsgCenter.Instance.RunListener("Msg_Shoot", null);
        UnsafeMsgCenter.Instance.RunListener("Msg_ScreenBlink", false);
    }

    public void ResetPos()
    {
        myTransform.eulerAngles = Vector3.zero;
        hand.Idle();
    }

    public void Ready()
    {
        canOp = true;
    }

    /// <summary>
    /// Fires 0.3 seconds later, without any touch.
    /// </summary>
    IEnumerator AutoShoot()
    {
        yield return new WaitForSeconds(0.3f);
        SendDir();
        Shoot();
    }

    public void UnReady()
    {
        canOp = false;
    }


    IEnumerator DelayReady()
    {
        yield return new WaitForEndOfFrame();
        canOp = true;
    }

    public void OnVertical(object data)
    {
        if (!canOp)
            return;

        cameraPos = hand.GetCamera();
        if (GameShare.IsPvpMode())
        {
            if (OneVsOneGameConfig.IsMyTurn())
            {
                ZoomPos = new Vector3(-6.95f, 1.71f, 0.1f);
            }
            else
            {
                ZoomPos = new Vector3(7.05f, 1.71f, 0.2f);
            }
        }
        // The move takes 1.2666667 / speed seconds. On completion, cameraPos takes the camera's
        // current pose, so the pinning in LateUpdate starts without a jump.
        CameraMoveTween = ShootCameraTrans.DOLocalMove(ZoomPos, 1.2666667f / hand.GetComponent<Animator>().speed).SetEase(Ease.OutSine).OnComplete(() => {
            cameraPos.position = ShootCameraTrans.position;
            cameraPos.rotation = ShootCameraTrans.rotation;
            UnsafeMsgCenter.Instance.RunListener("Msg_AimPos", null);
            cameraFollowPos = true;
        });
    }
}
