using System.Collections;
using UnityEngine;

/// <summary>
/// The hand rig's bow: draw, release and rest, the sight point the aim goes through and the camera mount.
/// The bow reaches the vertical part way through the draw, which starts the zoom (Msg_OnVertical).
/// </summary>
public class Breath : MonoBehaviour
{
	[SerializeField]
	private Transform zhunxing;

	[SerializeField]
	private Transform cameraPos;

	[SerializeField]
	private Transform bowEff;

	// Seconds of the draw animation at speed 1 before the bow stands vertical.
	private const float VerticalTime = 0.5f;

	private Animator animator;

	void Awake()
	{
		animator = GetComponent<Animator>();
	}

	public Transform GetZhunxing()
	{
		return zhunxing;
	}

	public Transform GetCamera()
	{
		return cameraPos;
	}

	/// <summary>
	/// Draws the bow; the player's own draw (withSound) plays the draw sound.
	/// </summary>
	public void LaKai(bool withSound)
	{
		StopAllCoroutines();
		animator.Play("lakai");
		if (withSound)
		{
			UnsafeMsgCenter.Instance.RunListener("PLAY_EFFECT", new MicData("lakai", false));
		}
		StartCoroutine(ToVertical());
	}

	private IEnumerator ToVertical()
	{
		yield return new WaitForSeconds(VerticalTime / animator.speed);
		UnsafeMsgCenter.Instance.RunListener("Msg_OnVertical", null);
	}

	public void Shoot()
	{
		StopAllCoroutines();
		animator.Play("shoot");
	}

	public void Idle()
	{
		StopAllCoroutines();
		animator.Play("idle");
	}

	public void AddBowEff(Transform eff)
	{
		eff.SetParent(bowEff, false);
	}
}
