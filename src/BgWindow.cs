/*
 * A full-screen background window that fades in and out linearly over 0.3 seconds and shows one of
 * four background objects picked by a "Msg_EnableBg" message. The handler is registered in Awake
 * and removed in OnDidExit, which also removes the window from UIManager. Input is disabled during
 * transitions and while paused.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class BgWindow : BaseWindow
{
	#region Prpperies

	[SerializeField] GameObject normalBg;
	[SerializeField] GameObject matchBg;
	[SerializeField] GameObject wheelBg;
    [SerializeField] GameObject superWheelBg;
	#endregion Properties

	#region Life Cycle

	public override void Awake ()
	{
		base.Awake ();
		// Registered in Awake so messages can switch the background as soon as the object wakes,
		// before Start runs.
		UnsafeMsgCenter.Instance.Register ("Msg_EnableBg", EnableBg);
	}

	public override void Start ()
	{
		base.Start ();
		Init ();
	}

	void Update ()
	{
    }

	#endregion Life Cycle

	#region Public Methods

	public override void OnEnter ()
	{
		canvasGroup.interactable = false;
	}

	public override IEnumerator EnterAnimatoion ()
	{
		// Resetting alpha makes every entry fade start from fully transparent.
		canvasGroup.alpha = 0;
		yield return canvasGroup.DOFade (1, 0.3f).SetEase (Ease.Linear).WaitForCompletion ();
	}

	public override void OnDidEnter ()
	{
		canvasGroup.interactable = true;
	}

	public override void OnPause ()
	{
		canvasGroup.interactable = false;
	}

	public override void OnResume ()
	{
		canvasGroup.interactable = true;
	}

	public override void OnExit ()
	{
		canvasGroup.interactable = false;
	}

	public override IEnumerator ExitAnimatoion ()
	{
		yield return canvasGroup.DOFade (0, 0.3f).SetEase (Ease.Linear).WaitForCompletion ();
	}

	public override void OnDidExit ()
	{
		// Unregisters on exit rather than on destroy, pairing with the registration in Awake.
		UnsafeMsgCenter.Instance.Remove ("Msg_EnableBg", EnableBg);
		UIManager.Instance.RemoveWindow (WindowName);
	}

	public override void OnBack ()
	{

	}

	#endregion Public Methods

	#region Private Methods

	void Init ()
	{
	}

	/// <summary>
	/// The payload must be a string. "normal", "match", "wheel" or "superwheel" leaves exactly that
	/// one object active; any other string leaves all four as they were.
	/// </summary>
	public void EnableBg (object data)
	{
		string type = (string)data;
        if (type == "normal")
        {
            normalBg.SetActive(true);
            matchBg.SetActive(false);
            wheelBg.SetActive(false);
            superWheelBg.SetActive(false);
        }
        else if (type == "match")
        {
            normalBg.SetActive(false);
            matchBg.SetActive(true);
            wheelBg.SetActive(false);
            superWheelBg.SetActive(false);
        }
        else if (type == "wheel")
        {
            normalBg.SetActive(false);
            matchBg.SetActive(false);
            wheelBg.SetActive(true);
            superWheelBg.SetActive(false);
        }
        else if (type == "superwheel")
        {
            normalBg.SetActive(false);
            matchBg.SetActive(false);
            wheelBg.SetActive(false);
            superWheelBg.SetActive(true);
        }
        
        
	}

	#endregion Private Methods
}
