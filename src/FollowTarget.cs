/*
 * Drives the shooting camera: LateUpdate trails a followed transform inside a clamped box and can
 * turn it to face a look target, while Update ramps Time.timeScale down and back up during a
 * close-up. Look starts that slow-motion look, and StopFollow and StopLook end the two states.
 * StopAndLookAtTarget and TimeOutMove tween the camera to a point beside the target and broadcast
 * messages when the rotation tween ends. MoveToStartPos runs for Msg_CameraGoBack, tweens back to
 * one of three fixed ready positions set by RecordCameraPos, and broadcasts Msg_Ready. The follow,
 * look and flag fields are the state these methods share.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class FollowTarget : MonoBehaviour
{
	/// <summary>
	/// Transform trailed by LateUpdate in Normal mode, at its position plus offset.
	/// </summary>
	public Transform Target { get; set; }

	public Transform LookTarget { get; set; }

	public CameraMode Mode { get; set; }

	/// <summary>
	/// The message handler is registered here, but myTransform is only assigned in Start, so
	/// MoveToStartPos needs Start to have run first.
	/// </summary>
	public void Awake()
	{
		this.RecordCameraPos();
		UnsafeMsgCenter.Instance.Register("Msg_CameraGoBack", new funmsg(this.MoveToStartPos));
	}

	public void OnDestroy()
	{
		// Removing the handler here keeps the message center from calling into a destroyed
		// component.
		UnsafeMsgCenter.Instance.Remove("Msg_CameraGoBack", new funmsg(this.MoveToStartPos));
	}

	private void Start()
	{
		this.Mode = CameraMode.Normal;
		this.myTransform = base.transform;
	}

	private void OnEnable()
	{
	}

	private void Update()
	{
		// Slow-motion ramp: it runs only in CloseUp while looking and already slowed. flag is -1
		// after Look, so the scale falls by 4 times the scaled frame time; for example, 0.4 with a
		// 0.01 s frame becomes 0.36.
		if (this.Mode == CameraMode.CloseUp && this.look && Time.timeScale < 1f)
		{
			float num = Time.timeScale + this.flag * Time.deltaTime * 4f;
			// At the floor of 0.01, flag flips to +1 so the scale climbs back.
			if (num <= 0.01f)
			{
				num = 0.01f;
				this.flag = 1f;
			}
			// Reaching 0.96 ends the effect: the scale snaps to 1, the field of view goes from
			// Look's 44 back to 60, and the camera switches from looking to following LookTarget,
			// with a height offset of a fifth of its current height above that target.
			if (num >= 0.96f)
			{
				num = 1f;
				base.GetComponent<Camera>().fieldOfView = 60f;
				this.follow = true;
				this.look = false;
				this.offset = new Vector3(0f, (this.myTransform.position.y - this.LookTarget.position.y) * 0.2f, -0.54f);
			}
			Time.timeScale = num;
		}
	}

	private void LateUpdate()
	{
		// LateUpdate runs after other objects have moved this frame, so the camera reads the
		// target's final position.
		if (this.Mode == CameraMode.Normal)
		{
			if (this.follow && this.Target)
			{
				// The desired point is clamped to y 0.5..6, x -9..9 and z from -10 up to one unit
				// before the target distance (11 for the guide's 12), then approached by lerp.
				Vector3 position = this.Target.position + this.offset;
				position.y = Mathf.Clamp(position.y, 0.5f, 6f);
				position.x = Mathf.Clamp(position.x, -9f, 9f);
				position.z = Mathf.Clamp(position.z, -10f, this.GetTargetDis() - 1f);
				// With smoothing 5 and a 0.02 s frame, the camera covers 10% of the remaining gap
				// each frame.
				this.myTransform.position = Vector3.Lerp(this.myTransform.position, position, this.smoothing * Time.deltaTime);
				// Once the camera passes z = 8 - PreLen while slowed, normal speed returns and the
				// field of view eases back to 60 over 1.3 s.
				if (Time.timeScale < 1f && this.myTransform.position.z >= -GameShare.PreLen + 8f)
				{
					Time.timeScale = 1f;
					this.myTransform.GetComponent<Camera>().DOFieldOfView(60f, 1.3f);
				}
			}
		}
		else if (this.look && this.LookTarget != null)
		{
			// Outside Normal mode, looking takes priority over following: the camera only turns
			// toward LookTarget and keeps its position.
			Vector3 forward = this.LookTarget.position - this.myTransform.position;
			forward.Normalize();
			this.myTransform.forward = forward;
		}
		else if (this.follow && this.LookTarget)
		{
			// Following LookTarget uses the same clamps and lerp as Normal mode, then faces the
			// target after moving.
			Vector3 position2 = this.LookTarget.position + this.offset;
			position2.y = Mathf.Clamp(position2.y, 0.5f, 6f);
			position2.x = Mathf.Clamp(position2.x, -9f, 9f);
			position2.z = Mathf.Clamp(position2.z, -10f, this.GetTargetDis() - 1f);
			this.myTransform.position = Vector3.Lerp(this.myTransform.position, position2, this.smoothing * Time.deltaTime);
			Vector3 forward2 = this.LookTarget.position - this.myTransform.position;
			forward2.Normalize();
			this.myTransform.forward = forward2;
		}
	}

	public void StopFollow()
	{
		this.follow = false;
	}

	public void StartFollow()
	{
		// Starting to follow also restores normal time speed.
		this.follow = true;
		Time.timeScale = 1f;
	}

	public void ConfirmTrackMode()
	{
		// Without a collider hit, the framing is always the centred one.
		if (!GameShare.HitCollider)
		{
			this.offset = new Vector3(0f, 0.1f, -0.54f);
			this.myTransform.localEulerAngles = Vector3.zero;
			return;
		}
		// Random.Range with int bounds excludes the maximum, giving 1..9. Values 1-3 shift the
		// camera left and tilt it 15 degrees, 4-6 centre it, and 7-9 shift it right and tilt it
		// -15, each about one third of the time.
		int num = UnityEngine.Random.Range(1, 10);
		if (num <= 3)
		{
			this.offset = new Vector3(-0.15f, 0.1f, -0.54f);
			this.myTransform.localEulerAngles = new Vector3(15f, 0f, 0f);
			return;
		}
		if (num <= 6)
		{
			this.offset = new Vector3(0f, 0.1f, -0.54f);
			this.myTransform.localEulerAngles = Vector3.zero;
			return;
		}
		this.offset = new Vector3(0.15f, 0.1f, -0.54f);
		this.myTransform.localEulerAngles = new Vector3(-15f, 0f, 0f);
	}

	public void ResetPos()
	{
		// Outside PvP the single ready position is used. In PvP the camera goes to ReadyPos1 when
		// the turn is not the local player's index, otherwise to ReadyPos2 turned 6 degrees in
		// yaw.
		if (!GameShare.IsPvpMode())
		{
			this.myTransform.position = this.ReadyPos;
			this.myTransform.rotation = Quaternion.identity;
		}
		else if (OneVsOneGameConfig.turn != RealPVPGameData.my_index)
		{
			this.myTransform.position = this.ReadyPos1;
			this.myTransform.rotation = Quaternion.identity;
		}
		else
		{
			this.myTransform.position = this.ReadyPos2;
			this.myTransform.eulerAngles = new Vector3(0f, 6f, 0f);
		}
	}

	public void Look(Transform t)
	{
		this.LookTarget = t;
		this.look = true;
		// flag -1 makes Update start by lowering the time scale from 0.4.
		this.flag = -1f;
		Time.timeScale = 0.4f;
		base.GetComponent<Camera>().fieldOfView = 44f;
	}

	public void StopLook()
	{
		this.LookTarget = null;
		this.look = false;
	}

	public void StopAndLookAtTarget()
	{
		// Returns unless following, so a call after the camera has stopped following does nothing.
		if (!this.follow)
		{
			return;
		}
		// DOKill cancels any tween still running on the camera, so the new move and rotation don't
		// compete with it.
		this.myTransform.DOKill(false);
		this.StopFollow();
		this.StopLook();
		float num = 0f;
		float num2 = -2.5f;
		float num3 = 0.4f;
		// The default view point is 0.4 right, level and 2.5 back from the hit point; on special
		// levels outside PvP it is 0.8 right, 1.5 up and 5.5 back.
		if (!GameShare.IsPvpMode() && SingleGameConfig.GetInstance().IsSpLevel())
		{
			num = 1.5f;
			num2 = -5.5f;
			num3 = 0.8f;
		}
		Vector3 v;
		if (!GameShare.IsPvpMode())
		{
			// Uses where the arrow hit when HitSurface is set, otherwise the first target centre.
			if (SingleGameConfig.CurTarget.HitSurface != null)
			{
				v = SingleGameConfig.CurTarget.HitSurface.position + new Vector3(num3, num, num2);
			}
			else
			{
				v = SingleGameConfig.CurTarget.GetTargetCenter(0).position + new Vector3(num3, num, num2);
			}
			this.myTransform.DOMove(v, 1f, false).SetEase(Ease.OutSine);
			// The 1.1 s rotation outlasts the 1 s move, so its completion marks the end of the
			// whole shot; Msg_CameraLookTarget is always sent there.
			this.myTransform.DORotate(new Vector3(-1.5f, -8f, 2f), 1.1f, RotateMode.Fast).OnComplete(delegate()
			{
				// A zero score is reported here only for a miss with no collider hit or a negative
				// CurBull. Other results are scored elsewhere. The tutorial runs no level (CurData is
				// null): there the miss is only shown.
				if (SingleGameConfig.GetInstance().CurBull == 0 && !GameShare.HitCollider)
				{
					if (SingleGameConfig.GetInstance().CurData != null) SingleGameConfig.GetInstance().OneShootResult(0);
					UnsafeMsgCenter.Instance.RunListener("Msg_ShowScoreAnim", null);
				}
				else if (SingleGameConfig.GetInstance().CurBull < 0)
				{
					if (SingleGameConfig.GetInstance().CurData != null) SingleGameConfig.GetInstance().OneShootResult(0); else SingleGameConfig.GetInstance().CurBull = 0;
					UnsafeMsgCenter.Instance.RunListener("Msg_ShowScoreAnim", null);
				}
				UnsafeMsgCenter.Instance.RunListener("Msg_CameraLookTarget", null);
			});
			return;
		}
		// In PvP the local player's turn views CurTarget1 and the opponent's turn views
		// CurTarget2.
		if (OneVsOneGameConfig.IsMyTurn())
		{
			if (OneVsOneGameConfig.CurTarget1.HitSurface != null)
			{
				v = OneVsOneGameConfig.CurTarget1.HitSurface.position + new Vector3(num3, num, num2);
			}
			else
			{
				v = OneVsOneGameConfig.CurTarget1.GetTargetCenter(0).position + new Vector3(num3, num, num2);
			}
		}
		else if (OneVsOneGameConfig.CurTarget2.HitSurface != null)
		{
			v = OneVsOneGameConfig.CurTarget2.HitSurface.position + new Vector3(num3, num, num2);
		}
		else
		{
			v = OneVsOneGameConfig.CurTarget2.GetTargetCenter(0).position + new Vector3(num3, num, num2);
		}
		this.myTransform.DOMove(v, 1f, false).SetEase(Ease.OutSine);
		this.myTransform.DORotate(new Vector3(-1.5f, -8f, 2f), 1.1f, RotateMode.Fast).OnComplete(delegate()
		{
			// A negative grade triggers the score change and score animation here;
			// Msg_CameraLookTarget follows in all cases.
			if (OneVsOneGameConfig.CurGrade < 0)
			{
				UnsafeMsgCenter.Instance.RunListener("Msg_ScoreChange", null);
				UnsafeMsgCenter.Instance.RunListener("Msg_ShowScoreAnim", null);
			}
			UnsafeMsgCenter.Instance.RunListener("Msg_CameraLookTarget", null);
		});
	}

	public void MoveToStartPos(object data)
	{
		// Killing running tweens first keeps a look-at move from fighting the return.
		this.myTransform.DOKill(false);
		if (!GameShare.IsPvpMode())
		{
			// Outside PvP, data is not read. Rotation, field of view and position all take 0.4 s,
			// and when the move ends Msg_Ready and Msg_EnableTargetMove(true) are sent.
			this.myTransform.DORotate(Vector3.zero, 0.4f, RotateMode.Fast);
			this.myTransform.GetComponent<Camera>().DOFieldOfView(60f, 0.4f);
			this.myTransform.DOMove(this.ReadyPos, 0.4f, false).SetEase(Ease.OutSine).OnComplete(delegate()
			{
				UnsafeMsgCenter.Instance.RunListener("Msg_Ready", null);
				UnsafeMsgCenter.Instance.RunListener("Msg_EnableTargetMove", true);
			});
			return;
		}
		// This local bool shadows the float flag field and decides whether Msg_Ready is sent; the
		// completion delegate captures it.
		bool flag = true;
		// After the third turn of round 3, set scores are tallied. Mode 5 with 3 challenge rounds
		// never shoots off; otherwise equal sets start a shoot-off, show its animation and hold
		// back Msg_Ready.
		if (OneVsOneGameConfig.round == 3 && OneVsOneGameConfig.turnCount == 3)
		{
			OneVsOneGameConfig.CalcBigScore();
			int player1WonSet = OneVsOneGameConfig.Player1WonSet;
			int player2WonSet = OneVsOneGameConfig.Player2WonSet;
			if (GameShare.CurMode == 5 && OneVsOneGameConfig.GetTotalRoundsChallenge() == 3)
			{
				flag = true;
				OneVsOneGameConfig.willShootOff = false;
			}
			else if (player1WonSet == player2WonSet)
			{
				flag = false;
				OneVsOneGameConfig.willShootOff = true;
				UnsafeMsgCenter.Instance.RunListener("Msg_ShowShootOffAnim", null);
			}
		}
		// In PvP, data must be a boxed int: 1 returns to ReadyPos1, and any other value to
		// ReadyPos2 turned 6 degrees.
		int num = (int)data;
		if (num == 1)
		{
			Debug.Log("摄像机回我这边！！！！！！！！！！！！");
			this.myTransform.DOMove(this.ReadyPos1, 0.4f, false).SetEase(Ease.OutSine);
			this.myTransform.DORotate(new Vector3(0f, 0f, 0f), 0.4f, RotateMode.Fast).SetEase(Ease.OutSine);
		}
		else
		{
			Debug.Log("摄像机回对手那边！！！！！！！！！！！！");
			this.myTransform.DOMove(this.ReadyPos2, 0.4f, false).SetEase(Ease.OutSine);
			this.myTransform.DORotate(new Vector3(0f, 6f, 0f), 0.4f, RotateMode.Fast).SetEase(Ease.OutSine);
		}
		// The 0.4 s field of view tween finishes together with the move and rotation, so its
		// completion sends the ready messages.
		this.myTransform.GetComponent<Camera>().DOFieldOfView(60f, 0.4f).OnComplete(delegate()
		{
			if (flag)
			{
				UnsafeMsgCenter.Instance.RunListener("Msg_Ready", null);
			}
			UnsafeMsgCenter.Instance.RunListener("Msg_EnableTargetMove", true);
		});
	}

	public void TimeOutMove()
	{
		// Unlike StopAndLookAtTarget, this runs whether or not the camera was following.
		this.myTransform.DOKill(false);
		this.StopLook();
		this.StopFollow();
		float num = 0f;
		float num2 = -2.5f;
		float num3 = 0.4f;
		if (!GameShare.IsPvpMode() && SingleGameConfig.GetInstance().IsSpLevel())
		{
			num = 1.5f;
			num2 = -5.5f;
			num3 = 0.8f;
		}
		Vector3 v;
		// The target is always taken from OneVsOneGameConfig by whose turn it is, with the same
		// hit-surface fallback.
		if (OneVsOneGameConfig.IsMyTurn())
		{
			if (OneVsOneGameConfig.CurTarget1.HitSurface != null)
			{
				v = OneVsOneGameConfig.CurTarget1.HitSurface.position + new Vector3(num3, num, num2);
			}
			else
			{
				v = OneVsOneGameConfig.CurTarget1.GetTargetCenter(0).position + new Vector3(num3, num, num2);
			}
		}
		else if (OneVsOneGameConfig.CurTarget2.HitSurface != null)
		{
			v = OneVsOneGameConfig.CurTarget2.HitSurface.position + new Vector3(num3, num, num2);
		}
		else
		{
			v = OneVsOneGameConfig.CurTarget2.GetTargetCenter(0).position + new Vector3(num3, num, num2);
		}
		this.myTransform.DOMove(v, 1f, false).SetEase(Ease.OutSine);
		this.myTransform.DORotate(new Vector3(-1.5f, -8f, 2f), 1.1f, RotateMode.Fast).OnComplete(delegate()
		{
			// Score messages fire only for a grade of zero or less with no collider hit.
			if (OneVsOneGameConfig.CurGrade <= 0 && !GameShare.HitCollider)
			{
				UnsafeMsgCenter.Instance.RunListener("Msg_ScoreChange", null);
				UnsafeMsgCenter.Instance.RunListener("Msg_ShowScoreAnim", null);
			}
			UnsafeMsgCenter.Instance.RunListener("Msg_CameraLookTarget", null);
		});
	}

	/// <summary>
	/// Fixed world positions. ReadyPos matches GuideGame's ready view, and ReadyPos1 and ReadyPos2
	/// are used by ResetPos and MoveToStartPos in PvP.
	/// </summary>
	public void RecordCameraPos()
	{
		this.ReadyPos = new Vector3(0.04f, 1.6917f, -0.3627f);
		this.ReadyPos1 = new Vector3(-6.96f, 1.6917f, -0.3627f);
		this.ReadyPos2 = new Vector3(6.83f, 1.7f, -0.24f);
	}

	/// <summary>
	/// Gives the upper limit for the follow clamp on z: the PvP distance cast to float, or the
	/// single-player level's TargetDistance.
	/// </summary>
	private float GetTargetDis()
	{
		if (GameShare.IsPvpMode())
		{
			return (float)OneVsOneGameConfig.GetTargetDistance();
		}
		return SingleGameConfig.config.TargetDistance;
	}

	/// <summary>
	/// Lerp speed per second, used by both follow branches.
	/// </summary>
	public float smoothing = 5f;

	private Transform myTransform;

	private Vector3 ReadyPos;

	private Vector3 ReadyPos1;

	private Vector3 ReadyPos2;

	/// <summary>
	/// Added to the followed transform's position; ConfirmTrackMode and Update's ramp end set it.
	/// </summary>
	public Vector3 offset;

	public Vector3 min;

	public Vector3 max;

	/// <summary>
	/// Set by StartFollow and by the end of Update's ramp, cleared by StopFollow; it gates both
	/// follow branches and StopAndLookAtTarget.
	/// </summary>
	private bool follow;

	/// <summary>
	/// Set by Look, cleared by StopLook and when the slow-motion ramp ends.
	/// </summary>
	private bool look;

	/// <summary>
	/// Direction of the slow-motion ramp: -1 lowers Time.timeScale and +1 raises it.
	/// </summary>
	private float flag = -1f;
}
