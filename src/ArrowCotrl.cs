using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// One arrow: it takes the hit point of the next shot (Msg_HitPos), flies there from the hand on Msg_Shoot with
/// the camera trailing it, sticks in the target and reports the score. Each arrow flies once.
/// </summary>
public class ArrowCotrl : MonoBehaviour
{
	public Target CurTarget { get; set; }

	public Breath HandBreath { get; set; }

	public int PlayerIndex { get; set; }

	// Flight speed in metres per second.
	private const float Speed = 40f;

	private Vector3 hitPos;

	private bool gotHitPos;

	void Awake()
	{
		UnsafeMsgCenter.Instance.Register("Msg_HitPos", OnHitPos);
		UnsafeMsgCenter.Instance.Register("Msg_Shoot", OnShoot);
	}

	void OnDestroy()
	{
		UnregisterAll();
	}

	private void UnregisterAll()
	{
		UnsafeMsgCenter.Instance.Remove("Msg_HitPos", OnHitPos);
		UnsafeMsgCenter.Instance.Remove("Msg_Shoot", OnShoot);
	}

	private void OnHitPos(object data)
	{
		hitPos = (Vector3)data;
		gotHitPos = true;
	}

	private void OnShoot(object data)
	{
		if (!gotHitPos)
		{
			return;
		}
		UnregisterAll();
		StartCoroutine(Fly());
	}

	private IEnumerator Fly()
	{
		Vector3 start = HandBreath.transform.position;
		transform.position = start;
		transform.forward = (hitPos - start).normalized;
		FollowTarget follow = Camera.main.GetComponent<FollowTarget>();
		if (follow != null)
		{
			follow.Target = transform;
			follow.ConfirmTrackMode();
			follow.StartFollow();
		}
		yield return transform.DOMove(hitPos, Vector3.Distance(start, hitPos) / Speed).SetEase(Ease.Linear).WaitForCompletion();

		Target hit = GameShare.HitTarget != null ? GameShare.HitTarget : CurTarget;
		if (GameShare.HitCollider)
		{
			transform.SetParent(hit.transform, true);
			CurTarget.HitSurface = transform;
		}
		if (!GameShare.IsPvpMode())
		{
			Score(hit);
		}
		else
		{
			ScorePvp();
		}
		if (follow != null)
		{
			follow.StopAndLookAtTarget();
		}
	}

	// A miss is scored by FollowTarget once the camera has turned to the target.
	private void Score(Target hit)
	{
		SingleGameConfig config = SingleGameConfig.GetInstance();
		if (!GameShare.HitCollider)
		{
			config.CurBull = 0;
			return;
		}
		int bull = hit.GetGradeByHitPos(hitPos);
		if (config.CurData == null)
		{
			// The tutorial runs no level: the grade is only shown.
			config.CurBull = bull;
		}
		else if (config.IsSpLevel())
		{
			config.OneShootResultSp(bull);
		}
		else
		{
			config.OneShootResult(bull);
		}
		UnsafeMsgCenter.Instance.RunListener("Msg_ShowScoreAnim", null);
	}

	// The grade was stored when the shot was aimed; a miss (-1) is shown by FollowTarget.
	private void ScorePvp()
	{
		OneShotData grade = PlayerIndex == RealPVPGameData.my_index ? OneVsOneGameConfig.GetSelfCurrentGrade() : OneVsOneGameConfig.GetOppCurrentGradeLocal();
		OneVsOneGameConfig.CurGrade = GameShare.HitCollider && grade != null ? grade.result : -1;
		if (OneVsOneGameConfig.CurGrade >= 0)
		{
			UnsafeMsgCenter.Instance.RunListener("Msg_ScoreChange", null);
			UnsafeMsgCenter.Instance.RunListener("Msg_ShowScoreAnim", null);
		}
	}
}
